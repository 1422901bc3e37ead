using System;
using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for MapBookmark.
	/// </summary>
	public class MapBookmark : Bookmark
	{
		/// <summary>
		/// -1 for no shortcut, or 0 to 9 for a digit key.
		/// </summary>
		int shortcutKey;
		int zoomLevel;
		int x;
		int y;
		bool home;

		public MapBookmark(String name, int mapId, int zoomLevel, int x, int y, int shortcutKey, bool home) : base(name, mapId)
		{
			this.x = x;
			this.y = y;
			this.zoomLevel = zoomLevel;
			this.shortcutKey = shortcutKey;
			this.home = home;
		}

		public MapBookmark()
		{
		}
		
		/// <summary>
		/// Equal only when the runtime type, name, map id, position, zoom, shortcut and default
		/// flag all match.
		/// </summary>
		public override bool Equals(object right)
		{
			if (right == null)
			{
				return false;
			}

			// Really, this is testing for exact class instance equality. object.ReferenceEquals may also
			// be suitable. A specific subclass may override Equals() to evaluate other conditions.
			if (this.GetType() != right.GetType())
			{
				return false;
			}

			if (base.Equals(right as Bookmark) == false)
			{
				return false;
			}

			// Cast right as an MapBookmark. If it isn't, this test fails, which is correct.
			return EqualsHelper(this, right as MapBookmark);
		}
		private bool EqualsHelper(MapBookmark a, MapBookmark b)
		{
			return ((a.shortcutKey == b.shortcutKey)
				&& (a.x == b.x)
				&& (a.y == b.y)
				&& (a.zoomLevel == b.zoomLevel)
				&& (a.home == b.home));
		}

		public int ShortcutKey
		{
			get
			{
				return shortcutKey;
			}
			set
			{
				shortcutKey = value;
			}
		}

		public int ZoomLevel
		{
			get
			{
				return zoomLevel;
			}
		}

		public int X
		{
			get
			{
				return x;
			}
		}
		
		public int Y
		{
			get
			{
				return y;
			}
		}

		/// <summary>
		/// BookmarkManager keeps at most one bookmark per map marked as home.
		/// </summary>
		public bool Home
		{
			get
			{
				return home;
			}
			set
			{
				home = value;
			}
		}

		/// <summary>
		/// Base fields come first, then x, y, zoom, shortcut and home. The stream has no field
		/// markers, so decode must mirror this order exactly. Any change makes stored bookmarks
		/// unreadable.
		/// </summary>
		public override void encode(BigEndianBinaryWriter stream)
		{
			base.encode(stream);
			stream.Write(x);
			stream.Write(y);
			stream.Write(zoomLevel);
			stream.Write(shortcutKey);
			stream.Write(home);
		}

		public override void decode(BigEndianBinaryReader stream)
		{
			base.decode(stream);
			x = stream.ReadInt32();
			y = stream.ReadInt32();
			zoomLevel = stream.ReadInt32();
			shortcutKey = stream.ReadInt32();
			home = stream.ReadBoolean();
		}
    }
}
