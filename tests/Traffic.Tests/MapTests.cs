/*
 * Loads images from MapFileBuilder into Map and checks the info getters, entity iteration over
 * layers, hidden layers, loading a second map, a map with no group marker, and Rectangle sizing
 * and inset. All walks the entity iterator until Next returns null.
 */
using System.Collections.Generic;
using USMapSupport;
using Xunit;

namespace Traffic.Tests
{
    public class MapTests
    {
        /// <summary>
        /// Layer 1 holds an inline region polyline and a referenced interstate symbol; layer 2
        /// holds an inline highway polyline and an inline region-name symbol.
        /// </summary>
        static MapFileBuilder TwoLayers()
        {
            return new MapFileBuilder()
                .Layer(1)
                .Add(MapFileBuilder.Polyline(EntityType.REGION, 2, 100, 200, 10, 0, 0, 10, -10, 0))
                .Add(MapFileBuilder.Symbol(EntityType.SYMBOL_INTERSTATE, 300, 400, "I-5"), byReference: true)
                .Layer(2)
                .Add(MapFileBuilder.Polyline(EntityType.HIGHWAY_PRIMARY, 0, 500, 600, 5, 5))
                .Add(MapFileBuilder.Symbol(EntityType.SYMBOL_REGION_NAME, 700, 800, "Harbour"));
        }

        static List<Entity> All(Map map)
        {
            List<Entity> entities = new List<Entity>();
            IEntityIterator iterator = map.GetEntityIterator();
            Entity e;
            while ((e = iterator.Next()) != null)
                entities.Add(e);
            return entities;
        }

        [Fact]
        public void LoadReadsTheMapInfoBlock()
        {
            Map map = new Map();
            map.Load(new MapFileBuilder { Id = 42, Top = 9000, Left = 10, Bottom = 20, Right = 8000, Zoom = 2, DefaultX = 111, DefaultY = 222, CentreX = 333, CentreY = 444 }.Layer(1).Build());

            Assert.Equal(42, map.GetId());
            // The Rectangle arguments follow the builder's Top, Left, Bottom, Right order.
            Assert.Equal(new Rectangle(9000, 10, 20, 8000), map.GetBoundaryRectangle());
            Assert.Equal(2, map.GetDefaultZoomLevel());
            Assert.Equal(new Point(111, 222), map.GetDefaultLocation());
            Assert.Equal(new Point(333, 444), map.GetCentrePoint());
        }

        [Fact]
        public void IteratesInlineAndReferencedEntitiesOfEveryLayer()
        {
            Map map = new Map();
            map.Load(TwoLayers().Build());

            List<Entity> entities = All(map);

            // The expected order is layer by layer, and within a layer inline before referenced,
            // because that is how Build writes the entries.
            Assert.Equal(new byte[] { EntityType.REGION, EntityType.SYMBOL_INTERSTATE, EntityType.HIGHWAY_PRIMARY, EntityType.SYMBOL_REGION_NAME },
                entities.ConvertAll(e => e.Type).ToArray());
            Assert.Equal("I-5", ((SymbolEntity)entities[1]).Caption);
            Assert.Equal(300, entities[1].X);
            Assert.Equal("Harbour", ((SymbolEntity)entities[3]).Caption);

            IPointIterator points = ((PolylineEntity)entities[0]).GetPointIterator();
            List<string> walked = new List<string>();
            while (points.Next())
                walked.Add(points.GetX() + "," + points.GetY());
            // Starting from 100,200, the deltas 10,0 then 0,10 then -10,0 give 110,200, then
            // 110,210, then 100,210: four points from three pairs.
            Assert.Equal(new[] { "100,200", "110,200", "110,210", "100,210" }, walked.ToArray());
        }

        [Fact]
        public void HiddenLayersAreSkipped()
        {
            Map map = new Map();
            map.Load(TwoLayers().Build());

            map.SetLayerVisible(1, false);
            Assert.Equal(new byte[] { EntityType.HIGHWAY_PRIMARY, EntityType.SYMBOL_REGION_NAME }, All(map).ConvertAll(e => e.Type).ToArray());

            // Setting layer 1 visible again must bring its entities back, so visibility can be
            // switched both ways.
            map.SetLayerVisible(1, true);
            map.SetLayerVisible(2, false);
            Assert.Equal(new byte[] { EntityType.REGION, EntityType.SYMBOL_INTERSTATE }, All(map).ConvertAll(e => e.Type).ToArray());
        }

        [Fact]
        public void LoadingAgainKeepsTheCallersBytesAndReadsTheNewMap()
        {
            // More layers than lookup entries.
            byte[] first = new MapFileBuilder { Id = 1 }.Layer(1).Layer(2).Layer(3)
                .Layer(4).Add(MapFileBuilder.Symbol(EntityType.SYMBOL_REGION_NAME, 700, 800, "Harbour")).Build();
            // The clone lets the test prove that neither load changes the caller's array.
            byte[] kept = (byte[])first.Clone();
            Map map = new Map();
            map.Load(first);

            map.Load(TwoLayers().Build());

            Assert.Equal(kept, first);
            // Four entities means only the second map's TwoLayers entities are walked, with
            // nothing left over from the first load.
            Assert.Equal(4, All(map).Count);
        }

        [Fact]
        public void AWalkWithoutAGroupMarkerEndsWithNull()
        {
            Map map = new Map();
            map.Load(new MapFileBuilder { Unmarked = true }.Layer(1)
                .Add(MapFileBuilder.Symbol(EntityType.SYMBOL_INTERSTATE, 300, 400, "I-5"), byReference: true)
                .Add(MapFileBuilder.Symbol(EntityType.SYMBOL_REGION_NAME, 700, 800, "Harbour"), byReference: true).Build());

            // With -1 as the marker, both entries are read as shared offsets, and the walk ends
            // with null after the second.
            Assert.Equal(new[] { "I-5", "Harbour" }, All(map).ConvertAll(e => ((SymbolEntity)e).Caption).ToArray());
        }

        [Fact]
        public void ARectangleKeepsTheSizeSetAndInsetsEvenly()
        {
            // The expected result, 30 wide and 20 high with left and bottom at 5, shows the sizes
            // were set from left 0 and bottom 0, and that Inset moved each edge in by 5.
            Rectangle r = new Rectangle(100, 0, 0, 100);
            r.Width = 40;
            r.Height = 30;
            Assert.Equal(40, r.Width);
            Assert.Equal(30, r.Height);

            r.Inset(5);
            Assert.Equal(new Rectangle(25, 5, 5, 35), r);
        }
    }
}
