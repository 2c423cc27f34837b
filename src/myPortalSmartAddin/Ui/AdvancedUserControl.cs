/*
 * Settings panel that keeps a logging checkbox and a log level combo box in step with the add-in's
 * shared Data object, and opens the log folder on request. User edits flow from the controls into
 * Data and raise DirtyFired. Changes made to Data elsewhere come back through its PropertyChanged
 * event and are written into the controls. Stored log levels are fixed English names, while the
 * combo box shows localized resource strings, so the two mapping helpers translate in each
 * direction. The constructor must set up the resource manager before InitControls, because the
 * first mapping call already reads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gurock.SmartInspect;
using myPortalSmartAddin.Helpers;
using myPortalSmartAddin.Logging;

using System.Resources;
using System.Reflection;
using myPortalSmartAddin.DataEntities;

namespace myPortalSmartAddin.Ui
{
    public partial class AdvancedUserControl : UserControl
    {
        /// <summary>
        /// Uses the same resource base name as the designer's resources, so its
        /// "logLevelComboBox.Items*" strings match the combo box entries for the current UI
        /// culture.
        /// </summary>
        private ResourceManager _resourceManager;

        /// <summary>
        /// Raised after each user edit: true when the controls report no validation errors, false
        /// otherwise, and not at all when nothing is subscribed.
        /// </summary>
        public event EventHandler<DirtyEventArgs> DirtyFired;

        /// <summary>
        /// Reads and writes are marshalled onto the control's thread with a synchronous Invoke,
        /// because Data_PropertyChanged may run on another thread.
        /// </summary>
        private bool EnableLogging
        {
            get
            {
                if (InvokeRequired)
                {
                    return (bool) Invoke((Func<bool>) (() => EnableLogging));
                }
                return enableLoggingCheckBox.Checked;
            }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((Action) (() => EnableLogging = value));
                }
                else
                {
                    enableLoggingCheckBox.Checked = value;
                }
            }
        }

        /// <summary>
        /// A value not found by FindStringExact arrives here as -1, which clears the combo box
        /// selection.
        /// </summary>
        private int LogLevelSelIndex
        {
            get
            {
                if (InvokeRequired)
                {
                    return (int) Invoke((Func<int>)(() => LogLevelSelIndex));
                }
                return logLevelComboBox.SelectedIndex;
            }
            set
            {
                if (InvokeRequired)
                {
                    Invoke((Action) (() => LogLevelSelIndex = value));
                }
                else
                {
                    logLevelComboBox.SelectedIndex = value;
                }
            }
        }

        public AdvancedUserControl()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "AdvancedUserControl");
            try
            {
                InitializeComponent();
                // Must run before InitControls, whose LogLevelToLocalized call reads
                // _resourceManager.
                InitResourceManagement();
                InitControls();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "AdvancedUserControl");
            }
        }


        private void InitResourceManagement()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "InitResourceManagement");
            try
            {
                _resourceManager = new ResourceManager("myPortalSmartAddin.Ui.AdvancedUserControl",
                    Assembly.GetExecutingAssembly());
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitResourceManagement");
            }
        }

        private void InitControls()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "InitControls");
            try
            {
                // The initial values are written before the handlers below are attached, so
                // loading them neither writes back to Data nor raises DirtyFired.
                LogLevelToLocalized(Globals.ThisAddIn.Data.LogLevel);
                EnableLogging = Globals.ThisAddIn.Data.EnableLogging;

                enableLoggingCheckBox.CheckedChanged += enableLoggingCheckBox_CheckedChanged;
                logLevelComboBox.SelectionChangeCommitted += logLevelComboBox_SelectionChangeCommitted;

                // This subscription is removed in Dispose, because Data would otherwise keep
                // calling into a disposed control.
                Globals.ThisAddIn.Data.PropertyChanged += Data_PropertyChanged;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitControls");
            }
        }

        private void logLevelComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "logLevelComboBox_SelectionChangeCommitted");
            try
            {
                SiAuto.Main.LogMessage("logLevelComboBox_SelectionChangeCommitted");
                // The displayed text is turned back into a stored name; for example, the text of
                // resource "logLevelComboBox.Items1" becomes "Normal".
                var value = LocalizedToLogLevel(logLevelComboBox.GetItemText(logLevelComboBox.SelectedItem));
                Globals.ThisAddIn.Data.LogLevel = value;

                // HasValidationErrors is checked after Data has already been updated, so Data
                // holds the new value even when false is reported.
                if (DirtyFired != null && !this.Controls.HasValidationErrors())
                {
                    DirtyFired(sender, new DirtyEventArgs(dirtyState: true));
                }
                else
                {
                    if (DirtyFired != null) DirtyFired(sender, new DirtyEventArgs(dirtyState: false));
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "logLevelComboBox_SelectionChangeCommitted");
            }
        }

        /// <summary>
        /// Maps a stored name to the index of its localized entry: "Normal" leads to resource
        /// "logLevelComboBox.Items1", then to that text's position in the list. logLevel must not
        /// be null, because Equals is called on it.
        /// </summary>
        private void LogLevelToLocalized(string logLevel)
        {
            if (logLevel.Equals("Everything"))
            {
                LogLevelSelIndex = logLevelComboBox.FindStringExact(_resourceManager.GetString("logLevelComboBox.Items"));
            }
            else if (logLevel.Equals("Normal"))
            {
                LogLevelSelIndex = logLevelComboBox.FindStringExact(_resourceManager.GetString("logLevelComboBox.Items1"));
            }
            else if (logLevel.Equals("Warnings and Errors"))
            {
                LogLevelSelIndex = logLevelComboBox.FindStringExact(_resourceManager.GetString("logLevelComboBox.Items2"));
            }
            else
            {
                // Any unrecognised name falls back to the same entry as "Everything".
                LogLevelSelIndex = logLevelComboBox.FindStringExact(_resourceManager.GetString("logLevelComboBox.Items"));
            }
        }

        /// <summary>
        /// Reverse of LogLevelToLocalized: it compares against the same resource strings and
        /// returns "Everything" for text that matches none of them.
        /// </summary>
        private string LocalizedToLogLevel(string localizedLogLevel)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "LocalizedToLogLevel");
            try
            {
                if (localizedLogLevel.Equals(_resourceManager.GetString("logLevelComboBox.Items")))
                {
                    return "Everything";
                }
                if (localizedLogLevel.Equals(_resourceManager.GetString("logLevelComboBox.Items1")))
                {
                    return "Normal";
                }
                if (localizedLogLevel.Equals(_resourceManager.GetString("logLevelComboBox.Items2")))
                {
                    return "Warnings and Errors";
                }
                return "Everything";
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "LocalizedToLogLevel");
            }
        }

        // ************************* Eventhandlers *****************************

        private void enableLoggingCheckBox_CheckedChanged(
            object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "enableLoggingCheckBox_CheckedChanged");
            try
            {
                SiAuto.Main.LogMessage("enableLoggingCheckBox_CheckedChanged");
                // The getter reads the checkbox itself, so Data receives the state the user has
                // just set.
                Globals.ThisAddIn.Data.EnableLogging = EnableLogging;
                if (DirtyFired != null && !this.Controls.HasValidationErrors())
                {
                    DirtyFired(sender, new DirtyEventArgs(dirtyState: true));
                }
                else
                {
                    if (DirtyFired != null) DirtyFired(sender, new DirtyEventArgs(dirtyState: false));
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "enableLoggingCheckBox_CheckedChanged");
            }
        }

        /// <summary>
        /// Only EnableLogging and LogLevel are mirrored into the controls; other property names are
        /// ignored.
        /// </summary>
        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var propertyName = e.PropertyName;

            if (propertyName == "EnableLogging")
            {
                // Setting the checkbox here raises CheckedChanged whenever the value differs,
                // which writes the value back to Data and raises DirtyFired.
                EnableLogging = Globals.ThisAddIn.Data.EnableLogging;
            }
            if (propertyName == "LogLevel")
            {
                LogLevelToLocalized(Globals.ThisAddIn.Data.LogLevel);
            }
        }

        // ******* Helpers *********

        private string GetLogFolder()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetLogFolder");
            try
            {
                // An empty string signals "no usable folder", and the link handler then does
                // nothing.
                return SmartInspectLogger.LogPathExists() ? SmartInspectLogger.LogPath : string.Empty;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetLogFolder");
            }
        }

        private IEnumerable<string> EnumerateFiles(string rootDir)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EnumerateFiles");
            try
            {
                // Only SmartInspect log files (*.sil) are listed. The sequence is lazy, so most
                // enumeration errors surface in the caller, where they are caught and logged.
                return Directory.EnumerateFiles(rootDir, "*.sil");
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EnumerateFiles");
            }
        }

        #region Link handler

        private void openLogFolderLinkLabel_LinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "openLogFolderLinkLabel_LinkClicked");
            try
            {
                // check for existing directory
                var logDir = GetLogFolder();
                // With no existing log folder, the click is ignored without any message.
                if (string.IsNullOrEmpty(logDir))
                {
                    return;
                }
                var files = EnumerateFiles(logDir);

                // When the folder holds no log files, the user is warned and Explorer opens on the
                // folder itself.
                if (files.IsNullOrEmpty())
                {
                    MessageBoxEx.Show(
                        new OutlookWin32Window(Globals.ThisAddIn.Application.ActiveWindow()),
                        Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "LogFolderNoFilesMessage"),
                        AssemblyDetails.ProductName,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // "/select," makes Explorer open the parent folder with the named item
                    // highlighted.
                    var args = $"/select, \"{logDir}\"";
                    Process.Start("explorer.exe", args);
                    return;
                }
                // With one, two or three files, the last enumerated file is selected; for example,
                // three files select index 2. With four or more, the first file is selected. Each
                // Count() call enumerates the directory again.
                var lastFile = string.Empty;
                if (files.Count() == 1)
                    lastFile = $"/select, \"{files.ElementAtOrDefault(0)}\"";
                else if (files.Count() == 2)
                    lastFile = $"/select, \"{files.ElementAtOrDefault(1)}\"";
                else if (files.Count() == 3)
                    lastFile = $"/select, \"{files.ElementAtOrDefault(2)}\"";
                else
                    lastFile = $"/select, \"{files.ElementAtOrDefault(0)}\"";

                Process.Start("explorer.exe", lastFile);
            }
            catch (Exception ex)
            {
                // Failures, such as a directory error or Explorer not starting, are logged and not
                // shown to the user.
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "openLogFolderLinkLabel_LinkClicked");
            }
        }

        #endregion
    }
}
