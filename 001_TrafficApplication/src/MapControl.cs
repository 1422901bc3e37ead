using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using USMapSupport;
using TrafficComms.Incident;
using USMapGraphics;

namespace TrafficApplication
{
	/// <summary>
	///  A custom control to display the map.
	/// </summary>
	public class MapControl : System.Windows.Forms.Control
	{
		#region Public Classes
			
		/// <summary>
		///  Arguments for IncidentClicked Event.
		/// </summary>
		public class IncidentClickedEventArgs : EventArgs {
			/// <summary>
			/// The indices of the clicked incidents.
			/// </summary>
			public readonly ArrayList indices;

			/// <summary>
			/// Constructor for IncidentClickedEventArgs.
			/// </summary>
			/// <param name="indices">The indices of the clicked incidents</param>
			public IncidentClickedEventArgs(ArrayList indices){
				this.indices = indices;
			}
		} // end class IncidentClickedEventArgs

		/// <summary>
		/// Event Handler for the IncidentClicked event.
		/// </summary>
		public delegate void IncidentClickedEventHandler (object sender, IncidentClickedEventArgs args);

		/// <summary>
		/// An event triggered when a user clicks an incident.
		/// </summary>
		public event IncidentClickedEventHandler IncidentClicked;
		
		#endregion

		#region Public Methods

		/// <summary>
		///  Zoom in the map view by one increment.
		/// </summary>
		/// <param name="toMaximum">Flag indicating whether to zoom all the way in</param>
		/// <returns>True if there was a change, false otherwise.</returns>
		internal bool ZoomIn(bool toMaximum){
			bool f = true;
			if(toMaximum) {
				// Jumping to the maximum always reports a change, even when already at the top
				// level.
				zoomLevel = zoomLevels.Length -1;
			} else if((zoomLevel = zoomLevel + 1)  > zoomLevels.Length -1){
				zoomLevel--;
				f = false;
			}
			zoomProportion = zoomLevels[zoomLevel];
			repaintAll = true;
			Invalidate();
			return f;
		} // end ZoomIn
		
		/// <summary>
		///  Zoom out the map view by one increment.
		/// </summary>
		/// <param name="toMinimum">Flag indicating whether to zoom all the way out to the whole country</param>
		/// <returns>True if there was a change, false otherwise.</returns>
		internal bool ZoomOut(bool toMinimum){
			bool f = true;
			if(toMinimum)
				zoomLevel = 0;
			else if((zoomLevel = zoomLevel-1) < 0){
				zoomLevel = zoomLevel+1;
				f = false;
			}
			zoomProportion = zoomLevels[zoomLevel];
			repaintAll = true;
			Invalidate();
			return f;
		} //end ZoomOut
		
		/// <summary>
		///  Tells whether the map can be zoomed in.
		/// </summary>
		/// <returns>True if yes, false otherwise.</returns>
		internal bool CanZoomIn(){
			// Compares proportions rather than the index, so it stays correct whenever
			// zoomProportion matches an entry.
			return (zoomProportion < zoomLevels[zoomLevels.Length-1]);
		} //end CanZoomIn

		/// <summary>
		///  Tells whether the map can be zoomed out.
		/// </summary>
		/// <returns>True if yes, false otherwise.</returns>
		internal bool CanZoomOut(){
			return (zoomProportion > zoomLevels[0]);
		} //end CanZoomOut

		/// <summary>
		///  Scroll the view up.
		/// </summary>
		public void ScrollUp(){
			// Moves by half the visible height. World Y grows upward, so a positive offset scrolls
			// up.
			location.MoveRelative(0, playWindow.Height/2);
			repaintAll = true;
			Invalidate();
		} //end ScrollUp
		
		/// <summary>
		///  Scroll the view down.
		/// </summary>
		public void ScrollDown(){
			location.MoveRelative(0, playWindow.Height/-2);
			repaintAll = true;
			Invalidate();
		} //end ScrollDown
		
		/// <summary>
		///  Scroll the view left.
		/// </summary>
		public void ScrollLeft(){
			location.MoveRelative(playWindow.Width/-2, 0);
			repaintAll = true;
			Invalidate();
		} //end ScrollLeft
		
