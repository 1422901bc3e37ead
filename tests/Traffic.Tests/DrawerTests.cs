/*
 * Checks Drawer's coordinate mapping and its navigation buttons by drawing into a 240 by 160
 * bitmap. The USMapSupport.Rectangle arguments here read as top, left, bottom, right, with world y
 * growing upward while display y grows downward. Button hit tests follow the last
 * drawNavigationButtons call, so each group of getSelectedNavigationButton checks comes after the
 * draw it tests.
 */
using System.Drawing;
using USMapGraphics;
using Xunit;

namespace Traffic.Tests
{
    public class DrawerTests
    {
        [Fact]
        public void WorldAndDisplayPointsMapOntoEachOther()
        {
            Drawer drawer = new Drawer(new System.Drawing.Rectangle(0, 0, 240, 160));
            // A window 2400 wide and 1600 high whose top-left corner is world (1000, 5000).
            drawer.Init(0.1, 0.1, new USMapSupport.Rectangle(5000, 1000, 3400, 3400));

            Assert.Equal(new USMapSupport.Point(1000, 5000), drawer.displayToWorldPosition(new System.Drawing.Point(0, 0)));
            // Display (120, 80) maps to x = 1000 + 120 / 0.1 = 2200 and y = 5000 - 80 / 0.1 =
            // 4200.
            Assert.Equal(new USMapSupport.Point(2200, 4200), drawer.displayToWorldPosition(new System.Drawing.Point(120, 80)));

            using (Bitmap bitmap = new Bitmap(240, 160))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                // The junction drawn at the world point of display (120, 80) puts the second
                // colour, red, on that pixel.
                drawer.drawJunction(g, new USMapSupport.Point(2200, 4200), Color.Black, Color.Red);
                Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(120, 80).ToArgb());
            }
        }

        [Fact]
        public void TheButtonsDrawnAreTheOnesHit()
        {
            Drawer drawer = new Drawer(new System.Drawing.Rectangle(0, 0, 240, 160));
            // The whole map spans 0 to 10000 on both axes.
            USMapSupport.Rectangle bounds = new USMapSupport.Rectangle(10000, 0, 0, 10000);
            using (Bitmap bitmap = new Bitmap(240, 160))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The view touches the left and top edges, so only right and down can be drawn.
                drawer.drawNavigationButtons(g, bounds, new USMapSupport.Rectangle(10000, 0, 8000, 3000), false);
                // By where they are hit, buttons are 0 left, 1 right, 2 up and 3 down; the view's
                // centre hits none.
                Assert.Equal(-1, drawer.getSelectedNavigationButton(new System.Drawing.Point(10, 80)));
                Assert.Equal(-1, drawer.getSelectedNavigationButton(new System.Drawing.Point(120, 10)));
                Assert.Equal(1, drawer.getSelectedNavigationButton(new System.Drawing.Point(230, 80)));
                Assert.Equal(3, drawer.getSelectedNavigationButton(new System.Drawing.Point(120, 150)));
                Assert.Equal(-1, drawer.getSelectedNavigationButton(new System.Drawing.Point(120, 80)));

                // A view in the middle has all four; the whole map shown has none.
                drawer.drawNavigationButtons(g, bounds, new USMapSupport.Rectangle(6000, 4000, 4000, 6000), false);
                Assert.Equal(0, drawer.getSelectedNavigationButton(new System.Drawing.Point(10, 80)));
                Assert.Equal(2, drawer.getSelectedNavigationButton(new System.Drawing.Point(120, 10)));
                // With the last argument true, the same view draws no buttons, so the left edge no
                // longer hits 0.
                drawer.drawNavigationButtons(g, bounds, new USMapSupport.Rectangle(6000, 4000, 4000, 6000), true);
                Assert.Equal(-1, drawer.getSelectedNavigationButton(new System.Drawing.Point(10, 80)));
            }
        }
    }
}
