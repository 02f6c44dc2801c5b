/*
 * Drives the waiting-room panels shown during a player search. PlayerPanels, PlayerNames,
 * PlayerAvatars and AvatarAnimators are parallel arrays indexed by slot, with slot 0 reserved for
 * the local player. SetupPanels lays out the slots when a search starts, and the Photon join and
 * enter/leave callbacks then refill them from the current room. A search sound plays by activating
 * its AudioSource object and is tied to whether slot 1 is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using TMPro;

public class WaitingPanelManager : MonoBehaviourPunCallbacks
{
    #region Singleton
    public static WaitingPanelManager Instance ;

    private void Awake()
    {
        Instance = this;

    }
    #endregion Singleton

    #region References
    [SerializeField]
    private Canvas GameSearchCanvas;

    [Space(20), SerializeField]
    private GameObject[] PlayerPanels;
    [SerializeField]
    private TextMeshProUGUI[] PlayerNames;
    [SerializeField]
    private Image[] PlayerAvatars;
    [SerializeField]
    private GameObject[] AvatarAnimators;

    [Space(20), SerializeField]
    private GameObject OnlineHeaderPanel;

    [Space(20),SerializeField]
    private GameObject FriendsHeaderPanel;

    [SerializeField]
    private AudioSource GameSearchAudio;
    #endregion References

    private void Start()
    {
        SearchPanelClosed();
    }

    public bool IsPhotonConnected()
    {
        return PhotonNetwork.IsConnected;
    }
    public void OnGameSearchPanelOpened(EGameType gameType)
    {
        switch (gameType)
        {
            case EGameType.None:
                break;
            case EGameType.PlayOnline:
                OnlineHeaderPanel.SetActive(true);
                FriendsHeaderPanel.SetActive(false);
                break;
            case EGameType.PlayFriends:
                FriendsHeaderPanel.SetActive(true);
                OnlineHeaderPanel.SetActive(false);
                break;
            case EGameType.PlayBots:
                FriendsHeaderPanel.SetActive(false);
                OnlineHeaderPanel.SetActive(false);
                break;
            case EGameType.PlayLocal:
                FriendsHeaderPanel.SetActive(false);
                OnlineHeaderPanel.SetActive(false);

                break;
            default:
                break;
        }
    }
  
    #region MatchMaking

    public bool IsPlayerInRoom()
    {
        return PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.Players != null;
    }

    public override void OnJoinedRoom()
    {
        UpdatePlayersUI();
    }



    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        UpdatePlayersUI();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        UpdatePlayersUI();
    }

    #endregion MatchMaking

    private void UpdatePlayersUI()
    {
        // Room callbacks arrive even when the search canvas is disabled; in that case the refresh
        // is skipped.
        if (!GameSearchCanvas.enabled)
            return;

        //First panel always shows the local player
        SetPlayerData(PhotonNetwork.LocalPlayer,0);

        //Now Filling the rest
        //First we reset the unused panels (whether there is a player there or not)
        for (int i = 1; i < PlayerPanels.Length; i++)
        {
            ResetPanelData(i);
        }

        int OthersIndex = 1;
        // Other players fill slots 1, 2 and so on in the Players dictionary's enumeration order,
        // so every array needs at least as many entries as the room has players.
        foreach (KeyValuePair<int, Player> PlayerPair in PhotonNetwork.CurrentRoom.Players)
        {
            if (!(PlayerPair.Value == PhotonNetwork.LocalPlayer))
            {
                SetPlayerData(PlayerPair.Value, OthersIndex);
                OthersIndex++;
            }
        }
    }


    /// <summary>
    /// Called right after a join or create request is sent, before any room callback, so every slot
    /// except 0 shows "Searching..." at first.
    /// </summary>
    public void SetupPanels(int PlayersCount, EGameType gameType)
    {
        OnGameSearchPanelOpened(gameType);
        //First panel always shows the local player
        SetPlayerData(PhotonNetwork.LocalPlayer, 0);

        //Now Filling the rest
        //First we reset the unused panels (whether there is a player there or not)
        for (int i = 1; i < PlayerPanels.Length; i++)
        {
            ResetPanelData(i);
        }

        for (int i = 1; i < PlayerPanels.Length; i++)
        {
            // Slots below PlayersCount stay visible: with PlayersCount 2 and four panels, slot 1
            // is shown and slots 2 and 3 are hidden. ResetPanelData and UpdatePlayersUI never hide
            // a panel, so this layout lasts while waiting.
            PlayerPanels[i].SetActive((i < PlayersCount));
            PlayerNames[i].text = "Searching...";
        }
    }

    private void SetPlayerData(Player player,int index)
    {
        PlayerNames[index].text = player.NickName;
        PlayerPanels[index].SetActive(true);
        PlayerAvatars[index].gameObject.SetActive(true);
        // The avatar image and the searching animation are shown in turn for each slot;
        // ResetPanelData switches both back.
        AvatarAnimators[index].SetActive(false);
        if (index == 1)
        {
            // A filled slot 1 means at least one other player is present, so the search sound
            // stops; ResetPanelData(1) restarts it. Because UpdatePlayersUI resets before it
            // fills, the sound ends up on only while slot 1 stays empty.
            StopSearchSound();

        }
    }

    private void ResetPanelData(int index)
    {
        PlayerNames[index].text = "Searching...";
        PlayerAvatars[index].gameObject.SetActive(false);
        AvatarAnimators[index].SetActive(true);
        if (index == 1)
        {
            PlaySearchSound();

        }
    }

    public void SearchPanelClosed()
    {
        StopSearchSound();
    }

    public void StopSearchSound()
    {
        GameSearchAudio.gameObject.SetActive(false);
    }

    public void PlaySearchSound()
    {
        GameSearchAudio.gameObject.SetActive(true);
    }
}
