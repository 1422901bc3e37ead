/*
 * Parses a big-endian map image and walks its entities section by section. Load reads the header
 * first because the map info, layers and 24-bit lookup table sit at offsets it supplies. The Map
 * is itself the single entity iterator: GetEntityIterator resets shared cursor fields,
 * UpdateOffsets skips empty or hidden-layer sections, CalculateOffsets enters one, and Next builds
 * entities until each section's count is reached.
 */
using System;
using System.IO;

namespace USMapSupport
{
	public partial class Map: IEntityIterator
	{
		public const int EMPTY_MAP_ID = -1;
		byte[] data = null;

		const int MAP_HEADER_SIZE = 9;
		const int OFFSETS_HEADER_SIZE = 5;
		const int LAYER_COUNT_SIZE = 1;
		int mapInfoOffset;
		int layerDefinitionOffset;
		/// <summary>
		/// An entity slot whose int32 is at or above this value points to an entity stored
		/// elsewhere; a smaller value means the entity follows inline.
		/// </summary>
		int nextOffsetsGroupMarker;
		int symbolsTableOffset;
		int lookupTableOffset;
		int mapId = EMPTY_MAP_ID;

		Rectangle boundaryRectangle;
		byte defaultZoomLevel;
		Point defaultLocation;

		Point centrePoint;
		byte numberLayers;
		int numLookupEntries;

		/// <summary>
		/// Cursor shared by the iteration methods; nextEntityOffset -2 ends iteration, and
		/// nextRegionOffset holds the current section's entity count.
		/// </summary>
		int currentOffsetsTableOffset;
		int nextOffsetsTableOffset;
		int nextEntityOffset;
		int currentEntityNumber;
		int nextRegionOffset;
		int tempNextEntityMarker;

		byte[] layerId = null;

		byte[] layerLevel = null;

		byte[] layerType = null;

		bool[] layerVisbility = null;

		int[] lookupTableEntries = null;

		public byte GetDefaultZoomLevel()
		{
			return defaultZoomLevel;
		}
		
		public Rectangle GetBoundaryRectangle()
		{
			return boundaryRectangle;
		}
		
		public Point GetDefaultLocation()
		{
			return defaultLocation;
		}
		
		public Point GetCentrePoint()
		{
			return centrePoint;
		}
		
		
		public int GetId()
		{
			return mapId;
		}
		
		/// <summary>
		/// Bad sizes throw InvalidDataException, and truncated data throws from the reads.
		/// </summary>
		public bool Load(byte[] mapData)
		{
			ClearArrays();
			data = mapData;
			ReadHeader();
			ReadMapInfo(mapInfoOffset);
			ReadLayers(layerDefinitionOffset);
			ReadLookupTable(lookupTableOffset);
			return true;
		}

		private void ClearArrays()
		{
			// The map bytes belong to the caller, so only the reference to them is dropped.
			data = null;
			if (lookupTableEntries != null)
				Array.Clear(lookupTableEntries, 0, lookupTableEntries.Length);
			if (layerId != null)
				Array.Clear(layerId, 0, layerId.Length);
			if (layerLevel != null)
				Array.Clear(layerLevel, 0, layerLevel.Length);
			if (layerType != null)
				Array.Clear(layerType, 0, layerType.Length);
			if (layerVisbility != null)
				Array.Clear(layerVisbility, 0, layerVisbility.Length);
		}

		private void ReadLookupTable(int offset)
		{
			BinaryUtil binaryUtil = new BinaryUtil(data, offset);
			numLookupEntries = binaryUtil.ReadBEInt32();
			// Each entry takes three bytes, so this rejects counts the remaining data cannot hold,
			// before anything is allocated.
			if (numLookupEntries < 0 || numLookupEntries > (data.Length - binaryUtil.Offset) / 3)
				throw new InvalidDataException("Invalid lookup table size.");
			lookupTableEntries = new int[numLookupEntries];

			for (int i = 0; i < numLookupEntries; i++)
			{
				// C# evaluates the reads left to right, so bytes 01 02 03 form 0x010203 = 66051.
				lookupTableEntries[i] =
					(binaryUtil.ReadByte() & 0xff) << 16
					| (binaryUtil.ReadByte() & 0xff) << 8
					| binaryUtil.ReadByte() & 0xff;
			}
		}

		/// <summary>
		/// A count byte, then id, type and level for each layer, in that order; every layer starts
		/// visible.
		/// </summary>
		private void ReadLayers(int offset)
		{
			BinaryUtil bu = new BinaryUtil(data, offset);

			numberLayers = bu.ReadByte();

			layerId = new byte[numberLayers];
			layerLevel = new byte[numberLayers];
			layerType = new byte[numberLayers];
			layerVisbility = new bool[numberLayers];

			for (int i = 0; i < numberLayers; i++)
			{
				layerId[i] = bu.ReadByte();
				layerType[i] = bu.ReadByte();
				layerLevel[i] = bu.ReadByte();
				layerVisbility[i] = true;
			}
		}

		private void ReadHeader()
		{
			BinaryUtil bu = new BinaryUtil(data, 0);
 
			mapInfoOffset = bu.ReadBEInt32();
			layerDefinitionOffset = bu.ReadBEInt32();
			nextOffsetsGroupMarker = bu.ReadBEInt32();
			symbolsTableOffset = bu.ReadBEInt32();
			lookupTableOffset = bu.ReadBEInt32();
		}

