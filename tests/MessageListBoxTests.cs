/*
 * Shows a form holding an AnalyzeMessageListBox with two messages, selects the second row, and
 * checks that the control clears the selection while keeping both items.
 */
using System.Windows.Forms;
using Xunit;
using Zenvator.BalloonLogger.LoggerFileLib;

namespace Zenvator.BalloonLogger.Tests
{
    public class MessageListBoxTests
    {
        [Fact]
        public void AnalyzeMessageListBox_OnShownForm_SelectingARowClearsSelection()
        {
            using (Form form = new Form())
            {
                AnalyzeMessageListBox listBox = new AnalyzeMessageListBox();
                listBox.Items.Add(new AnalyzeMessageItem("Signature ok", AnalyzeMessageType.Ok));
                listBox.Items.Add(new AnalyzeMessageItem("Signature invalid - File modified!", AnalyzeMessageType.Error));
                form.Controls.Add(listBox);
                form.Show();
                // Showing the form and processing pending messages first gives the control its
                // window handle before the selection changes.
                Application.DoEvents();

                listBox.SelectedIndex = 1;
                Application.DoEvents();

                Assert.Equal(-1, listBox.SelectedIndex);
                Assert.Equal(2, listBox.Items.Count);
            }
        }
    }
}
