// Stands in for Photon's cloud: a room and relay server on loopback (127.0.0.1, port of PHOTON_SERVER, default 5055).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PhotonWire;

namespace PhotonServer
{
    sealed class Client
    {
        public TcpClient Tcp;
        public NetworkStream Stream;
        public readonly BlockingCollection<byte[]> Outbox = new BlockingCollection<byte[]>();
        public string UserId = "";
        public string Nick = "";
        public string Version = "";
        public bool Welcomed;
        public Room Room;
        public int Actor;
        public string Name => Nick != "" ? Nick : UserId;
        public void Send(byte[] frame) { try { Outbox.Add(frame); } catch (InvalidOperationException) { } }
    }

    sealed class Room
    {
        public string Name, Version;
        public byte MaxPlayers;
        public bool IsOpen, IsVisible;
        public readonly Dictionary<string, KeyValuePair<byte[], byte[]>> Props = new Dictionary<string, KeyValuePair<byte[], byte[]>>();
        public readonly SortedDictionary<int, Client> Players = new SortedDictionary<int, Client>();
        public readonly Dictionary<int, int> Owners = new Dictionary<int, int>();
        public int NextActor = 1;
        public int Master => Players.Count > 0 ? Players.Keys.First() : 0;
        public bool Full => MaxPlayers != 0 && Players.Count >= MaxPlayers;
    }

    static class Program
    {
        // Photon's error codes for the failed operations.
        const short GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758, NoRandomMatchFound = 32760, InvalidOperation = -2;

        static readonly object Gate = new object();
        static readonly List<Room> Rooms = new List<Room>();
        static readonly Random Rng = new Random();

