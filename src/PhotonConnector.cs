/*
 * Opens the Photon connection when the app starts and keeps this object alive across scene loads.
 * ConnectToPhoton refuses when the device reports no network and does nothing if already
 * connected. Otherwise it sets the nickname and game version, then connects with the project
 * settings. The result arrives later through Photon callbacks such as OnConnectedToMaster.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class PhotonConnector : MonoBehaviourPunCallbacks, IConnectionCallbacks
{
    #region Singleton
    public static PhotonConnector Instance;   
    
    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
    }
    #endregion Singleton

    private bool InitialConnection = true;
    private void Start()
    {
        ConnectToPhoton();
    }
    public void ConnectToPhoton()
    {
        if(!IsInternetConnectionAvailable())
        {
            PopupsHandler.Instance.ShowPopup("There was an error connecting to the internet. Please try again later.");
            return;
        }

        if(PhotonNetwork.IsConnected)
            return;

        PhotonNetwork.NickName = "User" + UnityEngine.Random.Range(10000, 99999).ToString();
        // Using the app version as GameVersion keeps clients of different builds in separate
        // Photon matchmaking pools.
        PhotonNetwork.GameVersion = UnityEngine.Application.version;
        PhotonNetwork.ConnectUsingSettings();
        LoadingManager.Instance.ConnectingWithPhoton();
    }

    private bool IsInternetConnectionAvailable()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        return true;
    }

    public override void OnConnectedToMaster()
    {
        InitialConnection = false;
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
    }
}
