// Stands in for Photon's client transport: the value codec, the TCP connection with its reader thread, and the hidden object that pumps it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Photon.Realtime;
using PhotonWire;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    /// <summary>Typed values on the wire: one tag byte, then the value.</summary>
    internal static class Codec
    {
        const byte Int = 1, Bool = 2, Str = 3, Float = 4, Double = 5, Long = 6, Short = 7, Byte = 8,
            Date = 9, Vec3 = 10, Quat = 11, Objects = 12, Table = 13, TypedArray = 14, Vec2 = 15;

        static readonly Dictionary<Type, byte> ElementTags = new Dictionary<Type, byte>
        {
            { typeof(int), Int }, { typeof(bool), Bool }, { typeof(string), Str }, { typeof(float), Float },
            { typeof(double), Double }, { typeof(long), Long }, { typeof(short), Short }, { typeof(byte), Byte },
            { typeof(DateTime), Date }, { typeof(Vector3), Vec3 }, { typeof(Quaternion), Quat },
            { typeof(Vector2), Vec2 }, { typeof(Hashtable), Table }, { typeof(object[]), Objects },
        };

        public static byte[] Encode(object value)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            Write(w, value);
            w.Flush();
            return ms.ToArray();
        }

        public static object Decode(byte[] bytes) => Read(new BinaryReader(new MemoryStream(bytes)));

        public static void Write(BinaryWriter w, object v)
        {
            switch (v)
            {
                case null: w.Write(Wire.NullTag); break;
                case int i: w.Write(Int); w.Write(i); break;
                case bool b: w.Write(Bool); w.Write(b); break;
                case string s: w.Write(Str); w.Write(s); break;
                case float f: w.Write(Float); w.Write(f); break;
                case double d: w.Write(Double); w.Write(d); break;
                case long l: w.Write(Long); w.Write(l); break;
                case short sh: w.Write(Short); w.Write(sh); break;
                case byte by: w.Write(Byte); w.Write(by); break;
                case DateTime dt: w.Write(Date); w.Write(dt.ToBinary()); break;
                case Vector3 v3: w.Write(Vec3); w.Write(v3.x); w.Write(v3.y); w.Write(v3.z); break;
                case Vector2 v2: w.Write(Vec2); w.Write(v2.x); w.Write(v2.y); break;
                case Quaternion q: w.Write(Quat); w.Write(q.x); w.Write(q.y); w.Write(q.z); w.Write(q.w); break;
                case Hashtable h:
                    w.Write(Table); w.Write(h.Count);
                    foreach (var kv in h) { Write(w, kv.Key); Write(w, kv.Value); }
                    break;
                case object[] arr:
                    w.Write(Objects); w.Write(arr.Length);
                    foreach (object o in arr) Write(w, o);
                    break;
                case Array arr when ElementTags.TryGetValue(arr.GetType().GetElementType(), out byte tag):
                    w.Write(TypedArray); w.Write(tag); w.Write(arr.Length);
                    foreach (object o in arr) Write(w, o);
                    break;
                default:
                    throw new ArgumentException("Photon stand-in cannot send a value of type " + v.GetType().FullName);
            }
        }

        public static object Read(BinaryReader r)
        {
            byte tag = r.ReadByte();
            switch (tag)
            {
                case Wire.NullTag: return null;
                case Int: return r.ReadInt32();
                case Bool: return r.ReadBoolean();
                case Str: return r.ReadString();
                case Float: return r.ReadSingle();
                case Double: return r.ReadDouble();
                case Long: return r.ReadInt64();
                case Short: return r.ReadInt16();
                case Byte: return r.ReadByte();
                case Date: return DateTime.FromBinary(r.ReadInt64());
                case Vec3: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Vec2: return new Vector2(r.ReadSingle(), r.ReadSingle());
                case Quat: return new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                case Table:
                {
                    int n = r.ReadInt32();
                    var h = new Hashtable(n);
                    for (int i = 0; i < n; i++) { object k = Read(r); h[k] = Read(r); }
                    return h;
                }
                case Objects:
                {
                    var arr = new object[r.ReadInt32()];
                    for (int i = 0; i < arr.Length; i++) arr[i] = Read(r);
                    return arr;
                }
                case TypedArray:
                {
                    byte elem = r.ReadByte();
                    Type t = null;
                    foreach (var kv in ElementTags) if (kv.Value == elem) t = kv.Key;
                    Array arr = Array.CreateInstance(t, r.ReadInt32());
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(Read(r), i);
                    return arr;
                }
                default: throw new InvalidDataException("unknown value tag " + tag);
            }
        }

        public static List<KeyValuePair<byte[], byte[]>> EncodeProps(Hashtable h)
        {
            var list = new List<KeyValuePair<byte[], byte[]>>();
            if (h != null)
                foreach (var kv in h) list.Add(new KeyValuePair<byte[], byte[]>(Encode(kv.Key), Encode(kv.Value)));
            return list;
        }

        public static Hashtable DecodeProps(List<KeyValuePair<byte[], byte[]>> list)
        {
            var h = new Hashtable();
            foreach (var kv in list) h[Decode(kv.Key)] = Decode(kv.Value);
            return h;
        }
    }

    /// <summary>One TCP connection to the server stand-in. A reader thread queues each frame; the main thread takes them.</summary>
    internal sealed class Connection
    {
        /// <summary>A frame from the server, or (Frame null) the end of the connection and its cause.</summary>
        internal struct Incoming { public byte[] Frame; public DisconnectCause Cause; }

        readonly ConcurrentQueue<Incoming> inbox = new ConcurrentQueue<Incoming>();
        readonly object sendLock = new object();
        TcpClient tcp;
        volatile NetworkStream stream;
        int ended;
        volatile bool closedByUs;

        public Connection(string nick, string gameVersion)
        {
            // Connects over TCP on a background thread to the host and port from Wire.Endpoint,
            // then sends a Hello frame with the nickname and game version. PUN's
            // ConnectUsingSettings instead uses UDP by default, with the address from its server
            // settings.
            var (host, port) = Wire.Endpoint();
            var thread = new Thread(() => Run(host, port, nick, gameVersion)) { IsBackground = true, Name = "Photon reader" };
            thread.Start();
        }

        public bool TryTake(out Incoming item) => inbox.TryDequeue(out item);

        void Run(string host, int port, string nick, string gameVersion)
        {
            try
            {
                tcp = new TcpClient(AddressFamily.InterNetwork) { NoDelay = true };
                IPAddress address = host == "localhost" ? IPAddress.Loopback : Dns.GetHostAddresses(host)[0];
                tcp.Connect(address, port);
                stream = tcp.GetStream();
                if (ended != 0) { tcp.Close(); return; }
                Send(Wire.Frame(Op.Hello, w => { w.Write(nick ?? ""); w.Write(gameVersion ?? ""); }));
            }
            catch (Exception)
            {
                End(DisconnectCause.ExceptionOnConnect);
                return;
            }
            try
            {
                while (true)
                {
                    byte[] frame = Wire.ReadFrame(stream);
                    if (frame == null) { End(DisconnectCause.DisconnectByServerReasonUnknown); return; }
                    inbox.Enqueue(new Incoming { Frame = frame });
                }
            }
            catch (Exception)
            {
                End(DisconnectCause.Exception);
            }
        }

        void End(DisconnectCause cause)
        {
            if (Interlocked.Exchange(ref ended, 1) != 0) return;
            if (!closedByUs) inbox.Enqueue(new Incoming { Cause = cause });
            try { tcp?.Close(); } catch (Exception) { }
        }

        public void Send(byte[] frame)
        {
            try
            {
                lock (sendLock)
                {
                    NetworkStream s = stream;
                    if (s == null || ended != 0) return;
                    s.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception)
            {
                End(DisconnectCause.Exception);
            }
        }

        public void Close()
        {
            closedByUs = true;
            End(DisconnectCause.DisconnectByClientLogic);
        }
    }

    /// <summary>The hidden object that handles what the server sent, once a frame, on the main thread.</summary>
    internal sealed class PhotonMono : MonoBehaviour
    {
        void Update() => PhotonNetwork.Pump(Time.deltaTime);
    }
}
