/*
 * Wraps an Outlook inspector for post items by passing it to the InspectorWrapper base. It keeps a
 * typed post item slot and write and open handlers whose bodies only log entry and exit through
 * SmartInspect.
 */
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Wrapper
{
    [ComVisible(true)]
    internal class PostItemWrapper : InspectorWrapper
    {
        public PostItemWrapper(Outlook.Inspector inspector)
            : base(inspector)
        {
        }
        #region Private Properties

        private Outlook.PostItem Item { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shaped like Outlook's item Write event, where a true cancel stops the save; this body
        /// leaves cancel as passed.
        /// </summary>
        private void Item_Write(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "PostItemWrapper Item_Write");
            try
            {
            }
            finally
            {
                // Placed in finally so the log pairs entry and exit even if the body throws.
                SiAuto.Main.LeaveMethod(Level.Default, this, "PostItemWrapper Item_Write");
            }
        }

        private void Item_Open(ref bool cancel)
        {
            SiAuto.Main.EnterMethod(Level.Default, this, "PostItemWrapper Item_Open");
            try
            {
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Default, this, "PostItemWrapper Item_Open");
            }
        }
        #endregion
    }
}
