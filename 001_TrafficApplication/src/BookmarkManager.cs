/*
 * Keeps one shared set of bookmarks in two lists: allBookmarks holds every map's bookmarks and
 * mapBookmarks only those whose MapId equals the map last passed to load. Lookup by index or name,
 * enumeration, and the home and shortcut rules work on mapBookmarks alone, while add and delete
 * change both lists. save writes allBookmarks to the store named by rmsName, each record as a type
 * name followed by the bookmark's own fields, and load rebuilds both lists from it. Clone copies
 * the lists shallowly, so the copy shares the bookmark objects.
 */
using System;
using System.Collections;
using System.IO;
using TrafficComms;

namespace TrafficApplication
{
	/// <summary>
	/// Summary description for BookmarkManager.
	/// </summary>
	public sealed class BookmarkManager : ICloneable
	{
		ArrayList allBookmarks = new ArrayList();
		ArrayList mapBookmarks = new ArrayList();
		
		public BookmarkManager()
		{
			allBookmarks = new ArrayList();
			mapBookmarks = new ArrayList();
		}

		private BookmarkManager(BookmarkManager bookmarks) : this()
		{
			// Populate the new object from the old.
			allBookmarks = bookmarks.allBookmarks.Clone() as ArrayList;
			mapBookmarks = bookmarks.mapBookmarks.Clone() as ArrayList;
			currentMapId = bookmarks.currentMapId;
		}

		private static string rmsName = "bookmarks";

		private int currentMapId;

		private static BookmarkManager instance = new BookmarkManager();

		public static BookmarkManager getManager()
		{
			lock(instance)
			{
				return instance;
			}
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return mapBookmarks.GetEnumerator();
		}

		public Bookmark  getBookmark(int index)
		{
			// The index counts within the current map only, in load and add order; an index out of
			// range throws.
			return (Bookmark)mapBookmarks[index];
		}

		public int getBookmarkCount()
		{
			return mapBookmarks.Count;
		}

		public Bookmark find(String name)
		{
			foreach (Bookmark b in mapBookmarks)
			{
				// Exact, case-sensitive match on the current map only; the first hit is returned.
				if (b.getName() == name)
				{
					return b;
				}
			}
			return null;
		}
		public void delete(String name)
		{
			Bookmark bookmark = find(name);
			if (bookmark != null)
			{
                allBookmarks.Remove(bookmark);
                mapBookmarks.Remove(bookmark);
            }
		}

		public bool isHome(String name)
		{
			MapBookmark mapBookmark = find(name) as MapBookmark;
			if (mapBookmark != null)
			{
				if (mapBookmark.Home == true)
					return true;
			}
			return false;
		}

		public void setHome(String name)
		{
			MapBookmark mapBookmark = find(name) as MapBookmark;
			if (mapBookmark != null)
			{
				// Clearing first leaves at most one home among the current map's bookmarks; an
				// unknown name leaves the existing home untouched.
				ClearHome();
				mapBookmark.Home = true;
			}
		}

		public void setShortcut(String name, int key)
		{
			// Frees the key from every bookmark that holds it, using -1 (None), so a key belongs
			// to one bookmark; e.g. A holds 3, setShortcut("B", 3) sets A to -1 and B to 3.
			foreach (Bookmark bookmark in mapBookmarks)
			{
				MapBookmark mapBookmark = bookmark as MapBookmark;
				if (mapBookmark != null)
				{
					if (mapBookmark.ShortcutKey == key)
						mapBookmark.ShortcutKey = -1;
				}
			}
			MapBookmark b = find(name) as MapBookmark;
			if (b != null)
				{
					b.ShortcutKey = key;
				}
		}

		public void ClearHome()
		{
			foreach (Bookmark bookmark in mapBookmarks)
			{
				MapBookmark mapBookmark = bookmark as MapBookmark;
				if (mapBookmark != null)
				{
					mapBookmark.Home = false;
				}
			}
		}
		public bool hasHome()
		{
			return (getHome() != null);
		}

