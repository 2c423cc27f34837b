// Part of the stand-in Outlook: the main window (the Explorer). It shows the add-in's ribbon tab, lists the
// mailbox's contacts and mails, keeps Explorer.Selection, shows the add-in's context menus on a right-click
// (the contact card menu on a mail's sender), opens item windows on a double-click and unloads the add-in
// when it closes.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using OutlookStandIn.Model;

namespace OutlookStandIn
{
    /// <summary>
    /// Shows every contact and mail of all folders in one list, where Outlook's explorer shows only
    /// the items of its current folder. The Folder column tells them apart.
    /// </summary>
    internal class ExplorerForm : Form
    {
        private readonly OutlookApplication _app;
        private readonly OutlookExplorer _explorer;
        private readonly OutlookAddInBase _addIn;
        private readonly IRibbonExtensibility _ribbonObject;
        private readonly ListView _list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        private readonly LinkLabel _sender = new LinkLabel { AutoSize = true };
        private readonly Button _overflow = new Button { Text = "...", Size = new Size(36, 22), Visible = false };
        private readonly TextBox _preview = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private Ribbon _ribbon, _cardRibbon;

        public ExplorerForm(OutlookApplication app, OutlookAddInBase addIn, IRibbonExtensibility ribbonObject)
        {
            _app = app;
            _explorer = (OutlookExplorer)app.ActiveExplorer();
            _addIn = addIn;
            _ribbonObject = ribbonObject;
            Text = "Stand-in Outlook";
            Size = new Size(1000, 700);

            _list.Columns.Add("Name / Subject", 300);
            _list.Columns.Add("E-mail / From", 250);
            _list.Columns.Add("Folder", 250);
            _list.BeginUpdate();   // one layout for the whole list, not one for each item (slow with thousands)
            foreach (var contact in app.AllContacts)
                _list.Items.Add(new ListViewItem(new[] { contact.ToString(), contact.Email1Address, contact.Folder.FolderPath }) { Tag = contact });
            foreach (var mail in app.AllMails)
                _list.Items.Add(new ListViewItem(new[] { mail.Subject, mail.SenderName, mail.Folder.FolderPath }) { Tag = mail });
            _list.EndUpdate();
            _list.SelectedIndexChanged += (s, e) => SelectionChanged();
            _list.MouseUp += List_MouseUp;
            _list.DoubleClick += (s, e) => OpenSelected();

            var pane = new Panel { Dock = DockStyle.Fill };
            var senderRow = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            senderRow.Controls.Add(new Label { Text = "From:", AutoSize = true });
            senderRow.Controls.Add(_sender);
            senderRow.Controls.Add(_overflow);
            pane.Controls.Add(_preview);
            pane.Controls.Add(senderRow);
            _sender.MouseUp += Sender_MouseUp;
            _overflow.Click += (s, e) => ShowCardMenu("ContextMenuContactCardOverflowDropdown", _overflow, new Point(0, _overflow.Height));

            var split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(_list);
            split.Panel2.Controls.Add(pane);
            Controls.Add(split);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _explorer.Handle = Handle;
            _ribbon = new Ribbon(_ribbonObject, "Microsoft.Outlook.Explorer", _explorer, this);
            Controls.Add(_ribbon.BuildTabs());
            SelectionChanged();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // A window the add-in opened during its start-up (the options dialog) stays in front, as on a desktop.
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f != this && f.Visible).ToList())
                form.BringToFront();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            _explorer.RaiseActivate();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            _explorer.RaiseDeactivate();
        }

        /// <summary>Closing the window closes the explorer, quits and unloads the add-in (Shutdown).</summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _explorer.RaiseClose();
            _app.RaiseQuit();
            _addIn.Unload();
            base.OnFormClosed(e);
        }

        private object[] SelectedItems => _list.SelectedItems.Cast<ListViewItem>().Select(i => i.Tag).ToArray();

        private void SelectionChanged()
        {
            var items = SelectedItems;
            _explorer.Select(items);
            var mail = items.Length == 1 ? items[0] as OutlookMail : null;
            _sender.Text = mail?.SenderName ?? string.Empty;
            _overflow.Visible = mail != null;
            // The preview is plain text in a read-only text box, while Outlook's reading pane
            // renders the mail's formatted body.
            _preview.Text = mail != null ? $"Subject: {mail.Subject}\r\nReceived: {mail.ReceivedTime}\r\n\r\n{mail.Body}"
                : items.Length == 1 ? InspectorForm.Describe(items[0]) : string.Empty;
        }

        private void OpenSelected()
        {
            foreach (var item in SelectedItems)
            {
                var inspector = (OutlookInspector)_app.Inspectors.Open(item);
                if (inspector != null)
                    new InspectorForm(inspector, _ribbonObject).Show(this);
            }
        }

        /// <summary>A right-click selects the item under the mouse and shows the host's menu with the add-in's entries.</summary>
        private void List_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            var hit = _list.GetItemAt(e.X, e.Y);
            if (hit == null)
                return;
            if (!hit.Selected)
            {
                _list.SelectedItems.Clear();
                hit.Selected = true;
                SelectionChanged();
            }
            var items = SelectedItems;
            var idMso = items.Length > 1 ? "ContextMenuMultipleItems" : items[0] is OutlookMail ? "ContextMenuMailItem" : "ContextMenuContactItem";
            var menu = NewMenu();
            menu.Items.Add(new ToolStripMenuItem("Open", null, (o, a) => OpenSelected()) { Font = new Font(menu.Font, FontStyle.Bold) });
            menu.Items.Add(new ToolStripSeparator());
            _ribbon.FillContextMenu(menu.Items, idMso, _explorer.Selection);
            menu.Show(_list, e.Location);
        }

        /// <summary>A right-click on a mail's sender shows the contact card's menu, its "..." button the card's overflow menu.</summary>
        private void Sender_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                ShowCardMenu("ContextMenuContactCardRecipient", _sender, e.Location);
        }

        private void ShowCardMenu(string idMso, Control at, Point location)
        {
            var items = SelectedItems;
            if (items.Length != 1 || !(items[0] is OutlookMail mail))
                return;
            if (_cardRibbon == null)
                _cardRibbon = new Ribbon(_ribbonObject, "Microsoft.Mso.IMLayerUI", null, this);
            var menu = NewMenu();
            menu.Items.Add(new ToolStripMenuItem(mail.SenderName) { Enabled = false });
            menu.Items.Add(new ToolStripSeparator());
            _cardRibbon.FillContextMenu(menu.Items, idMso, new ContactCard(_app, mail.ContactCardAddress));
            menu.Show(at, location);
        }

        private ContextMenuStrip NewMenu()
        {
            var menu = new ContextMenuStrip();
            menu.Closed += (s, e) => BeginInvoke(new Action(menu.Dispose));
            return menu;
        }
    }

    /// <summary>The contact card Office hands to the card menu's callbacks.</summary>
    public class ContactCard : IMsoContactCard
    {
        public ContactCard(OutlookApplication app, string address)
        {
            Application = app;
            Address = address;
        }

        public dynamic Application { get; }
        public string Address { get; }
        /// <summary>
        /// Always reports an Outlook address here. Office also hands the card's callbacks SMTP, IM
        /// or unknown address types.
        /// </summary>
        public MsoContactCardAddressType AddressType => MsoContactCardAddressType.msoContactCardAddressTypeOutlook;
    }
}
