/*
 * Serves one HTTP request per connection on a background thread. For each request it reads the
 * headers, reads the body by Content-Length, and tells XTEA-wrapped bodies from plain ones by
 * their length. It records the unwrapped body and answers with the next queued reply, framed by
 * its length and wrapped only if the request was. Tests queue replies with Reply before the
 * program calls, then read Requests, Wrapped, UserAgent and Segments. Replies and Requests are
 * locked because both the serving thread and the test thread touch them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Crypto;
using TrafficComms;

namespace Traffic.Tests
{
    /// <summary>
    /// A loopback HTTP listener that the program reaches as its proxy: it keeps each request's
    /// message (unwrapped when XTEA-wrapped) and answers with the next queued reply message,
    /// wrapped the same way.
    /// </summary>
    public class LoopbackServer : IDisposable
    {
        static readonly byte[] Key = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 };

        /// <summary>
        /// Port 0 lets the system pick a free port; Port reads the chosen one back from the bound
        /// endpoint.
        /// </summary>
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly Queue<byte[]> Replies = new Queue<byte[]>();
        public readonly List<byte[]> Requests = new List<byte[]>();
        public readonly List<bool> Wrapped = new List<bool>();
        public string UserAgent;

        public LoopbackServer()
        {
            // The listener starts before the thread so that Port is valid when the constructor
            // returns and the first accept has a bound socket.
            listener.Start();
            Thread thread = new Thread(Serve);
            // As a background thread, a pending accept does not keep the test process alive.
            thread.IsBackground = true;
            thread.Start();
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>
        /// All the segments go into one message, in order, and queue as one reply; replies answer
        /// requests first in, first out, and this returns the server for chaining.
        /// </summary>
        public LoopbackServer Reply(params Segment[] segments)
        {
            MessageBuilder builder = new MessageBuilder();
            foreach (Segment s in segments)
                builder.WriteSegment(s);
            lock (Replies)
                Replies.Enqueue(builder.getMessage().toBytes());
            return this;
        }

        public int RequestCount { get { lock (Requests) return Requests.Count; } }

        static string Line(Stream s)
        {
            StringBuilder b = new StringBuilder();
            // Reads bytes until LF or end of stream and drops every CR, so CRLF lines come back
            // bare; the blank line ending the headers, and end of stream, both give "".
            for (int c = s.ReadByte(); c != -1 && c != '\n'; c = s.ReadByte())
                if (c != '\r') b.Append((char)c);
            return b.ToString();
        }

        void Serve()
        {
            // Dispose stops the listener, which makes the pending accept throw; the catch below
            // then ends the thread quietly, as it does for any other failure.
            try
            {
                while (true)
                    using (TcpClient client = listener.AcceptTcpClient())
                    {
                        NetworkStream s = client.GetStream();
                        // The request line is read and discarded; method and path are not checked.
                        Line(s);
                        int length = 0;
                        for (string h = Line(s); h.Length > 0; h = Line(s))
                        {
                            string lower = h.ToLowerInvariant();
                            // Header names are matched case-insensitively; "content-length:" is 15
                            // characters, so Substring(15) leaves just the value.
                            if (lower.StartsWith("content-length:")) length = int.Parse(h.Substring(15).Trim());
                            if (lower.StartsWith("user-agent:")) UserAgent = h.Substring(11).Trim();
                            // A client that sent Expect waits for 100 Continue before sending the
                            // body, so it is answered here, during the header loop.
                            if (lower.StartsWith("expect:")) Send(s, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                        }
                        byte[] body = new byte[length];
                        for (int read = 0; read < length; read += s.Read(body, read, length - read)) { }
                        // BitConverter reads the first four bytes in the machine's byte order as
                        // the plain length; bodies under four bytes count as unwrapped.
                        int plain = length >= 4 ? BitConverter.ToInt32(body, 0) : -1;
                        // A wrapped body is 4 + plain padded up to the next multiple of 8, with a
                        // full 8 added when plain already is one: plain 13 gives 4+13+3 = 20,
                        // plain 16 gives 4+16+8 = 28.
                        bool wrapped = plain >= 0 && length == 4 + plain + (8 - plain % 8);
                        byte[] reply;
                        lock (Replies)
                            reply = Replies.Count > 0 ? Replies.Dequeue() : new byte[0];
                        MemoryStream m = new MemoryStream();
                        BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
                        // The reply is framed as a big-endian 4-byte length and then its bytes;
                        // that whole frame is what gets encrypted.
                        w.Write(reply.Length);
                        w.Write(reply);
                        byte[] answer = wrapped ? new XteaCipher().Encrypt(m.ToArray(), Key) : m.ToArray();
                        lock (Requests)
                        {
                            // The request and its wrapped flag are added under one lock, so
                            // Requests[i] and Wrapped[i] always describe the same request.
                            Requests.Add(wrapped ? new XteaCipher().Decrypt(body, Key) : body);
                            Wrapped.Add(wrapped);
                        }
                        // Connection: close matches the client being closed when the using block
                        // ends.
                        Send(s, Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n"));
                        Send(s, answer);
                    }
            }
            catch (Exception)
            {
            }
        }

        static void Send(Stream s, byte[] bytes)
        {
            s.Write(bytes, 0, bytes.Length);
            s.Flush();
        }

        /// <summary>
        /// The segments of a request, by id.
        /// </summary>
        public Dictionary<int, byte[]> Segments(int request)
        {
            Dictionary<int, byte[]> segments = new Dictionary<int, byte[]>();
            // Parses the recorded request as repeated entries of an int id, an int length and that
            // many bytes; a repeated id keeps its last bytes.
            BigEndianBinaryReader r = new BigEndianBinaryReader(new MemoryStream(Requests[request]));
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                int id = r.ReadInt32();
                segments[id] = r.ReadBytes(r.ReadInt32());
            }
            return segments;
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }

    /// <summary>
    /// A segment made of the given bytes.
    /// </summary>
    public class RawSegment : Segment
    {
        readonly int id;
        readonly byte[] bytes;

        public RawSegment(int id, byte[] bytes) { this.id = id; this.bytes = bytes; }
        /// <summary>
        /// Whatever the action writes through the big-endian writer becomes the segment's bytes.
        /// </summary>
        public RawSegment(int id, Action<BigEndianBinaryWriter> write)
        {
            this.id = id;
            MemoryStream m = new MemoryStream();
            write(new BigEndianBinaryWriter(m));
            bytes = m.ToArray();
        }

        public int Identity { get { return id; } }
        public byte[] getBytes() { return bytes; }
        public BigEndianBinaryReader openDataInputStream() { return new BigEndianBinaryReader(new MemoryStream(bytes)); }
    }
}
