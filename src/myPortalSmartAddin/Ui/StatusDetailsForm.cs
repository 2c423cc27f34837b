using System;
using System.Windows.Forms;

namespace myPortalSmartAddin.Ui
{
    /// <summary>
    /// Lists the contacts the last sync ignored. The grid is filled from the syncer's worker thread,
    /// so its methods run on the form's thread. Closing hides the form so it can be shown again.
    /// </summary>
    internal class StatusDetailsForm : Form
    {
        private readonly DataGridView _ignoredContactGrid;

        public StatusDetailsForm()
        {
            _ignoredContactGrid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect
            };
            _ignoredContactGrid.Columns.Add("ContactName", "Contact");
            _ignoredContactGrid.Columns.Add("Reason", "Reason");
            _ignoredContactGrid.Columns.Add("EntryId", "EntryId");
            _ignoredContactGrid.Columns["EntryId"].Visible = false;
            Controls.Add(_ignoredContactGrid);

            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Width = 500;
            Height = 300;

            // the grid is filled from other threads before the form is ever shown
            CreateHandle();
        }

        public string FormTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        public void ClearIgnoredContactGrid()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(ClearIgnoredContactGrid));
                return;
            }
            _ignoredContactGrid.Rows.Clear();
        }

        public void AddIgnoredContactGridRow(string contactName, string reason, string entryId)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => AddIgnoredContactGridRow(contactName, reason, entryId)));
                return;
            }
            _ignoredContactGrid.Rows.Add(contactName, reason, entryId);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
