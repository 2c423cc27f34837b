/*
 * Builds a fixed-size, centred About dialog in code: a label with the product name and version
 * from AssemblyDetails, and one OK button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;
using myPortalSmartAddin.Helpers;

namespace myPortalSmartAddin.Ui
{
    /// <summary>
    /// Shows the product name and version.
    /// </summary>
    internal class AboutWindowForm : Form
    {
        public AboutWindowForm()
        {
            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            var label = new Label
            {
                Text = string.Format("{0}\r\n\r\nVersion {1}", AssemblyDetails.ProductName, AssemblyDetails.FileVersion),
                Location = new Point(20, 20),
                AutoSize = true
            };
            Text = AssemblyDetails.ProductTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(340, 130);
            // The position is computed from ClientSize, so it is set afterwards. A default 75 by
            // 23 button lands at (253, 95), 12 pixels in from the bottom-right corner.
            okButton.Location = new Point(ClientSize.Width - okButton.Width - 12, ClientSize.Height - okButton.Height - 12);
            Controls.Add(label);
            Controls.Add(okButton);
            AcceptButton = okButton;
            // With one button as both the accept and the cancel button, Enter and Esc each close
            // the dialog with OK.
            CancelButton = okButton;
        }
    }
}
