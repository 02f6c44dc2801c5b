// Stands in for Photon.Pun's view side: PhotonView, MonoBehaviourPun(Callbacks), PhotonStream, RPC attributes and callback interfaces.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    /// <summary>
    /// Has only All and Others. PUN's RpcTarget also offers MasterClient and the buffered and
    /// via-server targets.
    /// </summary>
    public enum RpcTarget { All, Others }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPCAttribute : Attribute { }

    /// <summary>
    /// Carries nothing in this stub, whereas PUN's PhotonMessageInfo gives the Sender, the
    /// photonView and the send time.
    /// </summary>
    public struct PhotonMessageInfo
    {
    }

    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }

    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }

    public interface IPunOwnershipCallbacks
    {
        void OnOwnershipRequest(PhotonView targetView, Player requestingPlayer);
        void OnOwnershipTransfered(PhotonView targetView, Player previousOwner);
        void OnOwnershipTransferFailed(PhotonView targetView, Player senderOfFailedRequest);
    }

    /// <summary>Values written by the owner of a view and read, in the same order, by the others.</summary>
    public class PhotonStream
    {
        readonly List<object> data;
        int readIndex;

        internal PhotonStream(bool write, List<object> incoming)
        {
            IsWriting = write;
            data = incoming ?? new List<object>();
        }

        public bool IsWriting { get; }
        internal List<object> Data => data;

        public void SendNext(object obj)
        {
            // Throws when the stream is reading, where PUN only logs an error and drops the value.
            // ReceiveNext likewise throws here, where PUN logs and returns null.
            if (!IsWriting) throw new InvalidOperationException("PhotonStream is reading; SendNext is for the owner.");
            data.Add(obj);
        }

        public object ReceiveNext()
        {
            if (IsWriting) throw new InvalidOperationException("PhotonStream is writing; ReceiveNext is for the others.");
            if (readIndex >= data.Count) throw new InvalidOperationException("PhotonStream: read past the values sent.");
            return data[readIndex++];
        }
    }

    public class PhotonView : MonoBehaviour
    {
        int viewId;

        /// <summary>The components written and read ~10 times a second; when empty, the IPunObservable components of this object.</summary>
        public List<Component> ObservedComponents = new List<Component>();

        public int ViewID
        {
            get => viewId;
            set { PhotonNetwork.UnregisterView(this); viewId = value; PhotonNetwork.RegisterView(this); }
        }

        public bool IsMine => PhotonNetwork.IsViewMine(viewId);

        public void RequestOwnership() => PhotonNetwork.RequestOwnership(this);

        public void RPC(string methodName, RpcTarget target, params object[] parameters) =>
            PhotonNetwork.SendRpc(this, methodName, target, parameters ?? new object[0]);

        void Awake() => PhotonNetwork.RegisterView(this);

        internal List<IPunObservable> Observed()
        {
            var list = new List<IPunObservable>();
            if (ObservedComponents != null)
                foreach (Component c in ObservedComponents)
                    if (c && c is IPunObservable o) list.Add(o);
            if (list.Count == 0 && (ObservedComponents == null || ObservedComponents.Count == 0))
                list.AddRange(gameObject.GetComponents<IPunObservable>());
            return list;
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        PhotonView cachedView;

        public PhotonView photonView
        {
            get
            {
                // Looks only on this GameObject, whereas PUN's photonView also finds a PhotonView
                // on a parent.
                if (!cachedView) cachedView = GetComponent<PhotonView>();
                return cachedView;
            }
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
