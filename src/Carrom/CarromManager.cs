/*
 * Runs a two-player carrom match as a scene singleton, either online in a Photon room or offline
 * (local or against a bot). Init builds the puck lists from the scene and sets up players,
 * strikers and, on the master, the room properties. A pocket reaches CornerHandler_Pocketed, is
 * replayed on every client through RPC_OnPuckPocketed, and lands in PucksPocketedThisTurn. After
 * the shot, OnTurnCompleted reads the pocket and board lists to apply foul, queen, cover and win
 * rules, then calls UpdateTurn, which broadcasts RPC_UpdateCurrentPlayerTurn; that sets GameState
 * through SetGameState, and SetGameState runs GameFlow. Offline, the same RPC methods are called
 * directly instead of through photonView.RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Random = UnityEngine.Random;

namespace Carrom
{
    /// <summary>
    /// Instance is assigned in Awake and read by other components. The Photon instantiate callback
    /// is implemented with an empty body.
    /// </summary>
    public class CarromManager : MonoBehaviourPunCallbacks, IPunInstantiateMagicCallback
    {
        #region Variables

        /// <summary>
        /// Assigned in Awake with no duplicate check, so with two managers in a scene the last one
        /// to wake replaces the first.
        /// </summary>
        public static CarromManager Instance;

        /// <summary>
        /// SetGameState sets these and runs GameFlow for each one. GameCompleted is terminal:
        /// SetGameState ignores every request once it has been reached.
        /// </summary>
        public enum E_GameState
        {
            WaitingForPlayers,
            WaitingForTurn,
            PlayerTurn,
            WaitAfterTurn,
            GameCompleted
        }

        public E_GameState GameState;

        /// <summary>
        /// Pieces still in play. Init fills this from the children of PucksParent.
        /// RPC_LerpPocketedPucks removes pocketed pieces, and LerpPuck adds returned ones back.
        /// </summary>
        public List<Pucks> PucksOnBoard;
        /// <summary>
        /// Pieces whose pocketing has been settled; RPC_LerpPocketedPucks moves them here. Offline
        /// scores are counted from this list, and returned pucks are taken back out of it.
        /// </summary>
        public List<Pucks> FinishedPucks;
        /// <summary>
        /// Pieces pocketed during the current shot, strikers included. OnTurnCompleted reads it
        /// before RPC_LerpPocketedPucks clears it, so the rule checks always see this shot's
        /// pockets.
        /// </summary>
        public List<Pucks> PucksPocketedThisTurn;

        /// <summary>
        /// The striker this client shoots with and the opponent's. Online the master gets Striker1
        /// (GetPlayersData). Offline LocalPlayerStriker is always Striker1, whichever side is
        /// shooting.
        /// </summary>
        public GameObject LocalPlayerStriker, RemotePlayerStriker;

        #region LocalScoreSetup

        /// <summary>
        /// Online only this handler is used, always bound to this client's own striker. Offline it
        /// belongs to Player 1 and Player2StrikerHandler to Player 2.
        /// </summary>
        [Header("_______TURN_______")] [SerializeField]
        private StrikerPositionHandler Player1StrikerHandler;
        [SerializeField]
        private StrikerPositionHandler Player2StrikerHandler;
        /// <summary>
        /// UserId of the shooter. It is compared with LocalPlayerID and
        /// PhotonNetwork.LocalPlayer.UserId to decide who runs turn logic. It is written in
        /// RPC_UpdateCurrentPlayerTurn, OnPlayer1Turn and OnPlayer2Turn.
        /// </summary>
        public string CurrentPlayerTurn;
        public string LocalPlayerID;
        public string RemotePlayerID;
        /// <summary>
        /// UserId of the player credited with the queen; an empty string means unowned.
        /// GameEndConditionsMet returns false while it is empty.
        /// </summary>
        public string QueenOwner;
        /// <summary>
        /// True while the shooter owes a cover: the queen fell and one of their own pucks must
        /// follow. RPC_UpdateCurrentPlayerTurn clears it whenever the turn moves to another player.
        /// </summary>
        public bool NeedCover;
        /// <summary>
        /// An empty string means the game was tied (GameTied). GameFlow passes this value to
        /// EndGameUI on completion.
        /// </summary>
        public string WinnerPlayerID;
        /// <summary>
        /// Every count and return helper treats this colour as "local". Offline, OnPlayer1Turn and
        /// OnPlayer2Turn switch it between WhitePuck and BlackPuck, so there it means the colour of
        /// whoever is shooting now.
        /// </summary>
        public CarromUtility.E_Piece LocalPlayerPuckType;

        #endregion

        #region StaticReferences

        [Header("_______STATIC REFERENCES_______")]
        public GameObject PlayerPrefab;

        public Camera CarromCamera;
        [SerializeField] private Camera[] CamerasToReset;

        #endregion

        /// <summary>
        /// OnTurnCompleted compares LocalPucksOnBoard with this. Equality selects the queen rules
        /// for a shooter who has finished none of their own pucks before this shot.
        /// </summary>
        public float MaxPlayerPucks;
        public GameObject PucksParent;

        [Header("_______STRIKER_______")]
        public GameObject Striker1,Striker2;
        #region Colliders
        [Header("___COLLIDERS___")]
        public GameObject[] CornerColliders;
        #endregion
        #region GameVariables

        [Header("_______VARIABLES________")]
        public float StrikerY;

        #endregion
        
        /// <summary>
        /// Set by OnTimeLimitCompleted. From then on, UpdateTurn starts the winner check instead of
        /// passing the turn.
        /// </summary>
        private bool TimeCompleted = false;

        #region Photon

        [Header("_______PHOTON PLAYERS________")]
        public Player LocalPlayer;

        public Player RemotePlayer;

        #endregion

        #endregion

        /// <summary>
        /// Offline only, created in Init. Holds the queen owner that CheckForWinnerPlayer reads in
        /// place of room properties.
        /// </summary>
        private LocalGameData localGameData;
        private void Awake()
        {
            Instance = this;
        }

        #region Get Striker Position Handler

        public StrikerPositionHandler GetPlayer1StrikerHandler()
        {
            return Player1StrikerHandler;
        }
        public StrikerPositionHandler GetPlayer2StrikerHandler()
        {
            return Player2StrikerHandler;
        }

        #endregion
        /// <summary>
        /// Static, so it is shared by every instance and outlives this scene object. Start sets it
        /// from GameManager.GameType.
        /// </summary>
        public static EGameType SelectedGameMode { get; private set; }

        public static void SetGameMode(EGameType type)
        {
            SelectedGameMode = type;
        }

        /// <summary>
        /// True for both Photon modes. Every branch that picks between photonView.RPC and a direct
        /// call to the same RPC method tests this.
        /// </summary>
        public static bool PlayingOnline => SelectedGameMode == EGameType.PlayOnline ||
                                            SelectedGameMode == EGameType.PlayFriends;

        /// <summary>
        /// Duration in seconds of the pocket slide in the LerpPuck coroutine. IE_LerpCamera takes
        /// its own parameter of the same name, which hides this field.
        /// </summary>
        private readonly float LerpTime = 0.25f;

        private void OnDrawGizmos()
        {
        }

        #region StartFunctions

        /// <summary>
        /// PlayerTurn set here is replaced in Init by WaitingForPlayers when online. SetGameMode
        /// must run before Init, because Init branches on PlayingOnline. Both online modes spawn
        /// the player prefab over the network by its asset name.
        /// </summary>
        private void Start()
        {
            GameState = E_GameState.PlayerTurn;
            SetGameMode(GameManager.GameType);

            switch (SelectedGameMode)
            {
                case EGameType.PlayOnline:
                    PhotonNetwork.Instantiate(PlayerPrefab.name, Vector2.zero, Quaternion.identity);
                    break;
                case EGameType.PlayFriends:
                    PhotonNetwork.Instantiate(PlayerPrefab.name, Vector2.zero, Quaternion.identity);
                    break;
                case EGameType.None:
                    break;
                case EGameType.PlayBots:
                    break;
                case EGameType.PlayLocal:
                    break;
            }

            // Runs after the network player is spawned, so the room already holds this client when
            // GetPlayersData walks its player list.
            Init();
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Rebuilds all three lists from scratch, so any pocketed or finished state from before is
        /// dropped.
        /// </summary>
        private void Init()
        {
            PucksOnBoard = new List<Pucks>();
            FinishedPucks = new List<Pucks>();
            PucksPocketedThisTurn = new List<Pucks>();
            // Only children that carry a Pucks component are taken, in sibling order. Strikers
            // placed under PucksParent would be included; the remote counters filter them out by
            // type.
            for (int i = 0; i < PucksParent.transform.childCount; i++)
            {
                if (PucksParent.transform.GetChild(i).GetComponent<Pucks>())
                {
                    PucksOnBoard.Add(PucksParent.transform.GetChild(i).gameObject.GetComponent<Pucks>());
                }
            }

            if (PlayingOnline)
            {
                // WaitingForPlayers makes GameFlow do nothing, so no turn UI runs until StartGame
                // broadcasts the first turn.
                SetGameState(E_GameState.WaitingForPlayers);
                GetPlayersData();
                // Only the master seeds room properties, and only keys not yet present, so values
                // already in the room survive a second Init. CheckForWinnerPlayer later casts both
                // score keys with (int), so they must stay ints.
                if (PhotonNetwork.IsMasterClient)
                {
                    Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;

                    if (!hash.ContainsKey(CarromUtility.CURRENT_PLAYER_TURN))
                    {
                        // The master is given the first turn, matching StartGame, where the master
                        // broadcasts itself as the shooter.
                        hash.Add(CarromUtility.CURRENT_PLAYER_TURN, PhotonNetwork.LocalPlayer.UserId);
                    }

                    if (!hash.ContainsKey(CarromUtility.WHITE_SCORE))
                    {
                        hash.Add(CarromUtility.WHITE_SCORE, 0);
                    }

                    if (!hash.ContainsKey(CarromUtility.BLACK_SCORE))
                    {
                        hash.Add(CarromUtility.BLACK_SCORE, 0);
                    }

                    if (!hash.ContainsKey(CarromUtility.GAME_FINISHED))
                    {
                        hash.Add(CarromUtility.GAME_FINISHED, false);
                    }

                    if (!hash.ContainsKey(CarromUtility.QUEEN_OWNER))
                    {
                        // Empty means no owner; CheckForWinnerPlayer tests this with
                        // string.IsNullOrEmpty.
                        hash.Add(CarromUtility.QUEEN_OWNER, "");
                    }

                    // CustomProperties is read, changed and written back in full through
                    // SetCustomProperties; the same pattern is used in SetRoomProperties.
                    PhotonNetwork.CurrentRoom.SetCustomProperties(hash);
                }
            }
            else
            {
                // Offline both sides are Player objects created locally. Their UserId values
                // become LocalPlayerID and RemotePlayerID, the IDs every offline turn comparison
                // uses.
                localGameData = new LocalGameData();
                LocalPlayer = new Player("Player 1");
                RemotePlayer = new Player("Player 2");
                LocalPlayerID = LocalPlayer.UserId;
                RemotePlayerID = RemotePlayer.UserId;
                LocalPlayerStriker = Striker1;
                RemotePlayerStriker = Striker2;
                LocalPlayerPuckType = CarromUtility.E_Piece.WhitePuck;
                // Player 1 takes the first shot offline. StartGame reaches OnPlayer1Turn again
                // through RPC_UpdateCurrentPlayerTurn.
                OnPlayer1Turn();
            }

            // The UI, end screen and timer are initialised after players and strikers are
            // assigned, so each sees the final setup.
            CarromUI.Instance.Init();
            EndGameUI.Instance.Init();
            CarromTimer.Instance.Init();
            TimeCompleted = false;
        }

        /// <summary>
        /// Offline switch to Player 1. In PlayLocal only Player 1's handler object stays active. In
        /// every offline mode the shown striker is made a trigger, so it collides with nothing
        /// until it is shot. The colour becomes WhitePuck, and the handler fades run Player 1's
        /// from 0.25 to 1 and Player 2's from 1 to 0.25.
        /// </summary>
        public void OnPlayer1Turn()
        {
            if(SelectedGameMode == EGameType.PlayLocal)
            {
                Player1StrikerHandler.gameObject.SetActive(true);
                Player2StrikerHandler.gameObject.SetActive(false);
            }
            LocalPlayerStriker.GetComponent<Striker>()._Collider.isTrigger = true;
            CurrentPlayerTurn = LocalPlayer.UserId;
            LocalPlayerStriker.SetActive(true);
            RemotePlayerStriker.SetActive(false);
            Player1StrikerHandler.PlayerStrikerY = -StrikerY;
            Player1StrikerHandler.PlayerStriker = LocalPlayerStriker;
            LocalPlayerPuckType = CarromUtility.E_Piece.WhitePuck;
            StartCoroutine(Player1StrikerHandler.Fade(0.25f, 1f));
            StartCoroutine(Player2StrikerHandler.Fade(1f, 0.25f));
        }

        /// <summary>
        /// Mirror of OnPlayer1Turn for Player 2. It switches the "local" colour to BlackPuck, so
        /// every count and return helper then works on black pieces. It does not touch
        /// PlayerStrikerY or the PlayerStriker of either handler.
        /// </summary>
        public void OnPlayer2Turn()
        {
            if(SelectedGameMode == EGameType.PlayLocal)
            {
                Player1StrikerHandler.gameObject.SetActive(false);
                Player2StrikerHandler.gameObject.SetActive(true);
            }
            RemotePlayerStriker.GetComponent<Striker>()._Collider.isTrigger = true;
            CurrentPlayerTurn = RemotePlayer.UserId;
            LocalPlayerStriker.SetActive(false);
            RemotePlayerStriker.SetActive(true);
            LocalPlayerPuckType = CarromUtility.E_Piece.BlackPuck;
            StartCoroutine(Player1StrikerHandler.Fade(1f, 0.25f));
            StartCoroutine(Player2StrikerHandler.Fade(0.25f, 1f));
        }
        #endregion

        /// <summary>
        /// Moves CarromCamera's Euler angles in a straight line from Start to End over LerpTime
        /// seconds, one step per frame. It then snaps to End so the last frame lands exactly. Each
        /// axis is interpolated on its own, so z going from 0 to 180 passes through 90 halfway.
        /// </summary>
        private IEnumerator IE_LerpCamera(Vector3 Start, Vector3 End, float LerpTime)
        {
            float ElapsedTime = 0f;
            while (ElapsedTime <= LerpTime)
            {
                CarromCamera.transform.eulerAngles = Vector3.Lerp(Start, End, ElapsedTime / LerpTime);
                ElapsedTime += Time.deltaTime;
                yield return null;
            }

            CarromCamera.transform.eulerAngles = End;
        }

        /// <summary>
        /// Required by IPunInstantiateMagicCallback; it has no effect here.
        /// </summary>
        public void OnPhotonInstantiate(PhotonMessageInfo info)
        {
        }

        /// <summary>
        /// Online setup. Without a connection or a room it goes to the disconnect handling and
        /// assigns nothing. Otherwise it splits the room's players into local and remote by UserId,
        /// then gives the master the default view, Striker1 and white. The other client gets a view
        /// turned 180 degrees, Striker2 and black.
        /// </summary>
        private void GetPlayersData()
        {
            if (!PhotonNetwork.IsConnected)
            {
                HandlePlayerNotConnectedToServers();
                
                return;
            }

            if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.Players == null)
            {
                HandlePlayerNotConnectedToServers();
                return;
            }


            // If the room ever held more than two players, the last non-local one visited would
            // become RemotePlayer.
            foreach (KeyValuePair<int, Player> player in PhotonNetwork.CurrentRoom.Players)
            {
                // Every room player must have a non-null UserId, since Equals is called on it.
                if (!player.Value.UserId.Equals(PhotonNetwork.LocalPlayer.UserId))
                {
                    RemotePlayerID = player.Value.UserId;
                    RemotePlayer = player.Value;
                }
                else
                {
                    LocalPlayerID = player.Value.UserId;
                    LocalPlayer = player.Value;
                }
            }

            if (PhotonNetwork.IsMasterClient)
            {
                // Every camera tagged MainCamera is reset to zero rotation, so the master sees the
                // board unrotated with its own baseline at -StrikerY.
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.CompareTag("MainCamera"))
                    {
                        cam.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                    }
                }

                CarromCamera.transform.eulerAngles = new Vector3(0f, 0f, 0f);
                Player1StrikerHandler.PlayerStrikerY = -StrikerY;
                LocalPlayerStriker = Striker1;
                RemotePlayerStriker = Striker2;
                // The master shoots first, so only the master's own striker is shown at this
                // point.
                RemotePlayerStriker.SetActive(false);
                LocalPlayerStriker.SetActive(true);
                LocalPlayerPuckType = CarromUtility.E_Piece.WhitePuck;
            }
            else
            {
                // The non-master turns every MainCamera-tagged camera 180 degrees about z. Its own
                // striker at +StrikerY then appears at the bottom of its screen.
                foreach (Camera cam in FindObjectsOfType<Camera>())
                {
                    if (cam.CompareTag("MainCamera"))
                    {
                        cam.transform.eulerAngles =
                            new Vector3(0f, 0f, 180f);
                    }
                }

                CarromCamera.transform.eulerAngles = new Vector3(0f, 0f, 180f);
                Player1StrikerHandler.PlayerStrikerY = StrikerY;
                // Takes network ownership of Striker2, so this client's moves of its striker are
                // the ones synced.
                Striker2.GetComponent<PhotonView>().RequestOwnership();
                LocalPlayerStriker = Striker2;
                RemotePlayerStriker = Striker1;
                // The non-master hides its own striker and shows the master's, because the first
                // shot is the master's.
                LocalPlayerStriker.SetActive(false);
                RemotePlayerStriker.SetActive(true);
                LocalPlayerPuckType = CarromUtility.E_Piece.BlackPuck;
            }

            // The shared handler always drives this client's own striker, Striker1 or Striker2.
            Player1StrikerHandler.PlayerStriker = LocalPlayerStriker;
        }
        
        /// <summary>
        /// Unpauses the timer and sets up the first turn. Online, only the master publishes itself
        /// as shooter, both as a room property and by RPC to all, with TurnAgain false. The other
        /// client only dims its handler and waits for that RPC. Offline, the RPC method is called
        /// directly for Player 1.
        /// </summary>
        public void StartGame()
        {
            CarromUI.Instance.StartGame();
            CarromTimer.Instance.Pause(false);
            if (PlayingOnline)
            {
                if (PhotonNetwork.IsMasterClient)
                {
                    SetRoomProperties(CarromUtility.CURRENT_PLAYER_TURN, PhotonNetwork.LocalPlayer.UserId);
                    photonView.RPC("RPC_UpdateCurrentPlayerTurn", RpcTarget.All,
                        PhotonNetwork.LocalPlayer.UserId, false);
                }
                else
                {
                    StartCoroutine(Player1StrikerHandler.Fade(1f, 0.25f));
                }
            }
            else
            {
                RPC_UpdateCurrentPlayerTurn(LocalPlayerID, false);
            }
        }
        /// <summary>
        /// Runs the side effects of the state SetGameState just stored. It runs only on each state
        /// change and is not polled. Online, WaitingForTurn shows the opponent's shot and
        /// PlayerTurn readies the local striker with vibration and sound. GameCompleted marks the
        /// room finished and shows the result. Offline, only PlayerTurn and GameCompleted do
        /// anything; OnPlayerTurn works out which side is shooting.
        /// </summary>
        private void GameFlow()
        {
            if (PlayingOnline)
            {
                switch (GameState)
                {
                    case E_GameState.WaitingForPlayers:
                        break;
                    case E_GameState.WaitingForTurn:
                        CarromUI.Instance.OnRemotePlayerTurn();
                        OnRemotePlayerTurn();
                        OnTurnUpdated();
                        break;
                    case E_GameState.PlayerTurn:
                        CarromUI.Instance.OnLocalPlayerTurn();
                        OnPlayerTurn();
                        LocalPlayerStriker.GetComponent<Striker>().OnBeginTurn();
                        StartCoroutine(Player1StrikerHandler.Fade(0.25f, 1f));
                        OnTurnUpdated();
                        VibrateDevice();
                        SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.PlayerTurn);
                        break;
                    case E_GameState.WaitAfterTurn:
                        break;
                    case E_GameState.GameCompleted:
                        // RPC_GameCompleted runs on every client, so each client writes
                        // GAME_FINISHED = true to the room.
                        Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
                        hash[CarromUtility.GAME_FINISHED] = true;
                        PhotonNetwork.CurrentRoom.SetCustomProperties(hash);
                        UIManager.Instance.OpenMainMenu();
                        EndGameUI.Instance.OnGameCompleted(WinnerPlayerID);
                        SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.GameCompleted);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (GameState)
                {
                    case E_GameState.WaitingForPlayers:
                        break;
                    case E_GameState.WaitingForTurn:
                        break;
                    case E_GameState.PlayerTurn:
                        OnPlayerTurn();
                        break;
                    case E_GameState.WaitAfterTurn:
                        break;
                    case E_GameState.GameCompleted:
                        EndGameUI.Instance.OnGameCompleted(WinnerPlayerID);
                        SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.GameCompleted);
                        break;
                }
            }
        }

        /// <summary>
        /// The "vibrate" PlayerPrefs key defaults to 1, so vibration is on unless another value has
        /// been stored.
        /// </summary>
        public void VibrateDevice()
        {
            if (PlayerPrefs.GetInt("vibrate", 1) == 1)
            {
                Handheld.Vibrate();
            }
        }

        /// <summary>
        /// The only path into GameFlow. Once GameCompleted is stored, every later call returns at
        /// once, so turn RPCs that arrive after the end cannot reopen play. Setting the current
        /// state again still re-runs GameFlow and its side effects.
        /// </summary>
        public void SetGameState(E_GameState gameState)
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            GameState = gameState;
            GameFlow();
        }

        /// <summary>
        /// Acts only while this client is waiting: it makes the opponent's striker solid here as
        /// well, so on this client it collides with pucks once it is shot.
        /// </summary>
        public void OnStrikerShot()
        {
            if (GameState == E_GameState.WaitingForTurn)
            {
                RemotePlayerStriker.GetComponent<Collider>().isTrigger = false;
            }
        }

        /// <summary>
        /// Judges the shot that just ended. Online only the shooter's client runs it; offline it
        /// always runs. The colour counts are taken before RPC_LerpPocketedPucks removes this
        /// shot's pieces from PucksOnBoard. So LocalOnBoard still includes them, and LocalPocketed
        /// == LocalOnBoard means the shooter's last pucks all fell now (0 == 0 also matches).
        /// Offline "local" is the shooter's colour, so wins are mapped back to a player through
        /// CurrentPlayerTurn.
        /// </summary>
        public void OnTurnCompleted()
        {
            // Initial value only; the block before UpdateTurn recomputes TurnAgain from the counts
            // in every path that reaches it.
            bool TurnAgain = true;
            //CALLED BY LOCAL PLAYER
            if ((PlayingOnline && CurrentPlayerTurn == LocalPlayerID) || (!PlayingOnline))
            {
                int LocalPocketed = LocalPucksPocketedThisTurn();
                int RemotePocketed = RemotePucksPocketedThisTurn();
                int LocalOnBoard = LocalPucksOnBoard();
                int RemoteOnBoard = RemotePucksOnBoard();
                bool QueenPocketed = WasQueenPocketed();
                bool StrikerPocketed = WasStrikerPocketed();
                bool QueenOnBoard = QueenExistsOnBoard();
                // The shooter finished their colour while the queen is already off the board and a
                // cover is pending: the shooter wins. Example offline with Player 2 shooting:
                // black pocketed 2 of 2 on board → RemotePlayerWon, which is Player 2.
                if (LocalPocketed == LocalOnBoard && !QueenOnBoard && NeedCover)
                {
                    if (PlayingOnline)
                    {
                        LocalPlayerWon();
                    }
                    else
                    {
                        if (CurrentPlayerTurn.Equals(LocalPlayerID))
                        {
                            LocalPlayerWon();
                        }
                        else
                        {
                            RemotePlayerWon();
                        }
                    }
                }
                else if (LocalPocketed == LocalOnBoard && QueenOnBoard)
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                            CarromUtility.InvalidCoverTurnMessage);
                    }
                    else
                    {
                        RPC_ShowFaderMessage(CarromUtility.InvalidCoverTurnMessage);
                    }

                    LerpLocalPuckToCenter();
                    LerpLocalPuckToCenter();
                    UpdateTurn(false);
                }
                else if (RemotePocketed == RemoteOnBoard && !QueenOnBoard && !NeedCover)
                {
                    if (PlayingOnline)
                    {
                        RemotePlayerWon();
                    }
                    else
                    {
                        if (CurrentPlayerTurn.Equals(LocalPlayerID))
                        {
                            RemotePlayerWon();
                        }
                        else
                        {
                            LocalPlayerWon();
                        }
                    }
                }
                else if (RemotePocketed == RemoteOnBoard && QueenOnBoard)
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                            CarromUtility.InvalidCoverTurnMessage);
                    }
                    else
                    {
                        RPC_ShowFaderMessage(CarromUtility.InvalidCoverTurnMessage);
                    }

                    LerpLocalPuckToCenter();
                    LerpRemotePuckToCenter();
                    UpdateTurn(false);
                }
                else
                {
                    // The queen fell on this shooter's previous shot. This shot covers it only by
                    // pocketing an own puck without pocketing the striker. NeedCover is cleared at
                    // the end of this branch whatever happened.
                    if (NeedCover)
                    {
                        // Also true when the opponent has no pucks on the board and none fell (0
                        // == 0).
                        if (RemotePocketed == RemoteOnBoard)
                        {
                            // The shooter finished their own colour with no striker foul: the
                            // queen is credited and the shooter wins, returning before any turn
                            // update.
                            if (LocalPocketed == LocalOnBoard && !StrikerPocketed)
                            {
                                ValidQueenPocketed();
                                LocalPlayerWon();
                                return;
                            }
                            else
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.InvalidCoverTurnMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.InvalidCoverTurnMessage);
                                }

                                // Failed finish: one opponent puck, one own puck and the queen go
                                // back to the board.
                                LerpRemotePuckToCenter();
                                LerpLocalPuckToCenter();
                                LerpQueenToCentre();
                            }
                        }
                        else if (LocalPocketed > 0 && !StrikerPocketed)
                        {
                            ValidQueenPocketed();
                            TurnAgain = true;
                        }
                        else if (LocalPocketed == 0 || StrikerPocketed)
                        {
                            if (PlayingOnline)
                            {
                                photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                    CarromUtility.QueenNotPocketedMessage);
                            }
                            else
                            {
                                RPC_ShowFaderMessage(CarromUtility.QueenNotPocketedMessage);
                            }

                            // Cover failed, either no own puck or the striker was pocketed: the
                            // queen goes back to the centre area and stays unowned.
                            LerpQueenToCentre();
                        }
                        else if (LocalPocketed > 0)
                        {
                            if (PlayingOnline)
                            {
                                photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                    CarromUtility.QueenPocketedMessage);
                            }
                            else
                            {
                                RPC_ShowFaderMessage(CarromUtility.QueenPocketedMessage);
                            }

                            ValidQueenPocketed();
                        }

                        NeedCover = false;
                    }
                    else if (QueenPocketed)
                    {
                        // RemotePocketed > 0 excludes the 0 == 0 case. The queen fell together
                        // with the opponent's last pucks, which is a win only if the shooter also
                        // finished their own colour without the striker.
                        if (RemotePocketed > 0 && RemotePocketed == RemoteOnBoard)
                        {
                            if (LocalPocketed == LocalOnBoard && !StrikerPocketed)
                            {
                                ValidQueenPocketed();
                                LocalPlayerWon();
                                return;
                            }
                            else
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.FoulMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.FoulMessage);
                                }

                                TurnAgain = false;
                                LerpQueenToCentre();
                                NeedCover = false;
                            }
                        }
                        else if (LocalOnBoard == MaxPlayerPucks)
                        {
                            if (LocalPocketed == 0)
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.QueenWithoutPucksMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.QueenWithoutPucksMessage);
                                }

                                LerpQueenToCentre();
                                TurnAgain = false;
                            }
                            else if (StrikerPocketed)
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.FoulMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.FoulMessage);
                                }

                                TurnAgain = false;
                                LerpQueenToCentre();
                                NeedCover = false;
                            }
                            else if (LocalPocketed > 1)
                            {
                                ValidQueenPocketed();
                                NeedCover = false;
                            }
                            else if (LocalPocketed == 1)
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.PocketCoverMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.PocketCoverMessage);
                                }

                                NeedCover = true;
                                TurnAgain = true;
                            }
                            else if (!StrikerPocketed)
                            {
                                ValidQueenPocketed();
                                TurnAgain = true;
                                NeedCover = false;
                            }
                        }
                        else if (LocalOnBoard < MaxPlayerPucks)
                        {
                            if (LocalPocketed == 0 && !StrikerPocketed)
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.PocketCoverMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.PocketCoverMessage);
                                }

                                NeedCover = true;
                                TurnAgain = true;
                            }
                            else if (StrikerPocketed)
                            {
                                if (PlayingOnline)
                                {
                                    photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                        CarromUtility.FoulMessage);
                                }
                                else
                                {
                                    RPC_ShowFaderMessage(CarromUtility.FoulMessage);
                                }

                                LerpQueenToCentre();
                                NeedCover = false;
                                TurnAgain = false;
                            }
                            else
                            {
                                ValidQueenPocketed();
                                TurnAgain = true;
                            }
                        }
                        else if (!StrikerPocketed)
                        {
                            //Normal
                            if (PlayingOnline)
                            {
                                photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                    CarromUtility.PocketCoverMessage);
                            }
                            else
                            {
                                RPC_ShowFaderMessage(CarromUtility.PocketCoverMessage);
                            }

                            NeedCover = true;
                            TurnAgain = true;
                        }
                    }
                    else if (RemotePocketed > 0)
                    {
                        /* THIS IS THE STAGE WHEN REMOTE PLAYER HAS POCKETED PUCKS*/
                        if (LocalPocketed == 0)
                        {
                            if (RemotePocketed == RemoteOnBoard)
                            {
                                if (!QueenOnBoard)
                                {
                                    if (PlayingOnline)
                                    {
                                        RemotePlayerWon();
                                    }
                                    else
                                    {
                                        if (CurrentPlayerTurn.Equals(LocalPlayerID))
                                        {
                                            RemotePlayerWon();
                                        }
                                        else
                                        {
                                            LocalPlayerWon();
                                        }
                                    }

                                    return;
                                }
                                else
                                {
                                    /*CENTER THE REMOTE PUCK AGAIN AND THIS TURN HAS NO OWNER*/
                                    if (PlayingOnline)
                                    {
                                        photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                            CarromUtility.FoulMessage);
                                    }
                                    else
                                    {
                                        RPC_ShowFaderMessage(CarromUtility.FoulMessage);
                                    }

                                    LerpRemotePuckToCenter();
                                    LerpLocalPuckToCenter();
                                }
                            }

                            TurnAgain = false;
                        }
                        else
                        {
                            TurnAgain = true;
                        }

                        // A striker in the pocket costs the shooter one own puck and the turn.
                        if (StrikerPocketed)
                        {
                            /*Whosoever it was, we assume it was the Local Player (Or the player whose turn it is)*/
                            LerpLocalPuckToCenter();
                            TurnAgain = false;
                        }
                    }
                    else if (LocalPocketed > 0)
                    {
                        /*THIS IS THE STAGE WHEN LOCAL PLAYER HAS POCKETED PUCKS*/
                        if (LocalPocketed == LocalOnBoard && QueenOnBoard)
                        {
                            if (PlayingOnline)
                            {
                                photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All,
                                    CarromUtility.FoulMessage);
                            }
                            else
                            {
                                RPC_ShowFaderMessage(CarromUtility.FoulMessage);
                            }

                            LerpLocalPuckToCenter();
                            LerpLocalPuckToCenter();
                        }
                        else if (LocalOnBoard == LocalPocketed && !StrikerPocketed && !QueenOnBoard)
                        {
                            if (PlayingOnline)
                            {
                                LocalPlayerWon();
                            }
                            else
                            {
                                if (CurrentPlayerTurn.Equals(LocalPlayerID))
                                {
                                    LocalPlayerWon();
                                }
                                else
                                {
                                    RemotePlayerWon();
                                }
                            }

                            return;
                        }

                        TurnAgain = true;
                    }

                    // Striker penalty applied after the branch decisions. One own puck comes back,
                    // a second one if this shot pocketed own pucks, and the queen goes back if it
                    // fell this shot.
                    if (StrikerPocketed)
                    {
                        LerpLocalPuckToCenter();
                        if (LocalPocketed > 0)
                        {
                            LerpLocalPuckToCenter();
                        }

                        if (QueenPocketed)
                        {
                            LerpQueenToCentre();
                        }

                        if (!QueenPocketed && NeedCover)
                        {
                            LerpQueenToCentre();
                        }

                        TurnAgain = false;
                    }

                    // Settles on every client whatever is still in this shot's list; pucks
                    // returned above have already been taken out of it.
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_LerpPocketedPucks", RpcTarget.All);
                    }
                    else
                    {
                        RPC_LerpPocketedPucks();
                    }

                    // The final turn decision, overriding earlier values. The striker ends the
                    // turn. With no own puck, the shooter continues only if the queen fell and
                    // they already had finished pucks. With own pucks, they continue unless those
                    // were their last while the queen is on the board.
                    if (StrikerPocketed)
                    {
                        TurnAgain = false;
                    }
                    else if (LocalPocketed == 0)
                    {
                        if (QueenPocketed && LocalOnBoard != MaxPlayerPucks)
                        {
                            TurnAgain = true;
                        }
                        else
                        {
                            TurnAgain = false;
                        }
                    }
                    else if (LocalPocketed > 0)
                    {
                        if (LocalPocketed == LocalOnBoard && QueenOnBoard)
                        {
                            TurnAgain = false;
                        }
                        else
                        {
                            TurnAgain = true;
                        }
                    }

                    UpdateTurn(TurnAgain);
                }
            }
        }

        /// <summary>
        /// Strikers have no special handling here; a queen entry is matched by its PuckType alone.
        /// </summary>
        private bool WasQueenPocketed()
        {
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.PuckType == CarromUtility.E_Piece.Queen)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any entry has PuckType Striker. OnStrikerPocketed adds these entries, and
        /// RPC_LerpPocketedPucks removes them.
        /// </summary>
        private bool WasStrikerPocketed()
        {
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.PuckType == CarromUtility.E_Piece.Striker)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Passes or keeps the turn. If the timer reports completion, TimeCompleted is set or
        /// GameEndConditionsMet holds, a delayed winner check starts and the turn does not change.
        /// Online, only the shooter's client publishes the next shooter. Offline TurnAgain keeps
        /// the side and false flips it, e.g. Player 1 with false → Player 2.
        /// </summary>
        public void UpdateTurn(bool TurnAgain)
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            if (CarromTimer.Instance.CheckGameCompleted() || TimeCompleted || GameEndConditionsMet())
            {
                StartCoroutine(IE_CheckForWinningPlayer());
                return;
            }

            if (PlayingOnline)
            {
                // The waiting client does nothing here; the shooter's client is the one that
                // publishes the turn for both.
                if (CurrentPlayerTurn.Equals(PhotonNetwork.LocalPlayer.UserId))
                {
                    if (TurnAgain)
                    {
                        SetRoomProperties(CarromUtility.CURRENT_PLAYER_TURN, PhotonNetwork.LocalPlayer.UserId);
                        photonView.RPC("RPC_UpdateCurrentPlayerTurn", RpcTarget.All,
                            PhotonNetwork.LocalPlayer.UserId, TurnAgain);
                    }
                    else
                    {
                        SetRoomProperties(CarromUtility.CURRENT_PLAYER_TURN, RemotePlayerID);
                        photonView.RPC("RPC_UpdateCurrentPlayerTurn", RpcTarget.All, RemotePlayerID,
                            TurnAgain);
                    }
                }
            }
            else
            {
                if (TurnAgain)
                {
                    if (CurrentPlayerTurn.Equals(LocalPlayer.UserId))
                    {
                        RPC_UpdateCurrentPlayerTurn(LocalPlayer.UserId, TurnAgain);
                    }
                    else
                    {
                        RPC_UpdateCurrentPlayerTurn(RemotePlayer.UserId, TurnAgain);
                    }
                }
                else
                {
                    if (CurrentPlayerTurn.Equals(LocalPlayer.UserId))
                    {
                        RPC_UpdateCurrentPlayerTurn(RemotePlayer.UserId, TurnAgain);
                    }
                    else
                    {
                        RPC_UpdateCurrentPlayerTurn(LocalPlayer.UserId, TurnAgain);
                    }
                }
            }
        }

        /// <summary>
        /// Lets the waiting client claim the turn for itself; OnTurnSkipped uses it when the
        /// opponent's turn is skipped. It runs the same timer and end-condition check as
        /// UpdateTurn, without the TimeCompleted flag.
        /// </summary>
        public void RemoteUpdateTurn()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            if (CarromTimer.Instance.CheckGameCompleted() || GameEndConditionsMet())
            {
                StartCoroutine(IE_CheckForWinningPlayer());
                return;
            }

            SetRoomProperties(CarromUtility.CURRENT_PLAYER_TURN, PhotonNetwork.LocalPlayer.UserId);
            photonView.RPC("RPC_UpdateCurrentPlayerTurn", RpcTarget.All,
                PhotonNetwork.LocalPlayer.UserId, false);
        }

        /// <summary>
        /// Prepares this client for a shot. Online it runs only on the shooter's client, through
        /// GameFlow. It shows the local striker, has it check for overlapping pucks at its reset
        /// spot, and highlights the shooter's colour plus the queen. Offline it picks the striker
        /// from CurrentPlayerTurn, and in PlayBots hands Player 2's turn to CarromBot.
        /// </summary>
        private void OnPlayerTurn()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            if (PlayingOnline)
            {
                // ResetStrikers runs first, so the overlap check below sees the striker at its
                // baseline position.
                ResetStrikers();
                LocalPlayerStriker.SetActive(true);
                RemotePlayerStriker.SetActive(false);

                LocalPlayerStriker.GetComponent<Collider>().isTrigger = true;
                LocalPlayerStriker.GetComponent<Striker>().CheckOverLappingPucks();

                foreach (Pucks puck in PucksOnBoard)
                {
                    if ((puck.PuckType == LocalPlayerPuckType) || (puck.PuckType == CarromUtility.E_Piece.Queen))
                    {
                        puck.ShowHighlight();
                    }
                    else
                    {
                        puck.StopHighlight();
                    }
                }

                CarromTimer.Instance.Pause(false);
            }
            else
            {
                ResetStrikers();
                if (CurrentPlayerTurn.Equals(LocalPlayerID))
                {
                    LocalPlayerStriker.SetActive(true);
                    RemotePlayerStriker.SetActive(false);
                    LocalPlayerStriker.GetComponent<Striker>().OnBeginTurn();
                    LocalPlayerStriker.GetComponent<Collider>().isTrigger = true;
                    LocalPlayerStriker.GetComponent<Striker>().StrikerClicked = false;
                    CarromUI.Instance.OnLocalPlayerTurn();
                }
                else
                {
                    if (SelectedGameMode == EGameType.PlayBots)
                    {
                        // Offline GameFlow does nothing for WaitingForTurn, so this only records
                        // the state before the bot is started with the black colour and Player 2's
                        // striker.
                        SetGameState(E_GameState.WaitingForTurn);
                        CarromBot.OnBotTurn(CarromUtility.E_Piece.BlackPuck,
                            RemotePlayerStriker.GetComponent<Striker>());
                    }

                    LocalPlayerStriker.SetActive(false);
                    RemotePlayerStriker.SetActive(true);
                    RemotePlayerStriker.GetComponent<Striker>().OnBeginTurn();
                    RemotePlayerStriker.GetComponent<Collider>().isTrigger = true;
                    RemotePlayerStriker.GetComponent<Striker>().StrikerClicked = false;
                    CarromUI.Instance.OnRemotePlayerTurn();
                }
                //Find Matching Puck
                foreach (Pucks puck in PucksOnBoard)
                {
                    if ((puck.PuckType == LocalPlayerPuckType) || (puck.PuckType == CarromUtility.E_Piece.Queen))
                    {
                        puck.ShowHighlight();
                    }
                    else
                    {
                        puck.StopHighlight();
                    }
                }

                CarromTimer.Instance.Pause(false);
            }
        }
        /// <summary>
        /// Online view while the opponent shoots. Their striker is shown with its turn highlight
        /// and stays a trigger until OnStrikerShot. Every piece that is neither the local colour
        /// nor a striker is highlighted, the queen included.
        /// </summary>
        private void OnRemotePlayerTurn()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            ResetStrikers();
            LocalPlayerStriker.SetActive(false);
            RemotePlayerStriker.SetActive(true);
            RemotePlayerStriker.GetComponent<Striker>().TurnHighlights.SetActive(true);
            RemotePlayerStriker.GetComponent<Collider>().isTrigger = true;
            //Find Matching Puck
            foreach (Pucks puck in PucksOnBoard)
            {
                if ((puck.PuckType != LocalPlayerPuckType) && (puck.PuckType != CarromUtility.E_Piece.Striker))
                {
                    puck.ShowHighlight();
                }
                else
                {
                    puck.StopHighlight();
                }
            }

            CarromTimer.Instance.Pause(false);
        }

        /// <summary>
        /// Hides both power UIs, makes both strikers triggers and puts them on their baselines.
        /// Online the white player's striker is at -StrikerY and black's at +StrikerY, the same on
        /// both clients. The non-master's turned camera shows its own baseline at the bottom.
        /// Offline Striker1 is always at -StrikerY.
        /// </summary>
        private void ResetStrikers()
        {
            LocalPlayerStriker.GetComponent<Striker>().TogglePowerUI(false);
            RemotePlayerStriker.GetComponent<Striker>().TogglePowerUI(false);
            LocalPlayerStriker.GetComponent<Striker>()._Collider.isTrigger = true;
            RemotePlayerStriker.GetComponent<Striker>()._Collider.isTrigger = true;
            if (PlayingOnline)
            {
                if (LocalPlayerPuckType.Equals(CarromUtility.E_Piece.WhitePuck))
                {
                    LocalPlayerStriker.transform.localPosition = new Vector2(0, -StrikerY);
                    RemotePlayerStriker.transform.localPosition = new Vector2(0, StrikerY);
                }
                else
                {
                    LocalPlayerStriker.transform.localPosition = new Vector2(0, StrikerY);
                    RemotePlayerStriker.transform.localPosition = new Vector2(0, -StrikerY);
                }
            }
            else
            {
                LocalPlayerStriker.transform.localPosition = new Vector3(0, -StrikerY);
                RemotePlayerStriker.transform.localPosition = new Vector3(0, StrikerY);
            }
        }

        /// <summary>
        /// Online the waiting client, not the one that skipped, claims the turn through
        /// RemoteUpdateTurn. It first returns the queen if the skipper owed a cover. The skipping
        /// client only dims and resets its handler. Offline the turn simply passes.
        /// </summary>
        public void OnTurnSkipped()
        {
            if (PlayingOnline)
            {
                if (!CurrentPlayerTurn.Equals(LocalPlayerID))
                {
                    if (NeedCover)
                    {
                        LerpQueenToCentre();
                    }

                    RemoteUpdateTurn();
                }
                else
                {
                    StartCoroutine(Player1StrikerHandler.Fade(1f, 0.25f));
                    Player1StrikerHandler.Reset();
                }
            }
            else
            {
                UpdateTurn(false);
            }
        }

        /// <summary>
        /// Credits the queen to the current shooter on every client and clears NeedCover. It runs
        /// on the judging client, whose CurrentPlayerTurn is the shooter's ID.
        /// </summary>
        private void ValidQueenPocketed()
        {
            VibrateDevice();
            if (PlayingOnline)
            {
                photonView.RPC("RPC_ShowFaderMessage", RpcTarget.All, CarromUtility.QueenPocketedMessage);
                photonView.RPC("RPC_SetQueenOwner", RpcTarget.All, CurrentPlayerTurn);
            }
            else
            {
                RPC_ShowFaderMessage(CarromUtility.QueenPocketedMessage);
                RPC_SetQueenOwner(CurrentPlayerTurn);
            }

            NeedCover = false;
        }

        /// <summary>
        /// Online, GameFlow calls this; RPC_UpdateCurrentPlayerTurn also calls OnNewTurn on every
        /// board puck itself.
        /// </summary>
        private void OnTurnUpdated()
        {
            foreach (Pucks puck in PucksOnBoard)
            {
                puck.OnNewTurn();
            }
        }

        /// <summary>
        /// True only after the queen has an owner and one colour has no pucks left on the board.
        /// Offline the counts are relative to the current shooter's colour. Example: owner set and
        /// 0 white on board → true; no owner → false even with a colour cleared.
        /// </summary>
        private bool GameEndConditionsMet()
        {
            if (QueenOwner == "")
            {
                return false;
            }

            if (LocalPucksOnBoard() == 0 || RemotePucksOnBoard() == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so this 2-second delay stretches if Time.timeScale
        /// drops.
        /// </summary>
        private IEnumerator IE_CheckForWinningPlayer()
        {
            yield return new WaitForSeconds(2f);
            CheckForWinnerPlayer();
        }

        /// <summary>
        /// Offline only; online it returns 0, since online scores come from room properties. One
        /// point per finished white piece, plus 3 when the queen owner is LocalPlayerID (Player 1).
        /// Example: 4 whites finished and the queen owned by Player 1 → 7.
        /// </summary>
        public int GetWhiteScore()
        {
            int Score = 0;
            if (!PlayingOnline)
            {
                foreach (var puck in FinishedPucks)
                {
                    if (puck.PuckType == CarromUtility.E_Piece.WhitePuck)
                    {
                        Score++;
                    }
                }

                if (!string.IsNullOrEmpty(QueenOwner) && QueenOwner.Equals(LocalPlayerID))
                {
                    Score += 3;
                }
            }

            return Score;
        }

        /// <summary>
        /// Offline black score: one per finished black piece, plus 3 when RemotePlayerID (Player 2)
        /// owns the queen. Returns 0 online.
        /// </summary>
        public int GetBlackScore()
        {
            int Score = 0;
            if (!PlayingOnline)
            {
                foreach (var puck in FinishedPucks)
                {
                    if (puck.PuckType == CarromUtility.E_Piece.BlackPuck)
                    {
                        Score++;
                    }
                }
            
                if (!string.IsNullOrEmpty(QueenOwner) && QueenOwner.Equals(RemotePlayerID))
                {
                    Score += 3;
                }
            }
            return Score;
        }

        /// <summary>
        /// Does nothing offline. Online it sets one key in the room's current property table and
        /// sends the whole table back through SetCustomProperties. The int and DateTime overloads
        /// work the same way.
        /// </summary>
        public void SetRoomProperties(string key, string val = "")
        {
            if (!PlayingOnline)
            {
                return;
            }

            Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
            hash[key] = val;
            PhotonNetwork.CurrentRoom.SetCustomProperties(hash);
        }

        public void SetRoomProperties(string key, int value)
        {
            if (!PlayingOnline)
            {
                return;
            }

            Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
            hash[key] = value;
            PhotonNetwork.CurrentRoom.SetCustomProperties(hash);
        }

        public void SetRoomProperties(string key, DateTime time)
        {
            if (!PlayingOnline)
            {
                return;
            }

            Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
            hash[key] = time;
            PhotonNetwork.CurrentRoom.SetCustomProperties(hash);
        }
        #region EventJunction

        /// <summary>
        /// Receives a pocketed object and its corner index (0–3). It replays the event on every
        /// client by the piece's Index, so all clients move the same piece. The object must carry a
        /// Pucks component.
        /// </summary>
        public void CornerHandler_Pocketed(GameObject Puck, int CornerIndex)
        {
            if (PlayingOnline)
            {
                photonView.RPC("RPC_OnPuckPocketed", RpcTarget.All, Puck.GetComponent<Pucks>().Index, CornerIndex);
            }
            else
            {
                RPC_OnPuckPocketed(Puck.GetComponent<Pucks>().Index, CornerIndex);
            }
        }
        #endregion

        /// <summary>
        /// Duplicate reports are ignored, so a piece that fires its pocket twice is counted once.
        /// </summary>
        public void OnPuckPocketed(Pucks puck)
        {
            if (!PucksPocketedThisTurn.Contains(puck))
            {
                PucksPocketedThisTurn.Add(puck);
            }
        }

        /// <summary>
        /// No duplicate check here; WasStrikerPocketed only needs one entry.
        /// </summary>
        public void OnStrikerPocketed(Pucks Striker)
        {
            PucksPocketedThisTurn.Add(Striker);
        }

        /// <summary>
        /// Counts board pieces of LocalPlayerPuckType. This shot's pockets are still included until
        /// RPC_LerpPocketedPucks runs.
        /// </summary>
        private int LocalPucksOnBoard()
        {
            int Count = 0;
            foreach (Pucks puck in PucksOnBoard)
            {
                if (puck.PuckType == LocalPlayerPuckType)
                {
                    Count++;
                }
            }
            return Count;
        }

        /// <summary>
        /// Counts board pieces that are not the local colour, not the queen and not a striker,
        /// which leaves the opponent's colour.
        /// </summary>
        private int RemotePucksOnBoard()
        {
            int Count = 0;
            foreach (Pucks puck in PucksOnBoard)
            {
                if ((puck.PuckType != LocalPlayerPuckType) && (puck.PuckType != CarromUtility.E_Piece.Queen) &&
                    (puck.PuckType != CarromUtility.E_Piece.Striker))
                {
                    Count++;
                }
            }
            return Count;
        }

        private bool QueenExistsOnBoard()
        {
            foreach (Pucks puck in PucksOnBoard)
            {
                if (puck.PuckType == CarromUtility.E_Piece.Queen)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The shooter's pieces pocketed this shot; with several entries for one colour each one
        /// counts.
        /// </summary>
        private int LocalPucksPocketedThisTurn()
        {
            int Count = 0;
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.PuckType == LocalPlayerPuckType)
                {
                    Count++;
                }
            }
            return Count;
        }

        /// <summary>
        /// Opponent-colour pieces pocketed this shot, using the same type filter as
        /// RemotePucksOnBoard.
        /// </summary>
        private int RemotePucksPocketedThisTurn()
        {
            int Count = 0;
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if ((puck.PuckType != LocalPlayerPuckType) && (puck.PuckType != CarromUtility.E_Piece.Queen) &&
                    (puck.PuckType != CarromUtility.E_Piece.Striker))
                {
                    Count++;
                }
            }
            return Count;
        }

        /// <summary>
        /// Sends Index 0 through RPC_LerpPuckToCenter on every client; that method only moves it if
        /// it is in this shot's pockets or among finished pieces.
        /// </summary>
        private void LerpQueenToCentre()
        {
            if (PlayingOnline)
            {
                photonView.RPC("RPC_LerpPuckToCenter", RpcTarget.All, 0);
            }
            else
            {
                RPC_LerpPuckToCenter(0);
            }
        }

        /// <summary>
        /// Returns one puck of the local colour: the first one pocketed this shot, otherwise a
        /// finished one; it does nothing if neither exists. The return right after Remove is
        /// needed, because changing a List inside foreach would throw on the next step. The list
        /// updates here repeat the ones LerpPuck makes on this client.
        /// </summary>
        private void LerpLocalPuckToCenter()
        {
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.PuckType == LocalPlayerPuckType)
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_LerpPuckToCenter", RpcTarget.All, puck.Index);
                    }
                    else
                    {
                        RPC_LerpPuckToCenter(puck.Index);
                    }

                    PucksPocketedThisTurn.Remove(puck);
                    if (!PucksOnBoard.Contains(puck))
                    {
                        PucksOnBoard.Add(puck);
                    }

                    return;
                }
            }

            foreach (Pucks puck in FinishedPucks)
            {
                if (puck.PuckType == LocalPlayerPuckType)
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_LerpPuckToCenter", RpcTarget.All, puck.Index);
                    }
                    else
                    {
                        RPC_LerpPuckToCenter(puck.Index);
                    }

                    FinishedPucks.Remove(puck);
                    if (!PucksOnBoard.Contains(puck))
                    {
                        PucksOnBoard.Add(puck);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Same as LerpLocalPuckToCenter for one opponent-colour puck, skipping the queen and
        /// strikers.
        /// </summary>
        private void LerpRemotePuckToCenter()
        {
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if ((puck.PuckType != LocalPlayerPuckType) && (puck.PuckType != CarromUtility.E_Piece.Queen) &&
                    (puck.PuckType != CarromUtility.E_Piece.Striker))
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_LerpPuckToCenter", RpcTarget.All, puck.Index);
                    }
                    else
                    {
                        RPC_LerpPuckToCenter(puck.Index);
                    }

                    PucksPocketedThisTurn.Remove(puck);
                    if (!PucksOnBoard.Contains(puck))
                    {
                        PucksOnBoard.Add(puck);
                    }

                    return;
                }
            }

            foreach (Pucks puck in FinishedPucks)
            {
                if ((puck.PuckType != LocalPlayerPuckType) && (puck.PuckType != CarromUtility.E_Piece.Queen) &&
                    (puck.PuckType != CarromUtility.E_Piece.Striker))
                {
                    if (PlayingOnline)
                    {
                        photonView.RPC("RPC_LerpPuckToCenter", RpcTarget.All, puck.Index);
                    }
                    else
                    {
                        RPC_LerpPuckToCenter(puck.Index);
                    }

                    FinishedPucks.Remove(puck);
                    if (!PucksOnBoard.Contains(puck))
                    {
                        PucksOnBoard.Add(puck);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Puts a returned piece back into play. It plays the centre effect for its type, places it
        /// at SpawnPoint with z = 0, resets it and reactivates it. It then moves it from the
        /// finished and pocketed lists into PucksOnBoard and refreshes the score.
        /// </summary>
        private void LerpPuck(Pucks puck, Vector2 SpawnPoint)
        {
            PucksLerp.Instance.LerpPuckToCenter(puck.PuckType);
            puck.transform.localPosition = new Vector3(SpawnPoint.x, SpawnPoint.y, 0f);
            puck.ResetPuckToCenter();
            puck.gameObject.SetActive(true);
            if (!PucksOnBoard.Contains(puck))
            {
                PucksOnBoard.Add(puck);
            }

            FinishedPucks.Remove(puck);
            PucksPocketedThisTurn.Remove(puck);
            CarromUI.Instance.UpdateScore();
        }
        #region OnFocusedData

        /// <summary>
        /// Asks the other clients for their lists; the reply arrives through RPC_OnRecievePuckData.
        /// </summary>
        public void RequestPuckData()
        {
            photonView.RPC("RPC_OnRequestPuckData", RpcTarget.Others);
        }

        /// <summary>
        /// Encodes each list as Index values, each followed by a colon, e.g. pieces 3 and 7 →
        /// "3:7:"; an empty list gives "". The three strings go to the other clients only.
        /// </summary>
        private void SendPuckData()
        {
            string BoardString = "";
            string FinishedString = "";
            string PocketedString = "";
            foreach (var puck in PucksOnBoard)
            {
                BoardString += puck.Index + ":";
            }

            foreach (var puck in FinishedPucks)
            {
                FinishedString += puck.Index + ":";
            }

            foreach (var puck in PucksPocketedThisTurn)
            {
                PocketedString += puck.Index + ":";
            }

            photonView.RPC("RPC_OnRecievePuckData", RpcTarget.Others, BoardString, FinishedString, PocketedString);
        }
        #endregion
        #region TimerHandler
        /// <summary>
        /// Pauses the timer and sets TimeCompleted. The match is then settled at the next
        /// UpdateTurn, not here. A waiting player gets a persistent message, and the shooter a
        /// fading one.
        /// </summary>
        public void OnTimeLimitCompleted()
        {
            CarromTimer.Instance.Pause(true);
            Debug.LogError("TIME LIMIT COMPLETED");
            TimeCompleted = true;
            if (GameState == E_GameState.WaitingForTurn)
            {
                CarromUtility.Instance.ShowPersistentMessage(CarromUtility.TimeCompletedWaitingMessage);
            }
            else if (GameState == E_GameState.PlayerTurn)
            {
                CarromUtility.Instance.ShowFaderMessage(CarromUtility.TimeCompletedLastTurnMessage);
            }
        }
        #endregion
        /// <summary>
        /// Online scores come from room properties, cast with (int), so both keys must hold ints
        /// (Init seeds them). Offline they come from GetWhiteScore and GetBlackScore. The higher
        /// score wins: online the colour is mapped to a player through LocalPlayerPuckType, offline
        /// white is Player 1. Equal scores go to the queen owner, or a tie. Example: 5–5 with the
        /// queen owned by RemotePlayerID → RemotePlayerWon.
        /// </summary>
        private void CheckForWinnerPlayer()
        {
            print("Checking for winner player");

            int WhiteScore = 0;
            int BlackScore = 0;
            string _QueenOwner = "";
            if (PlayingOnline)
            {
                Hashtable hash = PhotonNetwork.CurrentRoom.CustomProperties;
                WhiteScore = (int)hash[CarromUtility.WHITE_SCORE];
                BlackScore = (int)hash[CarromUtility.BLACK_SCORE];
                _QueenOwner = hash[CarromUtility.QUEEN_OWNER].ToString();
            }
            else
            {
                WhiteScore = GetWhiteScore();
                BlackScore = GetBlackScore();
                _QueenOwner = localGameData.QueenOwner;
            }

            if (WhiteScore > BlackScore)
            {
                if (PlayingOnline)
                {
                    if (LocalPlayerPuckType.Equals(CarromUtility.E_Piece.WhitePuck))
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        LocalPlayerWon();
                    }
                    else
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        RemotePlayerWon();
                    }
                }
                else
                {
                    LocalPlayerWon();
                }
            }
            else if (BlackScore > WhiteScore)
            {
                if (PlayingOnline)
                {
                    if (LocalPlayerPuckType.Equals(CarromUtility.E_Piece.WhitePuck))
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        RemotePlayerWon();
                    }
                    else
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        LocalPlayerWon();
                    }
                }
                else
                {
                    RemotePlayerWon();
                }
            }
            else if (BlackScore == WhiteScore)
            {
                if (string.IsNullOrEmpty(_QueenOwner))
                {
                    GameTied();
                }
                else
                {
                    if (_QueenOwner.Equals(LocalPlayerID))
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        LocalPlayerWon();
                    }
                    else
                    {
                        Debug.LogError("Game Completed Check for winner player");
                        RemotePlayerWon();
                    }
                }
            }
        }

        /// <summary>
        /// Declares LocalPlayerID the winner on all clients. The GameCompleted guard makes repeated
        /// end checks harmless. Offline the winner is Player 1.
        /// </summary>
        private void LocalPlayerWon()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            WinnerPlayerID = LocalPlayerID;
            if (PlayingOnline)
            {
                photonView.RPC("RPC_GameCompleted", RpcTarget.All,
                    WinnerPlayerID);
                photonView.RPC("RPC_LerpPocketedPucks", RpcTarget.All);
            }
            else
            {
                RPC_GameCompleted(WinnerPlayerID);
                RPC_LerpPocketedPucks();
            }
        }

        /// <summary>
        /// Declares RemotePlayerID the winner on all clients, with the same guard; offline that is
        /// Player 2.
        /// </summary>
        private void RemotePlayerWon()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            WinnerPlayerID = RemotePlayerID;
            if (PlayingOnline)
            {
                photonView.RPC("RPC_GameCompleted", RpcTarget.All,
                    WinnerPlayerID);
                photonView.RPC("RPC_LerpPocketedPucks", RpcTarget.All);
            }
            else
            {
                RPC_GameCompleted(WinnerPlayerID);
                RPC_LerpPocketedPucks();
            }
        }

        /// <summary>
        /// An empty WinnerPlayerID marks a tie for EndGameUI.
        /// </summary>
        private void GameTied()
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            WinnerPlayerID = "";
            if (PlayingOnline)
            {
                photonView.RPC("RPC_GameCompleted", RpcTarget.All,
                    WinnerPlayerID);
            }
            else
            {
                RPC_GameCompleted(WinnerPlayerID);
            }
        }

        /// <summary>
        /// Applied on every client whenever the turn is decided; the broadcast ID becomes
        /// CurrentPlayerTurn.
        /// </summary>
        [PunRPC]
        private void RPC_UpdateCurrentPlayerTurn(string CurrentPlayerTurnID, bool TurnAgain)
        {
            // Corner colliders stay off while state and pucks are reset, and are enabled again at
            // the end of this method.
            foreach (GameObject go in CornerColliders)
            {
                go.SetActive(false);
            }

            // A different shooter cancels any pending cover; the same shooter continuing keeps it.
            if (CurrentPlayerTurn != CurrentPlayerTurnID)
            {
                NeedCover = false;
            }

            CurrentPlayerTurn = CurrentPlayerTurnID;

            if (PlayingOnline)
            {
                if (CurrentPlayerTurn.Equals(PhotonNetwork.LocalPlayer.UserId))
                {
                    // The new shooter takes ownership of every PucksParent child, each of which
                    // must have a PhotonView, so this client's simulation drives the pieces. It
                    // then enters PlayerTurn, and the other client enters WaitingForTurn.
                    for (int i = 0; i < PucksParent.transform.childCount; i++)
                    {
                        PucksParent.transform.GetChild(i).GetComponent<PhotonView>().RequestOwnership();
                    }

                    SetGameState(E_GameState.PlayerTurn);
                }
                else
                {
                    SetGameState(E_GameState.WaitingForTurn);
                }
            }
            else
            {
                // The side switch, including the colour change, must happen before SetGameState,
                // because OnPlayerTurn highlights using LocalPlayerPuckType.
                if (CurrentPlayerTurnID == LocalPlayerID)
                {
                    OnPlayer1Turn();
                }
                else
                {
                    OnPlayer2Turn();
                }

                SetGameState(E_GameState.PlayerTurn);
            }

            foreach (Pucks puck in PucksOnBoard)
            {
                puck.OnNewTurn();
            }

            foreach (GameObject go in CornerColliders)
            {
                go.SetActive(true);
            }

            CarromTimer.Instance.UpdateTurn();

            ValidPositionFinder.Instance.OnTurnUpdate();
        }

        /// <summary>
        /// Settles a shot on each client. Strikers are dropped first, so they never become
        /// finished. Every other piece, queen included, plays its fly-out effect, moves to
        /// FinishedPucks, leaves the board and is hidden. An empty list returns before the score UI
        /// refresh.
        /// </summary>
        [PunRPC]
        public void RPC_LerpPocketedPucks()
        {
            PucksPocketedThisTurn.Remove(LocalPlayerStriker.GetComponent<Pucks>());
            PucksPocketedThisTurn.Remove(RemotePlayerStriker.GetComponent<Pucks>());

            if (PucksPocketedThisTurn.Count == 0)
            {
                return;
            }

            foreach (var puck in PucksPocketedThisTurn)
            {
                PucksLerp.Instance.LerpPuck(puck.transform.position, puck.PuckType);
                if (!FinishedPucks.Contains(puck))
                {
                    FinishedPucks.Add(puck);
                }

                if (PucksOnBoard.Contains(puck))
                {
                    PucksOnBoard.Remove(puck);
                }

                puck.gameObject.SetActive(false);
            }

            CarromUI.Instance.UpdateScore();
            PucksPocketedThisTurn.Clear();
        }

        /// <summary>
        /// Puts the piece with this Index at the first free spot from ValidPositionFinder. It
        /// searches this shot's pockets, then finished pieces, and leaves a piece still on the
        /// board alone. FindValidPositions(1) must return at least one position.
        /// </summary>
        [PunRPC]
        private void RPC_LerpPuckToCenter(int puckIndex)
        {
            List<Vector2> _ValidPosition =
                new List<Vector2>(ValidPositionFinder.Instance.FindValidPositions(1));
            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.Index == puckIndex)
                {
                    LerpPuck(puck, _ValidPosition[0]);
                    return;
                }
            }

            foreach (Pucks puck in FinishedPucks)
            {
                if (puck.Index == puckIndex)
                {
                    LerpPuck(puck, _ValidPosition[0]);
                    return;
                }
            }
        }

        /// <summary>
        /// Runs on every client. The winner is stored before SetGameState, because GameFlow passes
        /// WinnerPlayerID to the end screen. The camera rotation is reset for every client.
        /// </summary>
        [PunRPC]
        private void RPC_GameCompleted(string WinnerID)
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            ResetCameras();
            RPC_LerpPocketedPucks();
            WinnerPlayerID = WinnerID;
            SetGameState(E_GameState.GameCompleted);
        }

        [PunRPC]
        private void RPC_ShowFaderMessage(string Message)
        {
            CarromUtility.Instance.ShowFaderMessage(Message);
        }

        /// <summary>
        /// Runs on every client. It finds the piece by Index, makes it a trigger and slides it to
        /// its corner in local space: 0 (-2.3, 2.3), 1 (2.3, 2.3), 2 (2.3, -2.3), 3 (-2.3, -2.3).
        /// Any other index gets no slide. An unknown Index is ignored.
        /// </summary>
        [PunRPC]
        private void RPC_OnPuckPocketed(int PuckIndex, int CornerIndex)
        {
            GameObject puck = GetPuck(PuckIndex);
            if (puck == null)
            {
                return;
            }

            Rigidbody p_rb = puck.GetComponent<Rigidbody>();
            puck.GetComponent<CapsuleCollider>().isTrigger = true;
            Pucks _pucks = puck.GetComponent<Pucks>();
            Striker _striker = puck.GetComponent<Striker>();
            if (CornerIndex == 0)
            {
                StartCoroutine(LerpPuck(puck,
                    new Vector2(-2.3f, 2.3f)));
            }
            else if (CornerIndex == 1)
            {
                StartCoroutine(LerpPuck(puck,
                    new Vector2(2.3f, 2.3f)));
            }
            else if (CornerIndex == 2)
            {
                StartCoroutine(LerpPuck(puck,
                    new Vector2(2.3f, -2.3f)));
            }
            else if (CornerIndex == 3)
            {
                StartCoroutine(LerpPuck(puck,
                    new Vector2(-2.3f, -2.3f)));
            }

            if (!_pucks)
            {
                return;
            }

            // Objects with a Striker component are recorded with OnStrikerPocketed and all others
            // with OnPuckPocketed; both get OnPocketed.
            if (_pucks && !_striker)
            {
                OnPuckPocketed(_pucks);
                _pucks.OnPocketed();
                p_rb.velocity = Vector2.zero;
            }
            else if (_pucks && _striker)
            {
                OnStrikerPocketed(_pucks);
                _pucks.OnPocketed();
                p_rb.velocity = Vector2.zero;
            }

            // Zeroing both velocities keeps the physics body from moving against the scripted
            // slide.
            _pucks.GetComponent<Rigidbody>().velocity = Vector3.zero;
            _pucks.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Indexes of 19 and above are first matched against the two strikers. Then the board,
        /// finished and this-shot lists are searched in that order. Returns null if nothing
        /// matches.
        /// </summary>
        private GameObject GetPuck(int index)
        {
            if (index >= 19)
            {
                if (LocalPlayerStriker.GetComponent<Pucks>().Index == index)
                {
                    return LocalPlayerStriker;
                }
                else if (RemotePlayerStriker.GetComponent<Pucks>().Index == index)
                {
                    return RemotePlayerStriker;
                }
            }

            foreach (Pucks puck in PucksOnBoard)
            {
                if (puck.Index == index)
                {
                    return puck.gameObject;
                }
            }

            foreach (Pucks puck in FinishedPucks)
            {
                if (puck.Index == index)
                {
                    return puck.gameObject;
                }
            }

            foreach (Pucks puck in PucksPocketedThisTurn)
            {
                if (puck.Index == index)
                {
                    return puck.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// Every client records the owner, plays the sound and updates the UI. Online each client
        /// writes QUEEN_OWNER to the room with the same ID; offline it goes to localGameData for
        /// CheckForWinnerPlayer.
        /// </summary>
        [PunRPC]
        private void RPC_SetQueenOwner(string id)
        {
            QueenOwner = id;
            SoundsManager.Instance.PlayCarromSound(SoundsManager.CarromSounds.QueenPocketed);
            CarromUI.Instance.OnQueenPocketed(id);
            if (PlayingOnline)
            {
                SetRoomProperties(CarromUtility.QUEEN_OWNER, id);
            }
            else
            {
                localGameData.QueenOwner = id;
            }
        }

        [PunRPC]
        private void RPC_OnRequestPuckData()
        {
            SendPuckData();
        }

        [PunRPC]
        private void RPC_OnRecievePuckData(string Board, string Finished, string Pocketed)
        {
            // OnFocusedHandler receives the colon-separated Index lists produced by SendPuckData.
            OnFocusedHandler.Instance.SyncPuckData(Board, Finished, Pocketed);
        }

        /// <summary>
        /// Slides the piece over LerpTime with a linear step per frame. ETime grows before the
        /// lerp, so the first frame already moves. A final snap hits Endpos exactly, and z is set
        /// to 0 because a Vector2 is assigned.
        /// </summary>
        private IEnumerator LerpPuck(GameObject puck, Vector2 Endpos)
        {
            puck.GetComponent<Collider>().isTrigger = true;
            float ETime = 0f;
            Vector2 StartPos = puck.transform.localPosition;
            while (ETime <= LerpTime)
            {
                ETime += Time.deltaTime;
                puck.transform.localPosition = Vector2.Lerp(StartPos, Endpos, ETime / LerpTime);
                yield return null;
            }

            puck.transform.localPosition = Endpos;
            yield return null;
        }

        /// <summary>
        /// If the opponent leaves before the end, this client zeroes the opponent colour's room
        /// score and wins. Example: local white → BLACK_SCORE set to 0, then LocalPlayerWon.
        /// </summary>
        public override void OnPlayerLeftRoom(Player otherPlayer)
        {
            if (GameState == E_GameState.GameCompleted)
            {
                return;
            }

            if(LocalPlayerPuckType == CarromUtility.E_Piece.WhitePuck)
            {
                SetRoomProperties(CarromUtility.BLACK_SCORE, 0);
            }
            else
            {
                SetRoomProperties(CarromUtility.WHITE_SCORE, 0);
            }
            LocalPlayerWon();
        }

        public override void OnDisconnected(DisconnectCause cause)
        {
            if (PlayingOnline)
            {
                HandlePlayerNotConnectedToServers();
            }
        }

        /// <summary>
        /// Only acts online: it shows the disconnect screen and disables the carrom UI.
        /// </summary>
        public void HandlePlayerNotConnectedToServers()
        {
            if (PlayingOnline)
            {
               PlayerDisconnect.Instance.OnPlayerDisconnected();
               CarromUI.Instance.DisableAllUI();
            }
        }

        /// <summary>
        /// Leaves the room when online, stops spawned sounds, restarts background audio, resets
        /// camera rotation, then waits for "SCENE_CARROM" to unload.
        /// </summary>
        public IEnumerator UnLoadScene()
        {
            if (PlayingOnline)
            {
                PhotonNetwork.LeaveRoom();
            }

            SoundsManager.Instance.DestroyAllSpawned();
            SoundsManager.Instance.StartBackgroundSound();
            ResetCameras();
            yield return SceneManager.UnloadSceneAsync("SCENE_CARROM");
        }

        /// <summary>
        /// Sets every active MainCamera-tagged camera back to zero rotation, undoing the 180-degree
        /// turn that GetPlayersData applies on the non-master.
        /// </summary>
        private void ResetCameras()
        {
            foreach (Camera cam in FindObjectsOfType<Camera>())
            {
                if (cam.CompareTag("MainCamera"))
                {
                    cam.transform.eulerAngles =
                        new Vector3(0f, 0f, 0f);
                }
            }
        }
    }
}
