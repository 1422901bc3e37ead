/*
 * Base map entity parsed from a 10-byte header; subclasses run base Init first, then read their
 * own fields from offset + 10.
 */
using System;

namespace USMapSupport
{
	public class Entity
	{
		protected Rectangle boundaryRectangle = new Rectangle();
		private short longitude;
		private short latitude;
		private byte type;
		private byte metadata;
		private int entitySize;

		public Rectangle BoundaryRectangle { get { return boundaryRectangle; } }

		public virtual short X { get { return longitude; } }
		public short Y { get { return latitude; } }
		public byte Type { get { return type; } }
		public byte Metadata { get { return metadata; } }
		public int Size { get { return entitySize; } }

		/// <summary>
		/// Reads type, metadata, big-endian int16 longitude and latitude, then the int32 record
		/// length that Map uses to step past inline entities.
		/// </summary>
		public virtual void Init(byte[] data, int offset)
		{
			BinaryUtil bu = new BinaryUtil(data, offset);
			type = bu.ReadByte();
			metadata = bu.ReadByte();
			longitude = bu.ReadBEInt16();
			latitude = bu.ReadBEInt16();
			entitySize = bu.ReadBEInt32();
		}
	}
}
