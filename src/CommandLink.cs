/*
 * Paints a button as a command link instead of the standard button face: the shield icon when
 * Style is Shield, the Text two points larger in the HotTrack colour, and any Description
 * word-wrapped below it. Setting Description or Style repaints the control at once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evnovio.DealAxis.Client
{
    /// <summary>
    /// A button drawn as a command link: its text in the link colour, the shield icon beside it
    /// for a Shield link, and a non-empty Description under the text.
    /// </summary>
    public class CommandLink : Button
    {
        /// <summary>
        /// Shield marks a command that needs administrator rights.
        /// </summary>
        public enum DisplayStyle
        {
            Normal,
            Shield
        }

        private const int TextMargin = 6;
        private const int IconSize = 16;

        private string m_description;
        private DisplayStyle m_style = DisplayStyle.Normal;

        public CommandLink()
        {
            this.Cursor = Cursors.Hand;
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                m_description = value;
                this.Invalidate();
            }
        }

        public DisplayStyle Style
        {
            get { return m_style; }
            set
            {
                m_style = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs p_event)
        {
            // Base OnPaint is not called, so none of the standard button face shows, and clearing
            // to BackColor gives every paint a blank ground.
            p_event.Graphics.Clear(this.BackColor);

            int left = TextMargin;
            if (m_style == DisplayStyle.Shield)
            {
                using (Icon shield = new Icon(SystemIcons.Shield, IconSize, IconSize))
                {
                    p_event.Graphics.DrawIcon(shield, new Rectangle(left, TextMargin, IconSize, IconSize));
                }
                // The text starts right of the icon: left becomes 6 + 16 + 6 = 28, so on the
                // loader's 436-wide links the title box is 436 - 28 - 6 = 402 wide.
                left += IconSize + TextMargin;
            }

            // A new, larger font is made and disposed on each paint.
            using (Font textFont = new Font(this.Font.FontFamily, this.Font.Size + 2))
            {
                Rectangle textBounds = new Rectangle(left, TextMargin, this.Width - left - TextMargin, textFont.Height);
                TextRenderer.DrawText(p_event.Graphics, this.Text, textFont, textBounds, SystemColors.HotTrack, TextFormatFlags.Left);

                if (!string.IsNullOrEmpty(m_description))
                {
                    // The description box runs from the title's bottom edge to the control's
                    // bottom.
                    Rectangle descriptionBounds = new Rectangle(left, textBounds.Bottom, textBounds.Width, this.Height - textBounds.Bottom);
                    TextRenderer.DrawText(p_event.Graphics, m_description, this.Font, descriptionBounds, this.ForeColor, TextFormatFlags.Left | TextFormatFlags.WordBreak);
                }
            }
        }
    }
}
