/*
 * Converts world coordinates to the client area and draws roads, regions, junctions, labels,
 * shields, incident markers and navigation arrows with System.Drawing. Init sets the scale and
 * visible world window that every conversion reads, so it must come before any drawing, and
 * displayToWorldPosition maps a display point back to the world. Captions and shields share one
 * first-come list of reserved display areas, cleared by ResetRegions, so the order of drawing
 * calls decides which labels survive. drawNavigationButtons records the areas of the buttons it
 * draws, and getSelectedNavigationButton hit-tests against that record, so a tap is matched
 * against the buttons of the last drawn frame.
 */
using System;
using System.Collections;
using System.Drawing;
using USMapSupport;

namespace USMapGraphics
{
	/// <summary>
	/// Draws map entities, incidents and the navigation buttons onto a Graphics of the client
	/// area's size. World Y grows upward: a world point (x, y) is drawn at
	/// ((x - window.Left) * scaleX, (window.Top - y) * scaleY). Angles are compass degrees,
	/// 0 pointing up (north) and 90 to the right (east).
	/// </summary>
	public class Drawer
	{
		/// <summary>
		/// Buttons are 16-pixel squares placed 2 pixels inside the client edge.
		/// </summary>
		const int BUTTON_SIZE = 16;
		const int BUTTON_MARGIN = 2;

		/// <summary>
		/// Button ids are stored with each drawn button and returned by
		/// getSelectedNavigationButton, and drawButton picks the arrow direction from them.
		/// </summary>
		const int BUTTON_LEFT = 0;
		const int BUTTON_RIGHT = 1;
		const int BUTTON_UP = 2;
		const int BUTTON_DOWN = 3;

		/// <summary>
		/// Only the button layout uses this area; map drawing depends on the scale and window
		/// alone.
		/// </summary>
		System.Drawing.Rectangle client;
		/// <summary>
		/// Pixels per world unit, set by Init.
		/// </summary>
		double scaleX = 1;
		double scaleY = 1;
		USMapSupport.Rectangle window;

		/// <summary>
		/// Display areas already taken by captions and shields, so later labels do not overlap
		/// them.
		/// </summary>
		ArrayList labelRegions = new ArrayList();

		/// <summary>
		/// The navigation buttons drawn last, as their index and display area.
		/// </summary>
		ArrayList buttonIds = new ArrayList();
		/// <summary>
		/// Parallel to buttonIds: the area at index i belongs to the id at index i.
		/// </summary>
		ArrayList buttonAreas = new ArrayList();

		Font captionFont = new Font("Tahoma", 7F, FontStyle.Regular);
		Font shieldFont = new Font("Tahoma", 7F, FontStyle.Bold);

		public Drawer(System.Drawing.Rectangle clientRectangle)
		{
			client = clientRectangle;
		}

		/// <summary>
		/// Every ToDisplay and displayToWorldPosition call reads these three values, so this must
		/// run before any drawing or conversion.
		/// </summary>
		public void Init(double scaleX, double scaleY, USMapSupport.Rectangle playWindow)
		{
			this.scaleX = scaleX;
			this.scaleY = scaleY;
			window = playWindow;
		}

		/// <summary>
		/// Without a call between frames, areas reserved in the previous frame stay taken and block
		/// every label placed there again.
		/// </summary>
		public void ResetRegions()
		{
			labelRegions.Clear();
		}

		/// <summary>
		/// The inverse of ToDisplay divides by the scale and flips Y back, truncating toward zero.
		/// With window.Left 1000, window.Top 5000 and both scales 0.5, the display point (40, 30)
		/// gives world (1080, 4940).
		/// </summary>
		public USMapSupport.Point displayToWorldPosition(System.Drawing.Point p)
		{
			return new USMapSupport.Point((int)(window.Left + p.X / scaleX), (int)(window.Top - p.Y / scaleY));
		}

		System.Drawing.Point ToDisplay(int x, int y)
		{
			return new System.Drawing.Point((int)((x - window.Left) * scaleX), (int)((window.Top - y) * scaleY));
		}

