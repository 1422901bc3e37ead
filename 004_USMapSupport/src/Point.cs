/*
 * Mutable integer coordinate pair, with X holding longitude and Y latitude, compared by value on
 * both fields.
 */
namespace USMapSupport
{
	public struct Point
	{
		int longitude;
		int latitude;

		public Point(int x, int y)
		{
			longitude = x;
			latitude = y;
		}

		public int X
		{
			get
			{
				return longitude;
			}
			set
			{
				longitude = value;
			}
		}

		public int Y
		{
			get
			{
				return latitude;
			}
			set
			{
				latitude = value;
			}
		}

		public void MoveRelative(int dx, int dy)
		{
			longitude += dx;
			latitude += dy;
		}


		/// <summary>
		/// XOR keeps the hashes of equal points equal but collides on swapped coordinates: (1,2)
		/// and (2,1) both hash to 3.
		/// </summary>
		public override int GetHashCode()
		{
			return longitude ^ latitude;
		}

		public override bool Equals(object obj)
		{
			return obj is Point && this == (Point)obj;
		}

		public static bool operator ==(Point p1, Point p2)
		{
			return p1.longitude == p2.longitude && p1.latitude == p2.latitude;
		}
		public static bool operator !=(Point p1, Point p2)
		{
			return !(p1 == p2);
		}
	}
}
