/*
 * Shows analysis messages as a display-only list. Each item is painted by hand in the brush its
 * AnalyzeMessageItem carries, and any selection is cleared as soon as it is made.
 */
using System;
using System.Windows.Forms;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class AnalyzeMessageListBox : ListBox
    {
        public AnalyzeMessageListBox()
        {
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.DrawItem += new DrawItemEventHandler(listMessages_DrawItem);
            this.SelectedIndexChanged += new EventHandler(listMessages_SelectedIndexChanged);
        }

        private void listMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting the index back to -1 means no row stays highlighted, so the list only shows
            // messages.
            this.SelectedIndex = -1;
        }

        private void listMessages_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            if (this.Items.Count == 0)
            {
                return;
            }

            this.DrawMode = DrawMode.OwnerDrawFixed;
            e.DrawBackground();
            // Every item must be an AnalyzeMessageItem, because any other type makes this cast
            // throw while painting.
            System.Drawing.Brush sb = ((AnalyzeMessageItem)this.Items[e.Index]).Brush;
            e.Graphics.DrawString(this.Items[e.Index].ToString(), e.Font, sb, e.Bounds, System.Drawing.StringFormat.GenericDefault);
            e.DrawFocusRectangle();
        }
    }
}
