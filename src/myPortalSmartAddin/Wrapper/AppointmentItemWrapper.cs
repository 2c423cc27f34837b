/*
 * Wraps an Outlook inspector for appointment items by passing it to the InspectorWrapper base. It
 * keeps a typed appointment slot and open and write handlers whose bodies only log entry and exit
 * through SmartInspect.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Wrapper
{
    internal class AppointmentItemWrapper : InspectorWrapper
    {
        #region Private Properties

        /// <summary>
        /// Typed appointment reference; being private, only this class can read or assign it.
        /// </summary>
        private Outlook.AppointmentItem Item { get; set; }

        #endregion

        #region Constructors
        public AppointmentItemWrapper(Outlook.Inspector inspector)
            : base(inspector)
        {
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Shaped like Outlook's item Open event, where setting cancel to true stops the open; this
        /// body leaves cancel as passed.
        /// </summary>
        private void Item_Open(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "AppointmentItemWrapper Item_Open");
            try
            {
            }
            finally
            {
                // Sitting in finally pairs every EnterMethod with a LeaveMethod, so the log's
                // method nesting stays balanced even if the body throws.
                SiAuto.Main.LeaveMethod(Level.Default, this, "AppointmentItemWrapper Item_Open");
            }
        }

        private void Item_Write(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "AppointmentItemWrapper Item_Write");
            try
            {
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Default, this, "AppointmentItemWrapper Item_Write");
            }
        }
        #endregion
    }
}
