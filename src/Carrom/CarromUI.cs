/*
 * Drives the in-match HUD: player names, puck-colour icons, scores, queen markers, the two
 * turn-timer bars, the start-delay overlay and the loading screen. Awake publishes the component
 * through the static Instance, and other game code then calls it. Init must run once the match
 * data exists. Online it reads the Photon room's players, and the master client plays white;
 * offline it reads CarromManager's players, and the local side is white. During play, UpdateScore
 * recounts pocketed pucks, and the turn callbacks repoint CurrentTurnTimer so that UpdateTurnTimer
 * drains the right bar. StartGame hides the delay overlay that Init shows.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Carrom
{
    public class CarromUI : MonoBehaviourPunCallbacks
    {
        /// <summary>
        /// Set in Awake, so the most recently awakened instance wins. EndGameUI and other classes
        /// reach the HUD through it.
        /// </summary>
        public static CarromUI Instance;
        //-------------------------------------
        [Header("__________LOCAL PLAYER__________")]
        public TMPro.TextMeshProUGUI LocalPlayerName;
        public Image PlayerAvatar;
        /// <summary>
        /// Fill amount 1 means a full turn is left and 0 means empty. OnLocalPlayerTurn and
        /// OnRemotePlayerTurn set it directly.
        /// </summary>
        public Image L_TurnTimer;
        public GameObject LocalPlayerQueenSprite;
        public TMPro.TextMeshProUGUI LocalPlayerScore;
        public Image LocalPlayerPuckImage;

        //---------------------------------------
        [Header("__________REMOTE PLAYER__________")]
        public TMPro.TextMeshProUGUI RemotePlayerName;
        public Image RemoteAvatar;
        public Image R_TurnTimer;
        public TMPro.TextMeshProUGUI RemotePlayerScore;
        public GameObject RemotePlayerQueenSprite;
        public Image RemotePlayerPuckImage;

        /// <summary>
        /// Always one of L_TurnTimer or R_TurnTimer. UpdateTurnTimer writes only to this image, so
        /// a turn switch must reassign it before the new turn's timer updates arrive.
        /// </summary>
        public Image CurrentTurnTimer;

        //------------------------------------------------
        [Header("__________LOADING SCREEN__________")]
        [SerializeField]
        private GameObject LoadingScreen;

        //--------------------------------------------------
        [Header("__________GAME OVER__________")]
        public GameObject GameOverCanvas;

        //---------------------------------------------------
        [Header("__________DELAY CANVAS__________")]
        public GameObject DelayCanvas;
        public Image DelayLoader;
        //------------------------------------------
        [SerializeField]
        [Header("_________GAME MODES UI SETUP_________")]
        private GameObject PlayersPanel = null;
        [SerializeField]
        private GameObject Player2StrikerPanel = null;

        [SerializeField]
        private RectTransform Player1DataPanel;
        [SerializeField]
        private RectTransform Player2DataPanel;
        [SerializeField]
        private GameObject PlayLocal_LocalPanel;
        [SerializeField]
        private GameObject PlayLocal_RemotePanel;

        [SerializeField]
        [Header("___DISABLE PANELS___")]
        private GameObject[] PanelsToDisable;

        private void Awake()
        {
            Instance = this;
        }
        private void Start()
        {

        }
        /// <summary>
        /// Online, it returns silently and leaves the HUD as it was if Photon is not connected or
        /// the room or its player list is missing.
        /// </summary>
        public void Init()
        {
            if (CarromManager.PlayingOnline)
            { 
                if(!PhotonNetwork.IsConnected)
                {
                    return;
                }
                if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.Players == null)
                {
                    return;
                }

                // Every room player whose UserId differs from the local one writes
                // RemotePlayerName. With more than two players, the last one visited is the one
                // shown.
                foreach (KeyValuePair<int, Player> player in PhotonNetwork.CurrentRoom.Players)
                {
                    if (player.Value.UserId == PhotonNetwork.LocalPlayer.UserId)
                    {
                        LocalPlayerName.text = player.Value.NickName;
                    }
                    else
                    {
                        RemotePlayerName.text = player.Value.NickName;
                    }
                }
                //................................
                if (CarromUtility.Instance.WhitePuckSprite == null)
                {
                    CarromUtility.Instance.LoadSprites();
                }
                //.....................
                if (PhotonNetwork.IsMasterClient)
                {
                    LocalPlayerPuckImage.sprite = CarromUtility.Instance.WhitePuckSprite;
                    RemotePlayerPuckImage.sprite = CarromUtility.Instance.BlackPuckSprite;
                    CurrentTurnTimer = L_TurnTimer;
                }
                else
                {
                    LocalPlayerPuckImage.sprite = CarromUtility.Instance.BlackPuckSprite;
                    RemotePlayerPuckImage.sprite = CarromUtility.Instance.WhitePuckSprite;
                    CurrentTurnTimer = R_TurnTimer;
                }
                //...................................................
                RemotePlayerScore.text = 0.ToString();
                LocalPlayerScore.text = 0.ToString();
                foreach (GameObject pan in PanelsToDisable)
                {
                    pan.SetActive(false);
                }
                // The delay overlay stays up until StartGame hides it. UpdateGameStartDelay fills
                // its loader in the meantime.
                DelayCanvas.SetActive(true);
            }
            else
            {
                // The canvas is set up for the selected mode: only local play rearranges it.
                if (CarromManager.SelectedGameMode == EGameType.PlayLocal)
                {
                    // Local play puts both players on one screen. Each data panel moves into its
                    // own local panel, the second striker panel appears, and the shared players
                    // panel is hidden.
                    Player2StrikerPanel.SetActive(true);
                    Player1DataPanel.transform.SetParent(PlayLocal_LocalPanel.transform);
                    Player2DataPanel.transform.SetParent(PlayLocal_RemotePanel.transform);
                    // SetParent keeps the world transform by default, which can leave a non-unit
                    // local scale under the new parent, so the scale is reset.
                    Player2DataPanel.localScale = new Vector3(1, 1, 1);
                    PlayersPanel.SetActive(false);
                    PlayLocal_LocalPanel.SetActive(true);
                    PlayLocal_RemotePanel.SetActive(true);
                }
                //.......................................................................
                //Rest of the code handles common UI setup.
                //......................................................................
                LocalPlayerName.text = CarromManager.Instance.LocalPlayer.NickName;
                RemotePlayerName.text = CarromManager.Instance.RemotePlayer.NickName;

                LocalPlayerPuckImage.sprite = CarromUtility.Instance.WhitePuckSprite;
                RemotePlayerPuckImage.sprite = CarromUtility.Instance.BlackPuckSprite;

                CurrentTurnTimer = L_TurnTimer;

                RemotePlayerScore.text = 0.ToString();
                LocalPlayerScore.text = 0.ToString();
             
                foreach (GameObject pan in PanelsToDisable)
                {
                    pan.SetActive(false);
                }
                DelayCanvas.SetActive(true);
            }
            // Both queen markers start hidden in every mode until OnQueenPocketed shows one.
            LocalPlayerQueenSprite.SetActive(false);
            RemotePlayerQueenSprite.SetActive(false);
        }

        public void StartGame()
        {
            DelayCanvas.SetActive(false);
        }

        /// <summary>
        /// Recounts from scratch on each call, counting only white and black pucks in
        /// FinishedPucks. For example, 3 white and 1 black pocketed show local "3" and remote "1"
        /// when the local player is white, and the reverse when black.
        /// </summary>
        public void UpdateScore()
        {
            int WhiteScore = 0;
            int BlackScore = 0;

            foreach (Pucks piece in CarromManager.Instance.FinishedPucks)
            {
                if (piece.PuckType == CarromUtility.E_Piece.WhitePuck)
                    WhiteScore++;
                if (piece.PuckType == CarromUtility.E_Piece.BlackPuck)
                    BlackScore++;
            }

            if (CarromManager.PlayingOnline)
            {
                if (CarromManager.Instance.LocalPlayerPuckType == CarromUtility.E_Piece.WhitePuck)
                {
                    LocalPlayerScore.text = WhiteScore.ToString();
                    RemotePlayerScore.text = BlackScore.ToString();
                }
                else
                {
                    LocalPlayerScore.text = BlackScore.ToString();
                    RemotePlayerScore.text = WhiteScore.ToString();
                }
                // Online, both counts are published as room properties, and EndGameUI.GetScore
                // reads them back at game end.
                CarromManager.Instance.SetRoomProperties(CarromUtility.WHITE_SCORE, WhiteScore);
                CarromManager.Instance.SetRoomProperties(CarromUtility.BLACK_SCORE, BlackScore);
            }
            else
            {
                // Offline, the local slot always shows white, matching Init.
                LocalPlayerScore.text = WhiteScore.ToString();
                RemotePlayerScore.text = BlackScore.ToString();
            }
        }
        /// <summary>
        /// Writes the label only and does not touch room properties. The next UpdateScore
        /// overwrites it.
        /// </summary>
        public void SetLocalPlayerScore(int score)
        {
            LocalPlayerScore.text = score.ToString();
        }
        public void SetRemotePlayerScore(int score)
        {
            RemotePlayerScore.text = score.ToString();
        }
        public void OnGameCompleted()
        {
            GameOverCanvas.SetActive(true);
        }

        /// <summary>
        /// Exactly one marker ends up visible. Online the id is compared with the Photon UserId,
        /// offline with CarromManager.LocalPlayerID, and any other id shows the remote marker.
        /// </summary>
        public void OnQueenPocketed(string id)
        {
            if(CarromManager.PlayingOnline)
            {
                if (PhotonNetwork.LocalPlayer.UserId == id)
                {
                    LocalPlayerQueenSprite.SetActive(true);
                    RemotePlayerQueenSprite.SetActive(false);
                }
                else
                {
                    LocalPlayerQueenSprite.SetActive(false);
                    RemotePlayerQueenSprite.SetActive(true);
                }
            }
            else
            {
                if (id.Equals(CarromManager.Instance.LocalPlayerID))
                {
                    LocalPlayerQueenSprite.SetActive(true);
                    RemotePlayerQueenSprite.SetActive(false);
                }
                else
                {
                    LocalPlayerQueenSprite.SetActive(false);
                    RemotePlayerQueenSprite.SetActive(true);
                }

            }
        }
   
        public void UpdateGameStartDelay(float StartDelayWait, float MaxDelay)
        {
            // The fill grows as the wait runs down. With MaxDelay 3, a wait of 3 gives 0, 1.5
            // gives 0.5 and 0 gives 1. MaxDelay must be non-zero.
            DelayLoader.fillAmount = (MaxDelay - StartDelayWait) / MaxDelay;
        }
        public void UpdateTurnTimer(float TimeRemaining, float MaxTime)
        {
            // Drains whichever bar is current. For example, 10 of 20 seconds left gives a fill of
            // 0.5.
            CurrentTurnTimer.fillAmount = TimeRemaining / MaxTime;
        }

        /// <summary>
        /// Fills the local bar, empties the remote one and makes the local bar current.
        /// OnRemotePlayerTurn is the mirror image.
        /// </summary>
        public void OnLocalPlayerTurn()
        {
            R_TurnTimer.fillAmount = 0;
            L_TurnTimer.fillAmount = 1;
            CurrentTurnTimer = L_TurnTimer;
        }
        public void OnRemotePlayerTurn()
        {
            R_TurnTimer.fillAmount = 1;
            L_TurnTimer.fillAmount = 0;
            CurrentTurnTimer = R_TurnTimer;
        }
#region LOADING SCREEN HANDLING
        public void EnableLoadingScreen()
        {
            LoadingScreen.SetActive(true);
        }
        public void DisableLoadingScreen()
        {
            // Unity's object-to-bool check skips an unassigned or destroyed LoadingScreen.
            // EnableLoadingScreen has no such guard.
            if(LoadingScreen)
                LoadingScreen.SetActive(false);
        }
#endregion
        public void DisableAllUI()
        {
            // Only hides the loading screen.
            DisableLoadingScreen();
        }
    }
}