		/// <summary>
		///  Scroll the view right.
		/// </summary>
		public void ScrollRight(){
			location.MoveRelative(playWindow.Width/2, 0);
			repaintAll = true;
			Invalidate();
		}//end ScrollRight

		/// <summary>
		/// Get the selected incident indices at given display location.
		/// </summary>
		/// <param name="x">Display x-coordinate</param>
		/// <param name="y">Display y-coordinate</param>
		/// <returns>A list of selected indices</returns>
		public System.Collections.ArrayList GetSelectedIncidentIndices(int x, int y){
			//convert to world coordinates
			USMapSupport.Point world = drawer.displayToWorldPosition(new System.Drawing.Point(x,y));
			short pixelSize = GetPixelSize();
			// Converts the marker size in pixels into world units. For example, pixel size 11 at
			// scaleX 0.05 gives a half-width of 220 world units.
			double wDelta = pixelSize * (1 / scaleX); 
			double hDelta = pixelSize * (1 / scaleY);
			ArrayList indices = new ArrayList();
			
			//selection rectangle
			USMapSupport.Rectangle rect = new USMapSupport.Rectangle( (int) (world.Y + hDelta), (int) (world.X - wDelta), (int) (world.Y - hDelta), (int) (world.X + wDelta));
			if(incidentData != null) {
				int iCount = incidentData.Incidents.Count;
				for(int i = 0; i<iCount; i++){
					TrafficComms.Incident.Incident incident = incidentData.Incidents[i] as TrafficComms.Incident.Incident;			
					// Every incident inside the box is returned, so overlapping markers produce
					// several indices.
					if(rect.IsIn(new USMapSupport.Point((int)incident.X, (int)incident.Y))) {
						indices.Add(i);
					}
				}
			}			
			return indices;
		} //end GetSelectedIncidentIndices
		
		#endregion

		#region Private Methods
		/// <summary>
		///  Adjusts layer visibility based on the current 
		///  zoom value. Basically a way to hide the details of a map clutter when 
		///  it is zoomed out and spice it up when it is zoomed into.
		/// </summary>
		private void AdjustLayerVisibility(){
			for(short i = 0; i<layers.Length;i++){
				if(layers[i].Min <= zoomProportion && zoomProportion <= layers[i].Max){
					// Map layers are numbered from 1, so layer i of the array is layer i+1 in the
					// map. A layer is visible when the proportion lies inclusively between its Min
					// and Max.
					map.SetLayerVisible(i+1, true);
				}else{
					map.SetLayerVisible(i+1, false);
				}
			}
		} //end AdjustLayerVisibility

		/// <summary>
		///  Moves the playWindow back inside the limits of the map
		///  when it is zoomed in.
		/// </summary>
		private void KeepWithinBounds(){
			// Only applies when zoomed in. At full view the window is sized from the centre point
			// instead.
			if(zoomProportion > fullViewZoom){
				int dx = 0;
				int dy = 0;
				int usLeft = usBounds.Left;
				int viewLeft = playWindow.Left;
				int usRight = usBounds.Right;
				int viewRight = playWindow.Right;
				int usBottom = usBounds.Bottom;
				int viewBottom = playWindow.Bottom;
				int usTop = usBounds.Top;
				int viewTop = playWindow.Top;
				// If the window overflows both sides of an axis, the later check wins: the right
				// edge wins over the left, and the top over the bottom.
				if(viewLeft < usLeft)
					dx = usLeft - viewLeft;
				if(viewRight > usRight)
					dx = usRight - viewRight;
				if(viewBottom < usBottom)
					dy = usBottom - viewBottom;
				if(viewTop > usTop)
					dy = usTop - viewTop;
				// Location and window move by the same offset so the window stays centred on the
				// location.
				location.MoveRelative(dx, dy);
				playWindow.MoveRelative(dx, dy);
				// The drawer was given the window before it moved.
				drawer.Init(scaleX, scaleY, playWindow);
			}
		} //end KeepWithinBounds

