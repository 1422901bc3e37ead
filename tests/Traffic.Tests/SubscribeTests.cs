/*
 * Builds the server's subscription dialog with DialogBytes and opens it either directly through
 * DialogChooser or through the main form's My Account item against a LoopbackServer. Item 0 of the
 * wizard lists the given problem fields as refused. The first test walks the pages leaving fields
 * empty and collects the validation message boxes in order. The second test queues two wizard
 * replies, fills in and submits answers, then decodes the two requests the server received with
 * Program.Answers.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TrafficApplication.DynamicDialog;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J5: the subscription wizard as DialogChooser makes it from the server's dialog, and as My
    /// Account opens it through the main form.
    /// </summary>
    public class SubscribeTests
    {
        /// <summary>
        /// Every item SubscribeDialog reads; item 0 lists the problems the server reports.
        /// </summary>
        static Segment Wizard(string name, params int[] problemFields)
        {
            // Item 0 is written as: id 0, its title, a count, then per field its id, false, and a
            // message. For example, Wizard(name, 32) writes one entry, "Field 32 was refused",
            // which the second test expects as the only message box.
            DialogBytes d = new DialogBytes();
            d.Item(ChoiceItem.nTYPE, w =>
            {
                w.Write(0); w.Write("Problems"); w.Write(problemFields.Length);
                foreach (int field in problemFields) { w.Write(field); w.Write(false); w.Write("Field " + field + " was refused"); }
            });
            // Item 1's third argument "n" comes back as answer 1. Plan item 2 starts on option 0,
            // "One". Ticking Cities item 3 at index 0 makes answer 3 read "0".
            d.Edit(1, "", "n").Single(2, "Plan", 0, "One", "Two", "All").Choice(3, "Cities", "Springfield", "Rivertown");
            foreach (int id in new[] { 10, 11, 12, 13, 20, 14, 15, 16 })
                d.Edit(id, "", "");
            d.Single(17, "State", 0, "CA", "NY").Edit(18, "", "").Edit(19, "", "").Edit(30, "", "")
                .Single(31, "Card", 0, "Visa", "Amex").Edit(32, "", "").Single(33, "Month", 0, "01", "02")
                .Single(34, "Year", 0, "2027", "2028").Edit(35, "", "");
            // DialogChooser decides the form from this segment; Open fails the test unless the
            // result is a SubscribeDialog.
            return d.Segment("Subscription", name);
        }

        /// <summary>
        /// Reaches the checkbox through the multi-select control's nested children, so it depends
        /// on that control's layout; city is the index of the option, in the order Wizard wrote
        /// them.
        /// </summary>
        static void TickCity(SubscribeDialog dialog, int city)
        {
            ((CheckBox)Ui.Get<ControlsEx.MultiSelectControl>(dialog, "cbCityPlan").Controls[1].Controls[0].Controls[city]).Checked = true;
        }

        static SubscribeDialog Open(Segment wizard)
        {
            Form form = DialogChooser.Create(new MessageSegment2(wizard));
            Assert.IsType<SubscribeDialog>(form);
            return (SubscribeDialog)form;
        }

        [Fact]
        public void EachPageRefusesAnEmptyField() { Ui.Run(EachPageRefusesAnEmptyFieldOnTheUiThread); }

        void EachPageRefusesAnEmptyFieldOnTheUiThread()
        {
            using (SubscribeDialog dialog = Open(Wizard(TrafficComms.Message.MessageServiceSubscribeNewResponse)))
            {
                TabControl pages = Ui.Get<TabControl>(dialog, "dynamicDialogControl1");
                // The answer runs inside ShowDialog's modal loop. AnswerMessageBoxes is set up
                // first so that every validation box is closed and its text recorded.
                Ui.When<SubscribeDialog>(shown =>
                {
                    Ui.AnswerMessageBoxes();
                    // Plan "One" wants one city.
                    Ui.Click(dialog, "nextButton");
                    // With no city ticked, Next stays on page 0 and raises the first message box.
                    Assert.Equal(0, pages.SelectedIndex);
                    TickCity(dialog, 0);
                    Ui.Click(dialog, "nextButton");
                    Assert.Equal(1, pages.SelectedIndex);
                    // The sign-in page's last field, the password, lies whole inside the dialog.
                    TextBox password = Ui.Get<TextBox>(dialog, "pwdCreateGoPass");
                    // The password's bounds are mapped to screen coordinates and then to dialog
                    // client coordinates, so the check covers the whole nested control.
                    Assert.True(dialog.ClientRectangle.Contains(dialog.RectangleToClient(password.Parent.RectangleToScreen(password.Bounds))));
                    Ui.Click(dialog, "nextButton");
                    // The email field is still empty, so the dialog stays on page 1 with "Email
                    // address is required".
                    Assert.Equal(1, pages.SelectedIndex);
                    // The card page, its number left empty.
                    pages.SelectedIndex = 4;
                    // A letter on a digit key replaces the selected digits.
                    TextBox cardNumber = Ui.Get<TextBox>(dialog, "tbCardNumber");
                    cardNumber.Text = "4111222";
                    cardNumber.Focus();
                    cardNumber.Select(1, 3);
                    Ui.Type(cardNumber, "e");
                    // "4111222" with "111" selected becomes "4", then "1", then "222": the three
                    // selected digits are replaced by one digit.
                    Assert.Equal("41222", cardNumber.Text);
                    cardNumber.Text = "";
                    Ui.Get<TextBox>(dialog, "tbFirstLast").Text = "Me";
                    Ui.Click(dialog, "nextButton");
                    // An empty card number keeps the dialog on page 4 and moves focus to that
                    // field.
                    Assert.Equal(4, pages.SelectedIndex);
                    Assert.True(Ui.Get<TextBox>(dialog, "tbCardNumber").Focused);
                    dialog.Close();
                });
                dialog.ShowDialog();
                // The boxes come back in the order they opened: city count, then email, then card
                // number.
                Assert.Equal(new[] { "You need to select the number of cities that match the account type you've chosen.",
                    "Email address is required", "Card Number is required" }, Ui.MessageBoxes.ToArray());
                Assert.NotEqual(DialogResult.OK, dialog.DialogResult);
            }
        }

        [Fact]
        public void MyAccountSendsTheAnswerAndShowsTheProblemTheServerReports() { Ui.Run(MyAccountSendsTheAnswerAndShowsTheProblemTheServerReportsOnTheUiThread); }

        void MyAccountSendsTheAnswerAndShowsTheProblemTheServerReportsOnTheUiThread()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // The first reply is the plain wizard that My Account opens; the second, with
                // field 32 refused, answers the submitted page.
                server.Reply(Wizard(TrafficComms.Message.MessageServiceSubscribeChangeResponse));
                server.Reply(Wizard(TrafficComms.Message.MessageServiceSubscribeChangeResponse, 32));
                using (Program.Running app = Program.Start(server, Program.City()))
                {
                    bool problemShown = false;
                    Ui.When<SubscribeDialog>(dialog =>
                    {
                        TickCity(dialog, 0);
                        Ui.Click(dialog, "nextButton");
                        Ui.Get<TextBox>(dialog, "tbEmail").Text = "me@example.org";
                        Ui.Get<TextBox>(dialog, "pwdCreateGoPass").Text = "secret";
                        Ui.AnswerMessageBoxes();
                        // Registered before the second Next, so the wizard that reopens from the
                        // second reply is answered. Field 32 is the card number edit, which the
                        // dialog shows on page 4 with focus.
                        Ui.When<SubscribeDialog>(again =>
                        {
                            Assert.Equal(4, Ui.Get<TabControl>(again, "dynamicDialogControl1").SelectedIndex);
                            problemShown = Ui.Get<TextBox>(again, "tbCardNumber").Focused;
                            again.Close();
                        });
                        Ui.Click(dialog, "nextButton");
                    });
                    Ui.Click(app.Form, "mainMenu_MenuMyAccount");
                    Assert.True(Ui.Until(() => problemShown));
                    Assert.Equal(new[] { "Field 32 was refused" }, Ui.MessageBoxes.ToArray());

                    string name;
                    bool ok;
                    // Request 0 is the one My Account sends; its response segment carries the name
                    // "account".
                    Program.Answers(server.Segments(0)[MessageResponseSegment2.nSEGMENT_IDENTITY], out name, out ok);
                    Assert.Equal("account", name);
                    Dictionary<int, string> answers = Program.Answers(server.Segments(1)[MessageResponseSegment2.nSEGMENT_IDENTITY], out name, out ok);
                    Assert.Equal("subscribe-change", name);
                    Assert.True(ok);
                    // Answer 1 keeps Wizard's "n", answer 3 is the ticked city index, and answers
                    // 10 and 11 hold the typed email and password.
                    Assert.Equal("n", answers[1]);
                    Assert.Equal("0", answers[3]);
                    Assert.Equal("me@example.org", answers[10]);
                    Assert.Equal("secret", answers[11]);
                    Assert.True(server.Wrapped[1]);
                }
            }
        }
    }
}