		System.Drawing.Point ToDisplay(USMapSupport.Point p)
		{
			return ToDisplay(p.X, p.Y);
		}

		/// <summary>
		/// This consumes the iterator, calling Next before each read, and keeps iteration order. An
		/// iterator with no points gives an empty array.
		/// </summary>
		System.Drawing.Point[] ToDisplay(IPointIterator iter)
		{
			ArrayList points = new ArrayList();
			while (iter.Next())
				points.Add(ToDisplay(iter.GetX(), iter.GetY()));
			return (System.Drawing.Point[])points.ToArray(typeof(System.Drawing.Point));
		}

		/// <summary>
		/// At least two points are needed, so fewer draw nothing. The pen is 2 pixels wide.
		/// </summary>
		public void drawPolyline(Graphics g, Color color, IPointIterator iter)
		{
			System.Drawing.Point[] points = ToDisplay(iter);
			if (points.Length < 2)
				return;
			using (Pen pen = new Pen(color, 2))
				g.DrawLines(pen, points);
		}

		/// <summary>
		/// At least three points are needed to form a polygon. The outline is drawn after the fill
		/// so it stays on top.
		/// </summary>
		public void fillPolyline(Graphics g, IPointIterator iter, Color outerColor, Color innerColor)
		{
			System.Drawing.Point[] points = ToDisplay(iter);
			if (points.Length < 3)
				return;
			using (Brush brush = new SolidBrush(innerColor))
				g.FillPolygon(brush, points);
			using (Pen pen = new Pen(outerColor))
				g.DrawPolygon(pen, points);
		}

		/// <summary>
		/// Same three-point minimum as fillPolyline, but filled only, with no outline.
		/// </summary>
		public void FillPointIter(Graphics g, Color color, IPointIterator iter)
		{
			System.Drawing.Point[] points = ToDisplay(iter);
			if (points.Length < 3)
				return;
			using (Brush brush = new SolidBrush(color))
				g.FillPolygon(brush, points);
		}

		/// <summary>
		/// Draws a 6-pixel circle centred on the point, filled first and then outlined.
		/// </summary>
		public void drawJunction(Graphics g, USMapSupport.Point p, Color outerColor, Color innerColor)
		{
			System.Drawing.Point d = ToDisplay(p);
			using (Brush brush = new SolidBrush(innerColor))
				g.FillEllipse(brush, d.X - 3, d.Y - 3, 6, 6);
			using (Pen pen = new Pen(outerColor))
				g.DrawEllipse(pen, d.X - 3, d.Y - 3, 6, 6);
		}

		/// <summary>
		/// Reserves a label area centred on the point; false when it would overlap one already
		/// drawn.
		/// </summary>
		bool ReserveLabel(System.Drawing.Rectangle area)
		{
			// First come, first served: an area overlapping any area reserved since the last
			// ResetRegions is refused, so a label drawn earlier keeps its place.
			foreach (System.Drawing.Rectangle taken in labelRegions)
				if (taken.IntersectsWith(area))
					return false;
			labelRegions.Add(area);
			return true;
		}

		/// <summary>
		/// The size is halved with integer division: a width of 8 at x 100 starts at 96 and covers
		/// 96 to 103.
		/// </summary>
		static System.Drawing.Rectangle CentredOn(System.Drawing.Point d, int width, int height)
		{
			return new System.Drawing.Rectangle(d.X - width / 2, d.Y - height / 2, width, height);
		}

		public void drawCaption(Graphics g, USMapSupport.Point p, string caption)
		{
			// The area is the measured text size, one pixel wider because the cast drops the
			// fraction, centred on the point. The caption is drawn in black from the area's
			// top-left corner.
			SizeF size = g.MeasureString(caption, captionFont);
			System.Drawing.Rectangle area = CentredOn(ToDisplay(p), (int)size.Width + 1, (int)size.Height);
			if (!ReserveLabel(area))
				return;
			using (Brush brush = new SolidBrush(ColorIndex.Colors[0]))
				g.DrawString(caption, captionFont, brush, area.X, area.Y);
		}

