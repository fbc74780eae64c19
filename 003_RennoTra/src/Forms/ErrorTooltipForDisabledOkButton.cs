using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    /// <summary>
    /// Class should be uses to display error tooltip that would render OK button click disabled.
    /// </summary>
    internal class ErrorTooltipForDisabledOkButton
    {
        /// <summary>
        /// Panel laid over the OK button to carry the error tooltip in place of the button itself.
        /// </summary>
        private class TransparentPanel : Panel
        {
            private const int WS_EX_TRANSPARENT = 0x20;
            protected override CreateParams CreateParams
            {
                get
                {
                    var cp = base.CreateParams;
                    // ORs the transparent extended style into the styles the base class builds,
                    // keeping all its other bits.
                    cp.ExStyle = cp.ExStyle | WS_EX_TRANSPARENT;
                    return cp;
                }
            }
        }

        private readonly ToolTip btnOkTooltip = new ToolTip();
        private readonly TransparentPanel btnOkPanel = new TransparentPanel();
        /// <summary>
        /// Set after the first call, so the panel is added to the button's parent only once.
        /// </summary>
        private bool init;

        internal void DisplayTooltipIfNeeded(Button buttonOk, string errorMessage)
        {
            if (!init)
            {
                // Location, size and anchor are copied once, so afterwards the panel follows the
                // button only through the shared anchor.
                buttonOk.Parent.Controls.Add(btnOkPanel);
                btnOkPanel.Location = buttonOk.Location;
                btnOkPanel.Size = buttonOk.Size;
                btnOkPanel.Anchor = buttonOk.Anchor;
                btnOkPanel.Visible = true;
                btnOkPanel.BackColor = Color.Transparent;
                btnOkPanel.ForeColor = Color.Transparent;
                // A zero delay and ShowAlways make the tooltip appear at once, even while the form
                // is inactive.
                btnOkTooltip.InitialDelay = 0;
                btnOkTooltip.ShowAlways = true;
                init = true;
            }

            // While the button is disabled, the panel holds the message and sits on top. Once the
            // button is enabled, the text is cleared and the button is brought back in front.
            btnOkTooltip.SetToolTip(btnOkPanel, !buttonOk.Enabled ? errorMessage : string.Empty);

            (!buttonOk.Enabled ? btnOkPanel : (Control)buttonOk).BringToFront();
        }
    }
}
