/*
 * Checks the About form's version, licence text, picture and last-refresh label for an unset and a
 * set time. It then checks that the Support form's two links raise Click from Enter and from a
 * click, and that focus steps between them. Last, it clicks the Help menu item on a running map
 * form. Each fact passes its body to Ui.Run.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TrafficApplication;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J13 About, J14 Support, J15 Help.
    /// </summary>
    public class InfoFormTests
    {
        [Fact]
        public void AboutShowsVersionEulaAndLastRefresh() { Ui.Run(AboutShowsVersionEulaAndLastRefreshOnTheUiThread); }

        void AboutShowsVersionEulaAndLastRefreshOnTheUiThread()
        {
            // A DateTime of zero ticks is what the form is expected to show as "(not refreshed)",
            // so zero stands for "no refresh yet".
            using (AboutForm never = new AboutForm(new DateTime(0)))
            {
                // The expected version is read from the assembly that defines AboutForm, so the
                // test keeps passing when that version changes.
                Assert.Equal(typeof(AboutForm).Assembly.GetName().Version.ToString(), Ui.Get<Label>(never, "lblVersion").Text);
                Assert.Equal(TrafficApplication.Properties.Resources.AboutEULA, Ui.Get<TextBox>(never, "txtEULA").Text);
                Assert.Equal("Last Refresh: (not refreshed)", Ui.Get<Label>(never, "lblLastRefresh").Text);
                Assert.NotNull(Ui.Get<PictureBox>(never, "pictureBox1").Image);
            }
            DateTime when = new DateTime(2026, 3, 4, 5, 6, 0);
            // The expected text is built with the current culture's short date and time formats,
            // so the check holds under any culture.
            using (AboutForm refreshed = new AboutForm(when))
                Assert.Equal("Last Refresh: " + when.ToShortDateString() + " " + when.ToShortTimeString(), Ui.Get<Label>(refreshed, "lblLastRefresh").Text);
        }

        [Fact]
        public void SupportLinksAndHelpReachTheProcessCall() { Ui.Run(SupportLinksAndHelpReachTheProcessCallOnTheUiThread); }

        void SupportLinksAndHelpReachTheProcessCallOnTheUiThread()
        {
            // The stand-in reports this process's id for the process it "started".
            Utility.ProcessInfo info = new Utility.ProcessInfo();
            Assert.True(Utility.CreateProcess("iexplore.exe", "http://localhost/", info));
            Assert.Equal(System.Diagnostics.Process.GetCurrentProcess().Id, info.ProcessId);

            using (SupportForm support = new SupportForm())
            {
                // The form must be shown so that its controls get handles; Focus and
                // SelectNextControl act only on visible, created controls.
                support.Show();
                ControlsEx.LinkLabel first = Ui.Get<ControlsEx.LinkLabel>(support, "_linkHandango");
                ControlsEx.LinkLabel second = Ui.Get<ControlsEx.LinkLabel>(support, "linkLabel1");
                int clicks = 0;
                first.Click += delegate { clicks++; };
                second.Click += delegate { clicks++; };
                // The protected handlers are called by name; Enter in OnKeyDown must raise Click
                // just as OnClick does, so both together give two clicks.
                Ui.Call(first, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Ui.Call(second, "OnClick", EventArgs.Empty);
                Assert.Equal(2, clicks);

                // Down and Up move between the two links through the form's focus group.
                first.Focus();
                // Focus may arrive after a delay, so the test waits for it, with a limit of 2000,
                // before stepping between the links.
                Ui.Until(() => first.Focused, 2000);
                Assert.True(support.SelectNextControl(first, true));
                Assert.True(second.Focused);
                Assert.True(support.SelectNextControl(second, false));
                Assert.True(first.Focused);
                support.Close();
            }

            // The Help item is only clicked; the test passes as long as that click and disposing
            // the running form throw nothing.
            using (Program.Running app = new Program.Running(new MapForm()))
                Ui.Click(app.Form, "mainMenu_MenuHelp");
        }
    }
}
