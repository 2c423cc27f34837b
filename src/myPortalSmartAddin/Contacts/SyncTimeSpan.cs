/*
 * Units for the sync interval, with Never as zero, the enum's default value.
 */
namespace myPortalSmartAddin.Contacts
{
    public enum SyncTimeSpan
    {
        Never = 0,
        Minutes = 1,
        Hours = 2,
        Days = 3
    }
}