		/// <summary>
		/// Builds the entity at the nextEntityOffset field, which Next temporarily repoints for
		/// entities reached through a pointer.
		/// </summary>
		private Entity CreateNextEntity()
		{
			Entity mapEntity = null;
			switch (data[nextEntityOffset] & 0xFF)
			{
				case EntityType.REGION:
				case EntityType.HIGHWAY_PRIMARY:
				case EntityType.HIGHWAY_SECONDARY:
				case EntityType.HIGHWAY_TERTIARY:
					mapEntity = new PolylineEntity();
					break;
				case EntityType.SYMBOL_ROAD_EXIT:
				case EntityType.SYMBOL_REGION_NAME:
				case EntityType.SYMBOL_INTERSTATE:
				case EntityType.SYMBOL_US_HIGHWAY:
				case EntityType.SYMBOL_HIGHWAY_PRIMARY:
				case EntityType.SYMBOL_HIGHWAY_SECONDARY:
					mapEntity = new SymbolEntity();
					break;
				default:
					mapEntity = new Entity();
					break;
			}

			if (mapEntity != null)
				mapEntity.Init(data, nextEntityOffset);

			return mapEntity;
		}

		/// <summary>
		/// Only the first matching id changes; an unknown id is ignored.
		/// </summary>
		public void SetLayerVisible(int layerId, bool isVisible)
		{
			for (int i = 0; i < numberLayers; i++)
				if (this.layerId[i] == layerId)
				{
					layerVisbility[i] = isVisible;
					return;
				}
		}

		private bool IsLayerVisible(int layerId)
		{
			for (int i = 0; i < numberLayers; i++)
				if (this.layerId[i] == layerId)
					return layerVisbility[i];
			return true;
		}

		/// <summary>
		/// Section layout: a layer id byte, an int32 size at +1, an int32 entity count at +5, and
		/// entities from +9. Returns true when stopped on a section with entities and a visible
		/// layer, and false on skipping one whose size is -1.
		/// </summary>
		private bool UpdateOffsets()
		{
			bool anotherSectionFound = false;

			while (BinaryUtil.ReadBEInt32(data, nextOffsetsTableOffset + 5) == 0
				|| !IsLayerVisible(BinaryUtil.ReadByte(data, nextOffsetsTableOffset)))
			{
				int sectionSize = BinaryUtil.ReadBEInt32(data, nextOffsetsTableOffset + 1);
				if (sectionSize == -1)
				{
					anotherSectionFound = true;
					break;
				}

				if (sectionSize < 0)
					throw new InvalidDataException("Invalid offsets section size.");

				nextOffsetsTableOffset += 1 + sectionSize;
			}

			return !anotherSectionFound;
		}

		/// <summary>
		/// Returns this Map, so a second call restarts the one shared walk; returns null before
		/// Load.
		/// </summary>
		public IEntityIterator GetEntityIterator()
		{
			if (data != null)
			{
				nextOffsetsTableOffset = symbolsTableOffset + 8;

				if (UpdateOffsets())
					CalculateOffsets();
				else
					nextEntityOffset = -2;

				return this;
			}

			return null;
		}

		/// <summary>
		/// Leaves the raw section size in nextOffsetsTableOffset; Next later adds
		/// currentOffsetsTableOffset + 1, and -1 there marks the last section.
		/// </summary>
		public void CalculateOffsets()
		{
			nextEntityOffset = nextOffsetsTableOffset + 9;

			currentEntityNumber = 0;
			nextRegionOffset = BinaryUtil.ReadBEInt32(data, nextOffsetsTableOffset + 5);
			currentOffsetsTableOffset = nextOffsetsTableOffset;
			nextOffsetsTableOffset = BinaryUtil.ReadBEInt32(data, nextOffsetsTableOffset + 1);
		}

		public Entity Next()
		{
			Entity mapEntity = null;

			// With a marker of -1 this runs until nextEntityOffset is -2; with a non-negative
			// marker it runs only while the cursor sits past the marker, which -2 never does.
			if ((nextOffsetsGroupMarker == -1 && nextEntityOffset != -2) || nextOffsetsGroupMarker < nextEntityOffset)
			{
				BinaryUtil bu = new BinaryUtil(data, nextEntityOffset);
				int nextOffset = bu.ReadBEInt32();

				// With marker 5000, a slot at 6000 holding 7000 builds the entity at 7000 and
				// moves the cursor to 6004; a slot holding 12 builds it inline at 6004, and Size
				// 30 moves the cursor to 6034.
				if (nextOffset >= nextOffsetsGroupMarker)
				{
					tempNextEntityMarker = nextEntityOffset;
					nextEntityOffset = nextOffset;
					mapEntity = CreateNextEntity();
					nextEntityOffset = tempNextEntityMarker;
					nextEntityOffset += 4;

				}
				else
				{
					nextEntityOffset += 4;
					mapEntity = CreateNextEntity();
					if (mapEntity.Size < 0)
						throw new InvalidDataException("Invalid entity size.");
					nextEntityOffset += mapEntity.Size;
				}

				// Once the section's count is reached, a next size of -1 ends iteration; otherwise
				// the next section starts at current + 1 + size.
				if (++currentEntityNumber == nextRegionOffset)
				{
					if (nextOffsetsTableOffset != -1)
					{
						nextOffsetsTableOffset += currentOffsetsTableOffset + 1;

						if (UpdateOffsets())
							CalculateOffsets();
						else
							nextEntityOffset = -2;


					}
					else
						nextEntityOffset = -2;
				}
			}

			return mapEntity;
		}
	}
}
