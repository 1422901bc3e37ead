/*
 * Gives the tests a running main form and builds the bytes a LoopbackServer sends back or
 * receives. Start clears stored state through Ui.FreshStart, points every request at the server's
 * port, writes map.bin from a MapFileBuilder, then pumps messages until the form shows. Running
 * closes the form when a test's using block ends. Sensor and Info write an incident body, Incident
 * frames it, and Incidents puts a count and the framed incidents into segment 102. Answers reads a
 * response segment back in the order its fields were written.
 */
using System;
using System.IO;
using TrafficApplication;
using TrafficComms;
using USMapSupport;

namespace Traffic.Tests
{
    /// <summary>
    /// Starts the program's main form on a stored map, with its requests sent to a loopback
    /// server, and builds the segments the server answers with.
    /// </summary>
    public static class Program
    {
        public static MapFileBuilder City()
        {
            // The bounds span 30000 by 20000, and both the default and the centre point sit at
            // 15000,10000, the middle of those bounds.
            return new MapFileBuilder { Id = 7, Top = 20000, Left = 0, Bottom = 0, Right = 30000, Zoom = 1, DefaultX = 15000, DefaultY = 10000, CentreX = 15000, CentreY = 10000 }
                .Layer(1)
                .Add(MapFileBuilder.Polyline(EntityType.REGION, 0, 100, 100, 100, 0, 0, 100, -100, 0))
                .Add(MapFileBuilder.Polyline(EntityType.HIGHWAY_PRIMARY, 0, 15000, 10000, 100, 0));
        }

        /// <summary>
        /// A main form, shown, with map.bin holding the given map (none when null).
        /// </summary>
        public static Running Start(LoopbackServer server, MapFileBuilder map)
        {
            // FreshStart must run before map.bin is written, because it deletes map.bin. With no
            // server, the preferences get port 9, FreshStart's own default.
            Ui.FreshStart(server != null ? server.Port : 9);
            // A null map leaves no map.bin at all, since FreshStart has just removed it.
            if (map != null)
                File.WriteAllBytes(Utility.GetFullPath("map.bin"), map.Build());
            Running running = new Running(new MapForm());
            running.Form.Show();
            // Pumps messages until the form reports Visible, up to Until's default of 10 seconds;
            // the result of Until is not checked here.
            Ui.Until(() => running.Form.Visible);
            return running;
        }

        /// <summary>
        /// A main form, closed and disposed with the test.
        /// </summary>
        public sealed class Running : IDisposable
        {
            public readonly MapForm Form;

            public Running(MapForm form) { Form = form; }

            public void Dispose()
            {
                Form.Close();
                Form.Dispose();
            }
        }

        public static MapControl Map(MapForm form)
        {
            return Ui.Get<MapControl>(form, "map");
        }

        public static byte[] Sensor(int id, int speed, short x, short y, string description)
        {
            // Type 1 body, in this order: id, speed, x, y, a true flag with the short 90, then a
            // flag saying whether a description follows, and the string only when it is non-null.
            return Incident(1, w =>
            {
                w.Write(id); w.Write(speed); w.Write(x); w.Write(y);
                w.Write(true); w.Write((short)90);
                w.Write(description != null);
                if (description != null) w.Write(description);
            });
        }

        public static byte[] Info(int id, short x, short y, string road, string description)
        {
            // Type 2 body, in this order: id, x, y, a false flag, the description (always
            // written), a true flag with the fixed text "at 1st St", then the road.
            return Incident(2, w =>
            {
                w.Write(id); w.Write(x); w.Write(y);
                w.Write(false);
                w.Write(description);
                w.Write(true); w.Write("at 1st St");
                w.Write(road);
            });
        }

        static byte[] Incident(byte type, Action<BigEndianBinaryWriter> body)
        {
            MemoryStream b = new MemoryStream();
            body(new BigEndianBinaryWriter(b));
            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            // The body is written into its own stream first so that its length is known before the
            // frame. The frame is the type byte, the int32 length, then the body. For example, a
            // Sensor with no description has a 16-byte body (4+4+2+2+1+2+1) and a 21-byte frame.
            w.Write(type); w.Write((int)b.Length); w.Write(b.ToArray());
            return m.ToArray();
        }

        public static Segment Incidents(params byte[][] incidents)
        {
            return new RawSegment(102, w =>
            {
                // The count comes first, then each incident's framed bytes back to back, with no
                // separator between them.
                w.Write(incidents.Length);
                foreach (byte[] incident in incidents) w.Write(incident);
            });
        }

        public static Segment Key(string cityCode, string key)
        {
            // Segment 9 carries the city code and then the key, the same segment id and leading
            // field order that SecuritySettings puts into signed requests.
            return new RawSegment(9, w => { w.Write(cityCode); w.Write(key); });
        }

        /// <summary>
        /// Reads a MessageResponseSegment2 back: its name, whether it was OK, and per item the
        /// answer as text (edit items) or the selected option ids joined by commas.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, string> Answers(byte[] response, out string name, out bool ok)
        {
            // Field order is name, OK flag, item count, then per item a type byte and an id. Type
            // 1 holds one string; any other type holds a count of int ids. For example, ids 3 and
            // 5 give "3,5", and a count of zero gives "".
            BigEndianBinaryReader r = new BigEndianBinaryReader(new MemoryStream(response));
            name = r.ReadUTF();
            ok = r.ReadBoolean();
            System.Collections.Generic.Dictionary<int, string> answers = new System.Collections.Generic.Dictionary<int, string>();
            for (int n = r.ReadInt32(); n > 0; n--)
            {
                byte type = r.ReadByte();
                int id = r.ReadInt32();
                if (type == 1)
                    answers[id] = r.ReadUTF();
                else
                {
                    string ids = "";
                    for (int c = r.ReadInt32(); c > 0; c--)
                        ids += (ids.Length > 0 ? "," : "") + r.ReadInt32();
                    answers[id] = ids;
                }
            }
            return answers;
        }
    }
}
