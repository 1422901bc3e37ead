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
        public void SigningInSendsTheAccountBack() { Ui.Run(SigningInSendsTheAccountBackOnTheUiThread); }

        void SigningInSendsTheAccountBackOnTheUiThread()
        {
            SubscribeDialog dialog = Open(Wizard(TrafficComms.Message.MessageServiceSubscribeChangeResponse));
            ((CheckBox)Ui.Get<ControlsEx.MultiSelectControl>(dialog, "cbCityPlan").Controls[1].Controls[0].Controls[1]).Checked = true;
            Ui.Click(dialog, "nextButton");
            Assert.Equal(1, Ui.Get<TabControl>(dialog, "dynamicDialogControl1").SelectedIndex);
            Ui.Get<TextBox>(dialog, "tbEmail").Text = "me@example.org";
            Ui.Get<TextBox>(dialog, "pwdCreateGoPass").Text = "secret";
            Ui.Click(dialog, "nextButton");
            Assert.Equal(DialogResult.OK, dialog.DialogResult);
            // The form was never shown, so its close is raised here, as a shown one raises it.
            Ui.Call(dialog, "OnClosed", System.EventArgs.Empty);

            string name;
            bool ok;
            Dictionary<int, string> answers = Program.Answers(dialog.Response.getBytes(), out name, out ok);
            Assert.Equal("subscribe-change", name);
            Assert.True(ok);
            Assert.Equal("n", answers[1]);
            Assert.Equal("1", answers[3]);
            Assert.Equal("me@example.org", answers[10]);
            Assert.Equal("secret", answers[11]);
            dialog.Dispose();
        }
    }
}