		/// <summary>
		///  A method for computing the playZoom from the current zoom proportion.
		/// </summary>
		private void AdjustPlayZoom(){
			// Interpolates linearly between the largest and smallest window sizes, so a higher
			// proportion gives a smaller window and a closer view. At 1 this is 32767 - 0.01*32639
			// = 32440; at 50 it is 16447; at 99 it is 454 after the cast truncates.
			playZoom = (short)(maxPlaySize - zoomProportion/100*(maxPlaySize-minPlaySize));
		} //end AdjustPlayZoom

		/// <summary>
		///  A method for adjusting the playWindow to correctly reflect 
		///  the location, playZoom and the aspect ratio of the map control.
		/// </summary>
		private void AdjustPlayWindow(){
			//get the us rectangle and adjust playWindow if we are at zoom level
			int usWidth = usBounds.Width;
			int usHeight = usBounds.Height;
			int cWidth = ClientSize.Width, cHeight = ClientSize.Height;
			if(zoomProportion == fullViewZoom){
				//We are at total zoom then...
				int newWidth = 0;
				int newHeight = 0;
				// These ratios use integer division, so they only compare which axis of the US
				// bounds is larger relative to the client area. Fractions are dropped, and equal
				// ratios fall to the width branch.
				int widthRatio = usWidth/cWidth;
				int heightRatio = usHeight/cHeight;
				// The dimension with the larger ratio is set to the full US extent. The other is
				// stretched to the client aspect ratio, so the whole country fits without
				// distortion.
				if(heightRatio > widthRatio){
					newHeight = usHeight;
					newWidth = usHeight * cWidth / cHeight;
				}else {
					newWidth = usWidth;
					newHeight = usWidth * cHeight / cWidth;
				}//we have the new height and widths				
				playWindow.Set(centrePoint.Y + newHeight/2, centrePoint.X - newWidth/2, centrePoint.Y - newHeight/2, centrePoint.X + newWidth/2);
			} else {
				int width = 0, height = 0;
				//We are at some scale then...
				if(cHeight < cWidth) {
					width = playZoom;
					height = playZoom * cHeight / cWidth;
				} else {
					height = playZoom;
					width = playZoom * cWidth / cHeight;
				}//We have the new height and widths
				// Centres the window on the current location. World Y grows upward, so Bottom lies
				// half a height below location.Y.
				playWindow.Left = location.X - width/2;
				playWindow.Bottom = location.Y - height/2;
				playWindow.Width = width;
				playWindow.Height = height;
			}
			// Pixels per world unit on each axis. The drawer needs these, and hit testing and
			// click re-centring divide by them.
			scaleX = (double)ClientSize.Width/(double)playWindow.Width;
			scaleY = (double)ClientSize.Height/(double)playWindow.Height;
			drawer.Init(scaleX, scaleY, playWindow);
		} //end AdjustPlayWindow
		
		/// <summary>
		/// A method for paining the entities onto the graphics.
		/// </summary>
		/// <param name="b">The graphics on which to draw.</param>
		private void DrawEntities(Graphics b)
		{			
			//reset the mcentities and detail entities
			drawer.ResetRegions();
			Entity entity;
			IEntityIterator iter = map.GetEntityIterator();			
			// With no iterator nothing is drawn, but the drawer regions have already been reset.
			if(iter == null)
				return;
			while((entity = iter.Next()) != null){
				// Entities whose boundary is not in the visible window are skipped and never
				// drawn.
				if(entity.BoundaryRectangle.IsIn(playWindow)){
					switch(entity.Type){
						case EntityType.REGION:
							DrawRegions(b,entity);
							break;
						case EntityType.HIGHWAY_PRIMARY:
						case EntityType.HIGHWAY_SECONDARY:
						case EntityType.HIGHWAY_TERTIARY:
							DrawLines(b,entity);
							break;
						case EntityType.SYMBOL_ROAD_EXIT:
							DrawJunction(b,entity);
							break;
						case EntityType.SYMBOL_REGION_NAME:
						case EntityType.SYMBOL_HIGHWAY_PRIMARY:
							DrawCaption(b,entity);
							break;
						case EntityType.SYMBOL_INTERSTATE:
							DrawInterstateHighway(b,entity);
							break;
						case EntityType.SYMBOL_US_HIGHWAY:
							DrawUSHighway(b, entity);
							break;
						default:
							break;
					} //end switch
				} // end if
			} // end while
		} //end DrawEntities

