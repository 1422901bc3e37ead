using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TrafficApplication.DynamicDialog;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// J5: the subscription wizard as DialogChooser makes it from the server's dialog.
    /// </summary>
    public class SubscribeTests
    {
        /// <summary>
        /// Every item SubscribeDialog reads; item 0 lists the problems the server reports.
        /// </summary>
        static Segment Wizard(string name, params int[] problemFields)
        {
            DialogBytes d = new DialogBytes();
            d.Item(ChoiceItem.nTYPE, w =>
            {
                w.Write(0); w.Write("Problems"); w.Write(problemFields.Length);
                foreach (int field in problemFields) { w.Write(field); w.Write(false); w.Write("Field " + field + " was refused"); }
            });
            d.Edit(1, "", "n").Single(2, "Plan", 0, "One", "Two", "All").Choice(3, "Cities", "Springfield", "Rivertown");
            foreach (int id in new[] { 10, 11, 12, 13, 20, 14, 15, 16 })
                d.Edit(id, "", "");
            d.Single(17, "State", 0, "CA", "NY").Edit(18, "", "").Edit(19, "", "").Edit(30, "", "")
                .Single(31, "Card", 0, "Visa", "Amex").Edit(32, "", "").Single(33, "Month", 0, "01", "02")
                .Single(34, "Year", 0, "2027", "2028").Edit(35, "", "");
            return d.Segment("Subscription", name);
        }

        static SubscribeDialog Open(Segment wizard)
        {
            Form form = DialogChooser.Create(new MessageSegment2(wizard));
            Assert.IsType<SubscribeDialog>(form);
            return (SubscribeDialog)form;
        }

        [Fact]
        public void SigningInSendsTheAccountBack()
        {
            SubscribeDialog dialog = Open(Wizard(TrafficComms.Message.MessageServiceSubscribeChangeResponse));
            Ui.When<SubscribeDialog>(shown =>
            {
                ((CheckBox)Ui.Get<ControlsEx.MultiSelectControl>(shown, "cbCityPlan").Controls[1].Controls[0].Controls[1]).Checked = true;
                Ui.Click(shown, "nextButton");
                Ui.Get<TextBox>(shown, "tbEmail").Text = "me@example.org";
                Ui.Get<TextBox>(shown, "pwdCreateGoPass").Text = "secret";
                Ui.Click(shown, "nextButton");
            });
            Assert.Equal(DialogResult.OK, dialog.ShowDialog());

            string name;
            bool ok;
            Dictionary<int, string> answers = Program.Answers(dialog.Response.getBytes(), out name, out ok);
            Assert.Equal("subscribe-change", name);
            Assert.True(ok);
            Assert.Equal("n", answers[1]);
            Assert.Equal("1", answers[3]);
            Assert.Equal("me@example.org", answers[10]);
            Assert.Equal("secret", answers[11]);
        }

        [Fact]
        public void EachPageRefusesAnEmptyField()
        {
            Ui.MessageBoxes.Clear();
            Ui.AnswerMessageBoxes();
            SubscribeDialog dialog = Open(Wizard(TrafficComms.Message.MessageServiceSubscribeNewResponse));
            Ui.When<SubscribeDialog>(shown =>
            {
                // No city ticked for a one-city plan.
                Ui.Click(shown, "nextButton");
                Ui.Until(() => Ui.MessageBoxes.Count == 1);
                Assert.Equal(0, Ui.Get<TabControl>(shown, "dynamicDialogControl1").SelectedIndex);

                Ui.Call(shown, "ShowTabPage", 1);
                Ui.Click(shown, "nextButton");
                Ui.Until(() => Ui.MessageBoxes.Count == 2);

                Ui.Call(shown, "ShowTabPage", 4);
                Ui.Get<TextBox>(shown, "tbFirstLast").Text = "A Name";
                Ui.Click(shown, "nextButton");
                Ui.Until(() => Ui.MessageBoxes.Count == 3);
                Assert.Equal(4, Ui.Get<TabControl>(shown, "dynamicDialogControl1").SelectedIndex);
                Ui.Click(shown, "cancelButton");
            });
            Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            Assert.Contains("cities", Ui.MessageBoxes[0]);
            Assert.Contains("Email address is required", Ui.MessageBoxes[1]);
            Assert.Contains("Card Number is required", Ui.MessageBoxes[2]);

            string name;
            bool ok;
            Program.Answers(dialog.Response.getBytes(), out name, out ok);
            Assert.False(ok);
        }

        [Fact]
        public void AProblemTheServerReportsIsShownOnItsPage()
        {
            Ui.MessageBoxes.Clear();
            Ui.AnswerMessageBoxes();
            SubscribeDialog dialog = Open(Wizard(TrafficComms.Message.MessageServiceSubscribeNewResponse, 32));

            Assert.Contains("Field 32 was refused", Ui.MessageBoxes[0]);
            Assert.Equal(4, Ui.Get<TabControl>(dialog, "dynamicDialogControl1").SelectedIndex);
            Assert.Same(Ui.Get<TextBox>(dialog, "tbCardNumber"), ((System.Collections.Hashtable)Ui.Get(dialog, "hash_"))[32]);
            dialog.Dispose();
        }
    }
}
