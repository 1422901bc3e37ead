// Part of the traffic server stand-in: reads cities.txt and encodes each city's map in the
// layout that USMapSupport.Map reads and its incidents as PalmIncidentDataSegment reads them.
using System;
using System.Collections.Generic;
using System.IO;
using TrafficComms;
using USMapSupport;

namespace TrafficServer
{
    class City
    {
        public int Id;
        public string Code;
        public string Name;
        public int Top, Left, Bottom, Right;
        public byte Zoom;
        public int LocationX, LocationY, CentreX, CentreY;
        public List<byte> Layers = new List<byte>();
        public List<List<byte[]>> Sections = new List<List<byte[]>>();
        public List<byte[]> Incidents = new List<byte[]>();

        public static List<City> Load(string path)
        {
            List<City> cities = new List<City>();
            City city = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                string[] f = line.Split(new[] { ' ' }, 2);
                string rest = f.Length > 1 ? f[1] : "";
                string[] a = rest.Split(' ');
                switch (f[0])
                {
                    case "city":
                        city = new City { Id = int.Parse(a[0]), Code = a[1], Name = rest.Split(new[] { ' ' }, 3)[2] };
                        cities.Add(city);
                        break;
                    case "bounds":
                        city.Top = int.Parse(a[0]); city.Left = int.Parse(a[1]); city.Bottom = int.Parse(a[2]); city.Right = int.Parse(a[3]);
                        break;
                    case "zoom": city.Zoom = byte.Parse(a[0]); break;
                    case "location": city.LocationX = int.Parse(a[0]); city.LocationY = int.Parse(a[1]); break;
                    case "centre": city.CentreX = int.Parse(a[0]); city.CentreY = int.Parse(a[1]); break;
                    case "layer":
                        city.Layers.Add(byte.Parse(a[0]));
                        city.Sections.Add(new List<byte[]>());
                        break;
                    case "region": city.Add(Polyline(EntityType.REGION, byte.Parse(a[0]), Points(a, 1))); break;
                    case "primary": city.Add(Polyline(EntityType.HIGHWAY_PRIMARY, 0, Points(a, 0))); break;
                    case "secondary": city.Add(Polyline(EntityType.HIGHWAY_SECONDARY, 0, Points(a, 0))); break;
                    case "tertiary": city.Add(Polyline(EntityType.HIGHWAY_TERTIARY, 0, Points(a, 0))); break;
                    case "exit": city.Add(Symbol(EntityType.SYMBOL_ROAD_EXIT, Point(a[0]), "")); break;
                    case "name": city.Add(Symbol(EntityType.SYMBOL_REGION_NAME, Point(a[0]), Caption(rest))); break;
                    case "interstate": city.Add(Symbol(EntityType.SYMBOL_INTERSTATE, Point(a[0]), Caption(rest))); break;
                    case "us": city.Add(Symbol(EntityType.SYMBOL_US_HIGHWAY, Point(a[0]), Caption(rest))); break;
                    case "highway": city.Add(Symbol(EntityType.SYMBOL_HIGHWAY_PRIMARY, Point(a[0]), Caption(rest))); break;
                    case "sensor": city.Incidents.Add(Sensor(rest)); break;
                    case "info": city.Incidents.Add(Info(rest)); break;
                    default: throw new InvalidDataException("Unknown line: " + line);
                }
            }
            return cities;
        }

        void Add(byte[] entity)
        {
            Sections[Sections.Count - 1].Add(entity);
        }

        static string Caption(string rest)
        {
            return rest.Split(new[] { ' ' }, 2)[1];
        }

        static int[] Point(string xy)
        {
            string[] p = xy.Split(',');
            return new[] { int.Parse(p[0]), int.Parse(p[1]) };
        }

        static List<int[]> Points(string[] a, int from)
        {
            List<int[]> points = new List<int[]>();
            for (int i = from; i < a.Length; i++)
                points.Add(Point(a[i]));
            return points;
        }

        static byte[] Bytes(Action<BigEndianBinaryWriter> write)
        {
            MemoryStream m = new MemoryStream();
            write(new BigEndianBinaryWriter(m));
            return m.ToArray();
        }

        /// <summary>
        /// The ten-byte entity header (type, metadata, x, y, size of the whole record) and the
        /// body.
        /// </summary>
        static byte[] Entity(byte type, byte metadata, int x, int y, byte[] body)
        {
            return Bytes(w =>
            {
                w.Write(type); w.Write(metadata); w.Write((short)x); w.Write((short)y);
                w.Write(10 + body.Length); w.Write(body);
            });
        }