		/// <summary>
		///  Method for drawing US Highway highways.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The highway entity</param>
		private void DrawUSHighway(Graphics b, Entity f){
			SymbolEntity e = f as SymbolEntity;
			int fa = f.X + e.PX;
			int fb = f.Y + e.PY;
			if(showLargeSymbols) {
				string caption = e.Caption;
				if(caption.Length>0) {
					// The shield shows the text after the first '-'. For example, "US-66" becomes
					// "66". Without a dash, IndexOf returns -1, so the whole caption is shown.
					drawer.drawLargeUSHighway(b, new USMapSupport.Point(fa,fb), caption.Substring(caption.IndexOf('-')+1));
					// An empty caption with large symbols on falls through and draws nothing, not
					// even a small shield.
					return;
				}
			} else if(showSmallSymbols) {
				drawer.drawSmallUSHighway(b, new USMapSupport.Point(fa,fb));
			}
		} //end DrawUSHighway
		
		/// <summary>
		///  Method for drawing caption.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The caption entity</param>
		private void DrawCaption(Graphics b,Entity f){
			if(showLargeSymbols) {
				SymbolEntity e = f as SymbolEntity;
				string caption = e.Caption;
				if(caption.Length>0)
					drawer.drawCaption(b, new USMapSupport.Point(f.X + e.PX, f.Y + e.PY) , caption);
			}
		} //end DrawCaption
		
		/// <summary>
		///  Method for drawing Interstate highways.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The highway entity</param>
		private void DrawInterstateHighway(Graphics b, Entity f){
			SymbolEntity e = f as SymbolEntity;
			int fa = f.X + e.PX;
			int fb = f.Y + e.PY;
			if(showLargeSymbols) {
				if(e.Caption.Length>0) {
					drawer.drawLargeInterstate(b, new USMapSupport.Point(fa, fb), e.Caption.Substring(e.Caption.IndexOf('-')+1));
					return;
				}
			} else if(showSmallSymbols) {
				drawer.drawSmallInterstate(b, new USMapSupport.Point(fa, fb));
			}
		} //end DrawInterstateHighway
		
		/// <summary>
		///  A method for drawing the junction points.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The junction entity</param>
		private void DrawJunction(Graphics b, Entity f)
		{
			SymbolEntity e = f as SymbolEntity;
			if(!showSmallSymbols)
				return;
			LineStyle ls = new LineStyle(2, zoomProportion);
			drawer.drawJunction(b, new USMapSupport.Point((int)e.X, (int)e.Y), ls.OuterColor, ls.InnerColor);
		} //end DrawJunction

		/// <summary>
		///  A method for drawing the polyline entities.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The polyline entity</param>
		private void DrawLines(Graphics b, Entity f)
		{
			PolylineEntity e = f as PolylineEntity;
			IPointIterator poIter = e.GetPointIterator();
			LineStyle ls = new LineStyle((int)f.Type, zoomProportion);
			switch(ls.Type) {
				case 1: //roads
				case 2:
					drawer.drawPolyline(b, ls.OuterColor, poIter);
					break;
				case 3: //runways
					drawer.fillPolyline(b, poIter, ls.OuterColor, ls.InnerColor);
					break;
				default:
					break;
			} //end Switch
		} //end DrawLines
		
		/// <summary>
		///  A method for drawing the polygon entities.
		/// </summary>
		/// <param name="b">The graphics on which to draw</param>
		/// <param name="f">The region entity</param>
		private void DrawRegions(Graphics b, Entity f)
		{						
			PolylineEntity e = f as PolylineEntity;
			IPointIterator poIter = e.GetPointIterator();
			// The region's Metadata value is used directly as an index into the region colour
			// table.
			drawer.FillPointIter(b, ColorIndex.RegionColors[(int)f.Metadata],poIter);
		} //end DrawRegions
		
