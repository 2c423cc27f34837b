/*
 * A contact inspector wrapper with no members of its own; it inherits everything from
 * ContactItemWrapper, including the cancelled resize.
 */
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace myPortalSmartAddin.Wrapper
{
    [ComVisible(true)]
    internal class X4UContactItemWrapper : ContactItemWrapper
    {
        #region Constructors
        public X4UContactItemWrapper(Outlook.Inspector inspector)
            : base(inspector)
        {
        }
        #endregion
    }
}