		/// <summary>
		/// Small shields are a blank 8-pixel square and never draw number. Large ones are 14 pixels
		/// high and as wide as the number's measured width plus 4, but at least 16: a number
		/// measuring 20.6 pixels gives 24. Both sizes reserve their area, so small shields also
		/// block later labels.
		/// </summary>
		void drawShield(Graphics g, USMapSupport.Point p, string number, Color face, Color text, bool large)
		{
			int width = 8;
			int height = 8;
			if (large)
			{
				width = Math.Max(16, (int)g.MeasureString(number, shieldFont).Width + 4);
				height = 14;
			}
			System.Drawing.Rectangle area = CentredOn(ToDisplay(p), width, height);
			if (!ReserveLabel(area))
				return;
			using (Brush brush = new SolidBrush(face))
				g.FillRectangle(brush, area);
			using (Pen pen = new Pen(ColorIndex.Colors[0]))
				g.DrawRectangle(pen, area);
			if (large)
			{
				drawCentred(g, number, text, new RectangleF(area.X, area.Y, area.Width, area.Height));
			}
		}

		/// <summary>
		/// The text is centred both ways in the area with the shield font, which is also used for
		/// the alert mark and delay speeds.
		/// </summary>
		void drawCentred(Graphics g, string text, Color color, RectangleF area)
		{
			using (Brush brush = new SolidBrush(color))
			using (StringFormat format = new StringFormat())
			{
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				g.DrawString(text, shieldFont, brush, area, format);
			}
		}

		/// <summary>
		/// US highway shields are white with black numbers. Interstate shields use palette colour 7
		/// with white numbers.
		/// </summary>
		public void drawLargeUSHighway(Graphics g, USMapSupport.Point p, string number)
		{
			drawShield(g, p, number, ColorIndex.Colors[1], ColorIndex.Colors[0], true);
		}

		public void drawSmallUSHighway(Graphics g, USMapSupport.Point p)
		{
			drawShield(g, p, null, ColorIndex.Colors[1], ColorIndex.Colors[0], false);
		}

		public void drawLargeInterstate(Graphics g, USMapSupport.Point p, string number)
		{
			drawShield(g, p, number, ColorIndex.Colors[7], ColorIndex.Colors[1], true);
		}

		public void drawSmallInterstate(Graphics g, USMapSupport.Point p)
		{
			drawShield(g, p, null, ColorIndex.Colors[7], ColorIndex.Colors[1], false);
		}

		/// <summary>
		/// A line from the marker's centre out past its edge, along the compass angle.
		/// </summary>
		void drawPointer(Graphics g, System.Drawing.Point d, short size, short angle)
		{
			// Sine gives the X step and minus cosine the Y step because display Y grows downward:
			// angle 0 ends straight above the centre and 90 straight to the right. The length is
			// size + 5, so with size 8 the line reaches 13 pixels out.
			double radians = angle * Math.PI / 180.0;
			int length = size + 5;
			System.Drawing.Point end = new System.Drawing.Point(
				d.X + (int)Math.Round(Math.Sin(radians) * length),
				d.Y - (int)Math.Round(Math.Cos(radians) * length));
			using (Pen pen = new Pen(ColorIndex.Colors[0], 2))
				g.DrawLine(pen, d, end);
		}

		/// <summary>
		/// The pointer is drawn first, so the marker covers its inner part and only the stretch
		/// past the edge shows. The triangle's apex is size pixels above the point and its base
		/// size pixels below, 2 * size wide.
		/// </summary>
		public void drawLargeAlert(Graphics g, USMapSupport.Point p, short size, short angle, bool hasAngle)
		{
			System.Drawing.Point d = ToDisplay(p);
			if (hasAngle)
				drawPointer(g, d, size, angle);
			System.Drawing.Point[] triangle = new System.Drawing.Point[]
			{
				new System.Drawing.Point(d.X, d.Y - size),
				new System.Drawing.Point(d.X + size, d.Y + size),
				new System.Drawing.Point(d.X - size, d.Y + size)
			};
			using (Brush brush = new SolidBrush(ColorIndex.Colors[4]))
				g.FillPolygon(brush, triangle);
			using (Pen pen = new Pen(ColorIndex.Colors[0]))
				g.DrawPolygon(pen, triangle);
			// The '!' box starts size / 2 above the point and is 1.5 * size high. Its centre
			// therefore sits below the point, where the triangle is wider: with size 8 the box
			// spans y - 4 to y + 8.
			drawCentred(g, "!", ColorIndex.Colors[1], new RectangleF(d.X - size, d.Y - size / 2, 2 * size, 1.5f * size));
		}