		/// <summary>
		///  A method for drawing the incidents.
		/// </summary>
		private void DrawIncidents(){
			if(incidentData != null){
				//draw the small and large mcEntities
				foreach(TrafficComms.Incident.Incident incident in incidentData.Incidents) {
					// Type 2 incidents are drawn only in the "on" phase, so they blink. Type 1
					// incidents are drawn in both phases. Other types are never drawn.
					if(incident.Type == 2) {
						if(incidentsBlinkOn)
							DrawMCInfoIncident(incident as MCInfoIncident);
					} else if (incident.Type == 1) {
						DrawMCSensorIncident(incident as MCSensorIncident);
					}
				} //end foreach
			} //end if
		} //end DrawIncidents
		
		/// <summary>
		///  A Method to draw a MCInfoIncident
		/// </summary>
		/// <param name="b">The MCInfoIncident to draw</param>
		private void DrawMCInfoIncident(MCInfoIncident b){
			short f = GetPixelSize();
			bool g = b.HasAngle;
			if(showLargeSymbols) {
				drawer.drawLargeAlert(incidentGraphics, new USMapSupport.Point((int)b.X, (int)b.Y), f, g? b.Angle : (short)0, g);
			} else {
				drawer.drawSmallAlert(incidentGraphics, new USMapSupport.Point((int)b.X, (int)b.Y), f, g? b.Angle : (short)0, g, showSmallSymbols);
			} //end if
		} //end DrawMCInfoIncident
		
		/// <summary>
		///  Method to draw the MCSensorIncident.
		/// </summary>
		/// <param name="b">The incident to draw.</param>
		private void DrawMCSensorIncident(MCSensorIncident b) {
			short f = GetPixelSize();
			bool g = b.HasAngle;
			if(showLargeSymbols) {
				drawer.drawLargeDelay(incidentGraphics, new USMapSupport.Point((int)b.X, (int)b.Y), f, (short)b.Speed , g? b.Angle : (short)0, g);
			} else {
				drawer.drawSmallDelay(incidentGraphics, new USMapSupport.Point((int)b.X, (int)b.Y), f, (short)b.Speed , g? b.Angle : (short)0, showLargeSymbols || showSmallSymbols, (showLargeSymbols || showSmallSymbols) && g);
			} //end if
		} //end DrawMCSensorIncident
		
		/// <summary>
		///  caches the visibility of certain elements based on zoom level.
		/// </summary>
		private void CacheVisibility(){
			// Small symbols appear from the fourth-last level (75), and large symbols and captions
			// from the third-last (90).
			showSmallSymbols = zoomProportion >= zoomLevels[zoomLevels.Length - 4];
			showLargeSymbols = zoomProportion >= zoomLevels[zoomLevels.Length - 3];			
		} //CacheVisibility

		/// <summary>
		///  A method for calculating the correct pixel size.
		/// </summary>
		/// <returns>The correct pixel size.</returns>
		private short GetPixelSize() {
			short size = 0;
			// The top three levels give size 11, levels 1 and 2 give 5, and anything below level 1
			// gives 3.
			if(zoomProportion >= zoomLevels[zoomLevels.Length - 1]) {
				size = 11;
			} else if(zoomProportion >= zoomLevels[zoomLevels.Length - 2]) {
				size = 11;
			} else if(zoomProportion >= zoomLevels[zoomLevels.Length - 3]) {
				size = 11;
			} else if(zoomProportion >= zoomLevels[2]) {
				size = 5;
			} else if(zoomProportion >= zoomLevels[1]) {
				size = 5;
			} else {
				size = 3;
			}
			return size;
		} //end GetPixelSize

		#endregion

		#region Private Event Handlers
		/// <summary>
		///  A method to handle the timer ticks.
		/// </summary>
		/// <param name="b">The sender.</param>
		/// <param name="f">The event args.</param>
		private void OnTimerTick(object b, EventArgs f) {
			// Toggles the blink phase and paints at once, without waiting for Invalidate.
			// DrawIncidents only runs when the map or the incident data needs redrawing.
			incidentsBlinkOn = !incidentsBlinkOn;
			Graphics g = CreateGraphics();
			try {
				OnPaint(new PaintEventArgs(g, ClientRectangle));
			} finally {
				g.Dispose();
			}
		}
		#endregion

