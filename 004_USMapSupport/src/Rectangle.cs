/*
 * Integer rectangle in which latitude grows upward, so Top is the larger latitude. As a struct,
 * Set and MoveRelative change the stored value only when called on the field itself, not on a
 * returned copy.
 */
using System;

namespace USMapSupport
{
	public struct Rectangle
	{
		int longitudeMax;
		int longitudeMin;
		int latitudeMax;
		int latitudeMin;

		/// <summary>
		/// Setting Width or Height moves only Right or Top; Left and Bottom stay fixed.
		/// </summary>
		public int Width
		{
			get
			{
				return (longitudeMax - longitudeMin);
			}
			set
			{
				longitudeMax = value + longitudeMin;
			}
		}

		public int Height
		{
			get
			{
				return latitudeMax - latitudeMin;
			}
			set
			{
				latitudeMax = value + latitudeMin;
			}
		}

		public int Top
		{
			get
			{
				return latitudeMax;
			}
			set
			{
				latitudeMax = value;
			}
		}
		public int Left
		{
			get
			{
				return longitudeMin;
			}
			set
			{
				longitudeMin = value;
			}
		}
		public int Bottom
		{
			get
			{
				return latitudeMin;
			}
			set
			{
				latitudeMin = value;
			}
		}

		public int Right
		{
			get
			{
				return longitudeMax;
			}
			set
			{
				longitudeMax = value;
			}
		}

		/// <summary>
		/// Integer division truncates: left 0, right 5, bottom 0 and top 5 give (2, 3).
		/// </summary>
		public Point Centre
		{
			get
			{
				return new Point(longitudeMin + (longitudeMax - longitudeMin) / 2, latitudeMax - (latitudeMax-latitudeMin)/2);
			}
		}

		/// <summary>
		/// Arguments come in the order top, left, bottom, right, as in Set.
		/// </summary>
		public Rectangle (int top, int left, int bottom, int right)
		{
			latitudeMax = top;
			longitudeMin = left;
			latitudeMin = bottom;
			longitudeMax = right;

		}

		public void MoveRelative(int x, int y)
		{
			latitudeMax += y;
			latitudeMin += y;
			longitudeMin += x;
			longitudeMax += x;
		}

		public void Set(int top, int left, int bottom, int right)
		{
			latitudeMax = top;
			longitudeMin = left;
			latitudeMin = bottom;
			longitudeMax = right;
		}
		
		
		/// <summary>
		/// Shrinks every side by amount; a negative amount grows the rectangle, and an amount above
		/// half the width makes Width negative.
		/// </summary>
		public void Inset(int amount)
		{
			longitudeMin +=  amount;
			latitudeMin +=  amount;
			longitudeMax -=  amount;
			latitudeMax -=  amount;
		}
		
		/// <summary>
		/// Points on the edges count as inside.
		/// </summary>
		public bool IsIn(Point point)
		{
			int x = point.X;
			int y = point.Y;

			return x >= longitudeMin && x <= longitudeMax && y >= latitudeMin && y <= latitudeMax;
		}
		
		/// <summary>
		/// Tests overlap, not containment: returns true only when the intersection has positive
		/// area, so rectangles that share just an edge, such as x 0 to 10 and 10 to 20, give false.
		/// </summary>
		public bool IsIn(Rectangle rectangle)
		{
			int left = Math.Max(longitudeMin, rectangle.longitudeMin);
			int right = Math.Min(longitudeMax, rectangle.longitudeMax);
			int bottom = Math.Max(latitudeMin, rectangle.latitudeMin);
			int top = Math.Min(latitudeMax, rectangle.latitudeMax);
			
			return left < right &&  bottom < top;
		}


		#region Required to get rid of compiler warnings
		public override int GetHashCode()
		{
			return longitudeMin ^ longitudeMax ^ latitudeMax ^ latitudeMin;
		}

		public override bool Equals(object obj)
		{
			return obj is Rectangle && this == (Rectangle)obj;
		}

		public static bool operator ==(Rectangle p1, Rectangle p2)
		{
			return p1.longitudeMin == p2.longitudeMin && p1.longitudeMax == p2.longitudeMax && p1.latitudeMax == p2.latitudeMax && p1.latitudeMin == p2.latitudeMin;
		}
		public static bool operator !=(Rectangle p1, Rectangle p2)
		{
			return !(p1 == p2);
		}
		#endregion
	}
}
