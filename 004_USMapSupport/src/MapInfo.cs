namespace USMapSupport
{
	public partial class Map
	{
		/// <summary>
		/// The map-info block at mapInfoOffset, every value big-endian:
		/// map id (int32); boundary top, left, bottom, right (int32 each); default zoom level
		/// (byte); default location x, y (int32 each); centre point x, y (int32 each).
		/// </summary>
		private void ReadMapInfo(int offset)
		{
			BinaryUtil bu = new BinaryUtil(data, offset);

			mapId = bu.ReadBEInt32();
			int top = bu.ReadBEInt32();
			int left = bu.ReadBEInt32();
			int bottom = bu.ReadBEInt32();
			int right = bu.ReadBEInt32();
			boundaryRectangle = new Rectangle(top, left, bottom, right);
			defaultZoomLevel = bu.ReadByte();
			defaultLocation = new Point(bu.ReadBEInt32(), bu.ReadBEInt32());
			centrePoint = new Point(bu.ReadBEInt32(), bu.ReadBEInt32());
		}
	}
}
