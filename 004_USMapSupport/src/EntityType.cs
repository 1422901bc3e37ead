/*
 * Codes stored in each entity's first byte; Map builds polylines for 1 to 4, symbols for 5 to 10,
 * and a plain Entity for 11 or any other value.
 */
namespace USMapSupport
{
	public class EntityType
	{
		public const byte REGION = 1;
		public const byte HIGHWAY_PRIMARY = 2;
		public const byte HIGHWAY_SECONDARY = 3;
		public const byte HIGHWAY_TERTIARY = 4;
		public const byte SYMBOL_ROAD_EXIT = 5;
		public const byte SYMBOL_REGION_NAME = 6;
		public const byte SYMBOL_INTERSTATE = 7;
		public const byte SYMBOL_US_HIGHWAY = 8;
		public const byte SYMBOL_HIGHWAY_PRIMARY = 9;
		public const byte SYMBOL_HIGHWAY_SECONDARY = 10;
		public const byte SYMBOL_ALERT_DEMO = 11;
	}
}