		#region Drawing Logic
		
		/// <summary>
		///  a method to configure the control based on map config.
		/// </summary>
		internal void Configure(int x, int y, int level){
			// Level 0 ignores x and y and uses the map's default location.
			if(level == 0){
				location = map.GetDefaultLocation();
			} else {
				location.X = x;
				location.Y = y;
			}
			zoomLevel = level;
			usBounds = map.GetBoundaryRectangle();
			centrePoint = map.GetCentrePoint();
			// The level must be a valid index into zoomLevels. Otherwise this throws.
			zoomProportion = zoomLevels[zoomLevel];
			repaintAll = true;
			AdjustLayerVisibility();
			Invalidate();
		}

		/// <summary>
		/// Resets initial zoom level of the map.
		/// </summary>		
		internal void ResetZoom(){
			USMapSupport.Point defaultLocation = map.GetDefaultLocation();			
			int defaultLevel = map.GetDefaultZoomLevel();
			Configure(defaultLocation.X, defaultLocation.Y, defaultLevel);
		}
		#endregion

		//declaration variables

		/// <summary>
		/// required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region General Constants

		/// <summary>
		/// The zoom proportion at which the whole map is shown.
		/// </summary>
		private readonly short fullViewZoom = 1;

		/// <summary>
		/// An array of the form [1%, 50%, 75%, 90%, 95%, 99%].
		/// </summary>
		private readonly double[] zoomLevels = new double[]{1.0, 50.0, 75.0, 90.0, 95.0, 99.0};
		
		/// <summary>
		/// Smallest playWindow size, used to calculate the playZoom.
		/// </summary>
		private readonly short minPlaySize = 128;
		
		/// <summary>
		/// Largest playWindow size, used to calculate the playZoom.
		/// </summary>
		private readonly short maxPlaySize = Int16.MaxValue;

		/// <summary>
		/// The zoom ranges in which each layer is visible. The pairs are of the form [min, max].
		/// </summary>
		private USMapGraphics.Layer[] layers = new USMapGraphics.Layer[]
		{new USMapGraphics.Layer(1, 100), new USMapGraphics.Layer(1, 100), new USMapGraphics.Layer(50, 100), new USMapGraphics.Layer(50, 100), new USMapGraphics.Layer(90, 100)};

		/// <summary>
		/// Navigation button indices returned by the drawer.
		/// </summary>
		private const int BUTTON_LEFT = 0;
		private const int BUTTON_RIGHT = 1;
		private const int BUTTON_UP = 2;
		private const int BUTTON_DOWN = 3;
		#endregion

		#region Instance Variables

		/// <summary>
		/// The source of the map.
		/// </summary>
		private Map map = null;

		/// <summary>
		/// The drawer object that actually draws object to graphics.
		/// </summary>
		private Drawer drawer;

		/// <summary>
		/// The incidents to display.
		/// </summary>
		private TrafficComms.Incident.PalmIncidentDataSegment incidentData;
		#endregion

		#region Data Members
		/// <summary>
		/// The currently visible area of the map in world coordinates.
		/// </summary>
		private USMapSupport.Rectangle playWindow = new USMapSupport.Rectangle();
		
		/// <summary>
		/// The current point location of the set drawing center.
		/// </summary>
		private USMapSupport.Point location = new USMapSupport.Point();

		/// <summary>
		/// The centre point of the map.
		/// </summary>
		private USMapSupport.Point centrePoint = new USMapSupport.Point();

		/// <summary>
		/// The rectangle representing the US.
		/// </summary>
		private USMapSupport.Rectangle usBounds = new USMapSupport.Rectangle();

		/// <summary>
		/// Horizontal scaling factor for mapping the playWindow to bounds.
		/// </summary>
		private double scaleX = 0;
		
		/// <summary>
		/// Vertical scaling factor for mapping the playWindow to bounds.
		/// </summary>
		private double scaleY = 0;

		/// <summary>
		/// The size of the playWindow at the current zoom.
		/// </summary>
		private short playZoom = 0;

