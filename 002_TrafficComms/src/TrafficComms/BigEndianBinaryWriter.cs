/*
 * Writes big-endian binary data, mirroring BigEndianBinaryReader. The stream is wrapped in a
 * ConvertingStream that reverses bytes, and each numeric Write override turns conversion on only
 * around its base write, under the writer's own lock. Write(string) is replaced with a 16-bit
 * byte-count prefix followed by each UTF-16 unit encoded in one, two or three bytes, the layout
 * ReadUTF decodes.
 */
using System;
using System.Text;
using System.IO;

using Crypto;

namespace TrafficComms
{
	public class BigEndianBinaryWriter : System.IO.BinaryWriter
	{
		public BigEndianBinaryWriter(Stream stream, Encoding encoding) : base(new ConvertingStream(stream), encoding)
		{
			this.ConvertingStream.CurrentConversion = new ConvertingStream.Conversion(ByteReverser.ReverseBytes);
		}

		public BigEndianBinaryWriter(Stream stream)
			: base(new ConvertingStream(stream))
		{
			this.ConvertingStream.CurrentConversion = new ConvertingStream.Conversion(ByteReverser.ReverseBytes);
		}

		public ConvertingStream ConvertingStream
		{
			get { return (ConvertingStream)BaseStream; }
		}

		public override void Write(double value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(Int16 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(Int32 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(Int64 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(Single value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(UInt16 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(UInt32 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

		public override void Write(UInt64 value)
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				base.Write(value);
				this.ConvertingStream.ConversionOn = false;
			}
		}

        /// <summary>
        /// A first pass counts the encoded bytes so the length prefix can be written before the
        /// data. A second pass then encodes into a byte array using the same three cases. Char 0
        /// falls into the two-byte case and becomes C0 80. Each half of a surrogate pair is encoded
        /// on its own as three bytes, and a null string throws at Length.
        /// </summary>
        public override void Write(string szString)
        {
            lock (this)
            {
                int writepos = 0;
                int len = szString.Length;
                this.ConvertingStream.ConversionOn = true;
                int numOfBytes = 0;
                for (int i = 0; i < len; i++)
                {
                    char c = szString[i];
                    if ((c >= 0x0001) && (c <= 0x007F))
                    {
                        numOfBytes++;
                    }
                    else if (c > 0x07FF)
                    {
                        numOfBytes += 3;
                    }
                    else
                    {
                        numOfBytes += 2;
                    }
                }

                // Only the low 16 bits of the count are written, so a byte count above 65535 does
                // not survive the trip to ReadUTF's unsigned length.
                Write((Int16)numOfBytes);
                byte[] utfbytes = new byte[numOfBytes];

                writepos = 0;
                for (int i = 0; i < len; i++)
                {
                    char c = szString[i];
                    if ((c >= 0x0001) && (c <= 0x007F))
                    {
                        utfbytes[writepos++] = (byte)c;
                    }
                    else if (c > 0x07FF)
                    {
                        // Example: 0x20AC becomes E2 82 AC.
                        utfbytes[writepos++] = (byte)(0xE0 | ((0x0F & (c >> 12))));
                        utfbytes[writepos++] = (byte)(0x80 | ((0x3F & (c >> 6))));
                        utfbytes[writepos++] = (byte)(0x80 | ((0x3F & c)));
                    }
                    else
                    {
                        // Example: 0xE9 becomes C3 A9.
                        utfbytes[writepos++] = (byte)(0xC0 | ((0x1F & (c >> 6))));
                        utfbytes[writepos++] = (byte)(0x80 | ((0x3F & c)));
                    }
                }
                // Conversion must be off for the raw bytes; otherwise an encoded string of exactly
                // 2, 4, 8 or 16 bytes would be reversed by ByteReverser.
                this.ConvertingStream.ConversionOn = false;
                Write(utfbytes,0,numOfBytes);
            }
        }
	}
}
