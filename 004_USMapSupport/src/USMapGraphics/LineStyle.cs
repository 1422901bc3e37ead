using System.Drawing;
using USMapSupport;

namespace USMapGraphics
{
	/// <summary>
	/// How a road entity is drawn. Type 1 is a primary road and 2 a secondary one, both drawn as
	/// lines; type 3 (tertiary entities, such as runways) is drawn filled. Secondary roads are
	/// drawn paler while the view is zoomed out below the half-way level.
	/// </summary>
	public class LineStyle
	{
		int type;
		Color outerColor;
		Color innerColor;

		public LineStyle(int entityType, double zoomProportion)
		{
			switch (entityType)
			{
				case EntityType.HIGHWAY_PRIMARY:
					type = 1;
					outerColor = Color.FromArgb(190, 60, 40);
					innerColor = Color.FromArgb(250, 200, 90);
					break;
				case EntityType.HIGHWAY_SECONDARY:
					type = 2;
					outerColor = zoomProportion < 50 ? Color.FromArgb(200, 180, 140) : Color.FromArgb(150, 120, 60);
					innerColor = Color.FromArgb(255, 250, 200);
					break;
				case EntityType.HIGHWAY_TERTIARY:
					type = 3;
					outerColor = Color.FromArgb(110, 110, 110);
					innerColor = Color.FromArgb(190, 190, 190);
					break;
			}
		}

		public int Type { get { return type; } }
		public Color OuterColor { get { return outerColor; } }
		public Color InnerColor { get { return innerColor; } }
	}
}
