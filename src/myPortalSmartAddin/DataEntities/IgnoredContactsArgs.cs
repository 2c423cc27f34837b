using myPortalSmartAddin.Contacts;
using System;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    ///     Used when some contacts were ignored (filtered).
    ///     Contacts that do not have any phone numbers or email are ignored andor contacts that are already in the myPortalSmartContacts folder.
    /// </summary>
    public class IgnoredContactsArgs : EventArgs
    {
        /// <summary>
        /// The count is passed separately and is not checked against the number of entries in the
        /// list.
        /// </summary>
        public IgnoredContactsArgs(int value, TupleList<Contact, IgnoredContactReason, string> ignoredContactsList)
        {
            NumOfIgnored = value;
            IgnoreContactsList = ignoredContactsList;
        }

        public int NumOfIgnored { get; private set; }

        /// <summary>
        /// Each entry pairs an ignored contact with its reason and an extra string.
        /// </summary>
        public TupleList<Contact, IgnoredContactReason, string> IgnoreContactsList { get; private set; }
    }
}
