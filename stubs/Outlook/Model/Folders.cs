// Part of the stand-in Outlook: stores, folders (with their item type, nesting and hidden flag) and the
// tables GetTable returns, filtered by the filter the caller passes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn.Model
{
    public class OutlookStore : Store
    {
        internal OutlookStore(OutlookNameSpace ns, XElement e)
        {
            Session = ns;
            DisplayName = Xml.Str(e, "DisplayName");
            FilePath = Xml.Str(e, "FilePath");
            ExchangeStoreType = Xml.Enum(e, "ExchangeStoreType", OlExchangeStoreType.olNotExchange);
            IsCachedExchange = Xml.Bool(e, "IsCachedExchange", false);
            IsDataFileStore = Xml.Bool(e, "IsDataFileStore", false);
            IsInstantSearchEnabled = Xml.Bool(e, "IsInstantSearchEnabled", true);
            RootFolder = new OutlookFolder(this, null, e);
        }

        internal OutlookNameSpace Session { get; }
        public string DisplayName { get; }
        public OlExchangeStoreType ExchangeStoreType { get; }
        public string FilePath { get; }
        public bool IsCachedExchange { get; }
        public bool IsDataFileStore { get; }
        public bool IsInstantSearchEnabled { get; }
        /// <summary>
        /// Always true in this stub, whereas Outlook reports whether the store is actually open.
        /// </summary>
        public bool IsOpen => true;
        public OutlookFolder RootFolder { get; }
        public MAPIFolder GetRootFolder() => RootFolder;
        public override string ToString() => DisplayName;
    }

    public class OutlookFolder : Folder
    {
        private const string PrAttrHidden = "0x10F4";
        private readonly OutlookFolders _folders = new OutlookFolders();

        /// <summary>The root folder when parent is null (named after the store), else a Folder element.</summary>
        internal OutlookFolder(OutlookStore store, OutlookFolder parent, XElement e)
        {
            Store = store;
            Name = parent == null ? store.DisplayName : Xml.Str(e, "Name");
            FolderPath = parent == null ? @"\\" + Name : parent.FolderPath + @"\" + Name;
            Description = Xml.Str(e, "Description");
            DefaultItemType = Xml.Enum(e, "DefaultItemType", OlItemType.olMailItem);
            IsHidden = Xml.Bool(e, "Hidden", false);
            foreach (var c in e.Elements())
            {
                if (c.Name == "Folder") _folders.Items.Add(new OutlookFolder(store, this, c));
                else if (c.Name == "Contact") Items.Add(new OutlookContact(this, c));
                else if (c.Name == "Mail") Items.Add(new OutlookMail(this, c));
            }
        }

        public OutlookStore Store { get; }
        public string Name { get; }
        public string Description { get; }
        public string FolderPath { get; }
        public string AddressBookName => DefaultItemType == OlItemType.olContactItem ? Name : string.Empty;
        public OlItemType DefaultItemType { get; }
        public bool IsHidden { get; }
        public Folders Folders => _folders;
        public List<OutlookItem> Items { get; } = new List<OutlookItem>();
        public PropertyAccessor PropertyAccessor => new OutlookPropertyAccessor(key => key == PrAttrHidden ? (object)IsHidden : null);

        /// <summary>The items of this folder and of all folders below it.</summary>
        public IEnumerable<OutlookItem> AllItems => Items.Concat(_folders.SelectMany(f => f.AllItems));

        /// <summary>The folder's user items (olHiddenItems: none here) that match the filter.</summary>
        public Table GetTable(object Filter, object TableContents)
        {
            var match = TableFilter.Parse(Filter);
            // For olHiddenItems this stub returns an empty table, whereas Outlook returns the
            // folder's hidden (associated) items.
            var hidden = TableContents is OlTableContents && (OlTableContents)TableContents == OlTableContents.olHiddenItems;
            return new OutlookTable(hidden ? new List<OutlookItem>() : Items.Where(match).ToList());
        }

        public override string ToString() => FolderPath;
    }

    public class OutlookFolders : OutlookList<OutlookFolder>, Folders { }

    public class OutlookTable : Table
    {
        private readonly List<OutlookItem> _rows;
        private int _next;

        internal OutlookTable(List<OutlookItem> rows) { _rows = rows; }

        public bool EndOfTable => _next >= _rows.Count;
        public int GetRowCount() => _rows.Count;
        public Row GetNextRow() => EndOfTable ? null : new OutlookRow(_rows[_next++]);
    }

    /// <summary>A table row: a column is read by property name or schema name.</summary>
    public class OutlookRow : Row
    {
        private readonly OutlookItem _item;
        internal OutlookRow(OutlookItem item) { _item = item; }
        /// <summary>
        /// Only a string column name works here, because a 1-based column number fails the cast;
        /// Outlook's Row accepts either a column number or a name.
        /// </summary>
        public dynamic this[object Index] => _item.Read(Schema.Key((string)Index));
    }
}
