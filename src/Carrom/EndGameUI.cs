/*
 * Fills in and shows the results panel when a match ends. Awake sets the static Instance; Start
 * hooks up the home button and calls Init, which blanks the texts and hides the canvas.
 * OnGameCompleted decides winner and loser from the winner id, writes names with "1st" and "2nd"
 * placings and swaps the avatar sprites to match. It then hides CarromUI's loading screen and
 * shows the canvas. Online scores come from the room properties written by CarromUI.UpdateScore,
 * plus a queen bonus for the winner.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Carrom
{
    public class EndGameUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the most recently awakened instance wins.
        /// </summary>
        public static EndGameUI Instance;
        //--------------------------------
        [SerializeField]
        private GameObject GameOverCanvas = null;
        //-------------------------------------
        [SerializeField]
        private Sprite AvatarSprite1 = null;
        [SerializeField]
        private Sprite AvatarSprite2 = null;
        //----------------------------------------
        [Space(10)]
        [Header("LOCAL PLAYER DATA")]
        [Space(5)]
        [SerializeField]
        private TMPro.TextMeshProUGUI WinnerPlayerName = null;
        [SerializeField]
        private TMPro.TextMeshProUGUI WinnerPlayerResult = null;
        [SerializeField]
        private Image WinnerPlayerAvatar = null;
        //-------------------------------
        [Header("REMOTE PLAYER DATA")]
        [Space(10)]
        [Space(5)]
        [SerializeField]
        private TMPro.TextMeshProUGUI LostPlayerName = null;
        [SerializeField]
        private TMPro.TextMeshProUGUI LostPlayerResult = null;
        [SerializeField]
        private Image LostPlayerAvatar = null;
       
        //------------------------------------------
        [Space(10)]
        [Header("BUTTONS")]
        [Space(5)]
        [SerializeField]
        private Button HomeButton = null;

        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Runs from Start, so the panel begins hidden and empty until OnGameCompleted fills it.
        /// </summary>
        public void Init()
        {
            WinnerPlayerName.text = "";
            WinnerPlayerResult.text = "";
            LostPlayerName.text = "";
            LostPlayerResult.text = "";

            GameOverCanvas.SetActive(false);
        }
        // Start is called before the first frame update
        void Start()
        {
            HomeButton.onClick.AddListener(() => HomeClicked());
            Init();
        }

        /// <summary>
        /// Online, it shows nothing if disconnected or out of the room. Any WinnerID other than the
        /// remote player's UserId counts as a local win.
        /// </summary>
        public void OnGameCompleted(string WinnerID)
        {
            if(CarromManager.PlayingOnline)
            { 
                if(!PhotonNetwork.IsConnected)
                {
                    return;
                }
                if(!PhotonNetwork.InRoom)
                {
                    return;
                }
                if (WinnerID == CarromManager.Instance.RemotePlayer.UserId)
                {
                    SetWinnerData(CarromManager.Instance.RemotePlayer.NickName, GetScore(CarromManager.Instance.RemotePlayer.UserId, WinnerID).ToString());
                    SetLoserData(CarromManager.Instance.LocalPlayer.NickName, GetScore(CarromManager.Instance.LocalPlayer.UserId, WinnerID).ToString());
                    // AvatarSprite1 always stands for the local player and AvatarSprite2 for the
                    // remote one; only the winner and loser slots swap.
                    WinnerPlayerAvatar.sprite = AvatarSprite2;
                    LostPlayerAvatar.sprite = AvatarSprite1;
                }
                else
                {
                    SetWinnerData(CarromManager.Instance.LocalPlayer.NickName, GetScore(CarromManager.Instance.LocalPlayer.UserId, WinnerID).ToString());
                    SetLoserData(CarromManager.Instance.RemotePlayer.NickName, GetScore(CarromManager.Instance.RemotePlayer.UserId, WinnerID).ToString());
                    WinnerPlayerAvatar.sprite = AvatarSprite1;
                    LostPlayerAvatar.sprite = AvatarSprite2;
                }
            }
            else
            {
                // Offline, "Player 1" is the local id and holds white, matching CarromUI's offline
                // setup, so the white score goes with Player 1.
                if (WinnerID.Equals(CarromManager.Instance.LocalPlayerID))
                {
                    SetWinnerData("Player 1", CarromManager.Instance.GetWhiteScore().ToString());
                    SetLoserData("Player 2", CarromManager.Instance.GetBlackScore().ToString());
                    WinnerPlayerAvatar.sprite = AvatarSprite1;
                    LostPlayerAvatar.sprite = AvatarSprite2;
                }
                else
                {
                    SetWinnerData("Player 2", CarromManager.Instance.GetBlackScore().ToString());
                    SetLoserData("Player 1", CarromManager.Instance.GetWhiteScore().ToString());
                    WinnerPlayerAvatar.sprite = AvatarSprite2;
                    LostPlayerAvatar.sprite = AvatarSprite1;
                }
            }

            // The loading screen is hidden before the canvas appears, so nothing covers the
            // results.
            CarromUI.Instance.DisableLoadingScreen();
            GameOverCanvas.SetActive(true);
        }
        private void SetWinnerData(string nickname, string score)
        {
            WinnerPlayerName.text = nickname;
            WinnerPlayerResult.text = "1st";
        }
        private void SetLoserData(string nickname, string score)
        {
            LostPlayerName.text = nickname;
            LostPlayerResult.text = "2nd";
        }
        /// <summary>
        /// Casting the room properties to int needs both score keys present as ints, so the online
        /// UpdateScore must have run at least once. The local id maps to the local colour's count,
        /// and any other id maps to the opposite colour.
        /// </summary>
        private int GetScore(string id, string winnerID)
        {
            Hashtable roomProps = PhotonNetwork.CurrentRoom.CustomProperties;
            int WhitePuckScore = (int)roomProps[CarromUtility.WHITE_SCORE];
            int BlackPuckScore = (int)roomProps[CarromUtility.BLACK_SCORE];
            int PlayerScore = 0;
            if (id == CarromManager.Instance.LocalPlayerID)
            {
                if (CarromManager.Instance.LocalPlayerPuckType == CarromUtility.E_Piece.WhitePuck)
                    PlayerScore = WhitePuckScore;
                else
                    PlayerScore = BlackPuckScore;
            }
            //------------------------
            else
            {
                if (CarromManager.Instance.LocalPlayerPuckType == CarromUtility.E_Piece.WhitePuck)
                    PlayerScore = BlackPuckScore;
                else
                    PlayerScore = WhitePuckScore;
            }
            //-------------------------
            //Queen Bonus
            if(id == winnerID && CarromManager.Instance.QueenOwner == id)
            {
                PlayerScore += 3;
            }
            //.......................................
            return PlayerScore;
        }
        /// <summary>
        /// The scene unload runs as a coroutine while the main menu opens at once, without waiting
        /// for the unload to finish.
        /// </summary>
        private void HomeClicked()
        {
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
            StartCoroutine(CarromManager.Instance.UnLoadScene());
            UIManager.Instance.OpenMainMenu();

        }
    }

}