		/// <summary>
		/// The proportion of the map that is onscreen, currently.
		/// </summary>
		private double zoomProportion;

		/// <summary>
		/// The index of the current zoom level.
		/// </summary>
		private int zoomLevel;

		/// <summary>
		/// Bitmap for holding the last known unmodified state of map.
		/// </summary>
		private Bitmap mapBitmap;

		/// <summary>
		/// Graphics for the bitmap.
		/// </summary>
		private Graphics mapGraphics;

		/// <summary>
		/// Bitmap for holding pre calculated incidents.
		/// </summary>
		private Bitmap incidentBitmap;

		/// <summary>
		/// Graphics for the bitmap.
		/// </summary>
		private Graphics incidentGraphics;
		#endregion

		#region Flags

		/// <summary>
		/// Flag indicating whether repaint all required.
		/// </summary>
		private bool repaintAll = true;

		/// <summary>
		/// Flag indicating whether new incidents have been set.
		/// </summary>
		private bool incidentsChanged = true;
		
		/// <summary>
		/// Flag indicating whether small symbols should be drawn.
		/// </summary>
		private bool showSmallSymbols;

		/// <summary>
		/// Flag indicating whether large symbols and captions should be drawn.
		/// </summary>
		private bool showLargeSymbols;

		/// <summary>
		/// Flag indicating whether incidents are being drawn or not.
		/// </summary>
		private bool incidentsBlinkOn;

		/// <summary>
		/// Set by the form while it is not the active window.
		/// </summary>
		internal bool disableKeys;
		
		#endregion

		#region Timer
		/// <summary>
		/// The timer for incidents.
		/// </summary>
		private System.Windows.Forms.Timer incidentTimer = new System.Windows.Forms.Timer();
		
		#endregion

		/// <summary>
		/// Constructor for the MapControl
		/// </summary>
		public MapControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			BackColor = ColorIndex.Colors[3];
			// The form handles the keys, so the map must not take the keyboard focus.
			SetStyle(ControlStyles.Selectable, false);

