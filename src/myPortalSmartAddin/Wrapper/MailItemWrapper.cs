/*
 * Wraps an Outlook inspector for mail items by passing it to the InspectorWrapper base. It keeps a
 * typed mail item slot and write and open handlers whose bodies only log entry and exit through
 * SmartInspect.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Wrapper
{
    internal class MailItemWrapper : InspectorWrapper
    {
        #region Constructors

        public MailItemWrapper(Outlook.Inspector inspector)
            : base(inspector)
        {
        }
        #endregion

        #region Private Properties
        private Outlook.MailItem Item { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shaped like Outlook's item Write event, where a true cancel stops the save; the body
        /// leaves cancel untouched.
        /// </summary>
        private void Item_Write(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "MailItemWrapper Item_Write");
            try
            {
            }
            finally
            {
                // In finally so each EnterMethod gets its matching leave entry, even when the body
                // throws.
                SiAuto.Main.LeaveMethod(Level.Default, this, "MailItemWrapper Item_Write");
            }
        }

        private void Item_Open(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "MailItemWrapper Item_Open");
            try
            {
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Default, this, "MailItemWrapper Item_Open");
            }
        }

        #endregion
    }
}
