// Part of the stand-in Outlook: the ribbon host. It reads the add-in's customUI XML (any schema version) and
// drives it as Office does: callbacks are called by name on the add-in's ribbon object, a tab is shown as
// groups of buttons, galleries and menus, context menus are built from contextMenu elements and dynamicMenu
// content, and Invalidate / InvalidateControl only mark controls, which a timer asks again later.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OutlookStandIn
{
    /// <summary>The control handed to every callback.</summary>
    internal class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context, string tag)
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; }
        public dynamic Context { get; }
        public string Tag { get; }
    }

    /// <summary>One customUI document of the add-in (one ribbon id) with the IRibbonUI handed to its onLoad.</summary>
    internal class Ribbon : IRibbonUI
    {
        private readonly object _addIn;
        private readonly XElement _ui;
        private readonly object _context;
        private readonly Control _owner;
        private readonly ToolTip _tips = new ToolTip();
        private readonly Dictionary<string, List<Action>> _refresh = new Dictionary<string, List<Action>>();
        private readonly HashSet<string> _dirty = new HashSet<string>();
        private readonly Timer _timer = new Timer { Interval = 150 };
        private bool _all, _busy;

        /// <summary>Reads the XML the add-in returns for the ribbon id and calls its onLoad.</summary>
        public Ribbon(IRibbonExtensibility addIn, string ribbonId, object context, Control owner)
        {
            _addIn = addIn;
            _context = context;
            _owner = owner;
            var xml = addIn.GetCustomUI(ribbonId);
            _ui = string.IsNullOrEmpty(xml) ? new XElement("customUI") : XElement.Parse(xml);
            _timer.Tick += (s, e) => Refresh();
            _timer.Start();
            owner.Disposed += (s, e) => _timer.Dispose();
            var onLoad = (string)_ui.Attribute("onLoad");
            if (onLoad != null)
                Call(onLoad, this);
        }

        public void Invalidate()
        {
            lock (_dirty) _all = true;
        }

        public void InvalidateControl(string controlId)
        {
            lock (_dirty) _dirty.Add(controlId);
        }

        /// <summary>Asks the invalidated controls again, outside of any callback that invalidated them.</summary>
        private void Refresh()
        {
            if (_busy) return;
            List<Action> todo;
            lock (_dirty)
            {
                todo = _refresh.Where(r => _all || _dirty.Contains(r.Key)).SelectMany(r => r.Value).ToList();
                _all = false;
                _dirty.Clear();
            }
            _busy = true;
            try { todo.ForEach(a => a()); }
            finally { _busy = false; }
        }

        private void Track(string id, Action refresh)
        {
            if (!_refresh.TryGetValue(id, out var list))
                _refresh[id] = list = new List<Action>();
            list.Add(refresh);
            refresh();
        }

        #region Callbacks and attribute values

        /// <summary>Calls a callback by name (without regard to case, as IDispatch does).</summary>
        public object Call(string name, params object[] args)
        {
            var method = _addIn.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                Console.Error.WriteLine("Ribbon: the add-in has no callback {0} with {1} argument(s)", name, args.Length);
                return null;
            }
            try
            {
                return method.Invoke(_addIn, args);
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine("Ribbon: callback {0} failed: {1}", name, ex.InnerException);
                return null;
            }
        }

        private static string Id(XElement x) => (string)x.Attribute("id") ?? (string)x.Attribute("idMso") ?? (string)x.Attribute("idQ");

        /// <summary>The getX callback's answer when the element names one, else the static attribute x.</summary>
        private object Value(XElement x, string attribute, IRibbonControl control, params object[] more)
        {
            var callback = (string)x.Attribute("get" + char.ToUpperInvariant(attribute[0]) + attribute.Substring(1));
            return callback != null ? Call(callback, new object[] { control }.Concat(more).ToArray()) : (string)x.Attribute(attribute);
        }

        private string Text(XElement x, string attribute, IRibbonControl control, params object[] more) =>
            Value(x, attribute, control, more)?.ToString();

        private bool Flag(XElement x, string attribute, IRibbonControl control, bool otherwise)
        {
            var value = Value(x, attribute, control);
            return value == null ? otherwise : value is bool b ? b : value.ToString() == "1" || value.ToString().Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        private bool Large(XElement x, IRibbonControl control) =>
            Value(x, "size", control)?.ToString().EndsWith("large", StringComparison.OrdinalIgnoreCase) == true;

        private Image Picture(XElement x, IRibbonControl control, params object[] more)
        {
            // An imageMso attribute gives no picture in this stub, while Office shows the built-in
            // icon it names; a picture comes only from getImage, or from image passed through the
            // customUI's loadImage.
            if (x.Attribute("getImage") == null && x.Attribute("image") != null && _ui.Attribute("loadImage") != null)
                return ToImage(Call((string)_ui.Attribute("loadImage"), (string)x.Attribute("image")));
            return x.Attribute("getImage") != null ? ToImage(Value(x, "image", control, more)) : null;
        }

        private Image ItemPicture(XElement x, IRibbonControl control, int index) =>
            x.Attribute("getItemImage") != null ? ToImage(Call((string)x.Attribute("getItemImage"), control, index)) : null;

        /// <summary>
        /// An Image, or a picture object from the add-in: OLE pictures are turned back with their handle, the
        /// add-in's own picture (where there is no OLE) hands out its Image.
        /// </summary>
        private static Image ToImage(object picture)
        {
            if (picture == null || picture is Image)
                return (Image)picture;
            var held = picture.GetType().GetProperties().FirstOrDefault(p => typeof(Image).IsAssignableFrom(p.PropertyType));
            if (held != null)
                return (Image)held.GetValue(picture);
            try
            {
                return Image.FromHbitmap(new IntPtr(((stdole.IPictureDisp)picture).Handle));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Image Scaled(Image image, int size) => image == null ? null : new Bitmap(image, size, size);

        #endregion

        #region Tabs

        /// <summary>The ribbon's tabs, each a row of groups.</summary>
        public TabControl BuildTabs()
        {
            var tabs = new TabControl { Dock = DockStyle.Top, Height = 148 };
            var pages = new List<TabPage>();
            foreach (var tab in _ui.Descendants().Where(e => e.Name.LocalName == "tab"))
            {
                // A tab with idMso gets a new page of its own in this stub, while Office adds the
                // groups to its built-in tab of that name; insertAfterMso and insertBeforeMso are
                // not read, so tabs keep their document order.
                var control = new RibbonControl(Id(tab), _context, (string)tab.Attribute("tag"));
                var page = new TabPage();
                var row = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
                page.Controls.Add(row);
                foreach (var group in tab.Elements().Where(e => e.Name.LocalName == "group"))
                    row.Controls.Add(BuildGroup(group));
                pages.Add(page);
                Track(control.Id, () =>
                {
                    page.Text = Text(tab, "label", control) ?? control.Id;
                    var visible = Flag(tab, "visible", control, true);
                    if (!visible)
                        tabs.TabPages.Remove(page);
                    else if (!tabs.TabPages.Contains(page))
                        tabs.TabPages.Insert(pages.Where(p => p == page || tabs.TabPages.Contains(p)).ToList().IndexOf(page), page);
                });
            }
            return tabs;
        }

        private Control BuildGroup(XElement group)
        {
            // A group with idMso becomes an empty, labelled box here, whereas Office shows the
            // built-in group it names.
            var control = new RibbonControl(Id(group), _context, (string)group.Attribute("tag"));
            var box = new GroupBox { Height = 104 };
            var row = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Location = new Point(6, 16) };
            void Fit() => box.Width = Math.Max(row.Width + 12, TextRenderer.MeasureText(box.Text, box.Font).Width + 16);
            row.SizeChanged += (s, e) => Fit();
            box.Controls.Add(row);
            foreach (var element in group.Elements())
            {
                var item = BuildItem(element);
                if (item != null)
                    row.Controls.Add(item);
            }
            Track(control.Id, () =>
            {
                box.Text = Text(group, "label", control);
                Fit();
                box.Visible = Flag(group, "visible", control, true);
            });
            return box;
        }

        private Control BuildItem(XElement x)
        {
            // Only these elements reach a group in this stub; checkBox, editBox, comboBox,
            // dropDown, labelControl, splitButton and separator give null and are left out, though
            // Office shows them.
            switch (x.Name.LocalName)
            {
                case "button":
                case "toggleButton":
                case "gallery":
                case "menu":
                case "dynamicMenu":
                    return BuildButton(x);
                case "box":
                case "buttonGroup":
                    var row = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false };
                    row.Controls.AddRange(x.Elements().Select(BuildItem).Where(c => c != null).ToArray());
                    return row;
                default:
                    return null;
            }
        }

        /// <summary>A button; a gallery or menu button drops down its items when clicked.</summary>
        private Button BuildButton(XElement x)
        {
            var control = new RibbonControl(Id(x), _context, (string)x.Attribute("tag"));
            var button = new Button { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, TextImageRelation = TextImageRelation.ImageAboveText };
            Track(control.Id, () =>
            {
                var size = Large(x, control) ? 32 : 16;
                var old = button.Image;
                button.Text = Flag(x, "showLabel", control, true) ? Text(x, "label", control) : string.Empty;
                button.Image = Flag(x, "showImage", control, true) ? Scaled(Picture(x, control), size) : null;
                old?.Dispose();
                button.MinimumSize = new Size(size + 40, size + 30);
                button.Enabled = Flag(x, "enabled", control, true);
                button.Visible = Flag(x, "visible", control, true);
                _tips.SetToolTip(button, string.Join(Environment.NewLine,
                    new[] { Text(x, "screentip", control), Text(x, "supertip", control) }.Where(t => !string.IsNullOrEmpty(t))));
            });
            var onAction = (string)x.Attribute("onAction");
            switch (x.Name.LocalName)
            {
                case "button":
                    button.Click += (s, e) => { if (onAction != null) Call(onAction, control); };
                    break;
                case "toggleButton":
                    // The button never looks pressed in this stub, unlike an Office toggleButton;
                    // the value passed to onAction is the opposite of what getPressed, or the
                    // static pressed attribute, says at the moment of the click.
                    button.Click += (s, e) => { if (onAction != null) Call(onAction, control, !Flag(x, "pressed", control, false)); };
                    break;
                default:
                    button.Click += (s, e) =>
                    {
                        var menu = new ContextMenuStrip();
                        if (x.Name.LocalName == "gallery")
                            FillGallery(menu.Items, x, control);
                        else
                            FillMenu(menu.Items, Content(x, control), _context);
                        menu.Closed += (o, a) => _owner.BeginInvoke(new Action(menu.Dispose));
                        menu.Show(button, new Point(0, button.Height));
                    };
                    break;
            }
            return button;
        }

        /// <summary>The gallery's items (from getItemCount and the item callbacks, or its item elements), then its buttons.</summary>
        private void FillGallery(ToolStripItemCollection items, XElement x, RibbonControl control)
        {
            var onAction = (string)x.Attribute("onAction");
            var selected = x.Attribute("getSelectedItemIndex") != null ? Convert.ToInt32(Call((string)x.Attribute("getSelectedItemIndex"), control)) : -1;
            var statics = x.Elements().Where(e => e.Name.LocalName == "item").ToList();
            var count = x.Attribute("getItemCount") != null ? Convert.ToInt32(Call((string)x.Attribute("getItemCount"), control)) : statics.Count;
            for (var i = 0; i < count; i++)
            {
                var index = i;
                var item = i < statics.Count ? statics[i] : null;
                var id = x.Attribute("getItemID") != null ? (string)Call((string)x.Attribute("getItemID"), control, i) : (string)item?.Attribute("id") ?? string.Empty;
                var label = x.Attribute("getItemLabel") != null ? (string)Call((string)x.Attribute("getItemLabel"), control, i) : (string)item?.Attribute("label");
                var entry = new ToolStripMenuItem(label, Scaled(ItemPicture(x, control, i), 24)) { Checked = i == selected };
                var tip = x.Attribute("getItemScreentip") != null ? Call((string)x.Attribute("getItemScreentip"), control, i) as string : null;
                if (tip != null)
                    entry.ToolTipText = tip;
                entry.Click += (s, e) => Later(() => Call(onAction, control, id, index));
                items.Add(entry);
            }
            var buttons = x.Elements().Where(e => e.Name.LocalName == "button").ToList();
            if (buttons.Count > 0)
            {
                items.Add(new ToolStripSeparator());
                FillMenu(items, buttons, _context);
            }
        }

        #endregion

        #region Menus

        /// <summary>The add-in's entries in the host's context menu idMso for a right-click on the given context.</summary>
        public void FillContextMenu(ToolStripItemCollection items, string idMso, object context)
        {
            foreach (var menu in _ui.Descendants().Where(e => e.Name.LocalName == "contextMenu" && (string)e.Attribute("idMso") == idMso))
                FillMenu(items, menu.Elements(), context);
        }

        /// <summary>Menu entries for menu XML: buttons call onAction, menus open, dynamicMenus ask getContent when opened.</summary>
        private void FillMenu(ToolStripItemCollection items, IEnumerable<XElement> elements, object context)
        {
            foreach (var x in elements)
            {
                var control = new RibbonControl(Id(x), context, (string)x.Attribute("tag"));
                if (x.Name.LocalName == "menuSeparator")
                {
                    items.Add(new ToolStripSeparator());
                    continue;
                }
                // A gallery or any other element placed in a menu is skipped here, though Office
                // shows it.
                if (!new[] { "button", "toggleButton", "checkBox", "menu", "dynamicMenu", "splitButton" }.Contains(x.Name.LocalName)
                    || !Flag(x, "visible", control, true))
                    continue;
                // Office shows toggleButton and checkBox entries checked when pressed, but this
                // stub never sets Checked; a splitButton only opens its children here, so its
                // button part cannot be clicked as one entry.
                var entry = new ToolStripMenuItem(Text(x, "label", control), Scaled(Picture(x, control), 16))
                {
                    Enabled = Flag(x, "enabled", control, true),
                    ToolTipText = Text(x, "screentip", control)
                };
                items.Add(entry);
                if (x.Name.LocalName == "menu" || x.Name.LocalName == "dynamicMenu" || x.Name.LocalName == "splitButton")
                {
                    entry.DropDownItems.Add(new ToolStripMenuItem("...") { Enabled = false });
                    // getContent is asked again on every opening, and likewise on every click of a
                    // dynamicMenu button in a group, whether or not InvalidateControl was called;
                    // Office by default keeps the content until the control is invalidated, unless
                    // invalidateContentOnDrop is set.
                    entry.DropDownOpening += (s, e) =>
                    {
                        entry.DropDownItems.Clear();
                        FillMenu(entry.DropDownItems, Content(x, control), context);
                    };
                    continue;
                }
                var onAction = (string)x.Attribute("onAction");
                if (onAction == null)
                    continue;
                if (x.Name.LocalName == "button")
                    entry.Click += (s, e) => Later(() => Call(onAction, control));
                else
                    entry.Click += (s, e) => Later(() => Call(onAction, control, !Flag(x, "pressed", control, false)));
            }
        }

        /// <summary>A menu's children; a dynamicMenu's come from its getContent XML, asked each time it opens.</summary>
        private IEnumerable<XElement> Content(XElement x, RibbonControl control)
        {
            if (x.Name.LocalName != "dynamicMenu")
                return x.Elements();
            var xml = Text(x, "content", control);
            try
            {
                return string.IsNullOrEmpty(xml) ? Enumerable.Empty<XElement>() : XElement.Parse(xml).Elements();
            }
            catch (System.Xml.XmlException ex)
            {
                Console.Error.WriteLine("Ribbon: getContent of {0} returned bad XML: {1}", control.Id, ex.Message);
                return Enumerable.Empty<XElement>();
            }
        }

        /// <summary>Runs a menu's action after the menu has closed, as Office does.</summary>
        private void Later(Action action) => _owner.BeginInvoke(action);

        #endregion
    }
}
