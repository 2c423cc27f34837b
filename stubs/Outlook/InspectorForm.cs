// Part of the stand-in Outlook: an item window (the Inspector). It shows the item's fields (and a contact's
// picture), shows the add-in's ribbon for the item type if it has one, and raises the inspector events: Activate,
// Deactivate, Close, and BeforeSize before a resize is kept (a cancelled resize is undone).
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using OutlookStandIn.Model;

namespace OutlookStandIn
{
    internal class InspectorForm : Form
    {
        private readonly OutlookInspector _inspector;
        private readonly IRibbonExtensibility _ribbonObject;
        private readonly TextBox _fields;
        private Size _size;
        private bool _shown, _restoring;

        public InspectorForm(OutlookInspector inspector, IRibbonExtensibility ribbonObject)
        {
            _inspector = inspector;
            _ribbonObject = ribbonObject;
            var item = inspector.CurrentItem;
            Text = item + (item is OutlookContact ? " - Contact" : " - Message");
            Size = new Size(520, 480);
            _fields = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = Describe(item) };
            Controls.Add(_fields);
            if (item is OutlookContact contact && contact.HasPicture && contact.Picture != null)
                Controls.Add(new PictureBox { Dock = DockStyle.Left, Width = 120, SizeMode = PictureBoxSizeMode.Zoom, Image = Image.FromStream(new MemoryStream(contact.Picture)) });
        }

        /// <summary>The item's filled-in fields, one a line.</summary>
        public static string Describe(object item) =>
            string.Join(Environment.NewLine, item.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime)))
                .Select(p => new { p.Name, Value = p.GetValue(item)?.ToString() })
                .Where(f => !string.IsNullOrEmpty(f.Value) && f.Name != "EntryID" && f.Name != "ContactCardAddress")
                .Select(f => $"{f.Name}: {f.Value}"));

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _inspector.Handle = Handle;
            var ribbon = new Ribbon(_ribbonObject, _inspector.CurrentItem is OutlookContact ? "Microsoft.Outlook.Contact" : "Microsoft.Outlook.Mail.Read", _inspector, this);
            var tabs = ribbon.BuildTabs();
            if (tabs.TabPages.Count > 0)
                Controls.Add(tabs);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _fields.Select(0, 0);
            _size = Size;
            _shown = true;
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            _inspector.RaiseActivate();
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            _inspector.RaiseDeactivate();
        }

        /// <summary>A new size is kept only when no BeforeSize handler cancels it; else the window goes back.</summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!_shown || _restoring || WindowState != FormWindowState.Normal || Size == _size)
                return;
            if (_inspector.RaiseBeforeSize())
            {
                _restoring = true;
                Size = _size;
                _restoring = false;
            }
            else
                _size = Size;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _inspector.RaiseClose();
            base.OnFormClosed(e);
        }
    }
}
