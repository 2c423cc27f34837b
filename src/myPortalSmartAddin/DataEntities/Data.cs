/*
 * Holds the add-in's connection, login, sync and logging settings in one shared object. The object
 * mirrors the user's Settings.Default values and reports changes to bound views through
 * PropertyChanged. GetData creates the single instance on first use, and its constructor copies
 * the stored values into fields, decrypting the password with Windows DPAPI. Property setters
 * store a value and raise PropertyChanged; some also update the logger or derive the server port.
 * SaveDataToSettings, SaveSyncDataToSettings and SaveOnSyncCredentials write values back and
 * persist them, while ReloadSettings reads them in again. CheckConfiguration and
 * SaveDataToSettings raise the configuration events depending on whether username, password and
 * server address are all set.
 */
using Gurock.SmartInspect;
using myPortalSmartAddin.Com;
using myPortalSmartAddin.Helpers;
using myPortalSmartAddin.Logging;
using myPortalSmartAddin.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace myPortalSmartAddin.DataEntities
{
    /// <summary>
    /// The constructor is private, so GetData is the only way code outside this class can obtain an
    /// instance, and every caller that goes through it shares the same object.
    /// </summary>
    class Data : INotifyPropertyChanged
    {

        #region EventHandling

        //A bridge between the Classic and VSTO-Dll
        //This Event fires when no configuration is found.
        //With this Event MissingConfiguration can be started when 
        //the First available Herobutton is pressed without Data.
        //The Return Data is always NULL.  
        public delegate void OnConfigurationMissingEvent(object sender, EventArgs e);
        /// <summary>
        /// Raised only by CheckConfiguration, and only when the username, the password or the
        /// server address is null or empty.
        /// </summary>
        public event OnConfigurationMissingEvent OnConfigurationMissing;

        //A bridge to the Classc Dll
        //When the Configuration is OK this Event fires.
        //With this Event the Classic Dll is starting Subclassing.
        //The Return Data is always NULL.
        public delegate void OnConfigurationFoundEvent(object sender, EventArgs e);
        /// <summary>
        /// Raised by CheckConfiguration and by SaveDataToSettings whenever the username, password
        /// and server address are all non-empty. It is skipped when nothing is subscribed.
        /// </summary>
        public event OnConfigurationFoundEvent OnConfigurationFound;

        #endregion

        #region private and public fields
        // backdoor to ribbon buttons, somehow static cannot guarantee shared fields   
        private static Data _instance;
        /// <summary>
        /// Backing fields for the public properties. The constructor fills most of them directly,
        /// so no PropertyChanged event fires while the object is first built.
        /// </summary>
        private string _serverIp;
        private ushort _serverPort;
        private string _protocol;
        private string _userName;
        private string _password;
        /// <summary>
        /// Only reached through NewPassword; nothing in this class reads it from Settings or writes
        /// it back.
        /// </summary>
        private string _newPassword;
        private string _sessionId;
        /// <summary>
        /// Credentials held back by SaveDataToSettings(false) until SaveOnSyncCredentials writes
        /// them to Settings. They start as null and are reset to empty strings after each write.
        /// </summary>
        private string _userNameOnSync;
        private string _passwordOnSync;
        private string _serverIpOnSync;
        /// <summary>
        /// LoggedIn and TryLogin together drive IsLoginEnabled and IsLogoutEnabled.
        /// </summary>
        private bool _loggedIn;
        private bool _tryLogin;
        private string _cType;
        /// <summary>
        /// FavGroupName is not loaded from or saved to Settings here, so it lasts only as long as
        /// this instance.
        /// </summary>
        private string _favGroupName;
        private string _url;
        /// <summary>
        /// Fixed to "pdir" in the constructor; ReadDataFromSettings does not touch it.
        /// </summary>
        private string _bookType;
        private string _syncAtDate;
        private string _timeSpan;
        private int _syncIndex;
        private int _syncInterval;
        private bool _ignoreContactsWithoutPhoneNumber;
        private bool _importProfilePictures;
        private bool _enableLogging;
        private string _logLevel;
        private PresenceStatus _presenceStatus;
        private string _devOptions;


        #endregion

        #region constructors in this case ctor with args to bind changed events
        private Data()
        {
            // Entry and exit are logged through the SmartInspect main session; the finally block
            // makes sure the leave entry is written even if reading a setting throws.
            SiAuto.Main.EnterMethod(Level.Debug, this, "Data");

            try
            {
                _userName                           = Settings.Default.Username;
                // The stored password may be DPAPI cipher text or older plain text;
                // UnprotectPassword returns plain text in both cases.
                _password                           = UnprotectPassword(Settings.Default.Password);
                _cType                              = Settings.Default.CType;
                _serverIp                           = Settings.Default.ServerIp;
                // The stored port is taken as it is here, unlike ReadDataFromSettings, where the
                // Protocol setter then derives the port again.
                _serverPort                         = Settings.Default.ServerPort;
                _protocol                           = Settings.Default.Protocol;
                _sessionId                          = Settings.Default.SessionId;
                _ignoreContactsWithoutPhoneNumber   = Settings.Default.IgnoreContactsWithoutPhoneNumber;
                _importProfilePictures              = Settings.Default.ImportProfilePictures;
                _bookType                           = "pdir";
                _syncAtDate                         = Settings.Default.SyncAtDate;
                _timeSpan                           = Settings.Default.TimeSpan;
                _syncIndex                          = Settings.Default.SyncIndex;
                _syncInterval                       = Settings.Default.SyncInterval;
                // Only the field is set, so the SmartInspect logger level and enabled flag are not
                // updated from these stored values at construction.
                _logLevel                           = Settings.Default.LogLevel;
                _enableLogging                      = Settings.Default.EnableLogging;
                // Both lists start empty and are filled only through AddMessage and AddCall.
                ListMessages                        = new ThreadedBindingList<Message>();
                ListCalls                           = new ThreadedBindingList<Call>();
                _devOptions                         = Settings.Default.DevOptions;

                _loggedIn = false;

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Data");
            }

        }

        public static Data GetData()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "GetData");

            try
            {

                // avoid null error
                if (_instance != null)
                    return _instance;

                SiAuto.Main.LogMessage("Data instance is null, create one");
                // There is no lock around this check and creation.
                _instance = new Data();

                return _instance;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "GetData");
            }

        }



        #endregion

        #region get & set, all get sets are members of other classes

        //get
        //set
        public string Username
        {
            get { return _userName; }
            set
            {
                // Like most setters here, it raises PropertyChanged without comparing old and new
                // values, so assigning the same value still notifies listeners.
                _userName = value;
                UpdateProperty("Username");
            }
        }

        //get
        //set
        public string PreviousUserName { get; set; }
      
        //get
        //set
        public string PreviousServerIp { get; set; }

        //get
        //set
        public string PreviousPassword { get; set; }

        //get
        //set
        public string Password
        {
            get { return _password; }
            set
            {
                // Held in plain text in memory; it is only encrypted when written to Settings
                // through ProtectPassword.
                _password = value;
                UpdateProperty("Password");
            }
        }

        //get
        //set
        public string NewPassword
        {
            get { return _newPassword; }
            set
            {
                _newPassword = value;
                UpdateProperty("NewPassword");
            }
        }

        //get
        //set
        public string CType
        {
            get { return _cType; }
            // Private: only ReadDataFromSettings assigns it after construction.
            private set
            {
                _cType = value;
                UpdateProperty("CType");
            }
        }

        //get
        //set
        public string ServerIp
        {
            get { return _serverIp; }
            set
            {
                _serverIp = value;
                UpdateProperty("ServerIp");
            }
        }

        //get
        //set
        private ushort ServerPort
        {
            get { return _serverPort; }
            set
            {
                _serverPort = value;
                UpdateProperty("ServerPort");
            }
        }

        //get
        //set
        // http = 8801	C-well-known ports
        // https = 8802 C-well-known ports
        private string Protocol
        {
            get { return _protocol; }
            set
            {
                _protocol = value;
                // Any value other than exactly "http" selects 8802, including "https", "HTTP" and
                // null. For example, Protocol "https" makes ServerPort 8802, and the port
                // assignment raises its own ServerPort notification before the Protocol one.
                if (value == "http")
                    ServerPort = 8801;
                else
                    ServerPort = 8802;
              
                UpdateProperty("Protocol");
            }
        }

        //get
        //set
        public string SessionId
        {
            get { return _sessionId; }
            set
            {
                _sessionId = value;
                UpdateProperty("SessionId");
            }
        }

        //get
        //set
        public bool LoggedIn
        {
            get { return _loggedIn; }
            set
            {
                _loggedIn = value;
                // The setter notifies only the two derived properties, so a binding to LoggedIn
                // itself gets no change event.
                UpdateProperty("IsLoginEnabled");
                UpdateProperty("IsLogoutEnabled");
            }
        }

        //get
        //set
        public bool TryLogin
        {
            get { return _tryLogin; }
            set
            {
                _tryLogin = value;
                UpdateProperty("IsLoginEnabled");
                UpdateProperty("IsLogoutEnabled");
            }
        }

        //get
        public bool IsLoginEnabled
        {
            // Truth table: not logged in and not trying gives true; a login attempt in progress
            // disables both login and logout, whatever LoggedIn holds.
            get { return !LoggedIn && !TryLogin; }
        }

        //get
        public bool IsLogoutEnabled
        {
            // True only when logged in and no login attempt is running. For example, LoggedIn true
            // and TryLogin false enables logout only.
            get { return LoggedIn && !TryLogin; }
        }

        //get
        //set
        public string FavGroupName
        {
            get { return _favGroupName; }
            set
            {
                _favGroupName = value;
                UpdateProperty("FavGroupName");
            }
        }

        //get
        //set
        public string Url
        {
            get
            {
                _url = $"{Protocol}://{ServerIp}:{ServerPort}";
                return _url;
            }
            set
            {
                _url = value;
                UpdateProperty("Url");
            }

        }

        //get
        //set
        public string BookType
        {
            get { return _bookType; }
            set
            {
                // Unlike the other setters, this raises no PropertyChanged.
                _bookType = value;
            }
        }

        //get
        //set
        public string SyncAtDate
        {
            get { return _syncAtDate; }
            set
            {
                _syncAtDate = value;
                UpdateProperty("SyncAtDate");
            }
        }

        //get
        //set
        public string TimeSpan
        {
            get { return _timeSpan; }
            set
            {
                _timeSpan = value;
                UpdateProperty("TimeSpan");
            }
        }

        //get
        //set
        public int SyncIndex
        {
            get { return _syncIndex; }
            set
            {
                _syncIndex = value;
                UpdateProperty("SyncIndex");
            }
        }

        //get
        //set
        public int SyncInterval
        {
            get { return _syncInterval; }
            set
            {
                _syncInterval = value;
                UpdateProperty("SyncInterval");
            }
        }

        //get
        //set
        public bool IgnoreContactsWithoutPhoneNumber
        {
            get { return _ignoreContactsWithoutPhoneNumber; }
            set
            {
                _ignoreContactsWithoutPhoneNumber = value;
                UpdateProperty("IgnoreContactsWithoutPhoneNumber");
            }
        }

        //get
        //set
        public bool ImportProfilePictures
        {
            get { return _importProfilePictures; }
            set
            {
                _importProfilePictures = value;
                UpdateProperty("ImportProfilePictures");
            }
        }

        //get
        //set
        public string LogLevel
        {
            get { return _logLevel; }
            set
            {
                _logLevel = value;
                // update SIlogger

                if (string.Equals(_logLevel, "Everything"))
                    SmartInspectLogger.LogLevel = Gurock.SmartInspect.Level.Debug;
                else if (string.Equals(_logLevel, "Normal"))
                    SmartInspectLogger.LogLevel = Gurock.SmartInspect.Level.Message;
                else if (string.Equals(_logLevel, "Warnings and Errors"))
                    SmartInspectLogger.LogLevel = Gurock.SmartInspect.Level.Warning;

                UpdateProperty("LogLevel");
            }
        }

        //get
        //set
        public bool EnableLogging
        {
            get { return _enableLogging; }
            set
            {
                _enableLogging = value;
                // Pushes the flag to the logger right away, before listeners are notified.
                SmartInspectLogger.LogEnabled = _enableLogging;
                UpdateProperty("EnableLogging");
            }
        }

        //get
        //set
        public PresenceStatus CurrentPresenceStatus
        {
            get { return _presenceStatus; }
            set
            {
                _presenceStatus = value;
                UpdateProperty("CurrentPresenceStatus");
            }
        }

        //get
        //set
        private ThreadedBindingList<Message> ListMessages { get; set; }
      
        //get
        //set
        private ThreadedBindingList<Call> ListCalls { get; set; }

        //get
        //set
        public string DevOptions
        {
            get { return _devOptions; }
            private set
            {
                _devOptions = value;
                UpdateProperty("DevOptions");
            }
        }
        #endregion

        #region Methods

        public void AddMessage(Message msg)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "AddMessage");

            try
            {
                // Only IndexOutOfRangeException is caught and logged; other exceptions from Add
                // reach the caller.
                ListMessages.Add(msg);
            }
            catch (IndexOutOfRangeException e)
            {
                SiAuto.Main.LogException(e);
            }
            
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "AddMessage");
            }
        }

        public void AddCall(Call call)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "AddCall");

            try
            {
                // No catch here, so any exception from Add reaches the caller after the leave
                // entry is logged.
                ListCalls.Add(call);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "AddCall");
            }
        }

        public void ReloadSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ReloadSettings");
            
            try
            {
                // Reload discards unsaved in-memory changes to Settings.Default and reads the
                // stored values again.
                Settings.Default.Reload();
                // re-read data from settings
                ReadDataFromSettings();
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the caller cannot tell whether the
                // reload or the re-read succeeded.
                SiAuto.Main.LogException(e);
            }

            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ReloadSettings");
            }
        }

        public void SaveSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SaveSettings");
            
            try
            {
                // Persists every value currently set on Settings.Default, not only the ones the
                // calling method just assigned.
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so callers such as SaveOnSyncCredentials
                // continue as if the save had succeeded.
                SiAuto.Main.LogException(e);
            }

            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SaveSettings");
            }
        }

        private void ReadDataFromSettings()
        {
            // Unlike the constructor, this goes through the property setters, so each assignment
            // raises PropertyChanged, and LogLevel and EnableLogging update the logger.
            Username                            = Settings.Default.Username;
            Password                            = UnprotectPassword(Settings.Default.Password);
            CType                               = Settings.Default.CType;
            ServerIp                            = Settings.Default.ServerIp;
            ServerPort                          = Settings.Default.ServerPort;
            // Assigned after ServerPort, so the port derived by the Protocol setter wins. A stored
            // port of 8801 with Protocol "https" ends as 8802.
            Protocol                            = Settings.Default.Protocol;
            SessionId                           = Settings.Default.SessionId;
            SyncAtDate                          = Settings.Default.SyncAtDate;
            TimeSpan                            = Settings.Default.TimeSpan;
            SyncIndex                           = Settings.Default.SyncIndex;
            SyncInterval                        = Settings.Default.SyncInterval;
            IgnoreContactsWithoutPhoneNumber    = Settings.Default.IgnoreContactsWithoutPhoneNumber;
            ImportProfilePictures               = Settings.Default.ImportProfilePictures;
            LogLevel                            = Settings.Default.LogLevel;
            EnableLogging                       = Settings.Default.EnableLogging;
            DevOptions                          = Settings.Default.DevOptions;
        }

        /// <summary>
        /// The password is stored encrypted for the current Windows user (DPAPI), as base64.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "ProtectPassword");
            try
            {
                // Null and empty strings are returned unchanged, so an empty password is stored as
                // empty rather than as cipher text.
                if (string.IsNullOrEmpty(password))
                    return password;
                // Uses no extra entropy and the CurrentUser scope, so only the same Windows user
                // account can decrypt the value. The bytes are base64-encoded to fit a string
                // setting.
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "ProtectPassword");
            }
        }

        /// <summary>
        /// Reads a password stored by ProtectPassword. A stored value that is no such cipher text
        /// was saved in plain text before, and is taken as it is until the next save encrypts it.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "UnprotectPassword");
            try
            {
                // Null or empty input is passed back as it is.
                if (string.IsNullOrEmpty(stored))
                    return stored;
                // Reverses ProtectPassword: base64 decode, DPAPI unprotect for the current user,
                // then UTF-8 decode.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException)
            {
                // A FormatException (not valid base64) or a CryptographicException (not
                // decryptable by this user) falls back to the raw stored text. Other exceptions
                // propagate.
                return stored;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "UnprotectPassword");
            }
        }

        public void SaveOnSyncCredentials()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SaveOnSyncCredentials");
            
            try
            {
                // Each pending value is written only if it is non-empty, so anything not captured
                // by SaveDataToSettings(false) leaves the stored setting unchanged.
                if (!string.IsNullOrEmpty(_userNameOnSync))
                    Settings.Default.Username = _userNameOnSync;

                if (!string.IsNullOrEmpty(_passwordOnSync))
                    Settings.Default.Password = ProtectPassword(_passwordOnSync);

                if (!string.IsNullOrEmpty(_serverIpOnSync))
                    Settings.Default.ServerIp = _serverIpOnSync;

                // Saves all of Settings.Default, including any other values assigned since the
                // last save.
                SaveSettings();

                // Cleared after the save so a second call writes nothing new. This runs even if
                // SaveSettings failed, because that method swallows its exceptions.
                _userNameOnSync = string.Empty;
                _passwordOnSync = string.Empty;
                _serverIpOnSync = string.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SaveOnSyncCredentials");
            }
        }

        /// <summary>
        /// Each argument replaces its Previous property only when it is non-empty, so passing null
        /// or "" keeps the value already held.
        /// </summary>
        public void StorePreviousUserCredentials(string username, string password, string serverIp)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "StorePreviousUserCredentials");

            try
            {
                if (!string.IsNullOrEmpty(username))
                    PreviousUserName = username;

                if (!string.IsNullOrEmpty(password))
                    PreviousPassword = password;

                if (!string.IsNullOrEmpty(serverIp))
                    PreviousServerIp = serverIp;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "StorePreviousUserCredentials");
            }
        }

        public void SaveDataToSettings(bool saveCredentials)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SaveDataToSettings");
            
            try
            {
                // With saveCredentials false, the stored credentials are left alone and non-empty
                // in-memory values are staged in the OnSync fields for SaveOnSyncCredentials. An
                // empty Username, for example, leaves any staged username from an earlier call in
                // place.
                if (!saveCredentials)
                {
                    if (!string.IsNullOrEmpty(Username))
                        _userNameOnSync = Username;

                    if (!string.IsNullOrEmpty(Password))
                        _passwordOnSync = Password;

                    if (!string.IsNullOrEmpty(ServerIp))
                        _serverIpOnSync = ServerIp;
                }
                else
                {
                    Settings.Default.Username = Username;
                    // Only the password is encrypted before storing; the username and server
                    // address are stored as plain strings.
                    Settings.Default.Password = ProtectPassword(Password);
                    Settings.Default.ServerIp = ServerIp;
                }
                
                // These values are copied back whichever branch ran above, so a call with
                // saveCredentials false still persists every non-credential setting.
                Settings.Default.CType                              = CType;
                Settings.Default.ServerPort                         = ServerPort;
                Settings.Default.Protocol                           = Protocol;
                Settings.Default.SessionId                          = SessionId;
                Settings.Default.IgnoreContactsWithoutPhoneNumber   = IgnoreContactsWithoutPhoneNumber;
                Settings.Default.ImportProfilePictures              = ImportProfilePictures;
                Settings.Default.LogLevel                           = LogLevel;
                Settings.Default.EnableLogging                      = EnableLogging;
                Settings.Default.SyncAtDate                         = SyncAtDate;
                Settings.Default.TimeSpan                           = TimeSpan;
                Settings.Default.SyncIndex                          = SyncIndex;
                Settings.Default.SyncInterval                       = SyncInterval;
                Settings.Default.DevOptions                         = DevOptions;

                SaveSettings();
               
                // Raised whenever all three values are non-empty in memory, even if the
                // credentials were only staged and not saved.
                if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(ServerIp))
                    // update UI
                    if (OnConfigurationFound != null)
                        OnConfigurationFound(this, EventArgs.Empty);

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SaveDataToSettings");
            }
        }

        public void SaveSyncDataToSettings()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SaveSyncDataToSettings");

            try
            {

                // The timestamp is formatted with the en-US culture so the log text does not
                // depend on the machine's regional settings.
                SiAuto.Main.LogMessage(" Saving Sync Settings - SyncAtDate: {0} TimeSpan: {1} SyncIndex: {2} SyncInterval : {3} DateTime.Now: {4}", SyncAtDate, TimeSpan, SyncIndex, SyncInterval, DateTime.Now.ToString(CultureInfo.CreateSpecificCulture("en-US")));

                // Only the four sync values are assigned here, but SaveSettings persists anything
                // else already set on Settings.Default as well.
                Settings.Default.SyncAtDate = SyncAtDate;
                Settings.Default.TimeSpan   = TimeSpan;
                Settings.Default.SyncIndex  = SyncIndex;
                Settings.Default.SyncInterval  = SyncInterval;
              
                SaveSettings();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SaveSyncDataToSettings");
            }
        }

        public void SetLoginFlags(bool tryLogin, bool loggedIn)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetLoginFlags");
               
            try
            {
                // Sets TryLogin before LoggedIn, so listeners get two rounds of IsLoginEnabled and
                // IsLogoutEnabled notifications. The first round reflects the new TryLogin
                // together with the old LoggedIn.
                Globals.ThisAddIn.Data.TryLogin = tryLogin;
                Globals.ThisAddIn.Data.LoggedIn = loggedIn;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetLoginFlags");
            }
        }
  
        private bool IsLinkConfigurationComplete()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "IsLinkConfigurationComplete");
            
            try
            {
                // A configuration counts as complete only when all three of username, password and
                // server address are non-empty. The port and protocol are not checked.
                if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password) ||
                    string.IsNullOrEmpty(ServerIp))

                    return false;

                return true;

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "IsLinkConfigurationComplete");
            }

        }

        // a bridge between the VSTO - Dll and the Classic Dll for chek on LinkConfiguration
        public void CheckConfiguration()
        {
            // Raises exactly one of the two configuration events per call, or none if the matching
            // event has no subscribers.
            SiAuto.Main.EnterMethod(Level.Debug, this, "CheckConfiguration");
            
            try
            {
                // is sufficient information to link up?
               
                if (!IsLinkConfigurationComplete())
                {
                    //Missing configuration can only be handled by classic dll
                    //so we fire the event to notify....
                    if (OnConfigurationMissing != null)
                        OnConfigurationMissing(this, EventArgs.Empty);
                }
                else
                {
                    if (OnConfigurationFound != null)
                        OnConfigurationFound(this, EventArgs.Empty);
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "CheckConfiguration");
            }
        }

        #endregion

        /// <summary>
        /// Listeners receive property names as strings, including the derived IsLoginEnabled and
        /// IsLogoutEnabled names.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by every notifying setter after the field is assigned, so handlers that read the
        /// property see the new value.
        /// </summary>
        private void UpdateProperty(string propertyName)
        {
            // The null check skips raising the event when there are no subscribers, which is the
            // case during construction.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
