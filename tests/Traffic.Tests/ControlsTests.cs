/*
 * Builds a server text item with DialogBytes, lets DialogChooser turn it into a form, and finds
 * the LabelEx on that form to check its word wrapping and its TextChanged events.
 */
using System.Windows.Forms;
using ControlsEx;
using TrafficComms;
using Xunit;

namespace Traffic.Tests
{
    /// <summary>
    /// The ControlsEx label as a server dialog shows a text item.
    /// </summary>
    public class ControlsTests
    {
        [Fact]
        public void ADialogTextWrapsALongWordWithoutRepeatingALetterAndTellsOfEveryChange() { Ui.Run(ADialogTextWrapsALongWordWithoutRepeatingALetterAndTellsOfEveryChangeOnTheUiThread); }

        void ADialogTextWrapsALongWordWithoutRepeatingALetterAndTellsOfEveryChangeOnTheUiThread()
        {
            const string address = "www.traffic-help.example/support/cities/springfield/incidents/today";
            Segment segment = new DialogBytes().Text(1, "", "Visit " + address).Segment("Help", TrafficComms.Message.MessageServiceRegisterResponse);
            using (Form dialog = TrafficApplication.DynamicDialog.DialogChooser.Create(new MessageSegment2(segment)))
            {
                LabelEx label = null;
                foreach (Control c in dialog.Controls)
                    if (c is LabelEx)
                        label = (LabelEx)c;

                // The address is one long word, so the label must break it. Removing the breaks
                // gives back Visit and the address with the space dropped, so the break took the
                // space's place and no letter was repeated.
                Assert.Contains("\r\n", label.Text);
                Assert.Equal("Visit" + address, label.Text.Replace("\r\n", ""));

                int changes = 0;
                label.TextChanged += delegate { changes++; };
                // Turning AutoSize off and then setting the text must together raise TextChanged
                // exactly once, for the text.
                label.AutoSize = false;
                label.Text = "Plain";
                Assert.Equal(1, changes);
            }
        }
    }
}
