using Gurock.SmartInspect;
using System;

namespace myPortalSmartAddin.Contacts
{
    /// <summary>
    ///     This class describes a contact.
    ///     Most of the information is based on CMX 8.0/9.0 contact definition for Outlook. Some more fields were added for new functionality for handling
    ///     of local collected Contacts.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only, so a contact keeps the Outlook entry
        /// it was built from.
        /// </summary>
        private string _outlookEntryId;

        /// <summary>
        ///     Constructs the Contact object from entryId provided
        /// </summary>
        /// <param name="entryId">Outlook ID of the contact</param>
        public Contact(string entryId)
        {
            // Enter and leave are paired in try/finally so the trace stays balanced even if the
            // body throws.
            SiAuto.Main.EnterMethod(Level.Debug, this, "Contact");
            try
            {
                // Stored as given; null or empty is not rejected here.
                _outlookEntryId = entryId;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Contact");
            }
        }

        /// <summary>
        ///     NOTE that the Outlook Entry ID is build on Windows so treat it accordingly!!!
        ///     http://msdn.microsoft.com/en-us/library/office/aa493045%28v=exchg.80%29.aspx
        /// </summary>
        public string OutlookEntryId
        {
            get { return _outlookEntryId; }
        }

        /// <summary>
        /// All fields are plain strings with no validation, so null and empty values pass through
        /// unchanged.
        /// </summary>
        public string ImAddress { get; set; }
        public string LastModificationTime { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }
        public string BusinessTelephone { get; set; }
        public string HomeTelephone { get; set; }
        public string MobileNumber { get; set; }

        /// <summary>
        ///     Document ID
        /// </summary>
        public string IdLdap { get; set; }

        public string City { get; set; }
        public string Department { get; set; }
        public string Street { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Title { get; set; }
        public string CommonName { get; set; }
        public string Displayname { get; set; }
        public string UserId { get; set; }
        public string Id { get; set; }
        public string Member { get; set; }

        /// <summary>
        ///     The XMPPID of the contact, can be empty
        /// </summary>
        public string Xmppid { get; set; }

        /// <summary>
        ///     The path to LDAP ID card, not used any more
        /// </summary>
        public string XLasSrc { get; set; }

        /// <summary>
        ///     Business card field
        /// </summary>
        public string XLasBook { get; set; }

        /// <summary>
        ///     Picure URL in base64 encoding
        /// </summary>
        public string XLasPicturl { get; set; }

        /// <summary>
        ///     Small picure URL in base64 encoding
        /// </summary>
        public string XLasPicturlS { get; set; }

        /// <summary>
        ///     Flags if contact is local or not
        /// </summary>
        public string XLasIslocal { get; set; }

        /// <summary>
        /// Presence state, text and return time are kept as raw strings; no parsing or range check
        /// happens here.
        /// </summary>
        public string XLasPresenceState { get; set; }
        public string XLasPresenceText { get; set; }
        public string XLasPresenceReturntime { get; set; }
        public string BusinessFaxNumber { get; set; }
        public string HomeFaxNumber { get; set; }
        public string OtherFaxNumber { get; set; }
    }
}
