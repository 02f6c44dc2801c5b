/*
 * Static entry points the menu uses to start matchmaking. Each one checks that Photon is connected
 * and otherwise shows an error popup and stops. If connected, it gives the player a random
 * nickname, passes the request to PhotonLobbyManager, and then records the game type in
 * GameManager. Random search uses PlayOnline, while joining or creating a coded lobby uses
 * PlayFriends.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Photon.Realtime;
using TMPro;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GamesMatchmaking : MonoBehaviour
{
    #region Singleton
    public static GamesMatchmaking Instance;

    private void Awake()
    {
        // The last instance to run Awake is kept here; the public methods are static and do not
        // use it.
        Instance = this;
    }

    #endregion Singleton

    public static void SearchOnlineGame(int MaxPlayers)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PopupsHandler.Instance.ShowPopup("There was an error connecting to the internet.\n Please try again later.");
            return;
        }

        // Random.Range with int bounds excludes the upper bound, so the name is "User" followed by
        // a number from 10000 to 99998.
        PhotonNetwork.NickName = "User" + UnityEngine.Random.Range(10000, 99999).ToString();
        PhotonLobbyManager.Instance.SearchGame(MaxPlayers,EGameType.PlayOnline);
        GameManager.SetGameType(EGameType.PlayOnline);
    }

    public static void SearchGameWithCode(int MaxPlayers,string LobbyCode)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PopupsHandler.Instance.ShowPopup("There was an error connecting to the internet.\n Please try again later.");
            return;
        }

        PhotonNetwork.NickName = "User" + UnityEngine.Random.Range(10000, 99999).ToString();
        PhotonLobbyManager.Instance.SearchLobby(MaxPlayers,LobbyCode,EGameType.PlayFriends);
        GameManager.SetGameType(EGameType.PlayFriends);
    }

    /// <summary>
    /// Creates a private room named by LobbyCode.
    /// </summary>
    public static void CreateNewLobby(int MaxPlayers,string LobbyCode)
    {
        if (!PhotonNetwork.IsConnected)
        {
            PopupsHandler.Instance.ShowPopup("There was an error connecting to the internet.\n Please try again later.");
            return;
        }

        PhotonNetwork.NickName = "User" + UnityEngine.Random.Range(10000, 99999).ToString();
        PhotonLobbyManager.Instance.CreateLobby(MaxPlayers,LobbyCode,EGameType.PlayFriends);
        GameManager.SetGameType(EGameType.PlayFriends);
    }
}