		/// <summary>
		/// Unlike the large alert, the pointer needs showDetail as well as hasAngle. The marker is
		/// a plain square with sides of 2 * size and no outline.
		/// </summary>
		public void drawSmallAlert(Graphics g, USMapSupport.Point p, short size, short angle, bool hasAngle, bool showDetail)
		{
			System.Drawing.Point d = ToDisplay(p);
			if (showDetail && hasAngle)
				drawPointer(g, d, size, angle);
			using (Brush brush = new SolidBrush(ColorIndex.Colors[4]))
				g.FillRectangle(brush, d.X - size, d.Y - size, 2 * size, 2 * size);
		}

		/// <summary>
		/// Below 20 gives the alert colour, 20 to 44 the slow colour, and 45 or more the
		/// free-flowing colour. Zero and negative speeds fall in the first band.
		/// </summary>
		static Color SpeedColor(short speed)
		{
			if (speed < 20)
				return ColorIndex.Colors[4];
			if (speed < 45)
				return ColorIndex.Colors[5];
			return ColorIndex.Colors[6];
		}

		public void drawLargeDelay(Graphics g, USMapSupport.Point p, short size, short speed, short angle, bool hasAngle)
		{
			System.Drawing.Point d = ToDisplay(p);
			if (hasAngle)
				drawPointer(g, d, size, angle);
			// The diameter of 2 * size + 1 means that, with CentredOn's halving, the circle spans
			// size pixels on each side of the centre pixel.
			System.Drawing.Rectangle area = CentredOn(d, 2 * size + 1, 2 * size + 1);
			using (Brush brush = new SolidBrush(SpeedColor(speed)))
				g.FillEllipse(brush, area);
			using (Pen pen = new Pen(ColorIndex.Colors[0]))
				g.DrawEllipse(pen, area);
			// The text box is widened 4 pixels on each side, giving speeds with more digits room
			// beyond the circle's width.
			drawCentred(g, speed.ToString(), ColorIndex.Colors[1], new RectangleF(area.X - 4, area.Y, area.Width + 8, area.Height));
		}

		/// <summary>
		/// The pointer depends on showAngle alone, and the outline only on showDetail.
		/// </summary>
		public void drawSmallDelay(Graphics g, USMapSupport.Point p, short size, short speed, short angle, bool showDetail, bool showAngle)
		{
			System.Drawing.Point d = ToDisplay(p);
			if (showAngle)
				drawPointer(g, d, size, angle);
			System.Drawing.Rectangle area = CentredOn(d, 2 * size + 1, 2 * size + 1);
			using (Brush brush = new SolidBrush(SpeedColor(speed)))
				g.FillEllipse(brush, area);
			if (showDetail)
				using (Pen pen = new Pen(ColorIndex.Colors[0]))
					g.DrawEllipse(pen, area);
		}

