/*
 * Polyline stored as a start point plus signed one-byte dx,dy steps; the entity itself iterates
 * its points.
 */
namespace USMapSupport
{
	public class PolylineEntity : Entity, IPointIterator
	{
		byte[] data;
		int offsetData;

		short shapeCount;
		short currentShapeNumber;
		int currentLongitude;
		int currentLatitude;

		/// <summary>
		/// After the header come min X, min Y, max X, max Y and the step count as int16, and the
		/// steps start at offset + 20.
		/// </summary>
		public override void Init(byte[] data, int offset)
		{
			base.Init(data, offset);

			BinaryUtil bu = new BinaryUtil(data, offset + 10);
			int minX = (int)bu.ReadBEInt16();
			int minY = (int)bu.ReadBEInt16();
			int maxX = (int)bu.ReadBEInt16();
			int maxY = (int)bu.ReadBEInt16();

			boundaryRectangle.Set(maxY, minX, minY, maxX);

			shapeCount = bu.ReadBEInt16();
			offsetData = bu.Offset;
			this.data = data;
		}

		/// <summary>
		/// The start point reads the header's shorts as unsigned, so a stored -1 becomes 65535.
		/// </summary>
		public IPointIterator GetPointIterator()
		{
			currentShapeNumber = 0;
			currentLongitude = (ushort)X;
			currentLatitude = (ushort)Y;
			
			return this;
		}

		/// <summary>
		/// The first call yields the start point, and each later call adds one step, so shapeCount
		/// 2 gives three true results, matching Count.
		/// </summary>
		public bool Next()
		{
			if (currentShapeNumber  - 1 < shapeCount)
			{
				if (currentShapeNumber > 0)
				{
					currentLongitude += (sbyte)data[offsetData + ((currentShapeNumber - 1) << 1)];
					currentLatitude += (sbyte)data[offsetData + ((currentShapeNumber - 1) << 1) + 1];
				}

				++currentShapeNumber;
				return true;
			}
			else
				return false;
		}

		public int GetX()
		{
			return currentLongitude;
		}
		
		public int GetY()
		{
			return currentLatitude;
		}

		public short Count { get { return (short)(shapeCount + 1); } }
	}
}
