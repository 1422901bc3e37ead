/*
 * Runs the main form against a LoopbackServer whose queued replies answer the form's requests in
 * turn, then checks both what the form shows and what the server recorded. Replies are queued
 * before Program.Start, and outcomes are awaited with Ui.Until rather than read right after a
 * click. The server's Segments(n) and Wrapped[n] describe the n-th request, so a test can read the
 * bytes the client sent. Files written during a test, map.bin and the security settings, are read
 * back after the form is disposed to show what a next start uses.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using TrafficApplication;
using TrafficComms;
using TrafficComms.Incident;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J2 incident refresh, J3 change city, J4 re-register, through the main form and
    /// CommsHandler against a loopback server.
    /// </summary>
    public class CommsTests
    {
        [Fact]
        public void RefreshDrawsTheIncidentsOfTheShownCity() { Ui.Run(RefreshDrawsTheIncidentsOfTheShownCityOnTheUiThread); }

        void RefreshDrawsTheIncidentsOfTheShownCityOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // One sensor incident and one info incident are sent; the info incident, at index
                // 1 of the shown list, carries the Crash description.
                server.Reply(Program.Incidents(Program.Sensor(1, 20, 15000, 10000, "Slow"), Program.Info(2, 15010, 10010, "Main Rd", "Crash")));
                using (Program.Running app = Program.Start(server, Program.City()))
                {
                    MapForm form = app.Form;
                    Ui.Click(form, "mainMenu_Refresh");
                    // incidentData is polled until set, which is the wait for the reply to be
                    // parsed and handed to the map.
                    Assert.True(Ui.Until(() => Ui.Get(Program.Map(form), "incidentData") != null));

                    PalmIncidentDataSegment shown = Ui.Get<PalmIncidentDataSegment>(Program.Map(form), "incidentData");
                    Assert.Equal(2, shown.Incidents.Count);
                    Assert.Equal("Crash", ((MCInfoIncident)shown.Incidents[1]).Description);
                    Assert.True(Ui.Get<MenuItem>(form, "mainMenu_MenuMenu").Enabled);

                    // An incident refresh is sent plain, with the key segment naming the market.
                    Assert.False(server.Wrapped[0]);
                    // Segment 9 of the first request is the key segment; its three leading strings
                    // are skipped to reach the Int32 that must be 7.
                    BigEndianBinaryReader key = new BigEndianBinaryReader(new MemoryStream(server.Segments(0)[9]));
                    key.ReadUTF(); key.ReadUTF(); key.ReadUTF();
                    Assert.Equal(7, key.ReadInt32());
                }
            }
        }

        [Fact]
        public void OnlyARefreshAskedForReportsACommunicationFailure() { Ui.Run(OnlyARefreshAskedForReportsACommunicationFailureOnTheUiThread); }

        void OnlyARefreshAskedForReportsACommunicationFailureOnTheUiThread()
        {
            // Nothing listens on port 9 here.
            Ui.FreshStart();
            Preferences preferences = new Preferences();
            preferences.Load();
            preferences.StartupRefresh = true;
            preferences.Save();
            // The city map is written where the form reads its cached map, so the form starts with
            // a map.
            File.WriteAllBytes(Utility.GetFullPath("map.bin"), Program.City().Build());
            Ui.AnswerMessageBoxes();
            using (Program.Running app = new Program.Running(new MapForm()))
            {
                app.Form.Show();
                int errors = 0;
                // The counter tells the startup failure (1) apart from the failure the menu click
                // causes (2).
                Ui.Get<CommsHandler>(app.Form, "comms").RequestError += delegate { errors++; };
                Assert.True(Ui.Until(() => errors == 1));
                // This is a bounded 500 ms wait whose result is ignored: it gives a box time to
                // appear, and the next line requires that none did.
                Ui.Until(() => Ui.MessageBoxes.Count > 0, 500);
                Assert.Empty(Ui.MessageBoxes);

                Ui.Click(app.Form, "mainMenu_Refresh");
                Assert.True(Ui.Until(() => Ui.MessageBoxes.Count > 0));
                Assert.Equal("Communication Failure", Ui.MessageBoxes[0]);
                Assert.Equal(2, errors);
            }
        }

        [Fact]
        public void ChangeCityShowsTheChosenMapAndKeepsItForTheNextStart() { Ui.Run(ChangeCityShowsTheChosenMapAndKeepsItForTheNextStartOnTheUiThread); }

        void ChangeCityShowsTheChosenMapAndKeepsItForTheNextStartOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // The first reply is the Change City dialog, one single-choice item with option 2,
                // Lakeside, preselected. The second reply is map id 2 as segment 12, plus the RIV
                // key.
                server.Reply(new DialogBytes().Single(1, "City", 2, "Springfield", "Rivertown", "Lakeside").Segment("Change City", TrafficComms.Message.MessageServiceMapResponse));
                MapFileBuilder chosen = Program.City();
                chosen.Id = 2;
                server.Reply(new RawSegment(12, chosen.Build()), Program.Key("RIV", "K-RIV"));

                // No map is given, so the refresh menu item reads Change City until a map arrives.
                using (Program.Running app = Program.Start(server, null))
                {
                    MapForm form = app.Form;
                    Assert.Equal("Change City", Ui.Get<MenuItem>(form, "mainMenu_Refresh").Text);
                    // A longer map cached before.
                    File.WriteAllBytes(Utility.GetFullPath("map.bin"), Program.City().Add(MapFileBuilder.Symbol(USMapSupport.EntityType.SYMBOL_REGION_NAME, 700, 800, "Harbour")).Build());
                    string offered = null;
                    Ui.When<TrafficApplication.DynamicDialog.DynamicDialog>(dialog =>
                    {
                        // The server's choice is shown; a combo is a list only: typed text chooses
                        // a city by its initial.
                        foreach (Control c in dialog.Controls)
                            if (c is ComboBox)
                            {
                                offered = c.Text;
                                // x matches no city's initial, then R selects Rivertown, option id
                                // 1 of ids 0 to 2.
                                Ui.Type(c, "xR");
                            }
                        Ui.Click(dialog, "miOK");
                    });
                    Ui.AnswerMessageBoxes();
                    Ui.Click(form, "mainMenu_Refresh");
                    // MapId turning 2 shows that the second reply was applied.
                    Assert.True(Ui.Until(() => Program.Map(form).MapId == 2));
                    Assert.Equal("Lakeside", offered);

                    // The request asked for the dialog; the answer chose the second city and was
                    // sent wrapped.
                    string name;
                    bool ok;
                    // The dialog answer is request 1. It names change-map with OK, and "1" is
                    // Rivertown's option id as DialogBytes.Single writes it.
                    Assert.True(server.Wrapped[1]);
                    Assert.Equal("1", Program.Answers(server.Segments(1)[MessageResponseSegment2.nSEGMENT_IDENTITY], out name, out ok)[1]);
                    Assert.Equal("change-map", name);
                    Assert.True(ok);
                    Assert.Equal("Refresh", Ui.Get<MenuItem>(form, "mainMenu_Refresh").Text);
                    Assert.True(Ui.Get<MenuItem>(form, "mainMenu_MenuZoomIn").Enabled);
                }

                // Exact equality with the shorter chosen map shows the download replaced the
                // longer cached file entirely instead of leaving its tail.
                Assert.Equal(chosen.Build(), File.ReadAllBytes(Utility.GetFullPath("map.bin")));
                SecuritySettings security = new SecuritySettings();
                security.load();
                Assert.Equal("RIV", security.CityCode);
                Assert.Equal("K-RIV", security.PrivateKey);
                Assert.Equal(2, security.Market);
                using (Program.Running again = new Program.Running(new MapForm()))
                    Assert.Equal(2, Program.Map(again.Form).MapId);
            }
        }

        [Fact]
        public void ReRegisterStoresTheKeyAndRebuildsTheUserAgent() { Ui.Run(ReRegisterStoresTheKeyAndRebuildsTheUserAgentOnTheUiThread); }

        void ReRegisterStoresTheKeyAndRebuildsTheUserAgentOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // The first reply answers the registration with the new key; the empty second
                // reply serves the later refresh, so RequestCount can reach 2.
                server.Reply(Program.Key("SPR", "NEWKEY"));
                server.Reply();
                using (Program.Running app = Program.Start(server, Program.City()))
                {
                    MapForm form = app.Form;
                    Ui.Click(form, "mainMenu_MenuUpdateReg");
                    // The user agent ends with the city code and key once re-registration is done,
                    // and it carries the stored key to later requests.
                    Assert.True(Ui.Until(() => Ui.Get<CommsHandler>(form, "comms").UserAgent.EndsWith("/SPR/NEWKEY")));
                    string name;
                    bool ok;
                    Program.Answers(server.Segments(0)[MessageResponseSegment2.nSEGMENT_IDENTITY], out name, out ok);
                    Assert.Equal("register", name);

                    Ui.Click(form, "mainMenu_Refresh");
                    // The refresh is the second request, and server.UserAgent then holds the agent
                    // it was sent with.
                    Assert.True(Ui.Until(() => server.RequestCount == 2));
                    Assert.EndsWith("/SPR/NEWKEY", server.UserAgent);
                }
                SecuritySettings security = new SecuritySettings();
                security.load();
                Assert.Equal("NEWKEY", security.PrivateKey);
            }
        }
    }
}
