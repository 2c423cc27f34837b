using Outlook = Microsoft.Office.Interop.Outlook;
using System;

namespace myPortalSmartAddin.Wrapper
{
    /// <summary>
    /// Base of the item window wrappers. GetWrapperFor picks the subclass by the window's current
    /// item; the window's events reach the virtual hooks, and closing the window raises Closed.
    /// </summary>
    internal abstract class InspectorWrapper
    {
        // Event Signatures
        public event InspectorWrapperClosedEventHandler Closed;
        public event EventHandler<InvalidateEventArgs> InvalidateControl;

        // Public Properties
        public Guid Id { get; private set; }

        // Protected Properties
        protected Outlook.Inspector Inspector { get; private set; }

        protected InspectorWrapper(Outlook.Inspector inspector)
        {
            Id = Guid.NewGuid();
            Inspector = inspector;
            var events = (Outlook.InspectorEvents_10_Event)Inspector;
            events.BeforeSize += BeforeSize;
            events.Close += Inspector_Close;
        }

        /// <summary>
        /// The wrapper for the inspector's item, or null for an item type that has none.
        /// </summary>
        public static InspectorWrapper GetWrapperFor(Outlook.Inspector inspector)
        {
            object item = inspector.CurrentItem;
            if (item is Outlook.ContactItem)
                return new ContactItemWrapper(inspector);
            if (item is Outlook.MailItem)
                return new MailItemWrapper(inspector);
            if (item is Outlook.AppointmentItem)
                return new AppointmentItemWrapper(inspector);
            if (item is Outlook.JournalItem)
                return new JournalItemWrapper(inspector);
            if (item is Outlook.PostItem)
                return new PostItemWrapper(inspector);
            return null;
        }

        /// <summary>
        /// Setting cancel to true stops the resize.
        /// </summary>
        protected virtual void BeforeSize(ref bool cancel)
        { }

        private void Inspector_Close()
        {
            var events = (Outlook.InspectorEvents_10_Event)Inspector;
            events.BeforeSize -= BeforeSize;
            events.Close -= Inspector_Close;
            Inspector = null;
            if (Closed != null)
            {
                Closed(Id);
            }
        }
    }
}
