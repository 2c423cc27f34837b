/*
 * Hosts the add-in's options dialog: a fixed left tool strip picks which of three settings pages
 * sits in the right panel, and Apply, Cancel and the close box save the edits, discard them or
 * hide the dialog. Each page reports edits through DirtyFired into Dirty, which also drives the
 * Apply button. Leaving a page or closing with unsaved changes asks whether to save or reload the
 * shared Globals.ThisAddIn.Data. Connection and sync status events can arrive off the UI thread;
 * SetStatus marshals them to refresh the status icon, label and tooltip, and may hide the form,
 * reopen it for a password change or start a cancellable CheckIfLasIsUpAndRunning call. A user
 * close only hides the form, so one instance stays alive and is reached through
 * Globals.ThisAddIn.AppOptionsForm.
 */
using System;
using System.Windows.Forms;
using myPortalSmartAddin.DataEntities;
using myPortalSmartAddin.Helpers;
using System.Diagnostics;
using Gurock.SmartInspect;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Drawing;
using static myPortalSmartAddin.Com.Message;
#pragma warning disable 1591
namespace myPortalSmartAddin.Ui
{
    public partial class ApplicationOptionsForm : Form
    {
        #region private members
		/// <summary>
		/// Public so SetStatus can reach the server page through Globals.ThisAddIn.AppOptionsForm
		/// and open its change-password form. It is also the page placed in Panel2 first.
		/// </summary>
		public readonly UcServer2UserControl UcServer2UserControl;
        /// <summary>
        /// Each page is created once and kept in a field. Switching pages only swaps which instance
        /// sits in Panel2, so each page keeps its state between visits.
        /// </summary>
        private readonly UserPrefUserControl _userPrefUserControl;
		private readonly AdvancedUserControl _advancedUserControl;
        /// <summary>
        /// Holds the most recent status event, stored by _session_statusChanged after SetStatus
        /// runs. VisibleChanged and ApplyButtonActions read it to decide the Apply button state and
        /// whether Apply hides the form. It is null until the first event arrives.
        /// </summary>
        private ConnectionStatusEventArgs _lastConnectionStatusEventArgs;

        /// <summary>
        /// Created by InitResourceManagement in the constructor. GetResourceString needs it, so it
        /// must not be called before construction finishes.
        /// </summary>
        private ResourceManager _appOptionsFormResourceManager; //Resource manager
        /// <summary>
        /// Replaced by every InitCheckLas call. CancelCheckIfLasIsUpAndRunning cancels only the
        /// source stored here at that moment. It stays null until the first check starts.
        /// </summary>
        public CancellationTokenSource cts;
        #endregion
        #region constructors
		/// <summary>
		/// Parameterless delegate that lets HideForm and ShowForm pass themselves to Invoke.
		/// </summary>
		private delegate void BlankDelegate();

