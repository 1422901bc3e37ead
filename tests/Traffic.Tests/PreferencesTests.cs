/*
 * Opens the preferences dialog on a running program and tries an empty port, then an out-of-range
 * port, before a valid one. It checks the two messages and the refresh timer's new setting. It
 * checks that a refresh reaches the loopback server through the new proxy, and that a fresh
 * Preferences load reads back the saved values.
 */
using System.Windows.Forms;
using TrafficApplication;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J12: preferences saved, the port checked, the timer and proxy reconfigured at once.
    /// </summary>
    public class PreferencesTests
    {
        [Fact]
        public void NewPreferencesAreSavedAndTakeEffectAtOnce() { Ui.Run(NewPreferencesAreSavedAndTakeEffectAtOnceOnTheUiThread); }

        void NewPreferencesAreSavedAndTakeEffectAtOnceOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // An empty incident list is queued so that the refresh has an answer to read.
                server.Reply(Program.Incidents());
                // The stored proxy points nowhere; the dialog points it at the server.
                using (Program.Running app = Program.Start(null, Program.City()))
                {
                    MapForm form = app.Form;
                                        // Message boxes are answered and recorded in order, so
                                        // index 0 and index 1 belong to the first and second bad
                                        // ports.
                                        Ui.AnswerMessageBoxes();
                    Ui.When<PreferencesForm>(dialog =>
                    {
                        Ui.Get<CheckBox>(dialog, "_eveningCheckBox").Checked = true;
                        Ui.Get<ComboBox>(dialog, "_intervalComboBox").SelectedIndex = 1;
                        Ui.Get<CheckBox>(dialog, "_useProxyCheckBox").Checked = true;
                        Ui.Get<TextBox>(dialog, "_proxyServerTextBox").Text = "127.0.0.1";
                        TextBox port = Ui.Get<TextBox>(dialog, "_proxyServerPortTextBox");
                        // Each Close with a bad port is expected to be refused, which leaves the
                        // dialog open so that the same handler can try the next value.
                        port.Text = "";
                        dialog.Close();
                        port.Text = "70000";
                        dialog.Close();
                        port.Text = server.Port.ToString();
                        dialog.Close();
                    });
                    Ui.Click(form, "mainMenu_MenuPreferences");

                    Assert.Equal("Please enter an port number", Ui.MessageBoxes[0]);
                    Assert.Equal("Please enter a number in the range 0 to 65535", Ui.MessageBoxes[1]);
                    Timer timer = Ui.Get<Timer>(form, "refreshTimer");
                    Assert.True(timer.Enabled);
                    // The second interval choice is ten minutes, so the timer holds 600000
                    // milliseconds.
                    Assert.Equal(10 * 60000, timer.Interval);

                    Ui.Click(form, "mainMenu_Refresh");
                    // One request at the server shows the refresh went through the proxy set in
                    // the dialog.
                    Assert.True(Ui.Until(() => server.RequestCount == 1));
                }
            }
            // A new Preferences instance is loaded after the program has closed, so these values
            // come from storage and not from the running program.
            Preferences saved = new Preferences();
            saved.Load();
            Assert.Equal(10, saved.RegularRefreshInterval);
            Assert.True(saved.UseProxy);
        }
    }
}
