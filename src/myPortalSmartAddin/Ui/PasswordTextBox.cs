using System;
using System.Windows.Forms;

namespace myPortalSmartAddin.Ui
{
    /// <summary>
    /// Text box for a password: what the user types goes to AdminPassword, while the box shows one
    /// '*' per character. Setting Text from code changes only what is shown.
    /// </summary>
    internal class PasswordTextBox : TextBox
    {
        private string _adminPassword = string.Empty;

        public string AdminPassword
        {
            get { return _adminPassword; }
            set { _adminPassword = value ?? string.Empty; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = e.SuppressKeyPress = true;
                ReplaceSelection(string.Empty, 1);
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (e.KeyChar == '\b')
            {
                e.Handled = true;
                ReplaceSelection(string.Empty, -1);
                return;
            }
            if (!char.IsControl(e.KeyChar))
            {
                e.Handled = true;
                ReplaceSelection(e.KeyChar.ToString(), 0);
                return;
            }
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Replaces the selection with the typed text; with no selection, direction -1 removes the
        /// character before the caret and 1 the one after it.
        /// </summary>
        private void ReplaceSelection(string typed, int direction)
        {
            int start = Math.Min(SelectionStart, _adminPassword.Length);
            int length = Math.Min(SelectionLength, _adminPassword.Length - start);
            if (length == 0 && direction < 0 && start > 0)
            {
                start--;
                length = 1;
            }
            else if (length == 0 && direction > 0 && start < _adminPassword.Length)
            {
                length = 1;
            }
            if (length == 0 && typed.Length == 0)
            {
                return;
            }
            if (MaxLength > 0 && _adminPassword.Length - length + typed.Length > MaxLength)
            {
                return;
            }
            _adminPassword = _adminPassword.Remove(start, length).Insert(start, typed);
            Text = new string('*', _adminPassword.Length);
            Select(start + typed.Length, 0);
        }
    }
}
