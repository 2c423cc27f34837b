/*
 * Lists why a contact is ignored: it has no telephone number or no full name.
 */
namespace myPortalSmartAddin.Contacts
{
    public enum IgnoredContactReason
    {
        NoTelephoneNumber, NoFullName
    }
}
