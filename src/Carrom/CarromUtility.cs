using UnityEngine;
using TMPro;
using Photon.Pun;

namespace Carrom
{
    /// <summary>
    /// Holds on-screen message helpers, piece sprites and the room property keys shared by the sync
    /// code.
    /// </summary>
    public class CarromUtility : MonoBehaviour
    {
        public enum E_Piece
        {
            WhitePuck,
            BlackPuck,
            Queen,
            Striker
        }
        [Header("___PERSISTENT MESSAGE___")]
        public CarromFaderMessage FadeMessage;
        public TextMeshProUGUI FaderMessageText;
        public GameObject PersistentMessageBox;
        public TextMeshProUGUI PersistentMessageText;
        [Header("___LERP VALUES___")]
        public float PuckFadeTime = 0.75f;

        public Vector2 WhiteLerpPos, BlackLerpPos, QueenLerpPos;

        public Sprite WhitePuckSprite, BlackPuckSprite;

        /// <summary>
        /// Message strings are static and shared by name; callers refer to them by their numbered
        /// field, so renaming breaks callers.
        /// </summary>
        public static string CarromMessage1 = "Time Completed. Waiting for other players.";
        public static string CarromMessage2 = "Time Completed. Play your last turn.";
        public static string CarromMessage3 = "Skipped Turn";
        public static string CarromMessage4 = "Waiting for other player";
        public static string CarromMessage5 = "Select a bet amount first!";
        public static string CarromMessage6 = "Not enough wallet balance to place bounty!";
        public static string CarromMessage7 = "A bounty has been placed!";
        public static string CarromMessage8 = "Bounty has successfully been claimed.";
        public static string CarromMessage9 = "Bounty has been cleared.";
        public static string CarromMessage10 = "Bounty Ending this turn.";
        public static string CarromMessage11 = "Target has survived the bounty.";
        public static string CarromMessage12 = "Invalid Cover Turn";
        public static string CarromMessage13 = "Queen was not pocketed.";
        public static string CarromMessage14 = "Queen was pocketed.";
        public static string CarromMessage15 = "FOUL!";
        public static string CarromMessage16 = "Cannot pocket queen without pocketing any pucks.";
        public static string CarromMessage17 = "Pocket a cover to secure the queen.";

        public static CarromUtility Instance;
        private void Awake()
        {
            Instance = this;
            LoadSprites();
        }

        private void Start()
        {
            Init();
        }

        #region Hashtable Keys
        /// <summary>
        /// Keys into the Photon room custom properties; both clients must use identical strings or
        /// lookups return null.
        /// </summary>
        public static string CURRENT_PLAYER_TURN { get; private set; } = "CURRENT_PLAYER_TURN";
        public static string WHITE_SCORE { get; private set; } = "WHITE_SCORE";
        public static string BLACK_SCORE { get; private set; } = "BLACK_SCORE";
        public static string GAME_FINISHED { get; private set; } = "GAME_FINISHED";
        public static string QUEEN_OWNER { get; private set; } = "QUEEN_OWNER";
        #endregion
        /// <summary>
        /// Runs in Start so both texts and the persistent box begin empty and hidden.
        /// </summary>
        private void Init()
        {
            FaderMessageText.text = "";
            PersistentMessageText.text = "";
            DisablePersistentMessage();
        }

        /// <summary>
        /// Sprites load by name from a Resources folder; a missing asset leaves the field null
        /// without error.
        /// </summary>
        public void LoadSprites()
        {
            WhitePuckSprite = Resources.Load<Sprite>("WhitePuck");
            BlackPuckSprite = Resources.Load<Sprite>("BlackPuck");
        }
        public void ShowFaderMessage(string Message)
        {
            // Text is only set when assigned, but FadeOut is called unconditionally, so
            // FadeMessage must always be wired.
            if (FaderMessageText)
            {
                FaderMessageText.text = Message;
            }
            FadeMessage.FadeOut();
        }

        public void ShowPersistentMessage(string Message)
        {

            if (PersistentMessageText)
            {
                PersistentMessageText.text = Message;
            }

            if (PersistentMessageBox)
            {
                PersistentMessageBox.SetActive(true);
            }
        }

        public void DisablePersistentMessage()
        {

            if (PersistentMessageText)
            {
                PersistentMessageText.text = "";
            }
            if (PersistentMessageBox)
            {
                PersistentMessageBox.SetActive(false);
            }
        }
    }
}
