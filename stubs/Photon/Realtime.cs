// Stands in for Photon.Realtime: Player, Room, RoomOptions, DisconnectCause and the callback interfaces.
using System;
using System.Collections.Generic;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Realtime
{
    /// <summary>
    /// Has only four causes. Photon's DisconnectCause also has None, the client and server timeouts
    /// and many other server-side causes.
    /// </summary>
    public enum DisconnectCause
    {
        ExceptionOnConnect,
        Exception,
        DisconnectByServerReasonUnknown,
        DisconnectByClientLogic,
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    /// <summary>
    /// Lacks OnPlayerPropertiesUpdate, which Photon's IInRoomCallbacks also declares.
    /// </summary>
    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    /// <summary>
    /// Has no SetCustomProperties, unlike Photon's Player, so player properties can only be changed
    /// locally here.
    /// </summary>
    public class Player
    {
        static int s_made;

        public int ActorNumber { get; internal set; } = -1;
        string nickName = "";
        public string NickName { get => nickName; set => nickName = value ?? ""; }
        public string UserId { get; internal set; }
        public Hashtable CustomProperties { get; set; } = new Hashtable();

        /// <summary>A player of no room (the one-device modes use two of them), with its own UserId.</summary>
        public Player(string nickName)
        {
            NickName = nickName;
            UserId = "local-" + (++s_made) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        internal Player(int actorNumber, string nickName, string userId)
        {
            ActorNumber = actorNumber;
            NickName = nickName;
            UserId = userId;
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class Room
    {
        bool isOpen, isVisible;

        public string Name { get; internal set; }
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
        public byte MaxPlayers { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public int MasterClientId { get; internal set; }

        public bool IsOpen
        {
            get => isOpen;
            set { isOpen = value; PhotonNetwork.SendRoomFlags(this); }
        }

        public bool IsVisible
        {
            get => isVisible;
            set { isVisible = value; PhotonNetwork.SendRoomFlags(this); }
        }

        internal void SetFlagsFromServer(bool open, bool visible) { isOpen = open; isVisible = visible; }

        /// <summary>Merges here at once and on the server; every client of the room (this one too) then gets OnRoomPropertiesUpdate.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet) => PhotonNetwork.SetRoomProperties(this, propertiesToSet);

        public override string ToString() => $"Room '{Name}' {PlayerCount}/{MaxPlayers} open:{isOpen} visible:{isVisible}";
    }

    public class RoomOptions
    {
        public byte MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
        public Hashtable CustomRoomProperties { get; set; }
        public bool PublishUserId { get; set; }
        public int PlayerTtl { get; set; }
    }
}
