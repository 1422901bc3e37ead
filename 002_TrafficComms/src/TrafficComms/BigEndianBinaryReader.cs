/*
 * Reads big-endian binary data by routing a stream through a ConvertingStream whose conversion
 * reverses bytes. Each numeric read switches conversion on just for its own base read and off
 * again, so the multi-byte chunk BinaryReader pulls for the value arrives reversed. Byte, boolean
 * and raw byte-array reads pass through unchanged. ReadUTF decodes the length-prefixed 1-to-3-byte
 * string layout that BigEndianBinaryWriter.Write(string) produces. Each override holds the
 * reader's own lock so a concurrent call can't flip the shared on/off flag midway.
 */
using System;
using System.Text;
using System.IO;

using Crypto;

namespace TrafficComms
{
	public class BigEndianBinaryReader : System.IO.BinaryReader
	{
		public BigEndianBinaryReader(Stream stream, Encoding encoding) : base(new ConvertingStream(stream), encoding)
		{
			this.ConvertingStream.CurrentConversion = new ConvertingStream.Conversion(ByteReverser.ReverseBytes);
		}

		public BigEndianBinaryReader(Stream stream)
			: base(new ConvertingStream(stream))
		{
			this.ConvertingStream.CurrentConversion = new ConvertingStream.Conversion(ByteReverser.ReverseBytes);
		}

		public ConvertingStream ConvertingStream
		{
			get { return (ConvertingStream)BaseStream; }
		}

		public override double ReadDouble()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				double result = base.ReadDouble();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override Int16 ReadInt16()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				Int16 result = base.ReadInt16();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		/// <summary>
		/// Example: the bytes 00 00 01 02 are reversed to 02 01 00 00, which the little-endian base
		/// reader turns into 258. The same on, read, off pattern is repeated in every numeric
		/// override here.
		/// </summary>
		public override Int32 ReadInt32()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				Int32 result = base.ReadInt32();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override Int64 ReadInt64()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				Int64 result = base.ReadInt64();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override Single ReadSingle()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				Single result = base.ReadSingle();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override UInt16 ReadUInt16()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				UInt16 result = base.ReadUInt16();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override UInt32 ReadUInt32()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				UInt32 result = base.ReadUInt32();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

		public override UInt64 ReadUInt64()
		{
			lock (this)
			{
				this.ConvertingStream.ConversionOn = true;
				UInt64 result = base.ReadUInt64();
				this.ConvertingStream.ConversionOn = false;
				return result;
			}
		}

        /// <summary>
        /// Reads an unsigned 16-bit big-endian byte count, then decodes that many bytes into chars.
        /// A lead byte below 0x80 is a whole char, a lead of the form 110xxxxx takes one more byte,
        /// and any other lead takes two more.
        /// </summary>
        public String ReadUTF()
        {
            lock (this)
            {
                this.ConvertingStream.ConversionOn = true;
                int countBytes = ReadUInt16();
                
                int pos = 0;
                // The char buffer is sized by the byte count, which is never less than the number
                // of chars decoded, and only the first pos chars become the string.
                char[] chars = new char[countBytes];
                
                pos = 0;
                while (countBytes != 0)
                {
                    char data = (char) ReadByte();
                    if ((data & 0x80) == 0)
                    {
                        chars[pos] = data;
                        countBytes--;
                    }
                    else if (0xC0 == (data & 0xE0))
                    {
                        char data2 = (char) ReadByte();
	                    // Example: C3 A9 gives (0x03 << 6) | 0x29 = 0xE9.
	                    chars[pos] = (char) (((data & 0x1F) << 6) | (data2 & 0x3F));
	                    countBytes -= 2;
                    }
                    else
                    {
                        char data2 = (char) ReadByte();
                        char data3 = (char) ReadByte();
                        chars[pos] = (char)(((data & 0x0F) << 12)                        | ((data2 & 0x3F) << 6)
                            | (data3 & 0x3F));
	                    countBytes -= 3;
                    }
                    pos++;
                }
                this.ConvertingStream.ConversionOn = false;
                return new string(chars, 0, pos);
            }
        }
	}
}
