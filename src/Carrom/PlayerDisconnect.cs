/*
 * When an online opponent drops, pauses the turn timer and shows a disconnect panel. Its Leave
 * button plays a click and unloads the carrom scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Carrom
{
    public class PlayerDisconnect : MonoBehaviour
    {
        public static PlayerDisconnect Instance;
        public GameObject DisconnectPanel;
        public Button LeaveButton;
        private void Awake()
        {
            Instance = this;
        }
        private void Start()
        {
            Init();
            LeaveButton.onClick.AddListener(LeaveClicked);
        }

        private void Init()
        {
            DisconnectPanel.SetActive(false);
        }
        public void OnPlayerDisconnected()
        {
            if (CarromManager.PlayingOnline)
            {

                // Each reference is checked separately, so a missing timer or panel does not stop
                // the other step.
                if (CarromTimer.Instance)
                {
                    CarromTimer.Instance.Pause(true);
                }

                if (DisconnectPanel)
                {
                    DisconnectPanel.SetActive(true);
                }
            }
        }
        public void LeaveClicked()
        {

            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);

            // The coroutine runs on this component, so it stops if this object is disabled or
            // destroyed before it finishes.
            StartCoroutine(CarromManager.Instance.UnLoadScene());
        }
    }
}
