namespace myPortalSmartAddin
{
    using Microsoft.VisualStudio.Tools.Applications.Runtime;
    
    
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
    [StartupObjectAttribute(0)]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
    }
}
