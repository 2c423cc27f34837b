using System.Reflection;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// Reads the members shared by every Outlook item late-bound, whatever the item's type.
    /// </summary>
    internal class OutlookItem
    {
        private readonly object _item;

        public OutlookItem(object item)
        {
            _item = item;
        }

        public string MessageClass
        {
            get { return (string)_item.GetType().InvokeMember("MessageClass", BindingFlags.GetProperty, null, _item, null); }
        }
    }
}