		public Bookmark getHome()
		{
			foreach (Bookmark bookmark in mapBookmarks)
			{
				MapBookmark mapBookmark = bookmark as MapBookmark;
				if (mapBookmark != null)
				{
					if (mapBookmark.Home == true)
						return mapBookmark;
				}
			}
			return null;
		}

		public bool add(Bookmark bookmark)
		{
			// Duplicates are checked only against the current map, and the bookmark joins
			// mapBookmarks without its MapId being compared to currentMapId.
			bool result = null == find(bookmark.getName());
			if (result == true)
			{
				MapBookmark mapBookmark = bookmark as MapBookmark;
				if (mapBookmark != null)
				{
					if (mapBookmark.Home == true)
						ClearHome();
				}
				allBookmarks.Add(bookmark);
				mapBookmarks.Add(bookmark);
			}
			return result;
		}
		
		public bool save()
		{
			bool result = false;
			try
			{
				// Any exception, from serialising or writing, is swallowed and reported as false.
				result = Utility.writeRMS(Serialise(), rmsName);
			}
			catch (Exception)
			{
			}
			return result;
		}

		public bool load(int mapId)
		{
			bool loaded = false;
			try
			{
				// Set before reading, so Reset retries this map even if the read fails; on failure
				// both lists keep their previous contents.
				currentMapId = mapId;
				LoadInternal(Utility.readRMS(rmsName));

				loaded = true;
			}
			catch (Exception)
			{
			}
			return loaded;
		}
		
		private void LoadInternal(byte[] data)
		{
			ArrayList allBookmarksLocal = new ArrayList();
			ArrayList mapBookmarksLocal = new ArrayList();

			BigEndianBinaryReader binaryReader = new BigEndianBinaryReader(
				new MemoryStream(data));
			while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
			{
				Bookmark bookmark = null;
				string type = binaryReader.ReadUTF();
				// Only MapBookmark records are recognised; any other type name leaves bookmark
				// null, decode then throws, and load returns false.
				if (type.CompareTo(typeof(MapBookmark).Name) == 0)
				{
					bookmark = new MapBookmark();
				}

				bookmark.decode(binaryReader);
				allBookmarksLocal.Add(bookmark);
				
				if (bookmark.MapId == currentMapId)
				{
					mapBookmarksLocal.Add(bookmark);
				}
			}

			// Only set this if the load was successful
			allBookmarks = allBookmarksLocal;
			mapBookmarks = mapBookmarksLocal;
		}

		private byte[] Serialise()
		{
			MemoryStream memoryStream = new MemoryStream();
			BigEndianBinaryWriter binaryWriter = new BigEndianBinaryWriter(memoryStream);

			foreach (Bookmark bookmark in allBookmarks)
			{
				binaryWriter.Write(bookmark.GetType().Name);
				bookmark.encode(binaryWriter);
			}
			return memoryStream.ToArray();
		}

		internal ArrayList GetAvailableShortcuts()
		{
			ArrayList list = new ArrayList();

			list.Add(new ShortcutKey("None", -1));
			list.Add(new ShortcutKey("0", 0));
			list.Add(new ShortcutKey("1", 1));
			list.Add(new ShortcutKey("2", 2));
			list.Add(new ShortcutKey("3", 3));
			list.Add(new ShortcutKey("4", 4));
			list.Add(new ShortcutKey("5", 5));
			list.Add(new ShortcutKey("6", 6));
			list.Add(new ShortcutKey("7", 7));
			list.Add(new ShortcutKey("8", 8));
			list.Add(new ShortcutKey("9", 9));

			return list;
		}

		public Object Clone()
		{
			BookmarkManager copy = new BookmarkManager(this);
			return copy;
		}
		internal void Reset()
		{
			load(currentMapId);
		}

		internal MapBookmark GetAssociatedShortcutKey(char key)
		{
			foreach (Bookmark bookmark in mapBookmarks)
			{
				MapBookmark mapBookmark = bookmark as MapBookmark;

				if (mapBookmark != null)
				{
					// Compares decimal text, so 7 matches '7' while -1 (None) never matches a
					// single character.
					if (mapBookmark.ShortcutKey.ToString() == key.ToString())
						return mapBookmark;
				}
			}
			return null;
		}
	}
}
