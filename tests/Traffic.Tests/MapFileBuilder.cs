/*
 * Produces map byte images for the map tests. Layer opens a section, and Add puts an entity in the
 * latest section, either inline or in a shared list that the section points into. Build first
 * works out every offset from the counts and entity sizes, then writes the whole image big-endian
 * in one pass. Polyline and Symbol make entity bytes with a common header.
 */
using System.Collections.Generic;
using System.IO;
using TrafficComms;

namespace Traffic.Tests
{
    /// <summary>
    /// Writes map bytes in the layout Map reads: the five header offsets, the map-info block,
    /// the layers, an empty lookup table, the shared entities that sections refer to, then the
    /// sections (layer, size, count, and per entity a 4-byte field: 0 and the entity inline, or
    /// the offset of a shared entity).
    /// </summary>
    public class MapFileBuilder
    {
        /// <summary>
        /// Shared holds indexes into the builder's shared list; they become byte offsets only in
        /// Build.
        /// </summary>
        class Section { public byte Layer; public List<byte[]> Inline = new List<byte[]>(); public List<int> Shared = new List<int>(); }

        readonly List<byte[]> shared = new List<byte[]>();
        readonly List<Section> sections = new List<Section>();
        readonly List<byte> layers = new List<byte>();

        public int Id = 7;
        public int Top = 20000, Left = 0, Bottom = 0, Right = 30000;
        public byte Zoom = 1;
        public int DefaultX = 15000, DefaultY = 10000, CentreX = 15000, CentreY = 10000;
        /// <summary>A group marker of -1: every section entry is then the offset of a shared entity.</summary>
        public bool Unmarked;

        /// <summary>
        /// Each layer gets exactly one section, in call order, so Add after Layer(n) goes into
        /// layer n.
        /// </summary>
        public MapFileBuilder Layer(byte id) { layers.Add(id); sections.Add(new Section { Layer = id }); return this; }

        /// <summary>Adds an entity to the last layer's section, inline or as a reference.</summary>
        public MapFileBuilder Add(byte[] entity, bool byReference = false)
        {
            // Add before any Layer indexes position -1, which makes the List indexer throw
            // ArgumentOutOfRangeException.
            Section s = sections[sections.Count - 1];
            if (byReference) { s.Shared.Add(shared.Count); shared.Add(entity); }
            else s.Inline.Add(entity);
            return this;
        }

        public static byte[] Polyline(byte type, byte metadata, short x, short y, params sbyte[] deltas)
        {
            return Entity(type, metadata, x, y, w =>
            {
                // The bounding box is the start point plus and minus 1000; the count written is
                // the number of whole delta pairs, though every delta byte is written.
                w.Write((short)(x - 1000)); w.Write((short)(y - 1000)); w.Write((short)(x + 1000)); w.Write((short)(y + 1000));
                w.Write((short)(deltas.Length / 2));
                // Casting sbyte to byte keeps the bit pattern, so -10 is written as 246.
                foreach (sbyte d in deltas) w.Write((byte)d);
            });
        }

        public static byte[] Symbol(byte type, short x, short y, string caption)
        {
            return Entity(type, 0, x, y, w =>
            {
                w.Write((short)caption.Length);
                // Each character is written as one byte, so only its low 8 bits survive; two zero
                // bytes follow the caption.
                foreach (char c in caption) w.Write((byte)c);
                w.Write((byte)0); w.Write((byte)0);
            });
        }

        static byte[] Entity(byte type, byte metadata, short x, short y, System.Action<BigEndianBinaryWriter> body)
        {
            MemoryStream bodyStream = new MemoryStream();
            body(new BigEndianBinaryWriter(bodyStream));
            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            // The int size is 10 plus the body length, and 10 is the header itself (1+1+2+2+4), so
            // the size covers the whole entity.
            w.Write(type); w.Write(metadata); w.Write(x); w.Write(y); w.Write(10 + (int)bodyStream.Length);
            w.Write(bodyStream.ToArray());
            return m.ToArray();
        }

        public byte[] Build()
        {
            // The header is five ints (20 bytes) and the info block 37 bytes (nine ints and a zoom
            // byte). The layer table is a count byte plus 3 bytes per layer, and the lookup table
            // is one int. With two layers: 57, 64, and shared entities from 68.
            int infoOffset = 20, layerOffset = infoOffset + 37, lookupOffset = layerOffset + 1 + 3 * layers.Count;
            int marker = lookupOffset + 4;
            List<int> sharedOffsets = new List<int>();
            int offset = marker;
            foreach (byte[] e in shared) { sharedOffsets.Add(offset); offset += e.Length; }
            // The section block begins right after the shared entities; its offset goes in the
            // fourth header slot.
            int symbols = offset;

            MemoryStream m = new MemoryStream();
            BigEndianBinaryWriter w = new BigEndianBinaryWriter(m);
            w.Write(infoOffset); w.Write(layerOffset); w.Write(Unmarked ? -1 : marker); w.Write(symbols); w.Write(lookupOffset);
            w.Write(Id); w.Write(Top); w.Write(Left); w.Write(Bottom); w.Write(Right); w.Write(Zoom);
            w.Write(DefaultX); w.Write(DefaultY); w.Write(CentreX); w.Write(CentreY);
            w.Write((byte)layers.Count);
            // Each layer entry is three bytes: the id, a zero byte, and the id again.
            foreach (byte id in layers) { w.Write(id); w.Write((byte)0); w.Write(id); }
            w.Write(0);
            foreach (byte[] e in shared) w.Write(e);
            // A section count and a zero int come before the sections.
            w.Write(sections.Count); w.Write(0);
            for (int i = 0; i < sections.Count; i++)
            {
                Section s = sections[i];
                MemoryStream b = new MemoryStream();
                BigEndianBinaryWriter bw = new BigEndianBinaryWriter(b);
                // Inline entries (a 0 and then the entity) are written before referenced ones
                // (just an offset), whatever order Add was called in.
                foreach (byte[] e in s.Inline) { bw.Write(0); bw.Write(e); }
                foreach (int index in s.Shared) bw.Write(sharedOffsets[index]);
                w.Write(s.Layer);
                // A section's fourth field is 8 plus its entry bytes, which covers this field, the
                // count int and the entries; the last section gets -1.
                w.Write(i == sections.Count - 1 ? -1 : 8 + (int)b.Length);
                w.Write(s.Inline.Count + s.Shared.Count);
                w.Write(b.ToArray());
            }
            return m.ToArray();
        }
    }
}
