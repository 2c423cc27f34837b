/*
 * Wraps an Outlook inspector for contact items and answers the base BeforeSize hook by cancelling,
 * so the window keeps its size. X4UContactItemWrapper derives from it.
 */
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace myPortalSmartAddin.Wrapper
{
    /// <summary>
    /// ComVisible(true) exposes this type's public members to COM clients.
    /// </summary>
    [ComVisible(true)]
    internal class ContactItemWrapper : InspectorWrapper
    {
        public ContactItemWrapper(Outlook.Inspector inspector)
            : base(inspector)
        {
        }

        #region Private Fields

        private Outlook.ContactItem Item { get; set; }

        #endregion

        #region Private Methods

        private void Item_Write(ref bool cancel)
        { }

        private void Item_Open(ref bool cancel)
        { }

        protected override void BeforeSize(ref bool cancel)
        {
            // A true cancel tells Outlook to drop the pending resize.
            cancel = true;
        } 
        #endregion
    }
}
