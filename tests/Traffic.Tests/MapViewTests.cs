/*
 * Starts the program on a city map and drives the view. Zoom menu items enable and disable by zoom
 * level, and the wide view fits the whole map. Arrow keys and on-screen arrows move the centre,
 * and a click recentres the view. A click on incidents lists their details. Paint forces a
 * synchronous paint so that the play window and drawer reflect the latest moves before they are
 * read.
 */
using System.Collections;
using System.Windows.Forms;
using TrafficApplication;
using USMapGraphics;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J6 zoom, J7 moving the view, J8 incident details, on a shown map.
    /// </summary>
    public class MapViewTests
    {
        static void Paint(MapControl map)
        {
            // OnPaint is called directly with the control's own Graphics, so painting happens now
            // instead of waiting for the message loop.
            map.Invalidate();
            using (System.Drawing.Graphics g = map.CreateGraphics())
                Ui.Call(map, "OnPaint", new PaintEventArgs(g, map.ClientRectangle));
        }

        static USMapSupport.Rectangle Window(MapControl map)
        {
            return Ui.Get<USMapSupport.Rectangle>(map, "playWindow");
        }

        [Fact]
        public void ZoomItemsFollowWhatTheMapCanDo() { Ui.Run(ZoomItemsFollowWhatTheMapCanDoOnTheUiThread); }

        void ZoomItemsFollowWhatTheMapCanDoOnTheUiThread()
        {
            using (Program.Running app = Program.Start(null, Program.City()))
            {
                MapForm form = app.Form;
                MenuItem zoomIn = Ui.Get<MenuItem>(form, "mainMenu_MenuZoomIn");
                MenuItem zoomOut = Ui.Get<MenuItem>(form, "mainMenu_MenuZoomOut");
                // From zoom 1, four zoom-ins reach 5, where Zoom In turns off; the wide view goes
                // to 0, where Zoom Out turns off.
                Assert.Equal(1, Program.Map(form).ZoomLevel);
                Assert.True(zoomIn.Enabled && zoomOut.Enabled);

                for (int i = 0; i < 4; i++)
                    zoomIn.PerformClick();
                Assert.Equal(5, Program.Map(form).ZoomLevel);
                Assert.False(zoomIn.Enabled);
                Assert.True(zoomOut.Enabled);

                Ui.Click(form, "mainMenu_MenuWideView");
                Assert.Equal(0, Program.Map(form).ZoomLevel);
                Assert.True(zoomIn.Enabled);
                Assert.False(zoomOut.Enabled);

                // The whole map fits, centred, at the client's aspect ratio.
                MapControl map = Program.Map(form);
                Paint(map);
                USMapSupport.Rectangle window = Window(map);
                Assert.Equal(15000, window.Left + window.Width / 2);
                Assert.Equal(10000, window.Bottom + window.Height / 2);
                Assert.True(window.Width >= 30000 && window.Height >= 20000);
                // The last argument is a precision of one decimal place, so the window's aspect
                // ratio need only match the client's to 0.1.
                Assert.Equal((double)map.ClientSize.Width / map.ClientSize.Height, (double)window.Width / window.Height, 1);
            }
        }

        [Fact]
        public void KeysArrowsAndClicksMoveTheView() { Ui.Run(KeysArrowsAndClicksMoveTheViewOnTheUiThread); }

        void KeysArrowsAndClicksMoveTheViewOnTheUiThread()
        {
            using (Program.Running app = Program.Start(null, Program.City()))
            {
                MapForm form = app.Form;
                MapControl map = Program.Map(form);
                Paint(map);
                // One Left key press moves the centre by half the window's width.
                int half = Window(map).Width / 2;
                Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Left));
                Assert.Equal(15000 - half, map.CenterLocation.X);

                // Far to the right the view stops at the map's edge, and is drawn there.
                for (int i = 0; i < 4; i++)
                {
                    Ui.Call(form, "OnKeyDown", new KeyEventArgs(Keys.Right));
                    // Painting after each press keeps the window current, so the next press starts
                    // from the clamped position.
                    Paint(map);
                }
                USMapSupport.Rectangle window = Window(map);
                Assert.Equal(30000, window.Right);
                Drawer drawer = Ui.Get<Drawer>(map, "drawer");
                // The display origin maps to the window's left edge, which shows that drawing uses
                // the clamped window.
                Assert.Equal(window.Left, drawer.displayToWorldPosition(new System.Drawing.Point(0, 0)).X);
                // No right arrow at the edge; the left one scrolls back.
                Assert.Equal(-1, drawer.getSelectedNavigationButton(new System.Drawing.Point(map.ClientSize.Width - 8, map.ClientSize.Height / 2)));
                int before = map.CenterLocation.X;
                // x 8 at mid-height is where the left arrow is hit; the click moves the centre
                // back by half a window width.
                Ui.Call(map, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 8, map.ClientSize.Height / 2, 0));
                Assert.Equal(before - Window(map).Width / 2, map.CenterLocation.X);

                // A click elsewhere centres the view on it.
                Paint(map);
                // The target is worked out before the click, because the click changes the mapping
                // from display to world.
                USMapSupport.Point target = drawer.displayToWorldPosition(new System.Drawing.Point(60, 50));
                Ui.Call(map, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 60, 50, 0));
                Assert.Equal(target, map.CenterLocation);
            }
        }

        [Fact]
        public void AClickOnIncidentsListsTheirDetails() { Ui.Run(AClickOnIncidentsListsTheirDetailsOnTheUiThread); }

        void AClickOnIncidentsListsTheirDetailsOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // The first two incidents lie near the centre, 15000,10000, and the third is far
                // off, so a click at the centre picks only indices 0 and 1.
                server.Reply(Program.Incidents(
                    Program.Sensor(1, 20, 15000, 10000, "Slow traffic"),
                    Program.Info(2, 15020, 10020, "Main Rd", "Crash"),
                    Program.Sensor(3, 60, 5000, 5000, "Far away")));
                using (Program.Running app = Program.Start(server, Program.City()))
                {
                    MapForm form = app.Form;
                    MapControl map = Program.Map(form);
                    Ui.Click(form, "mainMenu_Refresh");
                    // Refresh completes asynchronously, so the test waits until incidentData is
                    // set before painting and hit-testing.
                    Assert.True(Ui.Until(() => Ui.Get(map, "incidentData") != null));
                    Paint(map);

                    Assert.Equal(new ArrayList { 0, 1 }, map.GetSelectedIncidentIndices(map.ClientSize.Width / 2, map.ClientSize.Height / 2));

                    string first = null, second = null, counter = null;
                    bool prevEnabled = true;
                    // The handler is registered before the click that opens the list. It records
                    // the first message, the counter and the Prev state, steps to the next
                    // message, then closes the list.
                    Ui.When<MessageListForm>(list =>
                    {
                        first = Ui.Get<TextBox>(list, "messageBox").Text;
                        counter = Ui.Get<Label>(list, "numberOfMessages").Text;
                        prevEnabled = Ui.Get<MenuItem>(list, "menuItemPrev").Enabled;
                        Ui.Click(list, "menuItemNext");
                        second = Ui.Get<TextBox>(list, "messageBox").Text;
                        list.Close();
                    });
                    Ui.Call(map, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, map.ClientSize.Width / 2, map.ClientSize.Height / 2, 0));

                    Assert.Equal("Miles per Hour:20\r\n\r\nSlow traffic", first);
                    Assert.Equal("1 of 2", counter);
                    Assert.False(prevEnabled);
                    Assert.Equal("Main Rd\r\nat 1st St\r\n\r\nCrash", second);
                }
            }
        }
    }
}
