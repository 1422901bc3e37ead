/*
 * Runs each test on Ui's shared thread and checks what the program does at start. With
 * ShowDisclaimer saved as true, accepting the LegalNotice clears the flag and leaves the form
 * showing "No City Selected" with zoom and set-home disabled. Declining hides the form and keeps
 * the flag. The last test saves security settings, loads them into a new instance, and reads the
 * signing segment 9 field by field.
 */
using System.Windows.Forms;
using TrafficApplication;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J1: start and legal notice; the security settings kept between runs.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void AcceptedNoticeIsRememberedAndShowsNoCity() { Ui.Run(AcceptedNoticeIsRememberedAndShowsNoCityOnTheUiThread); }

        void AcceptedNoticeIsRememberedAndShowsNoCityOnTheUiThread()
        {
            Ui.FreshStart();
            // ShowDisclaimer is set after FreshStart, because FreshStart saves it as false and the
            // notice would not appear.
            Preferences preferences = new Preferences();
            preferences.Load();
            preferences.ShowDisclaimer = true;
            preferences.Save();

            string shown = null;
            MapForm form;
            using (Program.Running app = new Program.Running(new MapForm()))
            {
                form = app.Form;
                // This must be registered before Show: the asserts right after Show expect the
                // notice to have been answered and its text captured by then.
                Ui.When<LegalNotice>(notice =>
                {
                    shown = Ui.Get<TextBox>(notice, "tbText").Text;
                    Ui.Click(notice, "miAccept");
                });
                form.Show();

                Assert.Equal(TrafficApplication.Properties.Resources.Disclaimer, shown);
                Assert.False(string.IsNullOrEmpty(shown));
                Assert.True(form.Visible);
                Assert.True(Ui.Get<Label>(form, "noCityLabel").Visible);
                Assert.Equal("No City Selected", Ui.Get<Label>(form, "noCityLabel").Text);
                Assert.Equal("Change City", Ui.Get<MenuItem>(form, "mainMenu_Refresh").Text);
                Assert.False(Ui.Get<MenuItem>(form, "mainMenu_MenuZoomIn").Enabled);
                Assert.False(Ui.Get<MenuItem>(form, "mainMenu_MenuMyMapSetHome").Enabled);
            }

            // The closed program's map blinks no more.
            Assert.True(Program.Map(form).Paused);
            preferences.Load();
            Assert.False(preferences.ShowDisclaimer);
        }

        [Fact]
        public void DeclinedNoticeClosesTheProgram() { Ui.Run(DeclinedNoticeClosesTheProgramOnTheUiThread); }

        void DeclinedNoticeClosesTheProgramOnTheUiThread()
        {
            Ui.FreshStart();
            Preferences preferences = new Preferences();
            preferences.Load();
            preferences.ShowDisclaimer = true;
            preferences.Save();

            using (Program.Running app = new Program.Running(new MapForm()))
            {
                MapForm form = app.Form;
                Ui.When<LegalNotice>(notice => Ui.Click(notice, "miDecline"));
                form.Show();
                // A declined notice may leave the form disposed rather than only hidden, so both
                // count. The wait is capped at 3 seconds.
                Ui.Until(() => form.IsDisposed || !form.Visible, 3000);
                Assert.False(form.Visible);
            }
            preferences.Load();
            // The flag stays true, so the notice is shown again at the next start.
            Assert.True(preferences.ShowDisclaimer);
        }

        [Fact]
        public void SecuritySettingsSurviveARestartAndSignEveryRequest() { Ui.Run(SecuritySettingsSurviveARestartAndSignEveryRequestOnTheUiThread); }

        void SecuritySettingsSurviveARestartAndSignEveryRequestOnTheUiThread()
        {
            Ui.FreshStart();
            SecuritySettings first = new SecuritySettings();
            // Even with no saved settings, getPrivateKey returns true for a fresh builder.
            Assert.True(first.getPrivateKey(new MessageBuilder()));
            first.setPrivateKey("SPR", "K123", "reg-1", 4);
            Assert.True(first.save());

            SecuritySettings next = new SecuritySettings();
            next.load();
            Assert.Equal("SPR", next.CityCode);
            Assert.Equal("K123", next.PrivateKey);
            Assert.Equal("reg-1", next.Registration);
            Assert.Equal(4, next.Market);

            MessageBuilder builder = new MessageBuilder();
            Assert.True(next.getPrivateKey(builder));
            // Segment 9 fields come in this order: city code, key, registration, then market as an
            // int32.
            BigEndianBinaryReader r = builder.getMessage().getSegment(9).openDataInputStream();
            Assert.Equal("SPR", r.ReadUTF());
            Assert.Equal("K123", r.ReadUTF());
            Assert.Equal("reg-1", r.ReadUTF());
            Assert.Equal(4, r.ReadInt32());
        }
    }
}