        static void Main()
        {
            int port = Wire.Endpoint().port;
            // Listens over TCP and only on loopback, so only clients on this machine can connect,
            // whatever host PHOTON_SERVER names. Photon's own port 5055 is a UDP port.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"Photon stand-in server listening on 127.0.0.1:{port}");
            while (true)
            {
                TcpClient tcp = listener.AcceptTcpClient();
                tcp.NoDelay = true;
                var client = new Client { Tcp = tcp, Stream = tcp.GetStream() };
                new Thread(() => Write(client)) { IsBackground = true }.Start();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Write(Client c)
        {
            try
            {
                foreach (byte[] frame in c.Outbox.GetConsumingEnumerable()) c.Stream.Write(frame, 0, frame.Length);
            }
            catch (Exception) { try { c.Tcp.Close(); } catch (Exception) { } }
        }

        static void Serve(Client c)
        {
            try
            {
                byte[] frame;
                while ((frame = Wire.ReadFrame(c.Stream)) != null)
                    lock (Gate) Handle(c, new BinaryReader(new MemoryStream(frame)));
            }
            catch (Exception) { }
            // A dropped connection removes the player at once. Photon does that only when the
            // room's PlayerTtl is 0; this stub keeps no inactive players.
            lock (Gate) Leave(c, confirm: false);
            c.Outbox.CompleteAdding();
            try { c.Tcp.Close(); } catch (Exception) { }
        }

        static void Handle(Client c, BinaryReader r)
        {
            var op = (Op)r.ReadByte();
            if (op != Op.Hello && !c.Welcomed) return;
            switch (op)
            {
                case Op.Hello:
                    c.Nick = r.ReadString();
                    c.Version = r.ReadString();
                    c.UserId = Guid.NewGuid().ToString("N");
                    c.Welcomed = true;
                    c.Send(Wire.Frame(Op.Welcome, w => w.Write(c.UserId)));
                    break;

                case Op.CreateRoom:
                {
                    string name = r.ReadString();
                    byte max = r.ReadByte();
                    bool open = r.ReadBoolean(), visible = r.ReadBoolean();
                    var props = Wire.ReadProps(r);
                    c.Nick = r.ReadString();
                    if (c.Room != null) { Fail(c, op, InvalidOperation, "Already in a room."); break; }
                    if (name == "") do name = NewRoomName(); while (Find(name, null) != null);
                    else if (Find(name, null) != null) { Fail(c, op, GameIdAlreadyExists, "A game with the specified id already exist."); break; }
                    var room = new Room { Name = name, Version = c.Version, MaxPlayers = max, IsOpen = open, IsVisible = visible };
                    foreach (var p in props) if (!Wire.IsNull(p.Value)) room.Props[Wire.KeyOf(p.Key)] = p;
                    Rooms.Add(room);
                    Console.WriteLine($"room {name} created by {c.Name}");
                    Enter(c, room, created: true);
                    break;
                }

                case Op.JoinRandom:
                {
                    var expected = Wire.ReadProps(r);
                    byte expectedMax = r.ReadByte();
                    c.Nick = r.ReadString();
                    if (c.Room != null) { Fail(c, op, InvalidOperation, "Already in a room."); break; }
                    // Compares the expected properties against every stored room property.
                    // Photon's random matchmaking filters only on the properties listed for the
                    // lobby.
                    Room room = Rooms.FirstOrDefault(x => x.Version == c.Version && x.IsOpen && x.IsVisible && !x.Full
                        && (expectedMax == 0 || x.MaxPlayers == expectedMax)
                        && expected.All(e => x.Props.TryGetValue(Wire.KeyOf(e.Key), out var have) && have.Value.AsSpan().SequenceEqual(e.Value)));
                    if (room == null) { Fail(c, op, NoRandomMatchFound, "No match found"); break; }
                    Console.WriteLine($"{c.Name} joined {room.Name}");
                    Enter(c, room, created: false);
                    break;
                }

                case Op.JoinRoom:
                {
                    string name = r.ReadString();
                    c.Nick = r.ReadString();
                    if (c.Room != null) { Fail(c, op, InvalidOperation, "Already in a room."); break; }
                    Room room = Find(name, c.Version);
                    if (room == null) { Fail(c, op, GameDoesNotExist, "Game does not exist"); break; }
                    if (!room.IsOpen) { Fail(c, op, GameClosed, "Game closed"); break; }
                    if (room.Full) { Fail(c, op, GameFull, "Game full"); break; }
                    Console.WriteLine($"{c.Name} joined {room.Name}");
                    Enter(c, room, created: false);
                    break;
                }

                case Op.LeaveRoom:
                    Leave(c, confirm: true);
                    break;

                case Op.SetProps:
                {
                    var props = Wire.ReadProps(r);
                    Room room = c.Room;
                    if (room == null) break;
                    foreach (var p in props)
                    {
                        if (Wire.IsNull(p.Value)) room.Props.Remove(Wire.KeyOf(p.Key));
                        else room.Props[Wire.KeyOf(p.Key)] = p;
                    }
                    byte[] frame = Wire.Frame(Op.Props, w => { w.Write(c.Actor); Wire.WriteProps(w, props); });
                    foreach (Client other in room.Players.Values) other.Send(frame);
                    break;
                }

                case Op.SetFlags:
                {
                    bool open = r.ReadBoolean(), visible = r.ReadBoolean();
                    Room room = c.Room;
                    if (room == null) break;
                    room.IsOpen = open;
                    room.IsVisible = visible;
                    ToOthers(c, Wire.Frame(Op.Flags, w => { w.Write(open); w.Write(visible); }));
                    break;
                }

                case Op.Rpc:
                {
                    int viewId = r.ReadInt32();
                    string method = r.ReadString();
                    byte[] args = Wire.ReadBlob(r);
                    Room room = c.Room;
                    if (room == null) break;
                    byte[] frame = Wire.Frame(Op.Rpc, w => { w.Write(c.Actor); w.Write(viewId); w.Write(method); Wire.WriteBlob(w, args); });
                    ToOthers(c, frame);
                    break;
                }

                case Op.Serialize:
                {
                    byte[] blob = Wire.ReadBlob(r);
                    if (c.Room != null) ToOthers(c, Wire.Frame(Op.Serialize, w => { w.Write(c.Actor); Wire.WriteBlob(w, blob); }));
                    break;
                }

                case Op.Own:
                {
                    int viewId = r.ReadInt32();
                    Room room = c.Room;
                    if (room == null) break;
                    room.Owners[viewId] = c.Actor;
                    ToOthers(c, Wire.Frame(Op.Own, w => { w.Write(viewId); w.Write(c.Actor); }));
                    break;
                }
            }
        }

        static void Enter(Client c, Room room, bool created)
        {
            c.Room = room;
            c.Actor = room.NextActor++;
            room.Players[c.Actor] = c;
            c.Send(Wire.Frame(Op.Joined, w =>
            {
                w.Write(created); w.Write(room.Name); w.Write(room.MaxPlayers); w.Write(room.IsOpen); w.Write(room.IsVisible);
                Wire.WriteProps(w, room.Props.Values.ToList());
                w.Write(c.Actor); w.Write(room.Master);
                w.Write(room.Players.Count);
                foreach (var p in room.Players) { w.Write(p.Key); w.Write(p.Value.Nick); w.Write(p.Value.UserId); }
                w.Write(room.Owners.Count);
                foreach (var o in room.Owners) { w.Write(o.Key); w.Write(o.Value); }
            }));
            ToOthers(c, Wire.Frame(Op.PlayerEntered, w => { w.Write(c.Actor); w.Write(c.Nick); w.Write(c.UserId); }));
        }

        /// <summary>Takes the client out of its room (an explicit LeaveRoom, or a dropped connection).</summary>
        static void Leave(Client c, bool confirm)
        {
            Room room = c.Room;
            if (room != null)
            {
                room.Players.Remove(c.Actor);
                foreach (int view in room.Owners.Where(o => o.Value == c.Actor).Select(o => o.Key).ToList()) room.Owners.Remove(view);
                Console.WriteLine($"{c.Name} left {room.Name}");
                if (room.Players.Count == 0) Rooms.Remove(room);
                else
                {
                    int actor = c.Actor, master = room.Master;
                    byte[] frame = Wire.Frame(Op.PlayerLeft, w => { w.Write(actor); w.Write(master); });
                    foreach (Client other in room.Players.Values) other.Send(frame);
                }
                c.Room = null;
                c.Actor = 0;
            }
            if (confirm) c.Send(Wire.Frame(Op.LeftRoom));
        }

        static void ToOthers(Client c, byte[] frame)
        {
            foreach (Client other in c.Room.Players.Values) if (other != c) other.Send(frame);
        }

        static void Fail(Client c, Op op, short code, string message) =>
            c.Send(Wire.Frame(Op.Failed, w => { w.Write((byte)op); w.Write(code); w.Write(message); }));

        static Room Find(string name, string version) =>
            Rooms.FirstOrDefault(x => x.Name == name && (version == null || x.Version == version));

        static string NewRoomName()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var s = new char[6];
            for (int i = 0; i < s.Length; i++) s[i] = chars[Rng.Next(chars.Length)];
            return new string(s);
        }
    }
}
