using System.Drawing;

namespace USMapGraphics
{
	/// <summary>
	/// The map's palette. Colors[3] is the map background; RegionColors is indexed by a region's
	/// Metadata byte.
	/// </summary>
	public class ColorIndex
	{
		public static readonly Color[] Colors = new Color[]
		{
			Color.Black,                       // 0 outlines and text
			Color.White,                       // 1 shield and button faces
			Color.FromArgb(96, 96, 96),        // 2 button frames
			Color.FromArgb(170, 200, 230),     // 3 background (water)
			Color.FromArgb(200, 30, 30),       // 4 alerts
			Color.FromArgb(230, 150, 0),       // 5 slow traffic
			Color.FromArgb(0, 150, 60),        // 6 free-flowing traffic
			Color.FromArgb(30, 60, 160)        // 7 interstate shields
		};

		public static readonly Color[] RegionColors = new Color[]
		{
			Color.FromArgb(238, 234, 220),
			Color.FromArgb(226, 236, 210),
			Color.FromArgb(240, 226, 210),
			Color.FromArgb(222, 226, 236),
			Color.FromArgb(236, 222, 230),
			Color.FromArgb(214, 232, 222),
			Color.FromArgb(242, 238, 200),
			Color.FromArgb(228, 228, 228)
		};
	}
}
