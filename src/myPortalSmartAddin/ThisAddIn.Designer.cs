namespace myPortalSmartAddin
{
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    
    
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    [StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        private object missing;

        internal Microsoft.Office.Interop.Outlook.Application Application;
    }

    /// <summary>
    /// The add-in and the runtime's factory, set by the ThisAddIn constructor and Initialize.
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Outlook.Factory Factory { get; set; }
    }
}
