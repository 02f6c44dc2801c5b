// Stands in for Photon's network protocol: the frames the client stand-in and the server stand-in exchange (no UnityEngine types here; linked into PhotonServer).
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotonWire
{
    // Every frame is [int32 length][byte Op][fields written with BinaryWriter]. Property tables travel
    // as opaque (key bytes, value bytes) pairs, each encoded by the client's value codec, so the server
    // merges and compares them by bytes without knowing their types.
    internal enum Op : byte
    {
        Hello = 1,      // c->s: nick, gameVersion
        Welcome,        // s->c: userId
        CreateRoom,     // c->s: name ("" = generate), maxPlayers, isOpen, isVisible, props, nick
        JoinRandom,     // c->s: expected props, expected maxPlayers, nick
        JoinRoom,       // c->s: name, nick
        LeaveRoom,      // c->s
        Joined,         // s->c: created, name, max, open, visible, props, myActor, master, players(actor, nick, userId), owners(view, actor)
        Failed,         // s->c: op, code, message
        PlayerEntered,  // s->c: actor, nick, userId
        PlayerLeft,     // s->c: actor, new master
        LeftRoom,       // s->c
        SetProps,       // c->s: props
        Props,          // s->c: sender actor, props (to everyone in the room, the sender too)
        SetFlags,       // c->s: open, visible
        Flags,          // s->c: open, visible
        Rpc,            // c->s: viewId, method, args blob;  s->c: sender, viewId, method, args blob
        Serialize,      // c->s: blob;  s->c: sender, blob
        Own,            // c->s: viewId;  s->c: viewId, actor
    }

    internal static class Wire
    {
        public const byte NullTag = 0;

        public static byte[] Frame(Op op, Action<BinaryWriter> body = null)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            w.Write((byte)op);
            body?.Invoke(w);
            w.Flush();
            byte[] bytes = ms.ToArray();
            BitConverter.TryWriteBytes(new Span<byte>(bytes, 0, 4), bytes.Length - 4);
            return bytes;
        }

        /// <summary>Reads one frame body (starting with the Op byte); null at the end of the stream.</summary>
        public static byte[] ReadFrame(Stream s)
        {
            byte[] head = new byte[4];
            if (!ReadExactly(s, head)) return null;
            int len = BitConverter.ToInt32(head, 0);
            if (len <= 0 || len > 64 * 1024 * 1024) throw new IOException("bad frame length " + len);
            byte[] body = new byte[len];
            if (!ReadExactly(s, body)) return null;
            return body;
        }

        static bool ReadExactly(Stream s, byte[] buf)
        {
            int got = 0;
            while (got < buf.Length)
            {
                int n = s.Read(buf, got, buf.Length - got);
                if (n <= 0) return false;
                got += n;
            }
            return true;
        }

        public static void WriteBlob(BinaryWriter w, byte[] b) { w.Write(b.Length); w.Write(b); }
        public static byte[] ReadBlob(BinaryReader r) => r.ReadBytes(r.ReadInt32());

        public static void WriteProps(BinaryWriter w, List<KeyValuePair<byte[], byte[]>> props)
        {
            w.Write(props.Count);
            foreach (var p in props) { WriteBlob(w, p.Key); WriteBlob(w, p.Value); }
        }

        public static List<KeyValuePair<byte[], byte[]>> ReadProps(BinaryReader r)
        {
            int n = r.ReadInt32();
            var list = new List<KeyValuePair<byte[], byte[]>>(n);
            for (int i = 0; i < n; i++) { byte[] k = ReadBlob(r); list.Add(new KeyValuePair<byte[], byte[]>(k, ReadBlob(r))); }
            return list;
        }

        public static bool IsNull(byte[] value) => value.Length == 1 && value[0] == NullTag;
        public static string KeyOf(byte[] bytes) => Convert.ToBase64String(bytes);

        /// <summary>The PHOTON_SERVER setting, host:port, localhost:5055 when unset.</summary>
        public static (string host, int port) Endpoint()
        {
            string s = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            string host = "localhost";
            int port = 5055;
            if (!string.IsNullOrWhiteSpace(s))
            {
                s = s.Trim();
                int colon = s.LastIndexOf(':');
                if (colon < 0) host = s;
                else
                {
                    if (colon > 0) host = s.Substring(0, colon);
                    if (!int.TryParse(s.Substring(colon + 1), out port)) port = 5055;
                }
            }
            return (host, port);
        }
    }
}