		/// <summary>
		/// Draws an arrow button at each edge the view can still move towards; none at full view.
		/// The buttons drawn here are the ones getSelectedNavigationButton tests against.
		/// </summary>
		public void drawNavigationButtons(Graphics g, USMapSupport.Rectangle usBounds, USMapSupport.Rectangle playWindow, bool fullView)
		{
			// Clearing first means that a full view, or a window already at every bound, leaves no
			// buttons, and every hit test then misses.
			buttonIds.Clear();
			buttonAreas.Clear();
			if (fullView)
				return;

			// Left and right buttons are centred vertically, up and down buttons horizontally.
			// With a client area of 240 by 320 at (0, 0), the left button sits at (2, 152) and the
			// up button at (112, 2).
			int midX = client.Left + client.Width / 2 - BUTTON_SIZE / 2;
			int midY = client.Top + client.Height / 2 - BUTTON_SIZE / 2;
			// A button appears only where the window has not yet reached the map bounds in that
			// direction. Because world Y grows upward, more map above means playWindow.Top is
			// below usBounds.Top.
			if (playWindow.Left > usBounds.Left)
				drawButton(g, BUTTON_LEFT, new System.Drawing.Rectangle(client.Left + BUTTON_MARGIN, midY, BUTTON_SIZE, BUTTON_SIZE));
			if (playWindow.Right < usBounds.Right)
				drawButton(g, BUTTON_RIGHT, new System.Drawing.Rectangle(client.Right - BUTTON_SIZE - BUTTON_MARGIN, midY, BUTTON_SIZE, BUTTON_SIZE));
			if (playWindow.Top < usBounds.Top)
				drawButton(g, BUTTON_UP, new System.Drawing.Rectangle(midX, client.Top + BUTTON_MARGIN, BUTTON_SIZE, BUTTON_SIZE));
			if (playWindow.Bottom > usBounds.Bottom)
				drawButton(g, BUTTON_DOWN, new System.Drawing.Rectangle(midX, client.Bottom - BUTTON_SIZE - BUTTON_MARGIN, BUTTON_SIZE, BUTTON_SIZE));
		}

		void drawButton(Graphics g, int id, System.Drawing.Rectangle area)
		{
			// The button is recorded before it is drawn, so the hit areas match the last buttons
			// drawn.
			buttonIds.Add(id);
			buttonAreas.Add(area);

			using (Brush brush = new SolidBrush(ColorIndex.Colors[1]))
				g.FillRectangle(brush, area);
			using (Pen pen = new Pen(ColorIndex.Colors[2]))
				g.DrawRectangle(pen, area);

			int cx = area.X + area.Width / 2;
			int cy = area.Y + area.Height / 2;
			// The arrow's half-width is 16 / 2 - 4 = 4, so each arrow spans 8 pixels inside the
			// 16-pixel face.
			int r = area.Width / 2 - 4;
			System.Drawing.Point[] arrow;
			switch (id)
			{
				case BUTTON_LEFT:
					arrow = new System.Drawing.Point[] { new System.Drawing.Point(cx - r, cy), new System.Drawing.Point(cx + r, cy - r), new System.Drawing.Point(cx + r, cy + r) };
					break;
				case BUTTON_RIGHT:
					arrow = new System.Drawing.Point[] { new System.Drawing.Point(cx + r, cy), new System.Drawing.Point(cx - r, cy - r), new System.Drawing.Point(cx - r, cy + r) };
					break;
				case BUTTON_UP:
					arrow = new System.Drawing.Point[] { new System.Drawing.Point(cx, cy - r), new System.Drawing.Point(cx - r, cy + r), new System.Drawing.Point(cx + r, cy + r) };
					break;
				// Covers BUTTON_DOWN and any other id.
				default:
					arrow = new System.Drawing.Point[] { new System.Drawing.Point(cx, cy + r), new System.Drawing.Point(cx - r, cy - r), new System.Drawing.Point(cx + r, cy - r) };
					break;
			}
			using (Brush brush = new SolidBrush(ColorIndex.Colors[0]))
				g.FillPolygon(brush, arrow);
		}

		/// <summary>
		/// The index of the navigation button at the display point, or -1 for none.
		/// </summary>
		public int getSelectedNavigationButton(System.Drawing.Point p)
		{
			// Buttons are tested in drawing order and the first one containing the point wins. The
			// result is one of the BUTTON_ constants.
			for (int i = 0; i < buttonAreas.Count; i++)
				if (((System.Drawing.Rectangle)buttonAreas[i]).Contains(p))
					return (int)buttonIds[i];
			return -1;
		}
	}
}
