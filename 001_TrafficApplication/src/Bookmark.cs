/*
 * Holds a bookmark's name and map id, treats two bookmarks as equal only when their exact types,
 * names and map ids match, and writes or reads the name then the map id on a big-endian stream,
 * which MapBookmark extends by calling these first.
 */
using System;
using TrafficApplication;
using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for Bookmark.
	/// </summary>
	public class Bookmark
	{
		public static int MAX_NAME_LENGTH = 20;

		string name;
		int mapId;

		public Bookmark(string name, int mapId)
		{
			// Throws on a null name; the parameterless constructor below leaves name null until
			// decode sets it.
			this.name = new string(name.ToCharArray());
			this.mapId = mapId;
		}

		public Bookmark()
		{
		}
        
		public override bool Equals(object right)
		{
			if (right == null)
			{
				return false;
			}

			if (this.GetType() != right.GetType())
			{
				return false;
			}
			return EqualsHelper(this, right as Bookmark);
		}
		private bool EqualsHelper(Bookmark a, Bookmark b)
		{
			return ((a.name == b.name)
				&&
				(a.mapId == b.mapId));
		}

		public void setName(String name)
		{
			this.name = name;
		}
		public String getName()
		{
			return name;
		}

		public int MapId
		{
			get
			{
				return mapId;
			}
		}

		public virtual void encode(BigEndianBinaryWriter stream)
		{
			stream.Write(name);
			stream.Write(mapId);
		}

		public virtual void decode(BigEndianBinaryReader stream)
		{
			name = stream.ReadUTF();
			mapId = stream.ReadInt32();
		}

	}
}
