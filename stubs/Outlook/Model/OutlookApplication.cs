// Part of the stand-in Outlook: the application and session (NameSpace) of the object model, read
// from a mailbox XML file. Implements the add-in's Outlook interfaces over that data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn.Model
{
    public class OutlookApplication : Application, IServiceProvider
    {
        private object _activeWindow;

        public OutlookApplication(string mailboxPath)
        {
            var root = XDocument.Load(mailboxPath).Root;
            Version = Xml.Str(root, "Version", "16.0.0.0");
            LanguageSettings = new OutlookLanguageSettings(int.Parse(Xml.Str(root, "Language", "1033")));
            Session = new OutlookNameSpace(this, root);
            Explorers = new OutlookExplorers();
            Inspectors = new OutlookInspectors(this);
            Explorers.Items.Add(new OutlookExplorer(this));
            _activeWindow = Explorers.Items[0];
        }

        public event ApplicationEvents_11_QuitEventHandler Quit;

        public string Version { get; }
        public NameSpace Session { get; }
        public LanguageSettings LanguageSettings { get; }
        public OutlookExplorers Explorers { get; }
        public OutlookInspectors Inspectors { get; }
        Explorers Application.Explorers => Explorers;
        Inspectors Application.Inspectors => Inspectors;

        public OutlookStores Stores => ((OutlookNameSpace)Session).Stores;
        public IEnumerable<OutlookContact> AllContacts => Stores.SelectMany(s => s.RootFolder.AllItems).OfType<OutlookContact>();
        public IEnumerable<OutlookMail> AllMails => Stores.SelectMany(s => s.RootFolder.AllItems).OfType<OutlookMail>();

        public OutlookExplorer ActiveExplorer() => (OutlookExplorer)Explorers.Items.FirstOrDefault();
        Explorer Application.ActiveExplorer() => ActiveExplorer();

        /// <summary>The explorer or inspector last activated (they give their window handle).</summary>
        public object ActiveWindow() => _activeWindow;

        internal void SetActiveWindow(object window) => _activeWindow = window ?? ActiveExplorer();

        public void RaiseQuit() => Quit?.Invoke();

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
    }

    public class OutlookLanguageSettings : LanguageSettings
    {
        private readonly int _lcid;
        public OutlookLanguageSettings(int lcid) { _lcid = lcid; }
        /// <summary>
        /// Every language ID gives the same LCID here, whereas Office reports the install,
        /// user-interface and help languages separately.
        /// </summary>
        public int this[MsoAppLanguageID Id] => _lcid;
    }

    public class OutlookNameSpace : NameSpace
    {
        private readonly Dictionary<string, object> _byId = new Dictionary<string, object>();
        private readonly Dictionary<string, OutlookAddressEntry> _smtpEntries = new Dictionary<string, OutlookAddressEntry>(StringComparer.OrdinalIgnoreCase);
        private int _lastId;

        internal OutlookNameSpace(OutlookApplication app, XElement root)
        {
            Application = app;
            ExchangeConnectionMode = Xml.Enum(root, "ExchangeConnectionMode", OlExchangeConnectionMode.olNoExchange);
            var gal = root.Elements("GlobalAddressList").Elements("ExchangeUser").Select(e => new OutlookExchangeUser(this, e));
            GlobalAddressList = new OutlookAddressList(gal.OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase));
            foreach (var e in root.Elements("Store"))
                Stores.Items.Add(new OutlookStore(this, e));
            foreach (var e in root.Elements("Account"))
                Accounts.Items.Add(new OutlookAccount(this, e));
        }

        public OutlookApplication Application { get; }
        public NameSpace Session => this;
        public OlExchangeConnectionMode ExchangeConnectionMode { get; }
        public OutlookStores Stores { get; } = new OutlookStores();
        public OutlookAccounts Accounts { get; } = new OutlookAccounts();
        public OutlookAddressList GlobalAddressList { get; }
        Stores _NameSpace.Stores => Stores;
        Accounts _NameSpace.Accounts => Accounts;

        /// <summary>
        /// The store ID is ignored and the item is found by its entry ID alone, whereas Outlook
        /// uses the store ID to open the item in that store.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null) => Find<OutlookItem>(EntryIDItem);
        public AddressEntry GetAddressEntryFromID(string ID) => Find<OutlookAddressEntry>(ID);
        public Recipient GetRecipientFromID(string EntryID) => new OutlookRecipient(Find<OutlookAddressEntry>(EntryID));
        public AddressList GetGlobalAddressList() => GlobalAddressList;

        internal string Register(object o)
        {
            // IDs here are a running count in 24 upper-case hex digits, shared by items and
            // address entries, so the twentieth object registered gets 000…014; Find upper-cases
            // the ID it is given, so lookups ignore case, unlike store-assigned IDs in Outlook.
            var id = (++_lastId).ToString("X24");
            _byId[id] = o;
            return id;
        }

        internal T Find<T>(string id) where T : class
        {
            object o;
            if (id != null && _byId.TryGetValue(id.ToUpperInvariant(), out o) && o is T)
                return (T)o;
            throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }

        internal OutlookExchangeUser FindUser(string address) => GlobalAddressList.Users.FirstOrDefault(u =>
            string.Equals(u.Address, address, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(u.PrimarySmtpAddress, address, StringComparison.OrdinalIgnoreCase));

        /// <summary>The one-off entry of an SMTP address (one per address).</summary>
        internal OutlookAddressEntry SmtpEntry(string address, string name)
        {
            OutlookAddressEntry entry;
            if (!_smtpEntries.TryGetValue(address, out entry))
                _smtpEntries[address] = entry = new OutlookAddressEntry(this, name, address, OlAddressEntryUserType.olSmtpAddressEntry);
            return entry;
        }

        internal IEnumerable<OutlookContact> Contacts => Stores.SelectMany(s => s.RootFolder.AllItems).OfType<OutlookContact>();
    }

    public class OutlookAccount : Account
    {
        internal OutlookAccount(OutlookNameSpace ns, XElement e)
        {
            UserName = Xml.Str(e, "UserName");
            SmtpAddress = Xml.Str(e, "SmtpAddress");
            AccountType = Xml.Enum(e, "AccountType", OlAccountType.olExchange);
            DeliveryStore = ns.Stores.FirstOrDefault(s => s.DisplayName == Xml.Str(e, "DeliveryStore"));
            var user = ns.FindUser(SmtpAddress);
            CurrentUser = user == null ? null : new OutlookRecipient(user);
        }

        public string UserName { get; }
        public Store DeliveryStore { get; }
        public OlAccountType AccountType { get; }
        public Recipient CurrentUser { get; }
        public string SmtpAddress { get; }
    }

    /// <summary>An Outlook collection: Count, 1-based index, enumeration.</summary>
    public class OutlookList<T> : IEnumerable<T>
    {
        internal readonly List<T> Items = new List<T>();
        public int Count => Items.Count;
        protected T At(object index) => Items[Convert.ToInt32(index) - 1];
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class OutlookAccounts : OutlookList<OutlookAccount>, Accounts
    {
        public Account this[object Index] => At(Index);
    }

    public class OutlookStores : OutlookList<OutlookStore>, Stores
    {
        public Store this[object Index] => At(Index);
    }

    internal static class Xml
    {
        public static string Str(XElement e, string name, string fallback = "") => (string)e.Attribute(name) ?? fallback;
        public static bool Bool(XElement e, string name, bool fallback) => e.Attribute(name) == null ? fallback : (bool)e.Attribute(name);
        public static T Enum<T>(XElement e, string name, T fallback) where T : struct =>
            e.Attribute(name) == null ? fallback : (T)System.Enum.Parse(typeof(T), (string)e.Attribute(name));
    }
}
