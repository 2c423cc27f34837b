using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Logging
{
    /// <summary>
    /// Sets up SmartInspect for the add-in: one *.sil log file in LogPath, whether entries are
    /// written and from which level on. Data pushes later changes through LogEnabled and LogLevel.
    /// </summary>
    internal static class SmartInspectLogger
    {
        private const string LogFileName = "myPortalSmartAddin.sil";

        #region Properties

        /// <summary>
        /// The log folder under the user's local application data.
        /// </summary>
        public static string LogPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "myPortalSmartAddin", "Logs");
            }
        }

        public static bool LogEnabled
        {
            set { SiAuto.Si.Enabled = value; }
        }

        public static Level LogLevel
        {
            set { SiAuto.Si.Level = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Points SmartInspect at the log file (the folder is created if missing) and sets the
        /// level before logging is switched on.
        /// </summary>
        public static void InitWithLogFile(bool enabled, Level level)
        {
            CreateDirectory(LogPath);
            SiAuto.Si.LogFile = Path.Combine(LogPath, LogFileName);
            LogLevel = level;
            LogEnabled = enabled;
        }

        /// <summary>
        /// Maps the invariant names in LogLevels to SmartInspect levels. Unknown text gives the
        /// normal level.
        /// </summary>
        public static Level MapInvariantStringToGurockLogLevel(string logLevel)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "MapInvariantStringToGurockLogLevel");
            try
            {
                switch (logLevel)
                {
                    case LogLevels.LogEverything:
                        return Level.Debug;
                    case LogLevels.LogWarningsAndErrors:
                        return Level.Warning;
                    default:
                        return Level.Message;
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "MapInvariantStringToGurockLogLevel");
            }
        }

        /// <summary>
        /// Logs the add-in's version, the runtime, the cultures and the log file.
        /// </summary>
        public static void LogSystemDetails()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "LogSystemDetails");
            try
            {
                SiAuto.Main.LogString(Level.Message, "Add-in version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
                SiAuto.Main.LogString(Level.Message, "CLR version", Environment.Version.ToString());
                SiAuto.Main.LogString(Level.Message, "Culture", CultureInfo.CurrentCulture.Name);
                SiAuto.Main.LogString(Level.Message, "UI culture", CultureInfo.CurrentUICulture.Name);
                SiAuto.Main.LogString(Level.Message, "Log file", SiAuto.Si.LogFile);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "LogSystemDetails");
            }
        }

        public static bool LogPathExists()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "LogPathExists");
            try
            {
                return Directory.Exists(LogPath);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "LogPathExists");
            }
        }

        /// <summary>
        /// Creates the folder with its missing parents; a failure is logged, not thrown.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "CreateDirectory");
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "CreateDirectory");
            }
        }

        #endregion
    }
}
