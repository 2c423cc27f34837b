// Part of the stand-in Outlook: address entries (the global address list's Exchange users with their
// directory properties, contacts' address-book entries, SMTP senders), recipients and the
// PropertyAccessor, which reads an object's real fields by their schema names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn.Model
{
    public class OutlookAddressEntry : AddressEntry
    {
        internal OutlookAddressEntry(OutlookNameSpace ns, string name, string address, OlAddressEntryUserType type, OutlookContact contact = null)
        {
            Name = name;
            Address = address;
            AddressEntryUserType = type;
            Contact = contact;
            ID = ns.Register(this);
        }

        /// <summary>The entry ID (GetAddressEntryFromID, GetRecipientFromID, the contact card's Address).</summary>
        public string ID { get; }
        public string Name { get; set; }
        public string Address { get; }
        public OlAddressEntryUserType AddressEntryUserType { get; }
        /// <summary>
        /// Every entry that is not a remote user reports olUser here. Outlook also reports
        /// distribution lists and other kinds of entries.
        /// </summary>
        public OlDisplayType DisplayType => AddressEntryUserType == OlAddressEntryUserType.olExchangeRemoteUserAddressEntry ? OlDisplayType.olRemoteUser : OlDisplayType.olUser;
        public OutlookContact Contact { get; }
        public ContactItem GetContact() => Contact;
        public virtual ExchangeUser GetExchangeUser() => null;
        public PropertyAccessor PropertyAccessor => new OutlookPropertyAccessor(Read);
        /// <summary>
        /// An entry with no contact, such as an SMTP sender, reads null for every key, so its
        /// PropertyAccessor's GetProperty throws for any schema name. Outlook's address entries
        /// carry their own properties, such as the display name.
        /// </summary>
        internal virtual object Read(string key) => Contact?.Read(key);
        public override string ToString() => Name;
    }

    public class OutlookExchangeUser : OutlookAddressEntry, ExchangeUser
    {
        private readonly Dictionary<string, string> _directory;

        internal OutlookExchangeUser(OutlookNameSpace ns, XElement e)
            : base(ns, Xml.Str(e, "Name"), Xml.Str(e, "Address"), Xml.Enum(e, "AddressEntryUserType", OlAddressEntryUserType.olExchangeUserAddressEntry))
        {
            Alias = Xml.Str(e, "Alias");
            FirstName = Xml.Str(e, "FirstName");
            LastName = Xml.Str(e, "LastName");
            CompanyName = Xml.Str(e, "CompanyName");
            PrimarySmtpAddress = Xml.Str(e, "PrimarySmtpAddress");
            _directory = e.Elements("Property").ToDictionary(p => Schema.Key("/proptag/" + Xml.Str(p, "Tag")), p => Xml.Str(p, "Value"));
        }

        public string Alias { get; }
        public string FirstName { get; }
        public string LastName { get; }
        public string CompanyName { get; }
        public string PrimarySmtpAddress { get; }
        public string BusinessTelephoneNumber => (string)Read("0x3A08") ?? string.Empty;
        public string MobileTelephoneNumber => (string)Read("0x3A1C") ?? string.Empty;
        public override ExchangeUser GetExchangeUser() => this;

        internal override object Read(string key)
        {
            string value;
            return _directory.TryGetValue(key, out value) ? value : null;
        }
    }

    public class OutlookAddressList : AddressList
    {
        internal OutlookAddressList(IEnumerable<OutlookExchangeUser> users)
        {
            Users = users.ToList();
            var entries = new OutlookAddressEntries();
            entries.Items.AddRange(Users);
            AddressEntries = entries;
        }

        internal List<OutlookExchangeUser> Users { get; }
        public AddressEntries AddressEntries { get; }
    }

    public class OutlookAddressEntries : OutlookList<AddressEntry>, AddressEntries
    {
        /// <summary>By 1-based position, or by name: the first entry in name order at or after that name.</summary>
        public AddressEntry this[object Index] => Index is string
            ? Items.FirstOrDefault(a => string.Compare(a.Name, (string)Index, StringComparison.OrdinalIgnoreCase) >= 0)
            : At(Index);
    }

    public class OutlookRecipient : Recipient
    {
        internal OutlookRecipient(OutlookAddressEntry entry) { AddressEntry = entry; }
        public string Address => ((OutlookAddressEntry)AddressEntry).Address;
        public AddressEntry AddressEntry { get; }

        /// <summary>A recipient made from an address entry is resolved.</summary>
        public bool Resolve() => true;
    }

    public class OutlookPropertyAccessor : PropertyAccessor
    {
        private readonly Func<string, object> _read;
        internal OutlookPropertyAccessor(Func<string, object> read) { _read = read; }

        public dynamic GetProperty(string SchemaName) => _read(Schema.Key(SchemaName)) ??
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));

        public string BinaryToString(object Value) => BitConverter.ToString((byte[])Value).Replace("-", string.Empty);
    }

    internal static class Schema
    {
        /// <summary>
        /// The key a property is read by: ".../mapi/proptag/0x3A08001F" gives "0x3A08", ".../mapi/id/{set}/8084001F"
        /// gives "{SET}/8084" (the type suffix is dropped), any other name (MessageClass, EntryID...) is kept.
        /// </summary>
        public static string Key(string name)
        {
            var u = name.ToUpperInvariant();
            var i = u.IndexOf("/PROPTAG/0X", StringComparison.Ordinal);
            // Dropping the type makes a tag asked with any type suffix read the same stored value.
            // In Outlook the type is part of the property tag, and another type names another
            // property.
            if (i >= 0) return "0x" + u.Substring(i + 11, 4);
            i = u.IndexOf("/ID/{", StringComparison.Ordinal);
            if (i < 0) return name;
            var j = u.IndexOf('}', i);
            return u.Substring(i + 4, j - i - 3) + "/" + u.Substring(j + 2, 4);
        }

        public static byte[] HexToBytes(string hex) =>
            Enumerable.Range(0, hex.Length / 2).Select(k => Convert.ToByte(hex.Substring(k * 2, 2), 16)).ToArray();
    }
}
