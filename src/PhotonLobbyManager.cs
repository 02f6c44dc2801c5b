/*
 * Runs Photon matchmaking and the hand-off into the game scene. SearchGame, CreateLobby and
 * SearchLobby store the player count and game type in static fields, send the Photon request and
 * open the waiting UI. If a random join fails, OnJoinRandomFailed creates a public room from those
 * stored values. The room callbacks funnel into GetPlayersInRoom, which schedules StartGameRoom
 * once the room is full. The master then tells every client by RPC to load the game scene
 * additively.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using Photon.Realtime;
using ExitGames.Client.Photon;
using System.Collections;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonLobbyManager : MonoBehaviourPunCallbacks
{

    #region Singleton
    public static PhotonLobbyManager Instance;

    private void Awake()
    {
        Instance = this;

    }
    #endregion Singleton


    #region PublicVars
    public static EGameType GetSelectedGameType => SelectedGameType;
    #endregion PublicVars


    #region Reference
    [SerializeField]
    private Button[] BTN_LeaveGameSearch;

    [Space(10), Header("STATIC REFERENCES"), Space(3), SerializeField]
    private Sprite[] ProfileImages;
    #endregion Reference


    #region PrivateVars
    private static int Global_MaxPlayers = -1;
    private static EGameType SelectedGameType;
    #endregion PrivateVars


    #region UnityCallBacks
    void Start()
    {
        foreach (var btn in BTN_LeaveGameSearch)
        {
            btn.onClick.AddListener(LeaveClicked);
        }
    }
    #endregion UnityCallBacks
    public override void OnDisable()
    {
        PhotonNetwork.Disconnect();
    }


    #region PhotonCallBacks


    public bool IsPhotonConnected()
    {
        return PhotonNetwork.IsConnected;
    }

    #region MatchMaking

    public bool IsPlayerInRoom()
    {
        return PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.Players != null;
    }

    /// <summary>
    /// Photon raises this on every arrival at the master server, including after leaving a room, so
    /// LoadingManager is notified each time and not only on the first connect.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        LoadingManager.Instance.OnPhotonConnected();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        switch (SelectedGameType)
        {
            case EGameType.None:
                break;
            case EGameType.PlayOnline:
                ToggleWaitingForPlayersPopup(false);
                break;
            case EGameType.PlayFriends:
                ToggleWaitingForPlayersPopup(false);
                break;
            case EGameType.PlayBots:
                break;
            case EGameType.PlayLocal:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Creating a room also joins it, so OnJoinedRoom follows and runs GetPlayersInRoom again; the
    /// repeat does no harm because it cancels any pending invoke first.
    /// </summary>
    public override void OnCreatedRoom()
    {
        switch (SelectedGameType)
        {
            case EGameType.None:
                break;
            case EGameType.PlayOnline:
                break;
            case EGameType.PlayFriends:
                break;
            case EGameType.PlayBots:
                break;
            case EGameType.PlayLocal:
                break;
            default:
                break;
        }
        GetPlayersInRoom();
    }

    public override void OnJoinedRoom()
    {
        // Leave buttons come back once inside the room; GetPlayersInRoom below hides them again if
        // the room is already full.
        foreach (var btn in BTN_LeaveGameSearch)
        {
            btn.gameObject.SetActive(true);
        }
        switch (SelectedGameType)
        {
            case EGameType.None:
                break;
            case EGameType.PlayOnline:
                break;
            case EGameType.PlayFriends:

                break;
            case EGameType.PlayBots:
                break;
            case EGameType.PlayLocal:
                break;
            default:
                break;
        }
        GetPlayersInRoom();
        //Connect Successful!
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        print(returnCode);
        switch (SelectedGameType)
        {
            case EGameType.None:
                break;
            case EGameType.PlayOnline:
                ToggleWaitingForPlayersPopup(false);
                PopupsHandler.Instance.ShowPopup("There was an error joining the game lobby.");
                break;
            case EGameType.PlayFriends:
                ToggleWaitingForPlayersPopup(false);
                PopupsHandler.Instance.ShowPopup("There was an error joining the game lobby.");
                break;
            case EGameType.PlayBots:
                break;
            case EGameType.PlayLocal:
                break;
            default:
                break;
        }
    }

    public override void OnLeftRoom()
    {
        if (IsPlayerInRoom())
        {
            print("Failed to leave the room.");
        }

    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        if (!IsPlayerInRoom())
            return;
        GetPlayersInRoom();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        if (!IsPlayerInRoom())
            return;

        GetPlayersInRoom();
    }

    #endregion MatchMaking
    #endregion PhotonCallBacks
    /// <summary>
    /// Re-evaluates the room after any membership change. A full room schedules StartGameRoom in 4
    /// seconds and hides the leave buttons for the countdown. Any other count cancels the countdown
    /// and shows the buttons. For example, with MaxPlayers 2 the second join starts the timer, and
    /// if that player leaves first, the count drops to 1 and the start is cancelled.
    /// </summary>
    public void GetPlayersInRoom()
    {
        if (!IsPhotonConnected())
            return;

        if (!IsPlayerInRoom())
            return;


        if (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers)
        {



            // CancelInvoke with no arguments cancels every Invoke on this component, so repeated
            // full-room events restart a single 4-second timer instead of stacking starts.
            CancelInvoke();
            Invoke("StartGameRoom", 4);

            foreach (var btn in BTN_LeaveGameSearch)
            {
                btn.gameObject.SetActive(false);
            }
        }
        else if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
        {
            CancelInvoke();
            foreach (var btn in BTN_LeaveGameSearch)
            {
                btn.gameObject.SetActive(true);
            }
        }
        else
        {
            CancelInvoke();
            foreach (var btn in BTN_LeaveGameSearch)
            {
                btn.gameObject.SetActive(true);
            }
        }
    }
 
    
    public bool CanStartGame()
    {
        return (PhotonNetwork.CurrentRoom.PlayerCount == PhotonNetwork.CurrentRoom.MaxPlayers);
    }

    /// <summary> Called by the master to start the game </summary>
    public virtual void StartGameRoom()
    {
        // Every client runs the timer, but only the master sends the start, and only while exactly
        // one scene is loaded, which prevents a second additive load once the game scene is open.
        if (PhotonNetwork.IsMasterClient && SceneManager.sceneCount==1)
        {
            // RpcTarget.All includes the sender, so the master also runs RPC_StartRoom and loads
            // the same scene.
            photonView.RPC(nameof(RPC_StartRoom), RpcTarget.All,
                "SCENE_CARROM");
        }
    }



    #region PrivateActions

    [PunRPC]
    private void RPC_StartRoom(string SceneName)
    {
        SoundsManager.Instance.StopBackgroundSound();

        //Disable everything
        foreach (var btn in BTN_LeaveGameSearch)
        {
            btn.gameObject.SetActive(false);
        }
        //Closes the room from being joined my random players as soon as game initiates on master player phone.
        if (PhotonNetwork.IsMasterClient)
        {
            // Runs on the master only; closing and hiding the room keeps new players from joining
            // by random search or by name once the game starts.
            PhotonNetwork.CurrentRoom.IsOpen = false;
            PhotonNetwork.CurrentRoom.IsVisible = false;
        }


        SceneManager.LoadScene(SceneName, LoadSceneMode.Additive);

        


        //Prevent from having canvas for 2 scenes overlayed
        UIManager.Instance.OpenMainMenu();
    }

    #endregion PrivateActions

    #region PublicActions

    /// <summary>
    /// If not connected, a connection attempt starts but the join request is still sent right away;
    /// when JoinRandomRoom reports it could not send, no waiting UI opens.
    /// </summary>
    public void SearchGame(int MaxPlayers, EGameType gameType)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PhotonConnector.Instance.ConnectToPhoton();
        }

        Global_MaxPlayers = MaxPlayers;
        SelectedGameType = gameType;
        SetPlayerCustomProperties();

        // An expected max-players value of 0 means no filter on real capacity; matching relies on
        // the maxPlayers, app version and app name properties equalling a room's lobby properties.
        if (PhotonNetwork.JoinRandomRoom(GetRoomFilters(MaxPlayers), 0))
        {
            WaitingPanelManager.Instance.SetupPanels(MaxPlayers, gameType);

            ToggleWaitingForPlayersPopup(true);
        }
    }
    /// <summary>
    /// No open room matched, so a new public room is created from the values SearchGame stored; a
    /// null name lets the server generate one.
    /// </summary>
    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Hashtable ExpectedProperties = GetRoomFilters(Global_MaxPlayers);
        // Listing these keys as lobby properties lets other clients' JoinRandomRoom filters see
        // and match them.
        string[] expectedLobbyProperties = new string[] { "appVersion", "maxPlayers", Utility.KEY_APP_NAME };
        // The byte cast of MaxPlayers keeps the low 8 bits, so 4 stays 4 but 260 would become 4;
        // PlayerTtl 5000 keeps a disconnected player's slot as inactive for 5 seconds.
        RoomOptions roomOptions = new RoomOptions()
        {   
            MaxPlayers = (byte)Global_MaxPlayers,
            IsOpen = true,
            IsVisible = true,
            CustomRoomPropertiesForLobby = expectedLobbyProperties,
            CustomRoomProperties = ExpectedProperties,
            PublishUserId = true,
            PlayerTtl = 5000
        };

        if (PhotonNetwork.CreateRoom(null, roomOptions))
        {
            ToggleWaitingForPlayersPopup(true);
            WaitingPanelManager.Instance.SetupPanels(Global_MaxPlayers, SelectedGameType);
        }
    }

    /// <summary>
    /// Creates a hidden room named LobbyCode with the same properties as a public room; IsVisible
    /// false keeps it out of random matching, and others reach it through SearchLobby with the
    /// exact code.
    /// </summary>
    public void CreateLobby(int MaxPlayers, string LobbyCode, EGameType gameType)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PhotonConnector.Instance.ConnectToPhoton();
        }

        Global_MaxPlayers = MaxPlayers;
        SelectedGameType = gameType;

        Hashtable ExpectedProperties = GetRoomFilters(Global_MaxPlayers);
        string[] expectedLobbyProperties = new string[] { "appVersion", "maxPlayers", Utility.KEY_APP_NAME };
        RoomOptions roomOptions = new RoomOptions()
        {
            MaxPlayers = (byte)Global_MaxPlayers,
            IsOpen = true,
            IsVisible = false,
            CustomRoomPropertiesForLobby = expectedLobbyProperties,
            CustomRoomProperties = ExpectedProperties,
            PublishUserId = true,
            PlayerTtl = 5000
        };

        if (PhotonNetwork.CreateRoom(LobbyCode, roomOptions))
        {
            ToggleWaitingForPlayersPopup(true);
            WaitingPanelManager.Instance.SetupPanels(Global_MaxPlayers, SelectedGameType);
        }
    }

    public void SearchLobby(int MaxPlayers, string LobbyCode, EGameType gameType)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PhotonConnector.Instance.ConnectToPhoton();
        }

        Global_MaxPlayers = MaxPlayers;
        SelectedGameType = gameType;
        
        // Joining by name checks no filters, so MaxPlayers here only sizes the waiting panels; the
        // room's own capacity decides when it is full.
        if(PhotonNetwork.JoinRoom(LobbyCode))
        {
            ToggleWaitingForPlayersPopup(true);
            WaitingPanelManager.Instance.SetupPanels(Global_MaxPlayers, SelectedGameType);
        }
    }

    /// <summary>
    /// The same table serves as the random-join filter and as a new room's properties, so the two
    /// compare equal for the same build and player count.
    /// </summary>
    private Hashtable GetRoomFilters(int MaxPlayers)
    {
        Hashtable ReturnedHashTable = new Hashtable();
        ReturnedHashTable.Add("appVersion", Application.version);
        ReturnedHashTable.Add("maxPlayers", MaxPlayers);
        ReturnedHashTable.Add(Utility.KEY_APP_NAME, Utility.APP_NAME);
        
        return ReturnedHashTable;
    }

    //ButtonClick
    private void LeaveClicked()
    {
        // The room is left only when in one, but the reset, the panel close and the menu below
        // always run, so the button also backs out of a search that has not yet joined.
        SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        //Leave the room
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        //Reset Values
        ResetLobbyData();
        //Reset Visual
        WaitingPanelManager.Instance.SearchPanelClosed();
        //Open Main Menu
        UIManager.Instance.OpenMainMenu();
    }

    /// <summary>
    /// Hides the leave buttons for both true and false; they reappear through OnJoinedRoom or
    /// GetPlayersInRoom after a room is joined.
    /// </summary>
    public void ToggleWaitingForPlayersPopup(bool Active)
    {
        UIManager.Instance.ToggleGameSearchCanvas(Active);
        foreach (var btn in BTN_LeaveGameSearch)
        {
            btn.gameObject.SetActive(false);
        }
    }

    #endregion PublicActions
    #region PrivateActions

    private void SetPlayerCustomProperties()
    {
        Hashtable customProperties = new Hashtable();
        // Assigns a new empty table directly, replacing any properties the local player had before
        // searching.
        PhotonNetwork.LocalPlayer.CustomProperties = customProperties;
    }

    private void ResetLobbyData()
    {
        Global_MaxPlayers = 0;
    }
    #endregion PrivateActions
}
