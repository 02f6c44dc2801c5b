/*
 * Holds shared UI helpers and constants for the carrom scene: the piece kinds, every player-facing
 * message string, the room-property key names and two puck sprites. Awake publishes the singleton
 * and loads the sprites from Resources, and Start blanks both message texts and hides the
 * persistent box. A fader message is a short notice routed through CarromFaderMessage. A
 * persistent message stays visible until DisablePersistentMessage clears it.
 */
using UnityEngine;
using TMPro;
using Photon.Pun;

namespace Carrom
{
    public class CarromUtility : MonoBehaviour
    {
        /// <summary>
        /// Kinds of board piece; Pucks compares against Striker to choose its clamp limits and its
        /// pocketing animation.
        /// </summary>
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
        /// Messages shown to the players, shared by every caller.
        /// </summary>
        public static string TimeCompletedWaitingMessage = "Time Completed. Waiting for other players.";
        public static string TimeCompletedLastTurnMessage = "Time Completed. Play your last turn.";
        public static string SkippedTurnMessage = "Skipped Turn";
        public static string WaitingForOtherPlayerMessage = "Waiting for other player";
        public static string SelectBetAmountMessage = "Select a bet amount first!";
        public static string LowWalletBalanceMessage = "Not enough wallet balance to place bounty!";
        public static string BountyPlacedMessage = "A bounty has been placed!";
        public static string BountyClaimedMessage = "Bounty has successfully been claimed.";
        public static string BountyClearedMessage = "Bounty has been cleared.";
        public static string BountyEndingMessage = "Bounty Ending this turn.";
        public static string BountySurvivedMessage = "Target has survived the bounty.";
        public static string InvalidCoverTurnMessage = "Invalid Cover Turn";
        public static string QueenNotPocketedMessage = "Queen was not pocketed.";
        public static string QueenPocketedMessage = "Queen was pocketed.";
        public static string FoulMessage = "FOUL!";
        public static string QueenWithoutPucksMessage = "Cannot pocket queen without pocketing any pucks.";
        public static string PocketCoverMessage = "Pocket a cover to secure the queen.";

        public static CarromUtility Instance;
        private void Awake()
        {
            Instance = this;
            // Loading in Awake means the sprites are set before any Start method in the scene
            // runs.
            LoadSprites();
        }

        private void Start()
        {
            Init();
        }

        #region Hashtable Keys
        /// <summary>
        /// Keys into the Photon room's custom properties. OnFocusedHandler reads the turn, the
        /// scores and the finished flag by these exact names, so renaming one breaks that lookup.
        /// </summary>
        public static string CURRENT_PLAYER_TURN { get; private set; } = "CURRENT_PLAYER_TURN";
        public static string WHITE_SCORE { get; private set; } = "WHITE_SCORE";
        public static string BLACK_SCORE { get; private set; } = "BLACK_SCORE";
        public static string GAME_FINISHED { get; private set; } = "GAME_FINISHED";
        public static string QUEEN_OWNER { get; private set; } = "QUEEN_OWNER";
        #endregion
        private void Init()
        {
            FaderMessageText.text = "";
            PersistentMessageText.text = "";
            DisablePersistentMessage();
        }

        public void LoadSprites()
        {
            WhitePuckSprite = Resources.Load<Sprite>("WhitePuck");
            BlackPuckSprite = Resources.Load<Sprite>("BlackPuck");
        }
        /// <summary>
        /// The text is only written when the label is assigned, but FadeMessage is called
        /// unconditionally, so that reference must be set.
        /// </summary>
        public void ShowFaderMessage(string Message)
        {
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

        /// <summary>
        /// Each step is guarded, so a scene missing either object still clears the one it has.
        /// </summary>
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
