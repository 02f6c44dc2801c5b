// Stands in for Photon.Pun.PhotonNetwork: connection, matchmaking, room state, RPCs, view ownership and view serialization.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Photon.Realtime;
using PhotonWire;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        const float SerializeInterval = 0.1f;

        static Connection conn;                 // set from ConnectUsingSettings until the connection ends
        static bool connected;                  // the server has welcomed us
        static Room room;
        static readonly Dictionary<int, int> owners = new Dictionary<int, int>();          // view id -> actor, in the current room
        static readonly Dictionary<int, PhotonView> views = new Dictionary<int, PhotonView>();
        static readonly List<object> targets = new List<object>();
        static readonly Queue<Action> pendingLocal = new Queue<Action>();
        static readonly Dictionary<(Type, string), List<MethodInfo>> rpcMethods = new Dictionary<(Type, string), List<MethodInfo>>();
        static readonly HashSet<int> serializeErrors = new HashSet<int>();
        static PhotonMono mono;
        static float serializeTimer;
        static int instantiated;

        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        public static string GameVersion { get; set; } = "";
        public static Player LocalPlayer { get; private set; } = NewLocalPlayer();
        public static bool IsConnected => connected;
        public static bool InRoom => room != null;
        public static Room CurrentRoom => room;
        public static bool IsMasterClient => room != null && room.MasterClientId == LocalPlayer.ActorNumber;
        public static Player MasterClient => room != null && room.Players.TryGetValue(room.MasterClientId, out Player p) ? p : null;

        /// <summary>Stand-in only: closes any connection and forgets every state, callback target and view (for tests and the start).</summary>
        public static void Reset()
        {
            conn?.Close();
            conn = null;
            ClearSession();
            pendingLocal.Clear();
            targets.Clear();
            views.Clear();
            serializeErrors.Clear();
            if (mono) UnityEngine.Object.Destroy(mono.gameObject);
            mono = null;
            LocalPlayer = NewLocalPlayer();
            GameVersion = "";
            serializeTimer = 0f;
            instantiated = 0;
        }

        static Player NewLocalPlayer() => new Player("");

        static void ClearSession()
        {
            connected = false;
            room = null;
            owners.Clear();
            LocalPlayer.ActorNumber = -1;
        }

        // ---- connection ----

        public static bool ConnectUsingSettings()
        {
            if (conn != null)
            {
                Debug.LogWarning("ConnectUsingSettings: already connected or connecting.");
                return false;
            }
            conn = new Connection(NickName, GameVersion);
            EnsureMono();
            return true;
        }

        public static void Disconnect()
        {
            if (conn == null) return;
            conn.Close();
            conn = null;
            ClearSession();
            pendingLocal.Enqueue(() => Each<IConnectionCallbacks>(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic)));
        }

        public static void AddCallbackTarget(object target)
        {
            if (target != null && !targets.Contains(target)) targets.Add(target);
        }

        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        // ---- matchmaking ----

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            if (!ReadyForMatchmaking("JoinRandomRoom")) return false;
            var props = Codec.EncodeProps(expectedCustomRoomProperties);
            conn.Send(Wire.Frame(Op.JoinRandom, w => { Wire.WriteProps(w, props); w.Write(expectedMaxPlayers); w.Write(NickName); }));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null)
        {
            if (!ReadyForMatchmaking("CreateRoom")) return false;
            RoomOptions o = roomOptions ?? new RoomOptions();
            var props = Codec.EncodeProps(o.CustomRoomProperties);
            conn.Send(Wire.Frame(Op.CreateRoom, w =>
            {
                w.Write(roomName ?? ""); w.Write(o.MaxPlayers); w.Write(o.IsOpen); w.Write(o.IsVisible);
                Wire.WriteProps(w, props); w.Write(NickName);
            }));
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            if (!ReadyForMatchmaking("JoinRoom")) return false;
            if (string.IsNullOrEmpty(roomName))
            {
                Debug.LogError("JoinRoom failed: a room name is needed.");
                return false;
            }
            conn.Send(Wire.Frame(Op.JoinRoom, w => { w.Write(roomName); w.Write(NickName); }));
            return true;
        }

        /// <summary>Leaves at once here; OnLeftRoom and then OnConnectedToMaster follow when the server confirms.</summary>
        public static bool LeaveRoom()
        {
            if (room == null || conn == null)
            {
                Debug.LogWarning("LeaveRoom: not in a room.");
                return false;
            }
            EnsureMono();
            conn.Send(Wire.Frame(Op.LeaveRoom));
            room = null;
            owners.Clear();
            LocalPlayer.ActorNumber = -1;
            return true;
        }

        static bool ReadyForMatchmaking(string what)
        {
            if (conn == null || !connected)
            {
                Debug.LogError(what + " failed: not connected to the server.");
                return false;
            }
            if (room != null)
            {
                Debug.LogError(what + " failed: already in a room.");
                return false;
            }
            EnsureMono();
            return true;
        }

        internal static bool SetRoomProperties(Room target, Hashtable props)
        {
            if (props == null || target == null || target != room || conn == null)
            {
                Debug.LogError("SetCustomProperties failed: not in that room.");
                return false;
            }
            List<KeyValuePair<byte[], byte[]>> list;
            try { list = Codec.EncodeProps(props); }
            catch (ArgumentException e) { Debug.LogError("SetCustomProperties failed: " + e.Message); return false; }
            if (!ReferenceEquals(props, target.CustomProperties)) Merge(target.CustomProperties, props);
            EnsureMono();
            conn.Send(Wire.Frame(Op.SetProps, w => Wire.WriteProps(w, list)));
            return true;
        }

        internal static void SendRoomFlags(Room target)
        {
            if (target == null || target != room || conn == null) return;
            conn.Send(Wire.Frame(Op.SetFlags, w => { w.Write(target.IsOpen); w.Write(target.IsVisible); }));
        }

        static void Merge(Hashtable into, Hashtable changes)
        {
            foreach (var kv in new List<KeyValuePair<object, object>>(changes))
            {
                if (kv.Value == null) into.Remove(kv.Key);
                else into[kv.Key] = kv.Value;
            }
        }

        // ---- objects and views ----

        /// <summary>Makes a local object of that name with a PhotonView owned by the local player.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            // Creates an empty object that holds only a PhotonView, and on this client alone. PUN
            // instead loads the prefab of that name from a Resources folder and, in a room,
            // creates it on every client.
            var go = new GameObject(prefabName);
            go.transform.position = position;
            go.transform.rotation = rotation;
            PhotonView view = go.AddComponent<PhotonView>();
            view.ViewID = Math.Max(LocalPlayer.ActorNumber, 1) * 1000 + (++instantiated);
            if (room != null) owners[view.ViewID] = LocalPlayer.ActorNumber;
            var info = new PhotonMessageInfo();
            foreach (IPunInstantiateMagicCallback cb in go.GetComponents<IPunInstantiateMagicCallback>()) cb.OnPhotonInstantiate(info);
            return go;
        }

        internal static void RegisterView(PhotonView view)
        {
            if (view.ViewID != 0) views[view.ViewID] = view;
        }

        internal static void UnregisterView(PhotonView view)
        {
            if (views.TryGetValue(view.ViewID, out PhotonView cur) && ReferenceEquals(cur, view)) views.Remove(view.ViewID);
        }

        static PhotonView FindView(int id) => views.TryGetValue(id, out PhotonView v) && v ? v : null;

        internal static bool IsViewMine(int viewId)
        {
            if (room == null) return true;
            if (owners.TryGetValue(viewId, out int actor) && actor != 0) return actor == LocalPlayer.ActorNumber;
            return IsMasterClient;
        }

        internal static Player ViewOwner(int viewId)
        {
            if (room == null) return LocalPlayer;
            if (owners.TryGetValue(viewId, out int actor) && actor != 0) return PlayerOf(actor);
            return MasterClient;
        }

        static Player PlayerOf(int actor) =>
            room != null && room.Players.TryGetValue(actor, out Player p) ? p : new Player(actor, "", "");

        /// <summary>
        /// Takes the view at once and raises OnOwnershipTransfered here without asking anyone. In
        /// PUN the result depends on the view's ownership option, and under Request the current
        /// owner must agree first.
        /// </summary>
        internal static void RequestOwnership(PhotonView view)
        {
            if (room == null || conn == null) return;
            if (owners.TryGetValue(view.ViewID, out int cur) && cur == LocalPlayer.ActorNumber) return;
            Player previous = ViewOwner(view.ViewID);
            owners[view.ViewID] = LocalPlayer.ActorNumber;
            EnsureMono();
            conn.Send(Wire.Frame(Op.Own, w => w.Write(view.ViewID)));
            Each<IPunOwnershipCallbacks>(t => t.OnOwnershipTransfered(view, previous));
        }

        // ---- RPCs ----

        internal static void SendRpc(PhotonView view, string method, RpcTarget target, object[] args)
        {
            // Every target except Others also runs the method here at once. So
            // RpcTarget.MasterClient runs it locally even on a client that is not master, unlike
            // PUN, which runs it only on the master client.
            bool others = target == RpcTarget.Others;
            if (room == null || conn == null)
            {
                if (!others) ExecuteRpc(view, method, args);   // not in a room: only this client
                return;
            }
            EnsureMono();
            byte[] blob = Codec.Encode(args);
            conn.Send(Wire.Frame(Op.Rpc, w => { w.Write(view.ViewID); w.Write(method); Wire.WriteBlob(w, blob); }));
            if (!others) ExecuteRpc(view, method, args);
        }

        /// <summary>Runs the [PunRPC] method of that name (any access) on every component of the view's object that has one.</summary>
        static void ExecuteRpc(PhotonView view, string method, object[] args)
        {
            // RPC methods get a default PhotonMessageInfo with no sender and no timestamp; PUN
            // fills in the sending player and the send time.
            var info = new PhotonMessageInfo();
            bool found = false;
            foreach (MonoBehaviour mb in view.gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindRpc(mb.GetType(), method, args);
                if (m == null) continue;
                found = true;
                object[] call = CallArgs(m, args, info);
                try { m.Invoke(mb, call); }
                catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            }
            if (!found)
                Debug.LogError($"PhotonView {view.ViewID} ({view.name}) has no method \"{method}\" marked [PunRPC] taking {args.Length} argument(s).");
        }

        static MethodInfo FindRpc(Type type, string name, object[] args)
        {
            if (!rpcMethods.TryGetValue((type, name), out List<MethodInfo> list))
            {
                list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.IsDefined(typeof(PunRPCAttribute), true)) list.Add(m);
                rpcMethods[(type, name)] = list;
            }
            foreach (MethodInfo m in list)
            {
                ParameterInfo[] ps = m.GetParameters();
                int n = ps.Length;
                if (n > 0 && ps[n - 1].ParameterType == typeof(PhotonMessageInfo) && n == args.Length + 1) n--;
                if (n != args.Length) continue;
                bool fits = true;
                for (int i = 0; i < n && fits; i++)
                    fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]) || (args[i] is IConvertible && (ps[i].ParameterType.IsPrimitive || ps[i].ParameterType.IsEnum));
                if (fits) return m;
            }
            return null;
        }

        static object[] CallArgs(MethodInfo m, object[] args, PhotonMessageInfo info)
        {
            ParameterInfo[] ps = m.GetParameters();
            var call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                if (i == args.Length) { call[i] = info; continue; }
                object a = args[i];
                Type pt = ps[i].ParameterType;
                if (a != null && !pt.IsInstanceOfType(a))
                    a = pt.IsEnum ? Enum.ToObject(pt, a) : Convert.ChangeType(a, pt);
                call[i] = a;
            }
            return call;
        }

        // ---- the frame pump ----

        static void EnsureMono()
        {
            if (mono) return;
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            mono = go.AddComponent<PhotonMono>();
        }

        /// <summary>Handles what arrived since the last frame, then sends view serializations ~10 times a second.</summary>
        internal static void Pump(float deltaTime)
        {
            while (pendingLocal.Count > 0) Safe(pendingLocal.Dequeue());
            Connection c;
            while ((c = conn) != null && c.TryTake(out Connection.Incoming item))
            {
                if (item.Frame == null) { LostConnection(item.Cause); break; }
                Safe(() => Handle(item.Frame));
            }
            serializeTimer += deltaTime;
            if (serializeTimer >= SerializeInterval)
            {
                serializeTimer = 0f;
                Safe(SendSerialization);
            }
        }

        static void LostConnection(DisconnectCause cause)
        {
            conn = null;
            ClearSession();
            Each<IConnectionCallbacks>(t => t.OnDisconnected(cause));
        }

        static void Handle(byte[] frame)
        {
            var r = new BinaryReader(new MemoryStream(frame));
            switch ((Op)r.ReadByte())
            {
                case Op.Welcome:
                    connected = true;
                    LocalPlayer.UserId = r.ReadString();
                    Each<IConnectionCallbacks>(t => t.OnConnected());
                    Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                    break;

                case Op.Joined:
                {
                    bool created = r.ReadBoolean();
                    var rm = new Room { Name = r.ReadString(), MaxPlayers = r.ReadByte() };
                    bool open = r.ReadBoolean(), visible = r.ReadBoolean();
                    rm.SetFlagsFromServer(open, visible);
                    rm.CustomProperties = Codec.DecodeProps(Wire.ReadProps(r));
                    int me = r.ReadInt32();
                    rm.MasterClientId = r.ReadInt32();
                    LocalPlayer.ActorNumber = me;
                    for (int i = r.ReadInt32(); i > 0; i--)
                    {
                        int actor = r.ReadInt32();
                        string nick = r.ReadString(), userId = r.ReadString();
                        rm.Players[actor] = actor == me ? LocalPlayer : new Player(actor, nick, userId);
                    }
                    owners.Clear();
                    for (int i = r.ReadInt32(); i > 0; i--) owners[r.ReadInt32()] = r.ReadInt32();
                    room = rm;
                    serializeTimer = 0f;
                    if (created) Each<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                    Each<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
                    break;
                }

                case Op.Failed:
                {
                    var op = (Op)r.ReadByte();
                    short code = r.ReadInt16();
                    string message = r.ReadString();
                    if (op == Op.CreateRoom) Each<IMatchmakingCallbacks>(t => t.OnCreateRoomFailed(code, message));
                    else if (op == Op.JoinRoom) Each<IMatchmakingCallbacks>(t => t.OnJoinRoomFailed(code, message));
                    else if (op == Op.JoinRandom) Each<IMatchmakingCallbacks>(t => t.OnJoinRandomFailed(code, message));
                    else Debug.LogError("Photon: " + message);
                    break;
                }

                case Op.PlayerEntered:
                {
                    var p = new Player(r.ReadInt32(), r.ReadString(), r.ReadString());
                    if (room == null) break;
                    room.Players[p.ActorNumber] = p;
                    Each<IInRoomCallbacks>(t => t.OnPlayerEnteredRoom(p));
                    break;
                }

                case Op.PlayerLeft:
                {
                    int actor = r.ReadInt32(), master = r.ReadInt32();
                    if (room == null) break;
                    Player p = PlayerOf(actor);
                    room.Players.Remove(actor);
                    foreach (var kv in new List<KeyValuePair<int, int>>(owners)) if (kv.Value == actor) owners.Remove(kv.Key);
                    bool switched = room.MasterClientId != master;
                    room.MasterClientId = master;
                    Each<IInRoomCallbacks>(t => t.OnPlayerLeftRoom(p));
                    if (switched && room != null) { Player m = MasterClient; Each<IInRoomCallbacks>(t => t.OnMasterClientSwitched(m)); }
                    break;
                }

                case Op.LeftRoom:
                    Each<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                    Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                    break;

                case Op.Props:
                {
                    r.ReadInt32(); // sender
                    Hashtable changed = Codec.DecodeProps(Wire.ReadProps(r));
                    if (room == null) break;
                    Merge(room.CustomProperties, changed);
                    Each<IInRoomCallbacks>(t => t.OnRoomPropertiesUpdate(changed));
                    break;
                }

                case Op.Flags:
                {
                    bool open = r.ReadBoolean(), visible = r.ReadBoolean();
                    room?.SetFlagsFromServer(open, visible);
                    break;
                }

                case Op.Rpc:
                {
                    r.ReadInt32(); // sender
                    int viewId = r.ReadInt32();
                    string method = r.ReadString();
                    var args = (object[])Codec.Decode(Wire.ReadBlob(r));
                    if (room == null) break;
                    PhotonView view = FindView(viewId);
                    if (view == null) Debug.Log($"Photon: RPC {method} for view {viewId} ignored: no such view here.");
                    else ExecuteRpc(view, method, args);
                    break;
                }

                case Op.Serialize:
                {
                    r.ReadInt32(); // sender
                    byte[] blob = Wire.ReadBlob(r);
                    if (room != null) ReadSerialization(blob);
                    break;
                }

                case Op.Own:
                {
                    int viewId = r.ReadInt32(), actor = r.ReadInt32();
                    if (room == null) break;
                    Player previous = ViewOwner(viewId);
                    owners[viewId] = actor;
                    PhotonView view = FindView(viewId);
                    if (view != null) Each<IPunOwnershipCallbacks>(t => t.OnOwnershipTransfered(view, previous));
                    break;
                }
            }
        }

        // ---- view serialization ----

        static void SendSerialization()
        {
            if (room == null || conn == null || room.PlayerCount < 2) return;
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int count = 0;
            foreach (PhotonView view in new List<PhotonView>(views.Values))
            {
                if (!view || !view.gameObject.activeInHierarchy || !IsViewMine(view.ViewID)) continue;
                List<IPunObservable> observed = view.Observed();
                if (observed.Count == 0) continue;
                try
                {
                    var stream = new PhotonStream(true, null);
                    var info = new PhotonMessageInfo();
                    foreach (IPunObservable o in observed) o.OnPhotonSerializeView(stream, info);
                    byte[] values = Codec.Encode(stream.Data.ToArray());
                    w.Write(view.ViewID);
                    w.Write(values);
                    count++;
                }
                catch (Exception e)
                {
                    if (serializeErrors.Add(view.ViewID)) LogException(e);
                }
            }
            if (count == 0) return;
            w.Flush();
            var blob = new MemoryStream();
            var bw = new BinaryWriter(blob);
            bw.Write(count);
            bw.Write(ms.ToArray());
            bw.Flush();
            conn.Send(Wire.Frame(Op.Serialize, f => Wire.WriteBlob(f, blob.ToArray())));
        }

        static void ReadSerialization(byte[] blob)
        {
            var r = new BinaryReader(new MemoryStream(blob));
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                int viewId = r.ReadInt32();
                var values = (object[])Codec.Read(r);
                PhotonView view = FindView(viewId);
                if (view == null || IsViewMine(viewId)) continue;
                var stream = new PhotonStream(false, new List<object>(values));
                var info = new PhotonMessageInfo();
                foreach (IPunObservable o in view.Observed())
                    Safe(() => o.OnPhotonSerializeView(stream, info));
            }
        }

        // ---- callbacks ----

        static void Each<T>(Action<T> call)
        {
            foreach (object target in targets.ToArray())
            {
                if (!(target is T t)) continue;
                if (target is UnityEngine.Object uo && !uo) { targets.Remove(target); continue; }
                Safe(() => call(t));
            }
        }

        static void Safe(Action a)
        {
            try { a(); }
            catch (Exception e) { LogException(e); }
        }

        static void LogException(Exception e) => Debug.LogException(e);
    }
}
