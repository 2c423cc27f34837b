// Part of the stand-in Outlook: the items of the mailbox, contacts (with their fields, e-mail slots and
// an optional picture attachment) and mails (with their senders).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn.Model
{
    public abstract class OutlookItem : ItemEvents_10_Event
    {
        protected OutlookItem(OutlookFolder folder)
        {
            Folder = folder;
            // The entry ID comes from the session's running counter in load order, not from the
            // store as in Outlook, so the same item gets a different ID if the mailbox file lists
            // items in another order.
            EntryID = Session.Register(this);
        }

        public event ItemEvents_10_OpenEventHandler Open;
        /// <summary>
        /// Write is never raised in this stub, while Outlook raises it when an item is saved; no
        /// item here has a way to be saved.
        /// </summary>
        public event ItemEvents_10_WriteEventHandler Write;

        public OutlookFolder Folder { get; }
        public string EntryID { get; }
        public abstract string MessageClass { get; }
        public Application Application => Session.Application;
        internal OutlookNameSpace Session => Folder.Store.Session;

        /// <summary>A property by its name (table columns, [Name] filters) or by its schema key.</summary>
        internal virtual object Read(string key) => GetType().GetProperty(key)?.GetValue(this);

        /// <summary>Raises Open; false when a handler cancelled it.</summary>
        internal bool RaiseOpen()
        {
            var cancel = false;
            Open?.Invoke(ref cancel);
            return !cancel;
        }
    }

    public class OutlookContact : OutlookItem, ContactItem
    {
        // Named properties of the e-mail slots: 8084/8094/80A4 the address shown, 8085/8095/80A5 its entry ID.
        private const string EmailSet = "{00062004-0000-0000-C000-000000000046}/";
        private readonly Dictionary<string, string> _fields;

        internal OutlookContact(OutlookFolder folder, XElement e) : base(folder)
        {
            _fields = e.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
            var picture = (string)e.Element("Picture");
            Picture = picture == null ? null : Convert.FromBase64String(picture.Trim());
            var attachments = new OutlookAttachments();
            if (Picture != null) attachments.Items.Add(new OutlookAttachment("ContactPicture.jpg", Picture));
            Attachments = attachments;
            LastModificationTime = _fields.ContainsKey("LastModificationTime")
                ? DateTime.Parse(_fields["LastModificationTime"], CultureInfo.InvariantCulture) : DateTime.Now;
            var email = Enumerable.Range(1, 3).Select(Smtp).FirstOrDefault(s => s.Length > 0);
            if (email != null)
                AddressBookEntry = new OutlookAddressEntry(Session, FullName.Length > 0 ? FullName : email, email, OlAddressEntryUserType.olOutlookContactAddressEntry, this);
        }

        /// <summary>The contact's entry in the Outlook address book (contacts with an e-mail address).</summary>
        public OutlookAddressEntry AddressBookEntry { get; }
        public byte[] Picture { get; }
        public override string MessageClass => "IPM.Contact";
        public DateTime LastModificationTime { get; }

        public string FirstName => F("FirstName");
        public string MiddleName => F("MiddleName");
        public string LastName => F("LastName");
        public string FullName => _fields.ContainsKey("FullName") ? F("FullName") : Join(" ", FirstName, MiddleName, LastName);
        public string CompanyAndFullName => Join(" ", CompanyName, FullName);
        public string Title => F("Title");
        public string CompanyName => F("CompanyName");
        public string Department => F("Department");
        public string IMAddress => F("IMAddress");
        public string BusinessAddressStreet => F("BusinessAddressStreet");
        public string BusinessAddressCity => F("BusinessAddressCity");
        public string BusinessAddressCountry => F("BusinessAddressCountry");
        public string BusinessAddress => _fields.ContainsKey("BusinessAddress") ? F("BusinessAddress")
            : Join("\r\n", BusinessAddressStreet, BusinessAddressCity, BusinessAddressCountry);
        public string HomeAddress => F("HomeAddress");
        public string Email1Address => F("Email1Address");
        public string Email2Address => F("Email2Address");
        public string Email3Address => F("Email3Address");
        public string Email1AddressType => EmailType(1);
        public string Email2AddressType => EmailType(2);
        public string Email3AddressType => EmailType(3);
        public string AssistantTelephoneNumber => F("AssistantTelephoneNumber");
        public string BusinessTelephoneNumber => F("BusinessTelephoneNumber");
        public string Business2TelephoneNumber => F("Business2TelephoneNumber");
        public string BusinessFaxNumber => F("BusinessFaxNumber");
        public string CallbackTelephoneNumber => F("CallbackTelephoneNumber");
        public string CarTelephoneNumber => F("CarTelephoneNumber");
        public string CompanyMainTelephoneNumber => F("CompanyMainTelephoneNumber");
        public string HomeTelephoneNumber => F("HomeTelephoneNumber");
        public string Home2TelephoneNumber => F("Home2TelephoneNumber");
        public string HomeFaxNumber => F("HomeFaxNumber");
        public string ISDNNumber => F("ISDNNumber");
        public string MobileTelephoneNumber => F("MobileTelephoneNumber");
        public string OtherTelephoneNumber => F("OtherTelephoneNumber");
        public string OtherFaxNumber => F("OtherFaxNumber");
        public string PrimaryTelephoneNumber => F("PrimaryTelephoneNumber");
        public string RadioTelephoneNumber => F("RadioTelephoneNumber");
        public string TelexNumber => F("TelexNumber");
        public string TTYTDDTelephoneNumber => F("TTYTDDTelephoneNumber");
        public bool HasPicture => Picture != null;
        public Attachments Attachments { get; }
        public PropertyAccessor PropertyAccessor => new OutlookPropertyAccessor(Read);

        internal override object Read(string key)
        {
            var slot = key.Length == EmailSet.Length + 4 && key.StartsWith(EmailSet + "80", StringComparison.Ordinal)
                ? "89A".IndexOf(key[EmailSet.Length + 2]) + 1 : 0;
            if (slot == 0) return base.Read(key);
            if (key.EndsWith("4")) return Smtp(slot).Length > 0 ? Smtp(slot) : null;
            var user = EmailUser(slot);
            return key.EndsWith("5") && user != null ? Schema.HexToBytes(user.ID) : null;
        }

        /// <summary>Whether one of the contact's e-mail slots holds this SMTP address.</summary>
        internal bool HasEmail(string smtp) => Enumerable.Range(1, 3).Any(n => string.Equals(Smtp(n), smtp, StringComparison.OrdinalIgnoreCase));

        public override string ToString() => FullName.Length > 0 ? FullName : Email1Address.Length > 0 ? Email1Address : "(no name)";

        private string F(string name)
        {
            string value;
            return _fields.TryGetValue(name, out value) ? value : string.Empty;
        }

        private string EmailType(int n) => _fields.ContainsKey("Email" + n + "AddressType") ? F("Email" + n + "AddressType")
            : F("Email" + n + "Address").Length > 0 ? "SMTP" : string.Empty;

        /// <summary>The Exchange user behind an "EX" slot (its address is the user's Exchange address).</summary>
        private OutlookExchangeUser EmailUser(int n) => EmailType(n) == "EX" ? Session.FindUser(F("Email" + n + "Address")) : null;

        private string Smtp(int n) => EmailType(n) == "EX" ? EmailUser(n)?.PrimarySmtpAddress ?? string.Empty : F("Email" + n + "Address");

        private static string Join(string separator, params string[] parts) => string.Join(separator, parts.Where(p => p.Length > 0));
    }

    public class OutlookMail : OutlookItem, MailItem
    {
        /// <summary>A sender in the global address list is an Exchange sender, any other an SMTP one.</summary>
        internal OutlookMail(OutlookFolder folder, XElement e) : base(folder)
        {
            Subject = Xml.Str(e, "Subject");
            Body = e.Value.Trim();
            ReceivedTime = DateTime.Parse(Xml.Str(e, "ReceivedTime", "2024-01-01T00:00:00"), CultureInfo.InvariantCulture);
            Sent = Xml.Bool(e, "Sent", true);
            var from = Xml.Str(e, "SenderEmailAddress");
            var user = Session.FindUser(from);
            SenderName = user?.Name ?? Xml.Str(e, "SenderName", from);
            SenderEmailAddress = user?.Address ?? from;
            Sender = user ?? Session.SmtpEntry(from, SenderName);
        }

        public override string MessageClass => "IPM.Note";
        public string Subject { get; }
        public string Body { get; }
        public DateTime ReceivedTime { get; }
        public bool Sent { get; }
        public AddressEntry Sender { get; }
        public string SenderName { get; }
        public string SenderEmailAddress { get; }

        /// <summary>
        /// The address entry ID the sender's contact card stands for: the Exchange user for an Exchange
        /// sender; for an SMTP sender the address-book entry of a contact with that address, else the SMTP entry.
        /// </summary>
        public string ContactCardAddress
        {
            get
            {
                var entry = (OutlookAddressEntry)Sender;
                var contact = entry.AddressEntryUserType != OlAddressEntryUserType.olSmtpAddressEntry ? null
                    : Session.Contacts.FirstOrDefault(c => c.AddressBookEntry != null && c.HasEmail(entry.Address));
                return contact?.AddressBookEntry.ID ?? entry.ID;
            }
        }

        public override string ToString() => SenderName + ": " + Subject;
    }

    public class OutlookAttachment : Attachment
    {
        private readonly byte[] _content;
        internal OutlookAttachment(string name, byte[] content) { DisplayName = name; _content = content; }
        public string DisplayName { get; set; }
        public void SaveAsFile(string Path) => File.WriteAllBytes(Path, _content);
    }

    public class OutlookAttachments : OutlookList<OutlookAttachment>, Attachments { }
}