        public ApplicationOptionsForm()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ApplicationOptionsForm");
            try
            {
                InitializeComponent();

                InitResourceManagement();

                // Forces the window handle to exist during construction. InvokeRequired returns
                // false on every thread while no handle exists, and the status events subscribed
                // below may fire from other threads before the form is first shown.
                if (!this.IsHandleCreated)
                {
                    CreateHandle();
                }
                MaximizeBox = false;
                MinimizeBox = false;
				// The user-preferences page starts disabled. SetStatus disables it again after a
				// server error or connect failure; enabling it is left to other code.
				UserPrefToolStripButtonEnabled = false;

                statusPictureBox.Image = Properties.Resources.statusOk;
                
                // Both the session and the contact syncer feed the same handler, so the status
                // line shows whichever source reported last.
                Globals.ThisAddIn.Session.StatusChanged += _session_statusChanged;
                Globals.ThisAddIn.ContactSyncer.StatusChangedContactSyncerEvent += _session_statusChanged;
				
				UcServer2UserControl = new UcServer2UserControl();
				// All three pages share one handler, so Dirty reflects the last page that fired.
				// That is enough because only one page is visible and leaving a page resolves its
				// pending changes first.
				UcServer2UserControl.DirtyFired += UserControlsDirtyFired;
				_userPrefUserControl = new UserPrefUserControl();
                _userPrefUserControl.DirtyFired += UserControlsDirtyFired;
				_advancedUserControl = new AdvancedUserControl();
                _advancedUserControl.DirtyFired += UserControlsDirtyFired;
                
                Icon = Properties.Resources.myContacts_16x16;

                // The left panel holds only the tool strip, so the divider is locked.
                optionsSplitContainer.IsSplitterFixed = true;

                SiAuto.Main.LogMessage("Panel 2 Height:{0} ,Panel 2 Width:{1}, Panel 1 Height:{2}, Panel 1 Width:{3}",
                    optionsSplitContainer.Panel2.Height, optionsSplitContainer.Panel2.Width,
                    optionsSplitContainer.Panel1.Height, optionsSplitContainer.Panel1.Width);
                //Initalize first UserControl which uses Panel2
                optionsSplitContainer.Panel2.Controls.Add(UcServer2UserControl);

                // Dirty's setter already writes ApplyButtonEnabled; the explicit line keeps the
                // start state clear even if Dirty changes.
                ApplyButtonEnabled = false;
                Dirty = false;

                // The status icon and label stay hidden until the first status event, when
                // SetStatus shows them.
                statusLabel.Visible = false;
                statusPictureBox.Visible = false;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ApplicationOptionsForm");
            }
        }
        #endregion

        #region private mehods

