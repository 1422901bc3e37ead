/*
 * Reads big-endian integers and bytes from an array, either through a cursor that advances past
 * each value or through static readers that take an explicit offset and leave it unchanged.
 */
using System;

namespace USMapSupport
{
	public class BinaryUtil
	{
		private byte[] data;
		int dataOffset;

		public int Offset { get { return dataOffset; } }

		public BinaryUtil(byte[] data, int offset)
		{
			this.data = data;
			dataOffset = offset;
		}

		/// <summary>
		/// Reversing the copied bytes gives the low-byte-first order BitConverter reads on
		/// little-endian hosts, so bytes 00 00 01 02 give 258; too few remaining bytes make
		/// Array.Copy throw.
		/// </summary>
		public int ReadBEInt32()
		{
			byte[] temp = new byte[4];

			Array.Copy(data, dataOffset, temp, 0, 4);
			Array.Reverse(temp, 0, 4);
			dataOffset += 4;

			return BitConverter.ToInt32(temp, 0);
		}

		static public int ReadBEInt32(byte[] data, int offset)
		{
			byte[] temp = new byte[4];

			Array.Copy(data, offset, temp, 0, 4);
			Array.Reverse(temp, 0, 4);

			return BitConverter.ToInt32(temp, 0);
		}

		public short ReadBEInt16()
		{
			byte[] temp = new byte[2];

			Array.Copy(data, dataOffset, temp, 0, 2);
			Array.Reverse(temp, 0, 2);
			dataOffset += 2;

			return BitConverter.ToInt16(temp, 0);

		}

		public byte ReadByte()
		{
			return data[dataOffset++];
		}

		static public byte ReadByte(byte[] data, int offset)
		{
			return data[offset];
		}
	}
}