			//Timer initialization
			incidentTimer.Interval = 1000;
			// Fires once a second, so each blink phase lasts about one second.
			incidentTimer.Tick += new EventHandler(OnTimerTick);
		} //end MapControl

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
			// Taking the control off its parent starts the timer, so it is stopped after that.
			if(disposing) {
				incidentTimer.Dispose();
				FreeBitmaps();
			}
		} //end Dispose

		/// <summary>
		/// Frees both bitmaps and their Graphics, before new ones are made or when the control goes.
		/// </summary>
		private void FreeBitmaps(){
			if(mapBitmap == null)
				return;
			mapGraphics.Dispose();
			mapBitmap.Dispose();
			incidentGraphics.Dispose();
			incidentBitmap.Dispose();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			//Initializing components
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// OnPaint method
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			if(map == null)
				return;
			// Order matters here. playZoom must be computed before the window is sized from it.
			// The window must exist before layer visibility and bounds clamping, and all of these
			// must happen before entities are drawn.
			if(repaintAll) {
				pe.Graphics.DrawImage(mapBitmap, 0,0);
				// Clears the cached map with the background colour so entities from the previous
				// view do not remain.
				using(SolidBrush background = new SolidBrush(ColorIndex.Colors[3]))
					mapGraphics.FillRectangle(background,0,0, ClientSize.Width, ClientSize.Height);
				AdjustPlayZoom();
				AdjustPlayWindow();
				AdjustLayerVisibility();
				CacheVisibility();
				KeepWithinBounds();
				DrawEntities(mapGraphics);
				drawer.drawNavigationButtons(mapGraphics, usBounds, playWindow, zoomLevel == 0);
			}
			// The incident layer starts from a copy of the cached map. Incidents are drawn over
			// that copy, which leaves the base map free to reuse on later paints.
			if(repaintAll || incidentsChanged) {
				incidentGraphics.DrawImage(mapBitmap, 0,0);
				DrawIncidents();					
				drawer.drawNavigationButtons(incidentGraphics, usBounds, playWindow, zoomLevel==0);
			}
			// The screen is always painted from the incident bitmap, which holds the map plus the
			// incidents.
			pe.Graphics.DrawImage(incidentBitmap, 0,0);
			// Cleared after drawing so later paints, such as timer ticks, reuse the cached map.
			repaintAll = false;
			base.OnPaint(pe);
		} //end OnPaint
		
		/// <summary>
		/// OnParentChanged method
		/// </summary>
		/// <param name="e">Event Args</param>
		protected override void OnParentChanged(System.EventArgs e)
		{
			// The drawer and both bitmaps are sized from the client area at this moment, so every
			// paint assumes that size.
			drawer = new Drawer(ClientRectangle);
			FreeBitmaps();
			mapBitmap = new System.Drawing.Bitmap(ClientSize.Width, ClientSize.Height);
			mapGraphics = Graphics.FromImage(mapBitmap);
			incidentBitmap = new System.Drawing.Bitmap(ClientSize.Width, ClientSize.Height);
			incidentGraphics = Graphics.FromImage(incidentBitmap);
			using(SolidBrush background = new SolidBrush(ColorIndex.Colors[3])) {
				mapGraphics.FillRectangle(background,0,0, ClientSize.Width, ClientSize.Height);
				incidentGraphics.FillRectangle(background,0,0, ClientSize.Width, ClientSize.Height);
			}
			// Blinking starts only once the control has a parent.
			incidentTimer.Enabled = true; //start the incident timer.
		} //end OnParentChanged

		/// <summary>
		/// OnMouseUp method
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			// A map id of -1 means no usable map, which matches what MapId reports when no map is
			// set.
			if(map == null || -1 == map.GetId())
				return;
			System.Drawing.Point p = new System.Drawing.Point(e.X, e.Y);
			int bI = drawer.getSelectedNavigationButton(p); 
			bool bTriggered = false;
			IncidentClickedEventHandler handler = IncidentClicked;
			ArrayList list = null;
			if(bI != -1){
				switch(bI) {
					case BUTTON_UP: ScrollUp(); bTriggered = true; break;
					case BUTTON_DOWN: ScrollDown(); bTriggered = true; break;
					case BUTTON_LEFT: ScrollLeft(); bTriggered = true; break;
					case BUTTON_RIGHT: ScrollRight(); bTriggered = true; break;
				} //end switch
			} else if(handler != null){
				list = GetSelectedIncidentIndices(e.X, e.Y); //list of indices.
				if(list != null && list.Count>0){
					// The sender is passed as null, not this control.
					handler(null, new IncidentClickedEventArgs(list));
				} //if
			} //else if
			// Re-centres only when the click hit no button and no incident, and the view is not at
			// the whole-country level.
			if(!bTriggered && (list == null || list.Count == 0) && zoomLevel != 0){
				// Converts the click to world coordinates. Screen Y grows downward and world Y
				// grows upward, so the Y offset is subtracted from Top.
				location.X = (int)(playWindow.Left + e.X / scaleX );
				location.Y = (int)(playWindow.Top - e.Y / scaleY );
				repaintAll = true;
				Invalidate();
			} //end if
			base.OnMouseUp (e);
		} //end OnMouseUp

		/// <summary>
		/// Property for the map source.
		/// </summary>
		internal USMapSupport.Map MapSource { set { map = value; } }

		/// <summary>
		/// Returns -1 when no map has been set.
		/// </summary>
		internal int MapId { get { return (map!=null)?map.GetId():-1;} }

		/// <summary>
		/// Property for setting the incidents to display.
		/// </summary>
		internal TrafficComms.Incident.PalmIncidentDataSegment IncidentData {
			set {
				this.incidentData = value;
				// Forces the incident layer to be rebuilt on the next paint.
				incidentsChanged = true;
			}
		}
		
		internal int ZoomLevel {
			get {
				return zoomLevel;
			}
		}

		internal USMapSupport.Point CenterLocation {
			get {
				return location;
			}
		}

		internal bool Paused {
			set {
				// Pausing stops the blink timer. The control is paused exactly when the timer is
				// disabled.
				incidentTimer.Enabled = !value;
			}
			get {
				return !incidentTimer.Enabled;
			}
		}
	} //end class MapControl
} //end namespace
