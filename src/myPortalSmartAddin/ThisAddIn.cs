namespace myPortalSmartAddin
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using AutoUpdaterDotNET;
    using Gurock.SmartInspect;
    using Helpers;
    using Logging;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools;
    using Microsoft.Office.Tools.Outlook;
    using Microsoft.Win32;
    using myPortalSmartAddin.Properties;
    using myPortalSmartAddin.Ribbons;
    using myPortalSmartAddin.Ui;
    using Wrapper;
    using Clipboard = System.Windows.Forms.Clipboard;
    using Application = Microsoft.Office.Interop.Outlook.Application;
    using Exception = System.Exception;

    public partial class ThisAddIn
    {
        #region fields and properties

        private System.Collections.Generic.Dictionary<Guid, InspectorWrapper> _wrappedInspectors;
        private System.Collections.Generic.Dictionary<Guid, ExplorerWrapper> _wrappedExplorers;
        // kept so that the event sinks of NewInspector and NewExplorer stay alive
        private Inspectors _inspectors;
        private Explorers _explorers;
        private string _timeSpan;
        private int _syncIndex;

        // the ribbon may be asked for before Startup, so this follows the host item
        private Application _application
        {
            get { return Application; }
        }

        internal DataEntities.Data Data { get; private set; }

        internal Com.Session Session { get; private set; }

        internal Contacts.ContactSyncer ContactSyncer { get; private set; }

        internal ApplicationOptionsForm AppOptionsForm { get; set; }

        internal IRibbonUI MRibbon { get; set; }

        internal bool MigrateSettings { get; set; }

        #endregion


        private bool IsOutlook2010()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsOutlook2010");

            try
            {
                if (Application.Version.Split('.')[0] != "14")
                {
                    return false;
                }
                SiAuto.Main.LogMessage("Microsoft Outlook 2010 identified");
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsOutlook2010");
            }

        }

        private bool IsOutlook2013()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsOutlook2013");

            try
            {
                if (Application.Version.Split('.')[0] != "15")
                {
                    return false;
                }
                SiAuto.Main.LogMessage("Microsoft Outlook 2013 identified");
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsOutlook2013");
            }
        }

        private bool IsOutlook2016()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsOutlook2016");

            try
            {
                if (Application.Version.Split('.')[0] != "16")
                {
                    return false;
                }
                SiAuto.Main.LogMessage("Microsoft Outlook 2016 identified");
                return true;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsOutlook2016");
            }
        }

        private void NeverDisableOutlookAddin(double outlookversion)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "NeverDisableOutlookAddin");
            try
            {
                SiAuto.Main.LogMessage("adding addin to the resiliency list");

                var registryKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\" + outlookversion.ToString("N1", CultureInfo.InvariantCulture) + "\\Outlook\\Resiliency\\DoNotDisableAddinList", true);

                if (registryKey == null)
                {
                    SiAuto.Main.LogMessage("registryKey is null");
                    try
                    {
                        registryKey = Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Office\\" + outlookversion.ToString("N1", CultureInfo.InvariantCulture) + "\\Outlook\\Resiliency\\DoNotDisableAddinList");
                    }
                    catch (Exception ex)
                    {
                        SiAuto.Main.LogException(ex);
                    }
                }

                if (registryKey != null)
                {
                    registryKey.SetValue("Unify.myContactsAddin", 8, RegistryValueKind.DWord);
                    registryKey.Close();
                }

            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "NeverDisableOutlookAddin");
            }

        }

        private string GetSystemDetailsAndAddResilliency()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetSystemDetailsAndAddResilliency");

            try
            {
                string detailsString = string.Empty;

                string systemPlatform = "32 bit";

                if (Environment.Is64BitOperatingSystem)
                {
                    systemPlatform = "64 bit";
                }

                string outlookPlatform = "32 bit";

                if (Environment.Is64BitProcess)
                {
                    outlookPlatform = "64 bit";
                }

                if (IsOutlook2016())
                {
                    NeverDisableOutlookAddin(16);
                    detailsString = "MS Outlook 2016 (" + Application.Version + ") " + outlookPlatform + " - " + Environment.OSVersion + " Platform: " + systemPlatform;
                }

                if (IsOutlook2013())
                {
                    NeverDisableOutlookAddin(15.0);
                    detailsString = "MS Outlook 2013 (" + Application.Version + ") " + outlookPlatform + " - " + Environment.OSVersion + " Platform: " + systemPlatform;
                }

                if (IsOutlook2010())
                {
                    detailsString = "MS Outlook 2010 (" + Application.Version + ") " + outlookPlatform + " - " + Environment.OSVersion + " Platform: " + systemPlatform;
                }

                String operatingSystemAccountName = Environment.UserName;

                if (!string.IsNullOrEmpty(operatingSystemAccountName))
                {
                    detailsString = detailsString + " user: " + operatingSystemAccountName;
                }

                String machineName = Environment.MachineName;

                if (!string.IsNullOrEmpty(machineName))
                {
                    detailsString = detailsString + " computer name: " + machineName;
                }

                return detailsString;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetSystemDetailsAndAddResilliency");
            }
        }

        private static void EnumerateOutlookAccountsDisplayList()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "EnumerateOutlookAccountsDisplayList");

            NameSpace outlookNameSpace = null;
            Accounts outlookAccounts = null;
            string accountList = string.Empty;

            try
            {
                outlookNameSpace = Globals.ThisAddIn.Application.Session;

                if (outlookNameSpace != null) SiAuto.Main.LogMessage("ExchangeConnectionMode:{0}", outlookNameSpace.ExchangeConnectionMode);

                if (outlookNameSpace != null)
                {
                    outlookAccounts = outlookNameSpace.Accounts;
                }

                if (outlookAccounts != null)
                {
                    for (int accountCounter = 1; accountCounter <= outlookAccounts.Count; accountCounter++)
                    {

                        var account = outlookAccounts[accountCounter];

                        accountList = accountList + string.Format("{0} UserName:{1} - DeliveryStore:{2} AccountType:{3} CurrentUser:{4} - SmtpAddress:{5}" + Environment.NewLine,
                        Environment.NewLine,
                        account.UserName,
                        account.DeliveryStore,
                        account.AccountType,
                        account.CurrentUser,
                        account.SmtpAddress);

                        Marshal.ReleaseComObject(account);
                    }
                }

                SiAuto.Main.LogMessage("accountList : {0}", accountList);
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                if (outlookAccounts != null) Marshal.ReleaseComObject(outlookAccounts);
                if (outlookNameSpace != null) Marshal.ReleaseComObject(outlookNameSpace);

                SiAuto.Main.LeaveMethod(Level.Debug, "EnumerateOutlookAccountsDisplayList");
            }
        }

        public static bool IsOnlineMode()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "IsOnlineMode");
            bool returnValue = false;

            NameSpace outlookNameSpace = null;

            try
            {
                outlookNameSpace = Globals.ThisAddIn.Application.Session;
                if (outlookNameSpace != null)
                {
                    SiAuto.Main.LogMessage("ExchangeConnectionMode: {0}", outlookNameSpace.ExchangeConnectionMode);

                    if (outlookNameSpace.ExchangeConnectionMode == OlExchangeConnectionMode.olOnline)
                    {
                        SiAuto.Main.LogMessage("The account is connected to an Exchange server and is in the classic online mode.");
                        returnValue = true;
                    }
                }

            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
                return returnValue;
            }
            finally
            {
                if (outlookNameSpace != null) Marshal.ReleaseComObject(outlookNameSpace);
                SiAuto.Main.LeaveMethod(Level.Debug, "IsOnlineMode");

            }

            return returnValue;
        }

        private static void EnumerateOutlookStoresDisplayList()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "EnumerateOutlookStoresDisplayList");

            NameSpace outlookNameSpace = null;
            Stores outlookStores = null;
            string storeslist = string.Empty;

            try
            {
                outlookNameSpace = Globals.ThisAddIn.Application.Session;
                outlookStores = outlookNameSpace.Stores;

                for (int storeCounter = 1; storeCounter <= outlookStores.Count; storeCounter++)
                {
                    Store store = outlookStores[storeCounter];

                    storeslist = storeslist + string.Format("{0}DisplayName:{1} ExchangeStoreType:{2} FilePath:{3} IsCachedExchange:{4} IsInstantSearchEnabled:{5} IsOpen:{6} IsDataFileStore:{7}{8}",
                                                            Environment.NewLine,
                                                            store.DisplayName,
                                                            store.ExchangeStoreType,
                                                            store.FilePath,
                                                            store.IsCachedExchange,
                                                            store.IsInstantSearchEnabled,
                                                            store.IsOpen,
                                                            store.IsDataFileStore ? (store.IsCachedExchange ? ".ost" : ".pst") : string.Empty,
                                                            Environment.NewLine);
                    Marshal.ReleaseComObject(store);
                }

                SiAuto.Main.LogMessage("storeList : {0}", storeslist);
            }
            finally
            {
                if (outlookStores != null) Marshal.ReleaseComObject(outlookStores);
                if (outlookNameSpace != null) Marshal.ReleaseComObject(outlookNameSpace);
                SiAuto.Main.LeaveMethod(Level.Debug, "EnumerateOutlookStoresDisplayList");
            }
        }

        internal void CheckForUpdates()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "checkForUpdates");

            try
            {
                AutoUpdater.VstoCompanyName = AssemblyDetails.CompanyName;
                AutoUpdater.VstoProductName = AssemblyDetails.ProductName;
                AutoUpdater.VstoProductTitle = AssemblyDetails.ProductTitle;
                AutoUpdater.VstoFileVersion = AssemblyDetails.FileVersion;
                AutoUpdater.VstoProductVersion = AssemblyDetails.FileVersion;
                AutoUpdater.OutlookUiCulture = GetUiCulture(GetHostItem<Application>(typeof(Application), "Application"));

                string url = string.Empty;

                if (!string.IsNullOrEmpty(Data.ServerIp))
                {
                    url = string.Format("https://{0}:443/management/downloads/{1}", Data.ServerIp, "myContactsforOutlook.xml");
                }

                AutoUpdater.Start(url);
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "checkForUpdates");
            }
        }

        private static void SetUiCulture(Application app)
        {
            int uiLanguageId = app.LanguageSettings[MsoAppLanguageID.msoLanguageIDUI];
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(uiLanguageId);
        }

        private int GetUiCulture(Application app)
        {
            return app.LanguageSettings[MsoAppLanguageID.msoLanguageIDUI];
        }

        internal int GetUiCultureNoDependencies()
        {
            return GetUiCulture(GetHostItem<Application>(typeof(Application), "Application"));
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            SetUiCulture(GetHostItem<Application>(typeof(Application), "Application"));

            return new RibbonXAddin(_application);
        }

        private void onConfigurationFoundHandler(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "onConfigurationFoundHandler");

            try
            {
                if (Data.IsLoginEnabled)
                {
                    SiAuto.Main.LogMessage("Client is logged off will attempt to Login and check for Updates");
                    Session.Login();
                    CheckForUpdates();
                    return;
                }

                if (Data.TryLogin && Data.LoggedIn)
                {
                    SiAuto.Main.LogMessage("TryLogin is set to true and client is already logged in");

                    if (Globals.ThisAddIn.ContactSyncer.SyncInProgress)
                    {

                        SiAuto.Main.LogMessage("Inform user that there is currently a sync in progress");

                        Globals.ThisAddIn.AppOptionsForm.ShowForm();

                        DialogResult userAnswer = MessageBoxEx.Show(Globals.ThisAddIn.AppOptionsForm.UcServer2UserControl,
                        Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "SyncAbortCredentialsMessage"),
                        AssemblyDetails.ProductName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation);

                        if (userAnswer.Equals(DialogResult.Yes))
                        {
                            SiAuto.Main.LogMessage("User choose to abort the syncing operation");

                            Globals.ThisAddIn.ContactSyncer.ContactImport_Cancel_Operation();
                            Globals.ThisAddIn.Data.SaveOnSyncCredentials();

                            if (Globals.ThisAddIn.ContactSyncer.ContactReaderIsBusy)
                            {
                                Globals.ThisAddIn.ContactSyncer.contactReaderReallyCancelled += ContactSyncer_contactReaderReallyCancelled;
                            }
                            else if (Globals.ThisAddIn.ContactSyncer.WsiSyncerIsBusy)
                            {
                                Globals.ThisAddIn.ContactSyncer.contactToWsiSyncerReallyCancelled += ContactSyncer_contactToWsiSyncerReallyCancelled;
                            }

                            return;
                        }

                        if (userAnswer.Equals(DialogResult.No))
                        {
                            SiAuto.Main.LogMessage("User choose to NOT abort the syncing operation");
                            Globals.ThisAddIn.AppOptionsForm.CancelButtonActions();
                            Globals.ThisAddIn.Data.TryLogin = false;
                            return;
                        }

                    }

                    SiAuto.Main.LogMessage("Will try to stop eventing with EventStop and then Logout and Login again");
                    Thread.Sleep(500);
                    Session.EventStop(Globals.ThisAddIn.Data.PreviousUserName);
                    Thread.Sleep(500);
                    Session.Logout();
                    Thread.Sleep(500);
                    Session.Login();
                    return;
                }

                if (Data.TryLogin && !Data.LoggedIn)
                {
                    SiAuto.Main.LogMessage("TryLogin is set to true and client is logged off. Will try Login");
                    Session.Login();
                    return;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "onConfigurationFoundHandler");
            }
        }

        private void ContactSyncer_contactToWsiSyncerReallyCancelled(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContactSyncer_contactToWsiSyncerReallyCancelled");

            try
            {
                Globals.ThisAddIn.ContactSyncer.contactToWsiSyncerReallyCancelled -= ContactSyncer_contactToWsiSyncerReallyCancelled;
                SiAuto.Main.LogMessage("WSI Syncer was really cancelled");
                Thread.Sleep(500);
                Session.EventStop(Globals.ThisAddIn.ContactSyncer.CachedUsername);
                Thread.Sleep(500);
                Session.Logout();
                Thread.Sleep(500);
                Session.Login();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContactSyncer_contactToWsiSyncerReallyCancelled");
            }
        }

        private void ContactSyncer_contactReaderReallyCancelled(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContactSyncer_contactReaderReallyCancelled");

            try
            {
                Globals.ThisAddIn.ContactSyncer.contactReaderReallyCancelled -= ContactSyncer_contactReaderReallyCancelled;
                SiAuto.Main.LogMessage("contact Reader was really cancelled");
                Thread.Sleep(500);
                Session.EventStop(Globals.ThisAddIn.ContactSyncer.CachedUsername);
                Thread.Sleep(500);
                Session.Logout();
                Thread.Sleep(500);
                Session.Login();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContactSyncer_contactReaderReallyCancelled");
            }
        }

        private void onConfigurationMissingHandler(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "onConfigurationMissingHandler");

            try
            {
                if (Globals.ThisAddIn.AppOptionsForm == null)
                {
                    Globals.ThisAddIn.AppOptionsForm = new ApplicationOptionsForm();
                }

                AppOptionsForm.Show();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "onConfigurationMissingHandler");
            }
        }

        public void InvalidateRibbon()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "invalidateRibbon");
            try
            {
                if (MRibbon != null)
                {
                    MRibbon.Invalidate();
                    return;
                }

                SiAuto.Main.LogMessage("Ribbon is null. Can't Invalidate it");

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "invalidateRibbon");
            }
        }

        public void InvalidateRibbonControl(string controlid)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "InvalidateRibbonControl");
            try
            {
                if (MRibbon != null)
                {
                    MRibbon.InvalidateControl(controlid);
                    return;
                }

                SiAuto.Main.LogMessage("Ribbon is null. Can't Invalidate it");

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InvalidateRibbonControl");
            }
        }

        private void WrapInspector(Microsoft.Office.Interop.Outlook.Inspector inspector)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "WrapInspector");

            try
            {
                if (MRibbon != null)
                {
                    MRibbon.Invalidate();
                }

                InspectorWrapper wrapper = InspectorWrapper.GetWrapperFor(inspector);
                if (wrapper != null)
                {
                    wrapper.Closed += inspector_wrapper_Closed;
                    _wrappedInspectors[wrapper.Id] = wrapper;
                    wrapper.InvalidateControl += inspector_wrapper_InvalidateControl;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "WrapInspector");
            }
        }

        private void inspector_wrapper_InvalidateControl(object sender, myPortalSmartAddin.Wrapper.InvalidateEventArgs e)
        {
            if (MRibbon != null)
            {
                MRibbon.InvalidateControl(e.ControlId);
            }
        }

        private void WrapExplorer(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "WrapExplorer");

            try
            {
                if (MRibbon != null)
                {
                    MRibbon.Invalidate();
                }

                ExplorerWrapper wrapper = new ExplorerWrapper(explorer);
                wrapper.Closed += explorer_wrapper_Closed;
                _wrappedExplorers[wrapper.Id] = wrapper;
                wrapper.InvalidateControl += explorer_wrapper_InvalidateControl;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "WrapExplorer");
            }
        }

        private void explorer_wrapper_InvalidateControl(object sender, myPortalSmartAddin.Wrapper.InvalidateEventArgs e)
        {
            if (MRibbon != null)
            {
                MRibbon.InvalidateControl(e.ControlId);
            }
        }

        private void inspector_wrapper_Closed(Guid id)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "inspector_wrapper_Closed");

            try
            {
                SiAuto.Main.LogString("inspector Wrapper Guid to remove", id.ToString());
                _wrappedInspectors.Remove(id);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "inspector_wrapper_Closed");
            }

        }

        private void explorer_wrapper_Closed(Guid id)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "explorer_wrapper_Closed");

            try
            {
                SiAuto.Main.LogString("explorer Wrapper Guid to remove", id.ToString());
                _wrappedExplorers.Remove(id);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "explorer_wrapper_Closed");
            }
        }

        internal void StartCheckingContacts(bool isScheduled = false)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "StartCheckingContacts");
            try
            {
                SiAuto.Main.LogMessage("StartCheckingContacts : {0}", isScheduled);
                ContactSyncer.StartCheckingContacts(isScheduled);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "StartCheckingContacts");
            }
        }

        private bool IsLogSettingEnabled()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsLogSettingEnabled");

            try
            {
                return Properties.Settings.Default.EnableLogging;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsLogSettingEnabled");
            }
        }

        private string GetLogLevelSetting()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetLogLevelSetting");

            try
            {
                return Properties.Settings.Default.LogLevel;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetLogLevelSetting");
            }
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ThisAddIn_Startup");
            try
            {
                Data = DataEntities.Data.GetData();
                _wrappedInspectors = new System.Collections.Generic.Dictionary<Guid, InspectorWrapper>();
                _wrappedExplorers = new System.Collections.Generic.Dictionary<Guid, ExplorerWrapper>();

                // the options form subscribes to both in its constructor
                Session = new Com.Session();
                ContactSyncer = new Contacts.ContactSyncer();

                Data.OnConfigurationFound += onConfigurationFoundHandler;
                Data.OnConfigurationMissing += onConfigurationMissingHandler;

                _explorers = Application.Explorers;
                foreach (Explorer explorer in _explorers)
                {
                    WrapExplorer(explorer);
                }
                _explorers.NewExplorer += WrapExplorer;

                _inspectors = Application.Inspectors;
                foreach (Inspector inspector in _inspectors)
                {
                    WrapInspector(inspector);
                }
                _inspectors.NewInspector += WrapInspector;

                // Startup runs on the UI thread; the preferences page arms the sync schedule
                if (AppOptionsForm == null)
                {
                    AppOptionsForm = new ApplicationOptionsForm();
                }

                EnumerateOutlookAccountsDisplayList();
                EnumerateOutlookStoresDisplayList();

                Data.CheckConfiguration();
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ThisAddIn_Startup");
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ThisAddIn_Shutdown");
            try
            {
                if (Data.LoggedIn)
                {
                    Session.EventStop(Data.PreviousUserName);
                    Session.Logout();
                }

                ContactSyncer.Dispose();
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ThisAddIn_Shutdown");
            }
        }

        private void InternalStartup()
        {
            SmartInspectLogger.InitWithLogFile(IsLogSettingEnabled(), SmartInspectLogger.MapInvariantStringToGurockLogLevel(GetLogLevelSetting()));

            SiAuto.Main.EnterThread(Level.Message, "VSTO.myPortalSmartAddin.MainThread");
            SiAuto.Main.EnterProcess(Level.Message, "VSTO.myPortalSmartAddin");
            SiAuto.Main.EnterMethod(Level.Debug, this, "InternalStartup");
            try
            {
                SmartInspectLogger.LogSystemDetails();
                SiAuto.Main.LogMessage("System Details:{0}", GetSystemDetailsAndAddResilliency());
                MigrateSettingsAction();

                Startup += ThisAddIn_Startup;
                Shutdown += ThisAddIn_Shutdown;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InternalStartup");
            }
        }

        private void GetTimeSpanSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "getTimeSpanSettings");
            try
            {
                _timeSpan = Properties.Settings.Default.TimeSpan;
                SiAuto.Main.LogString(Level.Message, "TimeSpan", _timeSpan);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "getTimeSpanSettings");
            }
        }

        private void SetTimeSpanSettings(string value)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "setTimeSpanSettings");
            try
            {
                _timeSpan = value;
                Settings.Default.TimeSpan = _timeSpan;
                Settings.Default.Save();
            }
            finally
            {
                SiAuto.Main.LogString(Level.Message, "setTimeSpanSettings(value)", value);
                SiAuto.Main.LeaveMethod(Level.Debug, "setTimeSpanSettings");
            }
        }

        private void GetSyncIndexSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "getSyncIndexSettings");
            try
            {
                _syncIndex = Settings.Default.SyncIndex;
                SiAuto.Main.LogInt("SyncIndex", _syncIndex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "getSyncIndexSettings");
            }
        }

        private void SetSyncIndexSettings(int value)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "setSyncIndexSettings");
            try
            {
                _syncIndex = value;
                Settings.Default.SyncIndex = _syncIndex;
                Settings.Default.Save();
            }
            finally
            {
                SiAuto.Main.LogInt("setSyncIndexSettings(value)", value);
                SiAuto.Main.LeaveMethod(Level.Debug, "setSyncIndexSettings");
            }
        }
        private void GetMigrateSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "GetMigrateSettings");
            try
            {
                MigrateSettings = Settings.Default.MigrateSettings;
                SiAuto.Main.LogBool("MigrateSettings", MigrateSettings);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "GetMigrateSettings");
            }
        }

        internal void SetMigrateSettings(bool value)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "SetMigrateSettings");
            try
            {
                MigrateSettings = value;
                Settings.Default.MigrateSettings = MigrateSettings;
                Settings.Default.Save();
            }
            finally
            {
                SiAuto.Main.LogBool("MigrateSettings", value);
                SiAuto.Main.LeaveMethod(Level.Debug, "SetMigrateSettings");
            }
        }

        private void MigrateSettingsAction()
        {
            GetMigrateSettings();

            if (MigrateSettings)
            {

                try
                {

                    GetSyncIndexSettings();
                    GetTimeSpanSettings();

                    if (_syncIndex == 0)
                    {
                        SetSyncIndexSettings(6);
                    }

                    if (_timeSpan.Equals("Minutes"))
                    {
                        SetTimeSpanSettings("Days");
                    }

                    SiAuto.Main.LogMessage("Migrate completed succesfully");
                }
                catch (Exception e)
                {
                    SiAuto.Main.LogException(e);
                }
            }

        }

        #region VSTO Designer generated code

        /// <summary>
        /// Defines the ThisAddIn class.
        /// </summary>
        /// <param name="factory">The <see cref="Microsoft.Office.Tools.Outlook.Factory" /> object reference containing the controls factory.</param>
        /// <param name="serviceProvider">The current service provider.</param>
        /// <remarks>
        /// Do not rename this constructor.
        /// </remarks>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Outlook.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            missing = Type.Missing;
            Globals.Factory = factory;
        }

        /// <summary>
        /// Initializes the internal data cache.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        /// <summary>
        /// Initializes the data bindings for this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        /// <summary>
        /// Initializes the Application property with the Microsoft Outlook
        /// host item.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Outlook.Application>(typeof(Microsoft.Office.Interop.Outlook.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        /// <summary>
        /// Finalizes the initialization for the Microsoft Outlook host item.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        /// <summary>
        /// Initializes the internal data cache.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeData()
        {
        }

        /// <summary>
        /// Releases the cached data resources used by this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void BindToData()
        {
        }

        /// <summary>
        /// Starts caching for the specified data bindings(s).
        /// </summary>
        /// <param name="MemberName">The name of the property, field, or type that corresponds to the cached data.</param>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        /// <summary>
        /// Stops caching for the specified data bindings(s).
        /// </summary>
        /// <param name="MemberName">The name of the property, field, or type that corresponds to the cached data.</param>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        /// <summary>
        /// Determines whether or not the specified data bindings(s) are cached.
        /// </summary>
        /// <param name="MemberName">The name of the property, field, or type that corresponds to the cached data.</param>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        /// <summary>
        /// Determines whether or not the specified data bindings(s) need to be filled.
        /// </summary>
        /// <param name="MemberName">The name of the property, field, or type that corresponds to the cached data.</param>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        /// <summary>
        /// Begins the initialization of the controls collection for this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        /// <summary>
        /// Completes the initialization of the controls collection for this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        /// <summary>
        /// Instantiates the controls for this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        /// <summary>
        /// Instantiates the components for this add-in.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        private void InitializeComponents()
        {
        }

        /// <summary>
        /// Performs additional clean-up tasks before the add-in is shut down.
        /// </summary>
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "12.0.0.0")]
        protected override void OnShutdown()
        {
            this.CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion

    }
}