        /// <summary>
        /// The bounding box, then the path from the first point as signed-byte steps, each leg
        /// split so that no step is longer than 127 units on either axis.
        /// </summary>
        static byte[] Polyline(byte type, byte metadata, List<int[]> points)
        {
            List<sbyte> steps = new List<sbyte>();
            int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
            for (int i = 0; i < points.Count; i++)
            {
                int[] p = points[i];
                minX = Math.Min(minX, p[0]); maxX = Math.Max(maxX, p[0]);
                minY = Math.Min(minY, p[1]); maxY = Math.Max(maxY, p[1]);
                if (i == 0)
                    continue;
                int[] q = points[i - 1];
                int dx = p[0] - q[0], dy = p[1] - q[1];
                int n = (Math.Max(Math.Abs(dx), Math.Abs(dy)) + 126) / 127;
                for (int s = 1; s <= n; s++)
                {
                    steps.Add((sbyte)(dx * s / n - dx * (s - 1) / n));
                    steps.Add((sbyte)(dy * s / n - dy * (s - 1) / n));
                }
            }
            byte[] body = Bytes(w =>
            {
                w.Write((short)(minX - 1)); w.Write((short)(minY - 1)); w.Write((short)(maxX + 1)); w.Write((short)(maxY + 1));
                w.Write((short)(steps.Count / 2));
                foreach (sbyte step in steps)
                    w.Write((byte)step);
            });
            return Entity(type, metadata, points[0][0], points[0][1], body);
        }

        static byte[] Symbol(byte type, int[] p, string caption)
        {
            return Entity(type, 0, p[0], p[1], Bytes(w =>
            {
                w.Write((short)caption.Length);
                foreach (char c in caption)
                    w.Write((byte)c);
                w.Write((byte)0); w.Write((byte)0);
            }));
        }

        /// <summary>
        /// sensor &lt;id&gt; &lt;mph&gt; &lt;x,y&gt; &lt;angle|-&gt; [description]
        /// </summary>
        static byte[] Sensor(string rest)
        {
            string[] a = rest.Split(new[] { ' ' }, 5);
            string[] xy = a[2].Split(',');
            return Incident(1, Bytes(w =>
            {
                w.Write(int.Parse(a[0])); w.Write(int.Parse(a[1]));
                w.Write(short.Parse(xy[0])); w.Write(short.Parse(xy[1]));
                w.Write(a[3] != "-");
                if (a[3] != "-") w.Write(short.Parse(a[3]));
                w.Write(a.Length > 4);
                if (a.Length > 4) w.Write(a[4]);
            }));
        }

        /// <summary>
        /// info &lt;id&gt; &lt;x,y&gt; &lt;angle|-&gt; &lt;road&gt; | [intersection] | &lt;description&gt;
        /// </summary>
        static byte[] Info(string rest)
        {
            string[] a = rest.Split(new[] { ' ' }, 4);
            string[] xy = a[1].Split(',');
            string[] texts = a[3].Split('|');
            string intersection = texts[1].Trim();
            return Incident(2, Bytes(w =>
            {
                w.Write(int.Parse(a[0]));
                w.Write(short.Parse(xy[0])); w.Write(short.Parse(xy[1]));
                w.Write(a[2] != "-");
                if (a[2] != "-") w.Write(short.Parse(a[2]));
                w.Write(texts[2].Trim());
                w.Write(intersection.Length > 0);
                if (intersection.Length > 0) w.Write(intersection);
                w.Write(texts[0].Trim());
            }));
        }

        static byte[] Incident(byte type, byte[] body)
        {
            return Bytes(w => { w.Write(type); w.Write(body.Length); w.Write(body); });
        }

        public byte[] IncidentBytes()
        {
            return Bytes(w =>
            {
                w.Write(Incidents.Count);
                foreach (byte[] incident in Incidents)
                    w.Write(incident);
            });
        }

        /// <summary>
        /// The header's five offsets (map info, layers, group marker, sections table, lookup
        /// table), the map-info block, the layers, an empty lookup table, then at the marker the
        /// sections table: its section count and a reserved int, and each section as its layer,
        /// its size (-1 for the last), its entity count and, per entity, a zero field and the
        /// entity inline.
        /// </summary>
        public byte[] MapBytes()
        {
            const int infoOffset = 20, layerOffset = infoOffset + 37;
            int lookupOffset = layerOffset + 1 + 3 * Layers.Count;
            int marker = lookupOffset + 4;
            return Bytes(w =>
            {
                w.Write(infoOffset); w.Write(layerOffset); w.Write(marker); w.Write(marker); w.Write(lookupOffset);
                w.Write(Id); w.Write(Top); w.Write(Left); w.Write(Bottom); w.Write(Right); w.Write(Zoom);
                w.Write(LocationX); w.Write(LocationY); w.Write(CentreX); w.Write(CentreY);
                w.Write((byte)Layers.Count);
                foreach (byte layer in Layers)
                {
                    w.Write(layer); w.Write((byte)0); w.Write(layer);
                }
                w.Write(0);
                w.Write(Sections.Count); w.Write(0);
                for (int i = 0; i < Sections.Count; i++)
                {
                    byte[] body = Bytes(b =>
                    {
                        foreach (byte[] entity in Sections[i])
                        {
                            b.Write(0); b.Write(entity);
                        }
                    });
                    w.Write(Layers[i]);
                    w.Write(i == Sections.Count - 1 ? -1 : 8 + body.Length);
                    w.Write(Sections[i].Count);
                    w.Write(body);
                }
            });
        }
    }
}
