// The traffic server stand-in. The real traffic server can't be had here, so this small server
// answers the program's requests on 127.0.0.1 with the cities in cities.txt. The program reaches
// it through its proxy preference; the address in each request line is ignored and never
// printed, logged or stored.
//
// Usage: mono TrafficServer.exe <port> [cities file]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Crypto;
using TrafficComms;

namespace TrafficServer
{
    class Program
    {
        /// <summary>
        /// The key written in CommsHandler.
        /// </summary>
        static readonly byte[] Key = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

        static List<City> cities;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            cities = City.Load(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cities.txt"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("traffic server stand-in: listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("traffic server stand-in: request failed: " + e.Message);
                    }
                }
            }
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n')
                if (b != '\r')
                    line.Append((char)b);
            return line.ToString();
        }

        static void Serve(NetworkStream stream)
        {
            ReadLine(stream); // the request line, with the address: not used
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            string expect;
            if (headers.TryGetValue("Expect", out expect) && expect.ToLowerInvariant().Contains("100-continue"))
                Send(stream, "HTTP/1.1 100 Continue\r\n\r\n", null);

            string length;
            byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
            for (int read = 0; read < body.Length; )
            {
                int n = stream.Read(body, read, body.Length - read);
                if (n <= 0)
                    throw new EndOfStreamException();
                read += n;
            }

            // A customer request comes XTEA-wrapped: a little-endian plain length, then 8-byte blocks.
            int plainLength = body.Length >= 4 ? BitConverter.ToInt32(body, 0) : -1;
            bool wrapped = plainLength >= 0 && body.Length == 4 + plainLength + (8 - plainLength % 8);
            XteaCipher cipher = new XteaCipher();
            string userAgent;
            headers.TryGetValue("User-Agent", out userAgent);

            byte[] message = Answer(wrapped ? cipher.Decrypt(body, Key) : body, userAgent ?? "");
            MemoryStream reply = new MemoryStream();
            BigEndianBinaryWriter writer = new BigEndianBinaryWriter(reply);
            writer.Write(message.Length);
            writer.Write(message);
            byte[] replyBody = wrapped ? cipher.Encrypt(reply.ToArray(), Key) : reply.ToArray();
            Send(stream, "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + replyBody.Length + "\r\nConnection: close\r\n\r\n", replyBody);
        }

        static void Send(Stream stream, string head, byte[] body)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(head);
            stream.Write(bytes, 0, bytes.Length);
            if (body != null)
                stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>
        /// A short hexadecimal key derived from the text (FNV-1a, 64 bits).
        /// </summary>
        static string MakeKey(string text)
        {
            ulong hash = 14695981039346656037UL;
            foreach (char c in text)
                hash = (hash ^ c) * 1099511628211UL;
            return hash.ToString("X16");
        }

        /// <summary>
        /// Reads the request's segments (9: the client's key; 104: its answer to a dialog, or the
        /// name of the service it asks for) and builds the reply's segments.
        /// </summary>
        static byte[] Answer(byte[] request, string userAgent)
        {
            string cityCode = "";
            int market = -1;
            string name = null;
            bool ok = false;
            Dictionary<int, string> texts = new Dictionary<int, string>();
            Dictionary<int, List<int>> choices = new Dictionary<int, List<int>>();

            BigEndianBinaryReader r = new BigEndianBinaryReader(new MemoryStream(request));
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                int id = r.ReadInt32();
                long end = r.ReadInt32() + r.BaseStream.Position;
                if (id == 9)
                {
                    cityCode = r.ReadUTF();
                    r.ReadUTF();
                    r.ReadUTF();
                    market = r.ReadInt32();
                }
                else if (id == MessageResponseSegment2.nSEGMENT_IDENTITY)
                {
                    name = r.ReadUTF();
                    ok = r.ReadByte() == 1;
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        byte type = r.ReadByte();
                        int item = r.ReadInt32();
                        if (type == 1)
                            texts[item] = r.ReadUTF();
                        else
                        {
                            List<int> selected = new List<int>();
                            for (int n = r.ReadInt32(); n > 0; n--)
                                selected.Add(r.ReadInt32());
                            choices[item] = selected;
                        }
                    }
                }
                r.BaseStream.Position = end;
            }

            MessageBuilder reply = new MessageBuilder();
            switch (name)
            {
                case null:
                    City shown = cities.Find(c => c.Id == market);
                    reply.WriteSegment(102, shown != null ? shown.IncidentBytes() : new byte[4]);
                    break;
                case Message.MessageServiceMap:
                    List<string> names = cities.ConvertAll(c => c.Name);
                    reply.WriteSegment(103, new Dialog().Single(1, "City", 0, names.ToArray()).Build("Change City", Message.MessageServiceMapResponse));
                    break;
                case Message.MessageServiceMapResponse:
                    if (ok)
                    {
                        City chosen = cities[choices[1][0]];
                        string[] agent = userAgent.Split('/');
                        reply.WriteSegment(12, chosen.MapBytes());
                        reply.WriteSegment(9, KeySegment(chosen.Code, MakeKey((agent.Length > 4 ? agent[4] : "") + ":" + chosen.Code)));
                        reply.WriteSegment(102, chosen.IncidentBytes());
                    }
                    break;
                case Message.MessageServiceRegister:
                    reply.WriteSegment(103, Register(null));
                    break;
                case Message.MessageServiceRegisterResponse:
                    if (ok && texts[1].Trim().Length == 0)
                        reply.WriteSegment(103, Register("Email address is required."));
                    else if (ok)
                    {
                        reply.WriteSegment(9, KeySegment(cityCode, MakeKey(texts[1].Trim() + ":" + texts[2])));
                        reply.WriteSegment(103, Wizard(Message.MessageServiceSubscribeNewResponse, texts, choices, false));
                    }
                    break;
                case Message.MessageServiceAccount:
                    reply.WriteSegment(103, Wizard(Message.MessageServiceSubscribeChangeResponse, texts, choices, false));
                    break;
                case Message.MessageServiceSubscribeNewResponse:
                case Message.MessageServiceSubscribeChangeResponse:
                    // Billing: the stand-in never takes a payment.
                    if (ok)
                        reply.WriteSegment(103, Wizard(name, texts, choices, true));
                    break;
            }
            return reply.getMessage().toBytes();
        }

        static byte[] KeySegment(string cityCode, string key)
        {
            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            w.Write(cityCode);
            w.Write(key);
            return m.ToArray();
        }

        static byte[] Register(string problem)
        {
            Dialog dialog = new Dialog();
            if (problem != null)
                dialog.Text(3, "", problem);
            return dialog.Edit(1, "Email", "").Edit(2, "Password", "").Build("Register", Message.MessageServiceRegisterResponse);
        }

        /// <summary>
        /// The subscription wizard with every item SubscribeDialog reads, filled with the answers
        /// already given; a declined payment puts its problem in item 0, pointing at the card
        /// number (32).
        /// </summary>
        static byte[] Wizard(string name, Dictionary<int, string> texts, Dictionary<int, List<int>> choices, bool declined)
        {
            Func<int, string> text = id => texts.ContainsKey(id) ? texts[id] : "";
            Func<int, int> selected = id => choices.ContainsKey(id) && choices[id].Count > 0 ? choices[id][0] : 0;
            List<string> months = new List<string>();
            for (int m = 1; m <= 12; m++)
                months.Add(m.ToString("00"));
            List<string> years = new List<string>();
            for (int y = DateTime.Now.Year; y < DateTime.Now.Year + 10; y++)
                years.Add(y.ToString());

            return new Dialog()
                .Choice(0, "Problems", declined ? new[] { 32 } : new int[0], declined ? new[] { "The payment was declined: check the card number." } : new string[0], new int[0])
                .Edit(1, "", "n")
                .Single(2, "Plan", selected(2), "One city", "Two cities", "All cities")
                .Choice(3, "Cities", null, cities.ConvertAll(c => c.Name).ToArray(), choices.ContainsKey(3) ? choices[3].ToArray() : new int[0])
                .Edit(10, "Email", text(10)).Edit(11, "Password", text(11))
                .Edit(12, "First name", text(12)).Edit(13, "Last name", text(13)).Edit(20, "Email", text(20))
                .Edit(14, "Address", text(14)).Edit(15, "Address", text(15)).Edit(16, "City", text(16))
                .Single(17, "State", selected(17), "CA", "IL", "NY", "OR", "TX", "WA")
                .Edit(18, "Zip", text(18)).Edit(19, "Phone", text(19))
                .Edit(30, "Name on card", text(30))
                .Single(31, "Card type", selected(31), "Visa", "MasterCard", "Discover", "Amex")
                .Edit(32, "Card number", text(32))
                .Single(33, "Month", selected(33), months.ToArray())
                .Single(34, "Year", selected(34), years.ToArray())
                .Edit(35, "Security code", text(35))
                .Build("Subscription", name);
        }
    }

    /// <summary>
    /// A server dialog (segment 103) in the layout MessageSegment2 reads.
    /// </summary>
    class Dialog
    {
        MemoryStream items = new MemoryStream();
        int count;

        Dialog Item(byte type, Action<BigEndianBinaryWriter> body)
        {
            MemoryStream b = new MemoryStream();
            body(new BigEndianBinaryWriter(b));
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(items);
            w.Write(type);
            w.Write((int)b.Length);
            w.Write(b.ToArray());
            count++;
            return this;
        }

        public Dialog Text(int id, string title, string text)
        {
            return Item(TextItem.nTYPE, w => { w.Write(id); w.Write(title); w.Write(text); });
        }

        public Dialog Edit(int id, string title, string text)
        {
            return Item(EditItem.nTYPE, w => { w.Write(id); w.Write(title); w.Write(text); });
        }

        /// <summary>
        /// Option ids are their positions, as SingleChoiceItem uses SelectedItem as both.
        /// </summary>
        public Dialog Single(int id, string title, int selected, params string[] options)
        {
            return Item(SingleChoiceItem.nTYPE, w =>
            {
                w.Write(id); w.Write(title); w.Write(true); w.Write(selected); w.Write(options.Length);
                for (int i = 0; i < options.Length; i++)
                {
                    w.Write(i); w.Write(options[i]);
                }
            });
        }

        /// <summary>
        /// Option ids are the given ones, or their positions when ids is null.
        /// </summary>
        public Dialog Choice(int id, string title, int[] ids, string[] options, int[] selected)
        {
            return Item(ChoiceItem.nTYPE, w =>
            {
                w.Write(id); w.Write(title); w.Write(options.Length);
                for (int i = 0; i < options.Length; i++)
                {
                    int optionId = ids != null ? ids[i] : i;
                    w.Write(optionId); w.Write(Array.IndexOf(selected, optionId) >= 0); w.Write(options[i]);
                }
            });
        }

        public byte[] Build(string title, string name)
        {
            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            w.Write(title); w.Write(name);
            w.Write(Command.nOK); w.Write("OK");
            w.Write(Command.nCANCEL); w.Write("Cancel");
            w.Write(count);
            w.Write(items.ToArray());
            return m.ToArray();
        }
    }
}
