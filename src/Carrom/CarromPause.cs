/*
 * Runs the in-game pause panel. Start wires the pause, resume, leave-confirmation, volume and
 * vibration controls, then Init loads the saved audio and vibration settings into them. Slider
 * changes go to SettingsHandler as whole numbers, and button presses play a click through
 * SoundsManager. Confirming the leave unloads the match through CarromManager and opens the main
 * menu. A static Instance is set in Awake so other scripts can reach the most recently awoken
 * pause object.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Carrom
{
    public class CarromPause : MonoBehaviour
    {
        public static CarromPause Instance;

        [Space(10)]
        [Header("BUTTONS")]
        [SerializeField][Space(5)] private Button PauseButton;
        [SerializeField] private Button ResumeButton;
        [SerializeField] private Button LeaveButton;
        [SerializeField] private Button ConfirmLeave;
        [SerializeField] private Button DenyLeave;

        [Space(5)]
        [Header("SLIDER")]
        [SerializeField][Space(10)] private Slider Sounds;
        [SerializeField] private Slider SFX;

        [Space(10)]
        [Header("GAMEOBJECTS")]
        [SerializeField] [Space(5)]private GameObject PausePanel;
        [SerializeField] private GameObject LeaveWarning;


        [Space(10)]
        [Header("VIBRATION REFERENCES")]
        [SerializeField] [Space(5)] private Button Vibrations;
        [SerializeField] private TextMeshProUGUI VibrationStatus;
        [SerializeField] private Image VibrationButtonSprite;
        [SerializeField] private Color Color_VibrationON;
        [SerializeField] private Color Color_VibrationOFF;

        public void Init()
        {
            if (PausePanel)
                PausePanel.SetActive(false);

            if(LeaveWarning)
            LeaveWarning.SetActive(false);

            // Keys that were never saved default to 100.
            int GameSound = PlayerPrefs.GetInt("gamesound", 100);
            int GameVibration = PlayerPrefs.GetInt("vibrate", 100);
            int GameSFX = PlayerPrefs.GetInt("gamesfx", 100);

            // The sliders get values clamped to 0–100, so a stored 140 shows as 100. Because Start
            // adds the listeners before calling Init, assigning a changed value fires
            // onValueChanged, and the loaded value is also sent to SettingsHandler.
            Sounds.value = Mathf.Clamp(GameSound, 0, 100);
            SFX.value = Mathf.Clamp(GameSFX, 0, 100);

            // Any stored vibration value other than 0 counts as on.
            VibrationStatus.text = (GameVibration == 0) ? "Off" : "On";
            VibrationButtonSprite.color = (GameVibration == 0) ? Color_VibrationOFF : Color_VibrationON;
        }
        private void Awake()
        {
            Instance = this;
        }
        void Start()
        {
            PauseButton.onClick.AddListener(OpenPauseMenu);
            ResumeButton.onClick.AddListener(ResumeGame);
            LeaveButton.onClick.AddListener(LeaveGameClicked);
            Sounds.onValueChanged.AddListener(delegate { SoundsToggled(); });
            SFX.onValueChanged.AddListener(delegate { SFXToggled(); });
            Vibrations.onClick.AddListener(VibrationsToggled);

            ConfirmLeave.onClick.AddListener(LeaveConfirm);
            DenyLeave.onClick.AddListener(LeaveDeny);
            Init();
        }

        void OpenPauseMenu()
        {
            PausePanel.SetActive(true);
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        }
        void ResumeGame()
        {
            PausePanel.SetActive(false);
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        }
        void LeaveGameClicked()
        {
            LeaveWarning.SetActive(true);
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        }
        void LeaveConfirm()
        {
            // The unload coroutine is hosted on this component. The main menu opens in the same
            // frame, without waiting for the unload to finish.
            StartCoroutine(CarromManager.Instance.UnLoadScene());

            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);

            UIManager.Instance.OpenMainMenu();
        }
        void LeaveDeny()
        {
            LeaveWarning.SetActive(false);
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        }
        void SoundsToggled()
        {
            // The float slider value is truncated to an int, so 57.8 is sent as 57.
            SettingsHandler.Instance.UpdateMusicSettings((int)Sounds.value);
        }
        void SFXToggled()
        {
          
            SettingsHandler.Instance.UpdateSFXSettings((int)SFX.value);
        }
        void VibrationsToggled()
        {
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
            SettingsHandler.Instance.ToggleVibrations();
            // The label is refreshed from the stored "vibrate" key after the toggle, not from a
            // local flag. A value of 0 shows Off, anything else shows On, and a missing key counts
            // as on.
            float state = PlayerPrefs.GetInt("vibrate", 1);
            VibrationStatus.text = (state == 0f) ? "Off" : "On";
            VibrationButtonSprite.color = (state == 0f) ? Color_VibrationOFF : Color_VibrationON;
        }
    }
}
