using System;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    ///     Used when DB changes, meaning new ADD or DELETE of items in Pane2 (SortedContacts)
    /// </summary>
    public class DirtyEventArgs : EventArgs
    {
        /// <summary>
        /// Carries whether the contact set now holds unsaved adds or deletes.
        /// </summary>
        public DirtyEventArgs(bool dirtyState)
        {
            IsDirty = dirtyState;
        }

        public bool IsDirty { get; private set; }
    }
}