        /// <summary>
        /// Loads the strings compiled for this form from the executing assembly. The base name must
        /// match the form's resource name or GetString will fail.
        /// </summary>
        private void InitResourceManagement()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "InitResourceManagement");
            try
            {
                //ResourceManager for Application option form
                _appOptionsFormResourceManager = new ResourceManager("myPortalSmartAddin.Ui.ApplicationOptionsForm", Assembly.GetExecutingAssembly());
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitResourceManagement");
            }
           
        }

        /// <summary>
        /// Builds the key as id and attribute joined by an underscore, for example ("Status",
        /// "ChangesSaveMessage") gives "Status_ChangesSaveMessage". It looks the key up for the
        /// culture returned by GetUiCultureNoDependencies, so the text follows the add-in's UI
        /// language rather than the thread culture.
        /// </summary>
        public string GetResourceString(string id, string attribute)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetResourceString");
            try
            {
                return _appOptionsFormResourceManager.GetString(string.Format("{0}_{1}", id, attribute), new System.Globalization.CultureInfo(Globals.ThisAddIn.GetUiCultureNoDependencies()));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetResourceString");
            }
        }
        /// <summary>
        /// Can be called from any thread. Off the UI thread it re-enters itself through Invoke, and
        /// on the second call InvokeRequired is false, so Hide runs on the UI thread.
        /// </summary>
        public void HideForm()
        {
            if (InvokeRequired)
            {
                SiAuto.Main.LogMessage("Invoke Required HideForm");
                Invoke((BlankDelegate)HideForm);
                return;
            }
            Hide();
            
        }
        /// <summary>
        /// Mirror of HideForm for showing the form; SetStatus calls it when a weak password is
        /// reported.
        /// </summary>
        public void ShowForm()
        {
            if (InvokeRequired)
            {
                SiAuto.Main.LogMessage("Invoke Required ShowForm");
                Invoke((BlankDelegate)ShowForm);
                return;
            }
            Show();
        }
        
        #endregion
        #region public properties
        /// <summary>
        /// Thread-safe wrapper around the user-preferences button's Enabled flag. Both accessors
        /// re-enter themselves through Invoke when called off the UI thread; the getter is private.
        /// </summary>
        public bool UserPrefToolStripButtonEnabled
        {
			private get
			{  
				SiAuto.Main.EnterMethod(Level.Debug, this, "Get UserPrefToolStripButtonEnabled");
                try
                {
                    if (InvokeRequired)
                    {
                        return (bool) Invoke(new Func<bool>(()=>UserPrefToolStripButtonEnabled));
                    }

                    return userPrefToolStripButton.Enabled;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get UserPrefToolStripButtonEnabled");
                }
			}
			set
			{
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set UserPrefToolStripButtonEnabled");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new Action(() => UserPrefToolStripButtonEnabled = value));
                        return;
                    }

                    userPrefToolStripButton.Enabled = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set UserPrefToolStripButtonEnabled");
                }
			}
        }

        /// <summary>
        /// Reports Visible from any thread by marshalling the read to the UI thread. The setter is
        /// private and marshals the same way.
        /// </summary>
        public bool AppOptionsFormVisible
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get AppOptionsFormVisible");
                try
                {
                    if (InvokeRequired)
                    {
                        return (bool) Invoke(new Func<bool>(() => AppOptionsFormVisible));
                    }

                    return Visible;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get AppOptionsFormVisible");
                }
            }
            private set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set AppOptionsFormVisible");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new Action(() => AppOptionsFormVisible = value));
                        return;
                    }

                    
                    Visible = value; 
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set AppOptionsFormVisible");
                }
            }
        }

        /// <summary>
        /// Checks the button's InvokeRequired but invokes on the form. The button and the form live
        /// on the same UI thread, so the recursive call then finds InvokeRequired false and touches
        /// Enabled directly.
        /// </summary>
        public bool ApplyButtonEnabled
        {
            private get
            {
                if (applyButton.InvokeRequired)
                {
                    return (bool) Invoke(new Func<bool>(() => ApplyButtonEnabled));
                }

                return applyButton.Enabled;
            }
            set
            {
                if (applyButton.InvokeRequired)
                {
                    Invoke(new Action(() => ApplyButtonEnabled = value));
                    return;
                }

                applyButton.Enabled = value;
            }
        }

        private bool _dirty;
        /// <summary>
        /// Setting Dirty always sets ApplyButtonEnabled to the same value. Clearing Dirty therefore
        /// also disables Apply, and any page edit enables it.
        /// </summary>
        private bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
                ApplyButtonEnabled = value;
            }
        }
        #endregion
        #region eventhandlers

        /// <summary>
        /// Called from the status events, possibly off the UI thread. It first redraws the status
        /// area, then reacts in order: Error enables Apply; NoError after EventEnd hides the form;
        /// LoginPasswordWeakError shows it with the change-password form. For Error on GetEvents,
        /// EventEnd, EventStart or Getversion, it reads a server status code or looks for a connect
        /// failure. Any exception is logged and not rethrown, so event sources never see it.
        /// </summary>
        private void SetStatus(ConnectionStatus status, Command cmd, string error, string longError)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetStatus");
           try
           {
               if (InvokeRequired)
                {
                    // Three separate blocking Invoke calls keep the order: show the controls, then
                    // set the icon, then the text.
                    Invoke(new Action(()=>ShowHidePictureBoxAndLabel(true)));
                    Invoke(new Action(() => RefreshStatusPictureBox(status)));
                    Invoke(new Action(() => RefreshStatusLabel(status, cmd, error, longError)));
                }
                else
                {
                    ShowHidePictureBoxAndLabel(true);
                    RefreshStatusPictureBox(status);
                    RefreshStatusLabel(status, cmd, error, longError);
                }

                if (status == ConnectionStatus.Error)
                {
                    if (!ApplyButtonEnabled)
                    {
                        ApplyButtonEnabled = true;
                    }
                }

                // A clean EventEnd closes the dialog, through the global instance, which is this
                // form.
                if (status == ConnectionStatus.NoError && cmd == Command.EventEnd)
                {
                    ThreadSafe(() =>
                    {
                            Globals.ThisAddIn.AppOptionsForm.HideForm();

                    });
                }

                if (status == ConnectionStatus.LoginPasswordWeakError)
                {
                    ThreadSafe( () => 
                    {
						// Shows the form before opening the change-password form, so that form is
						// not raised over a hidden options dialog.
						Globals.ThisAddIn.AppOptionsForm.ShowForm();
                        Globals.ThisAddIn.AppOptionsForm.UcServer2UserControl.ShowChangePasswordForm();
                    });
                }

                if (status == ConnectionStatus.Error)
                {
                    if (cmd == Command.GetEvents || cmd == Command.EventEnd || cmd == Command.EventStart || cmd == Command.Getversion)
                    {
                        // With no long error the status code is taken from the short error text.
                        // This branch always returns, so the ConnectFailure test below only runs
                        // for these commands when longError is non-empty.
                        if (string.IsNullOrEmpty(longError))
                        {

                            if (string.IsNullOrEmpty(error))
                            {
                                return;
                            }

                            // Takes the text between the first '(' and the next ')'. For example
                            // "Gateway Timeout (504)" splits into "Gateway Timeout ", "504" and
                            // "", so the code is 504. Text without brackets or with a non-number
                            // there throws, and the catch below logs it.
                            int statusCode = int.Parse(error.Split('(', ')')[1]);
                            // A 500 or 504 is treated like a lost server: user preferences are
                            // disabled, Apply is enabled so settings can be resubmitted, the sync
                            // ribbon button is refreshed, and a new availability check starts.
                            if (statusCode == 504 || statusCode == 500)
                            {
                                ThreadSafe(() =>
                                {
                                    UserPrefToolStripButtonEnabled = false;
                                    ApplyButtonEnabled = true;
                                });
                                Globals.ThisAddIn.InvalidateRibbonControl("SynchronizeNowButton");
                                InitCheckLas();
                            }
                            return;
                        }
                    }
                }

                if (status == ConnectionStatus.Error)
                {
                    if (cmd == Command.GetEvents || cmd == Command.EventEnd || cmd == Command.EventStart || cmd == Command.Getversion)
                    {
                        // A long error containing "ConnectFailure" gets the same handling as a 500
                        // or 504 code.
                        if (longError.Contains("ConnectFailure"))
                        {
                            ThreadSafe(() =>
                                                        {
                                                            UserPrefToolStripButtonEnabled = false;
                                                            ApplyButtonEnabled = true;
                                                        });
                            Globals.ThisAddIn.InvalidateRibbonControl("SynchronizeNowButton");
                            InitCheckLas();
                        }
                    }
                }

            }
            catch(Exception ex)
            {
               SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetStatus");
            }
        }

        /// <summary>
        /// Each call replaces cts without cancelling the previous source, then starts the check
        /// with the new token.
        /// </summary>
        private void InitCheckLas()
        {
            cts = new CancellationTokenSource();
            CheckIfLasIsUpAndRunning(cts.Token);
        }

        /// <summary>
        /// Clears both login flags through SetLoginFlags(false, false), then hands
        /// ActionExecutor.Execute a delegate that calls Session.Getversion, together with 30000 and
        /// the token. How and when the delegate runs is decided there. If a Getversion failure
        /// comes back through the status events, SetStatus handles it in its Getversion branches
        /// and may call InitCheckLas again.
        /// </summary>
        private static void CheckIfLasIsUpAndRunning(CancellationToken ct)
        {
            SiAuto.Main.EnterMethod(Level.Debug, "CheckIfLasIsUpAndRunning");
            try
            {
                Globals.ThisAddIn.Data.SetLoginFlags(false, false);

                ActionExecutor.Execute(() =>
                    {
                        SiAuto.Main.LogColored(Level.Message, Color.Yellow, "CheckIfLasIsUpAndRunning will be called");
                        Globals.ThisAddIn.Session.Getversion();

                    }, 30000, ct);

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "CheckIfLasIsUpAndRunning");
            }
        }

        /// <summary>
        /// Public so other code can stop a pending check. If no check was ever started, it only
        /// logs. Exceptions from Cancel are logged and not rethrown.
        /// </summary>
        public void CancelCheckIfLasIsUpAndRunning()
        {
            SiAuto.Main.EnterMethod(Level.Debug, "CancelCheckIfLasIsUpAndRunning");
            try
            {
                if (cts != null)
                {
                    SiAuto.Main.LogWarning("CancelCheckIfLasIsUpAndRunning was called.");
                    cts.Cancel();
                }
                else
                {
                    SiAuto.Main.LogMessage("CancellationTokenSource for CancelCheckIfLasIsUpAndRunning hasn't been initialized yet.");
                }
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, "CancelCheckIfLasIsUpAndRunning");
            }
        }

        /// <summary>
        /// Runs the delegate on the UI thread and blocks the caller until it finishes. Virtual, so
        /// subclasses can replace the dispatch.
        /// </summary>
        protected virtual void ThreadSafe(MethodInvoker method)
        {
            if (InvokeRequired)
            {
                Invoke(method);
            }
            else
            {
                method();
            }
        }

        private void ShowHidePictureBoxAndLabel(bool show)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ShowHidePictureBoxAndLabel");
            try
            {
                statusPictureBox.Visible = show;
                statusLabel.Visible = show;
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ShowHidePictureBoxAndLabel");
            }
        }

        /// <summary>
        /// Error, PasswordChangeError and LoginPasswordWeakError share the error icon. Syncing,
        /// WillTryLogin and SyncingCancelling share the syncing icon. Any other status leaves the
        /// current image in place but still invalidates it.
        /// </summary>
        private void RefreshStatusPictureBox(ConnectionStatus status)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "RefreshStatusPictureBox");
            try
            {
                switch (status)
                {
                    case ConnectionStatus.NoError:
                        statusPictureBox.Image = Properties.Resources.statusOk;
                        break;
                    case ConnectionStatus.Error:
                    case ConnectionStatus.PasswordChangeError:
                    case ConnectionStatus.LoginPasswordWeakError:
                        statusPictureBox.Image = Properties.Resources.statusError;
                        break;
                    case ConnectionStatus.Syncing:
                    case ConnectionStatus.WillTryLogin:
                    case ConnectionStatus.SyncingCancelling:
                        statusPictureBox.Image = Properties.Resources.statusSyncing;
                        break;
                }

                statusPictureBox.Invalidate();

            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "RefreshStatusPictureBox");
            }
        }
        /// <summary>
        /// For NoError, Syncing and WillTryLogin the label shows the error text alone. Other
        /// statuses prefix the command, for example Command.GetEvents with "timeout" gives
        /// "GetEvents: timeout". The tooltip always shows longError, so the full detail appears on
        /// hover.
        /// </summary>
        private void RefreshStatusLabel(ConnectionStatus status, Command cmd, string error, string longError)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "RefreshStatusLabel");
            try
            {
                switch (status)
                {
                    case ConnectionStatus.NoError:
                    case ConnectionStatus.Syncing:
                    case ConnectionStatus.WillTryLogin:
                        statusLabel.Text = error;   
                        break;
                    default:
                        statusLabel.Text = string.Format("{0}: {1}", cmd.ToString(), error);
                        break;
                }

                appOptionFormTooltip.SetToolTip(statusLabel, longError);
                
                
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "RefreshStatusLabel");
            }
        }

        /// <summary>
        /// SetStatus runs before the event is stored, so SetStatus never sees the current event as
        /// the last one.
        /// </summary>
        private void _session_statusChanged(object sender, ConnectionStatusEventArgs e)
        {
            SetStatus(e.Status, e.Command, e.Error, e.LongError);
            _lastConnectionStatusEventArgs = e;
        }

        private void UserControlsDirtyFired(object sender, DirtyEventArgs e)
        {
            Dirty = e.IsDirty;
        }

        /// <summary>
        /// Panel2 holds exactly one page, so the type of its first control identifies the selected
        /// page. It returns null when the panel is empty.
        /// </summary>
        private Type FindUserControl(Control.ControlCollection controls)    
        {
            if (controls.Count > 0)
            {
                return controls[0].GetType();
            }

            return null;
        }

        /// <summary>
        /// Runs validation on whichever of the three stored pages is in Panel2. If the panel is
        /// empty or holds an unknown type, it reports no errors.
        /// </summary>
        private bool SelectedUserControlHasErrors(Control.ControlCollection controls)
        {
			Type userControl = FindUserControl(controls);
			bool hasErrors = false;
			if (userControl == typeof(UcServer2UserControl))
			{
				hasErrors = Validation.HasValidationErrors(UcServer2UserControl.Controls);
			}
			else if (userControl == typeof(UserPrefUserControl))
			{
				hasErrors = Validation.HasValidationErrors(_userPrefUserControl.Controls);
			}
			else if (userControl == typeof(AdvancedUserControl))
			{
				hasErrors = Validation.HasValidationErrors(_advancedUserControl.Controls);
			}
			return hasErrors;
        }

        /// <summary>
        /// The server, user-preferences and advanced buttons share one sequence. Validation errors
        /// on the current page block the switch. With unsaved changes, Yes saves and No reloads
        /// before the target page is shown. With no changes, settings are reloaded, so even
        /// re-clicking the current page discards nothing but refreshes its data.
        /// </summary>
        private void ucServerToolStripButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ucServerToolStripButton_Click");
            try
            {
                // Returning here leaves the current page in place so the user can correct the
                // fields.
                if (SelectedUserControlHasErrors(optionsSplitContainer.Panel2.Controls))
                {
                    return;
                }
                if (Dirty)
                {
                    string s = string.Format(Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "ChangesSaveMessage"), Environment.NewLine);
                    // With YesNo buttons the answer is Yes or No; each branch ends by swapping in
                    // the target page.
                    DialogResult res = MessageBoxEx.Show(this, s, AssemblyDetails.ProductName, MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        // Saves with true, the same argument Apply uses when no sync is running.
                        // Dirty is then cleared, which also disables Apply.
                        Globals.ThisAddIn.Data.SaveDataToSettings(true);
                        ApplyButtonEnabled = false;
                        Dirty = false;
                        SiAuto.Main.LogMessage("User selected to save settings.Saving to settings");
                        // Controls.Clear only removes the current page from the panel without
                        // disposing it, so the page kept in its field can be added again later.
                        optionsSplitContainer.Panel2.Controls.Clear();
                        optionsSplitContainer.Panel2.Controls.Add(UcServer2UserControl);
                        
                    }
                    else if (res == DialogResult.No)
                    {
                        Globals.ThisAddIn.Data.ReloadSettings();
                        Dirty = false;
                        SiAuto.Main.LogMessage("User selected to not save settings.Reloading");
                        optionsSplitContainer.Panel2.Controls.Clear();
                        optionsSplitContainer.Panel2.Controls.Add(UcServer2UserControl);
                        
                    }
                }
                else
                {   //No unsaved changes
                    optionsSplitContainer.Panel2.Controls.Clear();
                    Globals.ThisAddIn.Data.ReloadSettings();
                    optionsSplitContainer.Panel2.Controls.Add(UcServer2UserControl);
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ucServerToolStripButton_Click");
            }
        }

		/// <summary>
		/// Same sequence as the server button, with the user-preferences page as the target.
		/// </summary>
		private void userPrefToolStripButton_Click(object sender, EventArgs e)
		{
            SiAuto.Main.EnterMethod(Level.Debug, this, "userPrefToolStripButton_Click");   
            try
			{
				if (SelectedUserControlHasErrors(optionsSplitContainer.Panel2.Controls))
				{
					return;
				}
				if (Dirty)
				{
					string s = string.Format(Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "ChangesSaveMessage"), Environment.NewLine);
					DialogResult res = MessageBoxEx.Show(this, s, AssemblyDetails.ProductName, MessageBoxButtons.YesNo);
					if (res == DialogResult.Yes)
					{
						Globals.ThisAddIn.Data.SaveDataToSettings(true);
						ApplyButtonEnabled = false;
						Dirty = false;
						SiAuto.Main.LogMessage("User selected to save settings.Saving to settings");
						optionsSplitContainer.Panel2.Controls.Clear();
						optionsSplitContainer.Panel2.Controls.Add(_userPrefUserControl);

					}
					else if (res == DialogResult.No)
					{
						Globals.ThisAddIn.Data.ReloadSettings();
						Dirty = false;
						SiAuto.Main.LogMessage("User selected to not save settings.Reloading");
						optionsSplitContainer.Panel2.Controls.Clear();
						optionsSplitContainer.Panel2.Controls.Add(_userPrefUserControl);

					}
				}
				else
				{
					optionsSplitContainer.Panel2.Controls.Clear();
					Globals.ThisAddIn.Data.ReloadSettings();
					optionsSplitContainer.Panel2.Controls.Add(_userPrefUserControl);

				}
			}
			finally
			{
                SiAuto.Main.LeaveMethod(Level.Debug, this, "userPrefToolStripButton_Click");
			}
		}

		/// <summary>
		/// Same sequence as the server button, with the advanced page as the target.
		/// </summary>
		private void advancedToolStripButton_Click(object sender, EventArgs e)
		{
            SiAuto.Main.EnterMethod(Level.Debug, this, "advancedToolStripButton_Click");
            try
            {
                if (SelectedUserControlHasErrors(optionsSplitContainer.Panel2.Controls))
				{
					return;
				}
				if (Dirty)
				{
					string s = string.Format(Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "ChangesSaveMessage"), Environment.NewLine);
					DialogResult res = MessageBoxEx.Show(this, s, AssemblyDetails.ProductName, MessageBoxButtons.YesNo);
					if (res == DialogResult.Yes)
					{
						Globals.ThisAddIn.Data.SaveDataToSettings(true);
						ApplyButtonEnabled = false;
						Dirty = false;
						SiAuto.Main.LogMessage("User selected to save settings.Saving to settings");
						optionsSplitContainer.Panel2.Controls.Clear();
						optionsSplitContainer.Panel2.Controls.Add(_advancedUserControl);

					}
					else if (res == DialogResult.No)
					{
						Globals.ThisAddIn.Data.ReloadSettings();
						Dirty = false;
						SiAuto.Main.LogMessage("User selected to not save settings.Reloading");
						optionsSplitContainer.Panel2.Controls.Clear();
						optionsSplitContainer.Panel2.Controls.Add(_advancedUserControl);

					}
				}
				else
				{
					optionsSplitContainer.Panel2.Controls.Clear();
					Globals.ThisAddIn.Data.ReloadSettings();
					optionsSplitContainer.Panel2.Controls.Add(_advancedUserControl);

				}
          }
			finally
			{
                SiAuto.Main.LeaveMethod(Level.Debug, this, "advancedToolStripButton_Click");
			}
		}

        private void aboutToolStripButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "aboutToolStripButton_Click");
            try
            {
                // Shown modally with this form as owner; the using block disposes it when the
                // dialog closes.
                using (var aboutWindowForm = new AboutWindowForm())
                {
                    aboutWindowForm.ShowDialog(this);
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "aboutToolStripButton_Click");
            }
        }

        #endregion

        /// <summary>
        /// On show, the Apply button follows the last status: enabled after Error or
        /// PasswordChangeError, disabled after NoError, Syncing or WillTryLogin. With no status yet
        /// or any other status it keeps its current state. On hide, settings are reloaded, so edits
        /// not applied are discarded whatever hid the form.
        /// </summary>
        private void ApplicationOptionsForm_VisibleChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ApplicationOptionsForm_VisibleChanged");
            try
            {
                if (Visible)
                {  //Visible has been set to true
                    if (_lastConnectionStatusEventArgs != null)
                    {
                        if (_lastConnectionStatusEventArgs.Status == ConnectionStatus.Error ||
                            _lastConnectionStatusEventArgs.Status == ConnectionStatus.PasswordChangeError)
                        {
                                ApplyButtonEnabled = true;
                                return;
                        }

                        if (_lastConnectionStatusEventArgs.Status == ConnectionStatus.NoError ||
                            _lastConnectionStatusEventArgs.Status == ConnectionStatus.Syncing ||
                             _lastConnectionStatusEventArgs.Status == ConnectionStatus.WillTryLogin)
                        {
                                ApplyButtonEnabled = false;
                                return;
                        }
                    }

                }
                else
                {  //visible has been set to false
                    Globals.ThisAddIn.Data.ReloadSettings();
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ApplicationOptionsForm_VisibleChanged");
            }
        }

        /// <summary>
        /// Saves with false while the contact syncer reports a sync in progress, otherwise with
        /// true. It then clears Dirty and Apply. The form hides only when a status has been seen
        /// and it is not Error, PasswordChangeError or WillTryLogin. In those cases, or with no
        /// status yet, the dialog stays open so the user can see the outcome.
        /// </summary>
        private void ApplyButtonActions()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "applyButtonActions");
            try
            {
                if (Globals.ThisAddIn.ContactSyncer.SyncInProgress)
                {
                    Globals.ThisAddIn.Data.SaveDataToSettings(false);
                }
                else
                {
                    Globals.ThisAddIn.Data.SaveDataToSettings(true);
                }
                
                ApplyButtonEnabled = false;
                Dirty = false;

                if (_lastConnectionStatusEventArgs != null)
                {
                    if (_lastConnectionStatusEventArgs.Status == ConnectionStatus.Error ||
                        _lastConnectionStatusEventArgs.Status == ConnectionStatus.PasswordChangeError)
                    {
                        return;
                    }
                    if (_lastConnectionStatusEventArgs.Status == ConnectionStatus.WillTryLogin)
                    {
                        return;
                    }
                    HideForm();
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "applyButtonActions");
            }
        }
        private void applyButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "applyButton_Click");
            try
            {
                ApplyButtonActions();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "applyButton_Click");
            }
        }

        /// <summary>
        /// Public so other code can dismiss the dialog. It reloads the stored settings, clears the
        /// dirty state and hides the form instead of closing it.
        /// </summary>
        public void CancelButtonActions()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "cancelButtonActions");
            try
            {
                Globals.ThisAddIn.Data.ReloadSettings();

                ApplyButtonEnabled = false;
                Dirty = false;
                HideForm();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "cancelButtonActions");
            }
        }



        private void cancelButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "cancelButton_Click");
            try
            {
                CancelButtonActions();
                
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "cancelButton_Click");
            }
        }

        /// <summary>
        /// A page with validation errors always cancels the close.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "OnFormClosing");
            try
            {
                if (SelectedUserControlHasErrors(optionsSplitContainer.Panel2.Controls))
                {
                    SiAuto.Main.LogMessage("Selected user control has errors. Cancelling close");
                    //Cancel formclose if there still are unresolved errors
                    e.Cancel = true;
                }

                // A user close stays cancelled whatever the answer, so the dialog remains after the
                // prompt; a close by the application or Windows goes on unless a check above set
                // Cancel. Yes saves and No reloads the stored settings.
                if (Dirty)
                {
                    // Cancel only grows here: an earlier validation cancel is kept, and a user
                    // close is cancelled before the prompt appears.
                    e.Cancel = e.Cancel || e.CloseReason == CloseReason.UserClosing;
                    SiAuto.Main.LogMessage("Selected user control has unsaved changeds. Showing messagebox");
                    string s = string.Format(Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "ChangesSaveMessage"), Environment.NewLine);
                    DialogResult res = MessageBoxEx.Show(this, s, AssemblyDetails.ProductName, MessageBoxButtons.YesNo);
                    if (res == DialogResult.Yes)
                    {
                        SiAuto.Main.LogMessage("User selected to save settings.Saving to settings");
                        Globals.ThisAddIn.Data.SaveDataToSettings(true);
                        ApplyButtonEnabled = false;
                        Dirty = false;
                    }
                    else if (res == DialogResult.No)
                    {
                        SiAuto.Main.LogMessage("User selected to not save settings.Reloading");
                        Globals.ThisAddIn.Data.ReloadSettings();
                        Dirty = false;
                    }
                }

                // Every user close ends as a hide, so the form instance survives for later use
                // through Globals.ThisAddIn.AppOptionsForm. Hiding also triggers VisibleChanged,
                // which reloads settings. Closes for other reasons proceed unless cancelled above.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    HideForm();
                }
                // Called last so FormClosing handlers receive the Cancel value decided above.
                base.OnFormClosing(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "OnFormClosing");
            }
        }

        private void ApplicationOptionsForm_Load(object sender, EventArgs e)
        {
            
        }

		/// <summary>
		/// Disposes the designer's component container, which owns the tooltip, before the base
		/// form disposes the controls it holds.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
