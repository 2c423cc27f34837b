/*
 * Reads contacts from every Outlook store and sends them to a server, using two BackgroundWorkers
 * that run one after the other. StartCheckingContacts, called manually or from the
 * System.Timers.Timer through TimerElapsed, starts the reader. The reader's DoWork walks stores
 * and contact folders, turns each ContactItem into a Contact with an SMTP address, cleaned phone
 * numbers and optional picture data, and queues it in a locked list. The reader's
 * RunWorkerCompleted then starts the upload worker, which drains that list in read order and calls
 * PhBookImport for each contact between 'start' and 'finish' stage calls, using credentials cached
 * when the read began. Progress reaches the UI through StatusChangedContactSyncerEvent,
 * SumChangedEvent and IgnoredContactsEvent, while DoWork stores the schedule and arms the next
 * timer tick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using myPortalSmartAddin.DataEntities;
using myPortalSmartAddin.Helpers;
using myPortalSmartAddin.Logging;
using Contact = myPortalSmartAddin.Contacts.Contact;
using Folder = Microsoft.Office.Interop.Outlook.Folder;
using Exception = System.Exception;
using Marshal = System.Runtime.InteropServices.Marshal;
using System.Globalization;
using System.Threading;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Drawing.Imaging;
using System.Drawing;
using Gurock.SmartInspect;


namespace myPortalSmartAddin.Contacts
{
    /// <summary>
    /// Holds one reader worker and one upload worker. Either may be replaced by a fresh instance
    /// while a sync runs, so code that needs the current worker reads the fields instead of keeping
    /// its own reference.
    /// </summary>
    public class ContactSyncer : IDisposable
    {
        /// <summary>
        /// Each of these three MAPI named-property paths is passed to PropertyAccessor.GetProperty
        /// by the matching GetRecipientEntryIdExchangeAddressN. The binary value read is turned
        /// into an entry-ID string for Session.GetRecipientFromID. They are consulted only when the
        /// corresponding address type is EX.
        /// </summary>
        private const string Email1EntryIdPropertyAccessor = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80850102";
        private const string Email2EntryIdPropertyAccessor = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80950102";
        private const string Email3EntryIdPropertyAccessor = "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80A50102";
        //PR_ATTR_HIDDEN
        private const string PrAttrHidden = "http://schemas.microsoft.com/mapi/proptag/0x10F4000B";
        /// <summary>
        /// Name of the subfolder under the user's temp path where contact pictures are extracted
        /// and resized. Files in it are named C_&lt;EntryID&gt;.jpg, C_&lt;EntryID&gt;_s.jpg and
        /// C_&lt;EntryID&gt;_l.jpg, and CleanupContactPictures tries to delete each C_*.jpg there
        /// before a scheduled sync.
        /// </summary>
        private const string PictureCache = "PCache";

        /// <summary>
        /// Only compared in OnContactsReadFinished. More queued contacts than this brings up a
        /// warning, but the full list is still uploaded: with 3001 contacts read, the user is
        /// warned and 3001 are sent.
        /// </summary>
        private const int MaxAllowedImports = 3000;

        /// <summary>
        /// Static, so shared by every ContactSyncer. These are the defaults for a first run (one
        /// day). CheckSyncSettingsForConsistency overwrites both when stored settings don't match
        /// the selected index, and DoWork reloads Interval from storage once a scheduled time has
        /// passed.
        /// </summary>
        public static SyncTimeSpan SyncTimeSpan = SyncTimeSpan.Days;
        public static int Interval = 1;
        /// <summary>
        /// Number of contacts the upload loop waits for. It is set to the queue length when the
        /// upload starts and lowered to SyncedContacts on cancellation, so that the wait in the
        /// finally block can end.
        /// </summary>
        private int _contactsToImport;
        /// <summary>
        /// Queue shared by both workers. The reader appends under _contactlock and the uploader
        /// removes from the front under the same lock, so contacts are sent in the order they were
        /// read.
        /// </summary>
        private readonly List<Contact> _lContacts = new List<Contact>();
        private readonly Object _contactlock = new Object();

        /// <summary>
        /// Ignored contacts with their reason and Outlook entry ID. The same instance is handed to
        /// IgnoredContactsEvent handlers and is cleared at the start of every read, so a handler
        /// that keeps the reference sees it emptied and refilled.
        /// </summary>
        private readonly TupleList<Contact, IgnoredContactReason, string> _tlIgnoredContacts =
            new TupleList<Contact, IgnoredContactReason, string>();

        /// <summary>
        /// Created here and replaced by new instances in StartCheckingContacts and
        /// OnContactsReadFinished. Every new instance needs its flags and handler wiring before
        /// RunWorkerAsync.
        /// </summary>
        private BackgroundWorker _bgwContactReaderChecker = new BackgroundWorker();
        private BackgroundWorker _bgwContactToWsiSyncer = new BackgroundWorker();

        /// <summary>
        /// Static, so one schedule timer serves all instances. SetTimer stops the old one before
        /// replacing it, and TimerElapsed stops it on each tick.
        /// </summary>
        private static System.Timers.Timer _timer;
        /// <summary>
        /// DoWork sets this to true when it finds that the stored sync time has already passed. It
        /// sets it back to false when the new date is the manual-only marker. The branch for a
        /// future date leaves it untouched.
        /// </summary>
        public bool _syncOperationPending = false;

        /// <summary>
        /// Every log call in this class goes to SmartInspect's main session through this property.
        /// </summary>
        private static Gurock.SmartInspect.Session Log
        {
            get { return SiAuto.Main; }
        }


        /// <summary>
        /// Both events are raised from CheckContacts, which runs on the reader's worker thread, and
        /// from RaiseSumAndIgnoredContactsEventToZero on the caller's thread, so handlers must cope
        /// with either thread.
        /// </summary>
        public event EventHandler<SumOfContactsArgs> SumChangedEvent;
        public event EventHandler<IgnoredContactsArgs> IgnoredContactsEvent;


        /// <summary>
        /// Carries status text to the UI. It is raised by the cancel methods, by both
        /// ProgressChanged handlers and by the upload worker's RunWorkerCompleted. Most raisers
        /// fire it only while AppOptionsForm exists, because they read resource strings from that
        /// form.
        /// </summary>
        public event EventHandler<ConnectionStatusEventArgs> StatusChangedContactSyncerEvent;

        /// <summary>
        /// Raised only once the matching worker's RunWorkerCompleted reports Cancelled. The cancel
        /// methods, by contrast, return as soon as CancelAsync has been requested.
        /// </summary>
        public event EventHandler contactReaderReallyCancelled;
        public event EventHandler contactToWsiSyncerReallyCancelled;
        


        /// <summary>
        /// Null-safe, unlike SyncInProgress, which reads both workers directly.
        /// </summary>
        public bool ContactReaderIsBusy
        {
            get { return _bgwContactReaderChecker != null && _bgwContactReaderChecker.IsBusy; }
        }

        public bool WsiSyncerIsBusy
        {
            get { return _bgwContactToWsiSyncer != null && _bgwContactToWsiSyncer.IsBusy; }
        }

        /// <summary>
        /// Compared with _contactsToImport by the upload loop and by the cancellation wait in
        /// WriteAllContactsToWsi. That method sets it to zero before sending and leaves those loops
        /// only once this value reaches the target, so it has to advance once per imported contact.
        /// </summary>
        public int NumOfImportedContacts { get; set; }

        /// <summary>
        /// Reading this property also asks the add-in to invalidate the SynchronizeNowButton ribbon
        /// control, so each check refreshes that button. The value is true while either worker is
        /// busy.
        /// </summary>
        public bool SyncInProgress
        {
            get
            {
                Globals.ThisAddIn.InvalidateRibbonControl("SynchronizeNowButton");
                return _bgwContactReaderChecker.IsBusy || _bgwContactToWsiSyncer.IsBusy;
            }
        }

        private int NumOfIgnoredContacts { get; set; }
        public int SumOfContactsFound { get; private set; }
        /// <summary>
        /// Counts contacts handed to PhBookImport in the current upload. It is reset by the
        /// reader's DoWork and by TimerElapsed.
        /// </summary>
        private int SyncedContacts { get; set; }

        /// <summary>
        /// Captured from Globals.ThisAddIn.Data at the start of each read and used by the upload
        /// for the start stage, every import and the finish stage, so a change of login during a
        /// sync does not reach the running upload.
        /// </summary>
        public string CachedUsername { get; set; }
        public string CachedSession { get; set; }

        #region CtorAndDispose

        /// <summary>
        /// Order matters: the flags set by InitBackgroundWorkers must be in place before any
        /// RunWorkerAsync, because BackgroundWorker throws on ReportProgress or CancelAsync when
        /// WorkerReportsProgress or WorkerSupportsCancellation is false.
        /// </summary>
        public ContactSyncer()
        {
            Log.EnterMethod(Level.Debug, this, "ContactSyncer");
            try
            {
                //Initialize Backgroundworkers
                InitBackgroundWorkers();
                InitBackgroundWorkersEvents();

                // Initialize User Interface
                InitNumericLabels();
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "ContactSyncer");
            }
        }

        /// <summary>
        /// Disposes only the two workers currently held in the fields. The static timer is left as
        /// it is.
        /// </summary>
        public void Dispose()
        {
            Log.EnterMethod(Level.Debug, this, "Dispose()");
            try
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "Dispose()");
            }
        }

        protected virtual void Dispose(bool bDispose)
        {
            Log.EnterMethod(Level.Debug, this, "Dispose(bool bDispose)");
            try
            {
                // With false nothing is released; only the call from Dispose() passes true and
                // reaches the workers.
                if (!bDispose) return;

                _bgwContactReaderChecker.Dispose();
                _bgwContactToWsiSyncer.Dispose();
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "Dispose(bool bDispose)");
            }
        }

        #endregion

        /// <summary>
        /// Only sets CancellationPending on the reader. EnumerateStores and EnumerateContactFolders
        /// poll it and stop at the next store, folder or row, and the Cancelled outcome arrives
        /// later through RunWorkerCompleted. The Cancelling status is shown only when a listener
        /// and AppOptionsForm exist.
        /// </summary>
        public void _bgwContactReaderChecker_Cancel_Operation()
        {
            Log.EnterMethod(Level.Debug, this, "_bgwContactReaderChecker_Cancel_Operation");
            try
            {
                // Cancel the asynchronous operation. 
                _bgwContactReaderChecker.CancelAsync();

                // Actually we have to wait untill the BGW really runs the RunWorkerCompleted...
                if (StatusChangedContactSyncerEvent != null && Globals.ThisAddIn.AppOptionsForm != null)
                    StatusChangedContactSyncerEvent(this,
                        new ConnectionStatusEventArgs(ConnectionStatus.SyncingCancelling,
                            @"Please wait.Syncing is been aborted...", String.Empty));
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "_bgwContactReaderChecker_Cancel_Operation");
            }
        }


        /// <summary>
        /// Same pattern for the upload worker. WriteAllContactsToWsi checks CancellationPending
        /// before each contact, so a contact already being imported is finished first.
        /// </summary>
        public void _bgwContactToWSISyncer_Cancel_Operation()
        {
            Log.EnterMethod(Level.Debug, this, "_bgwContactToWSISyncer_Cancel_Operation");
            try
            {
                // Cancel the asynchronous operation. 
                _bgwContactToWsiSyncer.CancelAsync();

                // Actually we have to wait untill the BGW really runs the RunWorkerCompleted...
                if (StatusChangedContactSyncerEvent != null && Globals.ThisAddIn.AppOptionsForm != null)
                    StatusChangedContactSyncerEvent(this,
                        new ConnectionStatusEventArgs(ConnectionStatus.SyncingCancelling,
                            @"Please wait.Syncing is been aborted...", String.Empty));
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "_bgwContactToWSISyncer_Cancel_Operation");
            }
        }


        /// <summary>
        /// Cancels whichever workers are busy and does nothing when neither is. When both are busy,
        /// the reader is asked to stop first and then the uploader, one right after the other,
        /// without waiting for either to complete.
        /// </summary>
        public void ContactImport_Cancel_Operation()
        {
            Log.EnterMethod(Level.Debug, this, "ContactImport_Cancel_Operation");
            try
            {
                // Cancel the asynchronous operation. 

                //Both BackgroundWorkers were busy. First cancel the one with the WSI.
                //Wait for it to finish- RunWorkerCompleted fires ans then cancel the other one
                if (_bgwContactReaderChecker.IsBusy && _bgwContactToWsiSyncer.IsBusy)
                {
                    Log.LogMessage("Both backgroundworkers where busy! Aborting");
                    _bgwContactReaderChecker_Cancel_Operation();
                    _bgwContactToWSISyncer_Cancel_Operation();
                    return;
                }

                if (_bgwContactToWsiSyncer.IsBusy)
                {
                    Log.LogMessage("TheContactToWsiSyncer was busy. Aborting");
                    _bgwContactToWSISyncer_Cancel_Operation();
                    return;
                }

                if (_bgwContactReaderChecker.IsBusy)
                {
                    Log.LogMessage("The ContactReaderChecker was busy. Aborting");
                    _bgwContactReaderChecker_Cancel_Operation();
                    return;
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "ContactImport_Cancel_Operation");
            }
        }

        #region BackgroundWorker - Methods

        /// <summary>
        /// The ContactReaderBackgrounWorker RunWorkerCompleted Event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwContactsReaderChecker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log.EnterMethod(Level.Debug, this, "bgwContactsReaderChecker_RunWorkerCompleted");
            try
            {
                Log.LogMessage("finished checking contacts in backGroundWorker");

                // An error ends the chain here: no upload is started and no cancelled event is
                // raised. The queue keeps the partly read contacts until the next read clears it
                // in CheckContacts.
                if (e.Error != null)
                {
                    Log.LogMessage("There was an error in the bgwContactssReaderChecker");
                    Log.LogError(e.Error.Message);
                }
                else if (e.Cancelled)
                {
                    // The user canceled the operation.
                    Log.LogWarning("The bgwContactsReaderChecker was cancelled");
                    // A cancelled read is reported only through contactReaderReallyCancelled; no
                    // status event is raised here, and the upload is not started.
                    OnContactsReadCancelled();
                }
                else OnContactsReadFinished();
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "bgwContactsReaderChecker_RunWorkerCompleted");
            }
        }


        /// <summary>
        /// The ContactToWSISyncer BackgroundWorker - RunWorkerCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwContactToWSISyncer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log.EnterMethod(Level.Debug, this, "bgwContactToWSISyncer_RunWorkerCompleted");
            try
            {
                // On an error the method returns before any status event and before CachedUsername
                // and CachedSession are cleared.
                if (e.Error != null)
                {
                    Log.LogMessage("There was an error in the bgwContactToWSISyncer");
                    Log.LogError(e.Error.Message);
                    return;
                }
                
                // After a cancel this returns, so the cancelled message stays and the cached
                // credentials are left for the next read to replace.
                if (e.Cancelled)
                {
                    if (StatusChangedContactSyncerEvent != null && Globals.ThisAddIn.AppOptionsForm != null)
                        StatusChangedContactSyncerEvent(this,
                            new ConnectionStatusEventArgs(ConnectionStatus.NoError,
                                Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "SyncCancelledMessage"),
                                    String.Empty));
                    // The user canceled the operation.
                    Log.LogWarning("The bgwContactToWSISyncer was cancelled");
                    OnContactToWsiSyncerCancelled();
                    return;
                }

                Log.LogMessage("finished writing contacts to WSI");

                // Success status. It is only sent while AppOptionsForm exists, because both texts
                // come from that form's resources.
                if (StatusChangedContactSyncerEvent != null && Globals.ThisAddIn.AppOptionsForm != null)
                    StatusChangedContactSyncerEvent(this,
                        new ConnectionStatusEventArgs(ConnectionStatus.NoError,
                            Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "LoggedInMessage"),
                                Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "LoggedInSucMessage")));
                // The cached credentials are cleared once the current upload worker completes; a
                // replaced worker leaves them to the new one. The next read repopulates them in
                // the reader's DoWork.
                if (sender == _bgwContactToWsiSyncer)
                {
                    CachedUsername = string.Empty;
                    CachedSession = string.Empty;
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "bgwContactToWSISyncer_RunWorkerCompleted");
            }
        }

        /// <summary>
        /// Resets the found and synced counters and snapshots the credentials before reading, so
        /// they describe this read and the upload that follows it. The worker passed as sender is
        /// the one whose CancellationPending the enumeration polls.
        /// </summary>
        private void bgwContactsReaderChecker_DoWork(object sender, DoWorkEventArgs e)
        {
            Log.EnterThread(Level.Message, "bgwContactsReaderChecker_DoWork");
            try
            {
                BackgroundWorker bwAsync = sender as BackgroundWorker;

                // Init numeric labels 
                SumOfContactsFound = 0;
                SyncedContacts = 0;

                CachedUsername = Globals.ThisAddIn.Data.Username;
                CachedSession = Globals.ThisAddIn.Data.SessionId;

                Log.LogMessage("start checking contacts in backGroundWorker");
                CheckContacts(bwAsync, e); // Log Time Elapsed in the Method
            }
            finally
            {
                Log.LeaveThread(Level.Message, "bgwContactsReaderChecker_DoWork");
            }
        }

        /// <summary>
        /// The BackgroundWorker that writes the found Contacts to the WSI.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwContactToWSISyncer_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs the whole upload on the worker thread. On cancellation WriteAllContactsToWsi
            // sets e.Cancel, which is what makes RunWorkerCompleted see Cancelled.
            Log.EnterThread(Level.Message, "bgwContactToWSISyncer_DoWork");

            try
            {
                BackgroundWorker bwAsync = sender as BackgroundWorker;

                Log.LogMessage("start to write contacts to WSI");
                WriteAllContactsToWsi(bwAsync, e); // Logs Time elapsed within the method
            }
            finally
            {
                Log.LeaveThread(Level.Message, "bgwContactToWSISyncer_DoWork");
            }
        }
        #endregion

        #region UIModificationsAndEvents

        /// <summary>
        /// Init the numeric labels - number of contacts, synced amount etc.
        /// </summary>
        private void InitNumericLabels()
        {
            // Resets only the ignored count, the ignored list and the found sum; SyncedContacts is
            // reset elsewhere. Callers run RaiseSumAndIgnoredContactsEventToZero afterwards to
            // push the zeros to listeners.
            Log.EnterMethod(Level.Debug, this, "InitNumericLabels");
            try
            {
                NumOfIgnoredContacts = 0;
                _tlIgnoredContacts.Clear();
                SumOfContactsFound = 0;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, @"InitNumericLabels()");
            }
        }

        /// <summary>
        /// Initialize the BackgroundWorkerEvents
        /// </summary>
        private void InitBackgroundWorkersEvents()
        {
            // Subscribes the handlers for both workers. It must run exactly once per new pair of
            // workers, because subscribing again on the same instances would make each handler run
            // twice per event.
            Log.EnterMethod(Level.Debug, this, @"InitBackgroundWorkersEvents()");
            try
            {
                // Handle the Backgroundworker events here.
                _bgwContactReaderChecker.DoWork += bgwContactsReaderChecker_DoWork;
                _bgwContactReaderChecker.RunWorkerCompleted += bgwContactsReaderChecker_RunWorkerCompleted;

                _bgwContactToWsiSyncer.DoWork += bgwContactToWSISyncer_DoWork;
                _bgwContactToWsiSyncer.RunWorkerCompleted += bgwContactToWSISyncer_RunWorkerCompleted;

                //BackgroundWorker Progress events
                _bgwContactReaderChecker.ProgressChanged += _bgwContactReaderChecker_ProgressChanged;
                _bgwContactToWsiSyncer.ProgressChanged += _bgwContactToWSISyncer_ProgressChanged;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, @"InitBackgroundWorkersEvents()");
            }
        }

        private void InitBackgroundWorkers()
        {
            Log.EnterMethod(Level.Debug, this, @"InitBackgroundWorkers()");
            try
            {
                _bgwContactReaderChecker.WorkerReportsProgress = true;
                _bgwContactToWsiSyncer.WorkerReportsProgress = true;

                _bgwContactReaderChecker.WorkerSupportsCancellation = true;
                _bgwContactToWsiSyncer.WorkerSupportsCancellation = true;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, @"InitBackgroundWorkers()");
            }
        }

        /// <summary>
        /// Wires only the upload worker, for OnContactsReadFinished, which replaces that worker
        /// alone. Calling it on an instance that is already wired would double every handler.
        /// </summary>
        private void ReInitWsiSyncBackgroundWorker()
        {
            Log.EnterMethod(Level.Debug, this, @"ReInitWsiSyncBackgroundWorker()");
            try
            {
                _bgwContactToWsiSyncer.WorkerReportsProgress = true;
                _bgwContactToWsiSyncer.WorkerSupportsCancellation = true;
                _bgwContactToWsiSyncer.DoWork += bgwContactToWSISyncer_DoWork;
                _bgwContactToWsiSyncer.RunWorkerCompleted += bgwContactToWSISyncer_RunWorkerCompleted;
                _bgwContactToWsiSyncer.ProgressChanged += _bgwContactToWSISyncer_ProgressChanged;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, @"ReInitWsiSyncBackgroundWorker()");
            }
        }

        /// <summary>
        /// Sends the current values, not literal zeros; callers run InitNumericLabels first, so the
        /// values are zero at that point. The UI then shows a sum of 0 and 0 ignored until the new
        /// read reports its totals.
        /// </summary>
        private void RaiseSumAndIgnoredContactsEventToZero()
        {
            if (SumChangedEvent != null)
            {
                Log.LogMessage(@"Notify sum of contacts found has changed: {0}", SumOfContactsFound);
                SumChangedEvent(this, new SumOfContactsArgs(SumOfContactsFound));
            }
            if (IgnoredContactsEvent != null)
            {
                Log.LogMessage(@"Notify num of Ignored Contacts has changed: {0}", NumOfIgnoredContacts);
                IgnoredContactsEvent(this, new IgnoredContactsArgs(NumOfIgnoredContacts, _tlIgnoredContacts));
            }
        }

        #endregion

        #region STARTCHEKCINGCONTACT

        /// <summary>
        /// Checks outlook contacts and send them to WSI server.
        /// </summary>
        /// <param name="isScheduled">True when sync is not started manually.False when manual sync is started</param>
        internal void StartCheckingContacts(bool isScheduled)
        {
            Log.EnterMethod(Level.Debug, this, "StartCheckingContacts");
            try
            {
                Log.LogBool(Level.Message, "_bgwContactReaderChecker.IsBusy", _bgwContactReaderChecker.IsBusy);
                Log.LogBool(Level.Message, "_bgwContactToWsiSyncer.IsBusy", _bgwContactToWsiSyncer.IsBusy);
                // Three cases. A manual request while a sync runs asks the user first, and
                // answering No leaves everything running. A scheduled request while a sync runs
                // takes over without asking. Otherwise the read simply starts. Nothing starts
                // unless Data.LoggedIn is true; when logged out, the options form's
                // user-preference button is disabled if the form is open.
                if (SyncInProgress && !isScheduled)
                {
                    var parentWindow = Globals.ThisAddIn.Application.ActiveWindow();
                    var parentWinOut = new OutlookWin32Window(parentWindow);
                    DialogResult dialogResult =
                        MessageBoxEx.Show(parentWinOut,
                            Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "SyncIsRunningMessage"),
                            AssemblyDetails.ProductName,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dialogResult.Equals(DialogResult.Yes))
                    {
                        //Sync running manualy by user. Could have been scheduled befor beeing service off. Run Manual Sync immediatelly.
                        if (!_bgwContactReaderChecker.IsBusy && _bgwContactToWsiSyncer.IsBusy)
                        {
                            Log.LogMessage(
                                @"_bgwContactReaderChecker is not busy but _bgwContactReaderChecker will execute after cancelling _bgwContactToWsiSyncer.");
                            Globals.ThisAddIn.ContactSyncer._bgwContactToWSISyncer_Cancel_Operation();
                            if (Globals.ThisAddIn.Data.LoggedIn)
                            {
                                _bgwContactReaderChecker = new BackgroundWorker();
                                _bgwContactToWsiSyncer = new BackgroundWorker();
                                //Initialize Backgroundworkers
                                InitBackgroundWorkers();
                                InitBackgroundWorkersEvents();

                                // Initialize User Interface
                                InitNumericLabels();
                                // Zeros are published before the new read starts, so the UI does
                                // not show the previous run's totals while the old workers wind
                                // down.
                                RaiseSumAndIgnoredContactsEventToZero();
                                _bgwContactReaderChecker.RunWorkerAsync();
                            }
                            else
                            {
                                Log.LogMessage(
                                    @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                                if (Globals.ThisAddIn.AppOptionsForm != null)
                                    Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                            }
                        }
                        else if (_bgwContactReaderChecker.IsBusy && !_bgwContactToWsiSyncer.IsBusy)
                        {
                            // Only the reader is busy here, yet both instances are recreated, so
                            // the idle upload worker is swapped out too.
                            Log.LogMessage(
                                @"_bgwContactReaderChecker is busy _bgwContactReaderChecker  will execute after cancelling _bgwContactReaderChecker.");
                            Globals.ThisAddIn.ContactSyncer._bgwContactReaderChecker_Cancel_Operation();
                            if (Globals.ThisAddIn.Data.LoggedIn)
                            {
                                _bgwContactReaderChecker = new BackgroundWorker();
                                _bgwContactToWsiSyncer = new BackgroundWorker();
                                //Initialize Backgroundworkers
                                InitBackgroundWorkers();
                                InitBackgroundWorkersEvents();

                                // Initialize User Interface
                                InitNumericLabels();
                                RaiseSumAndIgnoredContactsEventToZero();
                                _bgwContactReaderChecker.RunWorkerAsync();
                            }
                            else
                            {
                                Log.LogMessage(
                                    @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                                if (Globals.ThisAddIn.AppOptionsForm != null)
                                    Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                            }
                        }
                        else if (_bgwContactReaderChecker.IsBusy && _bgwContactToWsiSyncer.IsBusy)
                        {
                            // Both workers get a cancel request before both are replaced.
                            Log.LogMessage(
                                @"Both background workers are busy. Will execute after cancelling both.");
                            Globals.ThisAddIn.ContactSyncer._bgwContactReaderChecker_Cancel_Operation();
                            Globals.ThisAddIn.ContactSyncer._bgwContactToWSISyncer_Cancel_Operation();
                            if (Globals.ThisAddIn.Data.LoggedIn)
                            {
                                _bgwContactReaderChecker = new BackgroundWorker();
                                _bgwContactToWsiSyncer = new BackgroundWorker();
                                //Initialize Backgroundworkers
                                InitBackgroundWorkers();
                                InitBackgroundWorkersEvents();

                                // Initialize User Interface
                                InitNumericLabels();
                                RaiseSumAndIgnoredContactsEventToZero();
                                _bgwContactReaderChecker.RunWorkerAsync();
                            }
                            else
                            {
                                Log.LogMessage(
                                    @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                                if (Globals.ThisAddIn.AppOptionsForm != null)
                                    Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                            }
                        }
                        else if (!_bgwContactReaderChecker.IsBusy && !_bgwContactToWsiSyncer.IsBusy)
                        {
                            // Reached when SyncInProgress was true but both workers had finished
                            // by the time these checks ran. The existing reader is reused and,
                            // unlike the other branches, the counters are not reset before it
                            // starts.
                            Log.LogMessage(
                                @"None background workers are busy will execute immediatelly.");
                            if (Globals.ThisAddIn.Data.LoggedIn)
                            {
                                _bgwContactReaderChecker.RunWorkerAsync();
                            }
                            else
                            {
                                Log.LogMessage(
                                    @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                                if (Globals.ThisAddIn.AppOptionsForm != null)
                                    Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                            }
                        }
                    }
                }
                else if (SyncInProgress & isScheduled)
                    //Sync scheduled.Manual sync could be running.Should be cancelled. Wait until manual Sync is done, then run scheduled Sync.
                {
                    // The scheduled path repeats the manual branches without a dialog, so a timer
                    // tick always takes over from a running sync.
                    if (!_bgwContactReaderChecker.IsBusy && _bgwContactToWsiSyncer.IsBusy)
                    {
                        Log.LogMessage(
                            @"_bgwContactReaderChecker is not busy but _bgwContactReaderChecker will execute after cancelling _bgwContactToWsiSyncer.");
                        Globals.ThisAddIn.ContactSyncer._bgwContactToWSISyncer_Cancel_Operation();
                        if (Globals.ThisAddIn.Data.LoggedIn)
                        {
                            _bgwContactReaderChecker = new BackgroundWorker();
                            _bgwContactToWsiSyncer = new BackgroundWorker();
                            //Initialize Backgroundworkers
                            InitBackgroundWorkers();
                            InitBackgroundWorkersEvents();

                            // Initialize User Interface
                            InitNumericLabels();
                            RaiseSumAndIgnoredContactsEventToZero();
                            _bgwContactReaderChecker.RunWorkerAsync();
                        }
                        else
                        {
                            Log.LogMessage(
                                @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                            if (Globals.ThisAddIn.AppOptionsForm != null)
                                Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                        }
                    }
                    else if (_bgwContactReaderChecker.IsBusy && !_bgwContactToWsiSyncer.IsBusy)
                    {
                        Log.LogMessage(
                            @"_bgwContactReaderChecker is busy _bgwContactReaderChecker will execute after cancelling _bgwContactReaderChecker.");
                        Globals.ThisAddIn.ContactSyncer._bgwContactReaderChecker_Cancel_Operation();
                        if (Globals.ThisAddIn.Data.LoggedIn)
                        {
                            _bgwContactReaderChecker = new BackgroundWorker();
                            _bgwContactToWsiSyncer = new BackgroundWorker();
                            //Initialize Backgroundworkers
                            InitBackgroundWorkers();
                            InitBackgroundWorkersEvents();

                            // Initialize User Interface
                            InitNumericLabels();
                            RaiseSumAndIgnoredContactsEventToZero();
                            _bgwContactReaderChecker.RunWorkerAsync();
                        }
                        else
                        {
                            Log.LogMessage(
                                @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                            if (Globals.ThisAddIn.AppOptionsForm != null)
                                Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                        }
                    }
                    else if (_bgwContactReaderChecker.IsBusy && _bgwContactToWsiSyncer.IsBusy)
                    {
                        Log.LogMessage(
                            @"Both background workers are busy. Will execute after cancelling both.");
                        Globals.ThisAddIn.ContactSyncer._bgwContactReaderChecker_Cancel_Operation();
                        Globals.ThisAddIn.ContactSyncer._bgwContactToWSISyncer_Cancel_Operation();
                        if (Globals.ThisAddIn.Data.LoggedIn)
                        {
                            _bgwContactReaderChecker = new BackgroundWorker();
                            _bgwContactToWsiSyncer = new BackgroundWorker();
                            //Initialize Backgroundworkers
                            InitBackgroundWorkers();
                            InitBackgroundWorkersEvents();

                            // Initialize User Interface
                            InitNumericLabels();
                            RaiseSumAndIgnoredContactsEventToZero();
                            _bgwContactReaderChecker.RunWorkerAsync();
                        }
                        else
                        {
                            Log.LogMessage(
                                @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                            if (Globals.ThisAddIn.AppOptionsForm != null)
                                Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                        }
                    }
                    else if (!_bgwContactReaderChecker.IsBusy && !_bgwContactToWsiSyncer.IsBusy)
                    {
                        Log.LogMessage(
                            @"None background workers are busy will execute immediatelly.");
                        if (Globals.ThisAddIn.Data.LoggedIn)
                        {
                            _bgwContactReaderChecker.RunWorkerAsync();
                        }
                        else
                        {
                            Log.LogMessage(
                                @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                            if (Globals.ThisAddIn.AppOptionsForm != null)
                                Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                        }
                    }
                }
                else
                {
                    // Nothing is running: the counters are reset, zeros are published, and the
                    // current reader starts.
                    Log.LogMessage(
                        @"None background workers are busy will execute immediatelly.");
                    if (Globals.ThisAddIn.Data.LoggedIn)
                    {
                        InitNumericLabels();
                        RaiseSumAndIgnoredContactsEventToZero();
                        _bgwContactReaderChecker.RunWorkerAsync();
                    }
                    else
                    {
                        Log.LogMessage(
                            @"_bgwContactReaderChecker.RunWorkerAsync() will not be run since client is not logged in");
                        if (Globals.ThisAddIn.AppOptionsForm != null)
                            Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception while choosing or starting, for example from RunWorkerAsync on a
                // worker that is still busy, is only logged. No sync starts and the caller is not
                // told.
                Log.LogException(err);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "StartCheckingContacts");
            }
        }
        #endregion

        #region GetSMTPFromContact

        // The Method is able to get a recipients Address in SMTP format even if the ContactItem has a
        // GAL (exchange) entry as first address.
        // Only SMTP-friendly reply addresses can be sent to the server.
        // The 1st must be tried first
        private string GetSmtpFromExchangeAddress1(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpFromExchangeAddress1");
            try
            {
                // Reads the Email1 entry ID and resolves it. An empty ID still goes to the lookup,
                // and a failing lookup yields an empty string.
                string sRecipientEntryId = GetRecipientEntryIdExchangeAddress1(foundContact);
                return GetSmtpFromRecipientOfEntryId(foundContact, sRecipientEntryId);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpFromExchangeAddress1");
            }
        }

        private string GetSmtpFromExchangeAddress2(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpFromExchangeAddress2");
            try
            {
                string sRecipientEntryId = GetRecipientEntryIdExchangeAddress2(foundContact);
                return GetSmtpFromRecipientOfEntryId(foundContact, sRecipientEntryId);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpFromExchangeAddress2");
            }
        }

        private string GetSmtpFromExchangeAddress3(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpFromExchangeAddress3");
            try
            {
                string sRecipientEntryId = GetRecipientEntryIdExchangeAddress3(foundContact);
                return GetSmtpFromRecipientOfEntryId(foundContact, sRecipientEntryId);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpFromExchangeAddress3");
            }
        }

        /// <summary>
        /// Any exception from GetRecipientFromID or from resolving the recipient is logged and
        /// becomes an empty string, which GetSmtpFrom treats as a signal to try the next address.
        /// </summary>
        private string GetSmtpFromRecipientOfEntryId(ContactItem foundContact, string recipientEntryId)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpFromRecipientOfEntryID");
            try
            {
                Recipient oRecipient = foundContact.Application.Session.GetRecipientFromID(recipientEntryId);
                return GetSmtpFromRecepient(oRecipient);
            }
            catch (Exception err)
            {
                Log.LogException(err);
                return string.Empty;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpFromRecipientOfEntryID");
            }
        }

        /// <summary>
        /// Returns the entry ID as a string from PropertyAccessor.BinaryToString. It returns an
        /// empty string when the property is null or reading it throws; the exception is logged,
        /// not rethrown.
        /// </summary>
        private static string GetRecipientEntryIdExchangeAddress1(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress1");
            try
            {
                string sRecipientEntryId = string.Empty;

                PropertyAccessor oPropertyAccessor = foundContact.PropertyAccessor;
                try
                {
                    object eIdProperty = oPropertyAccessor.GetProperty(Email1EntryIdPropertyAccessor);
                    if (eIdProperty != null)
                        sRecipientEntryId = oPropertyAccessor.BinaryToString(eIdProperty);
                }
                catch (Exception err)
                {
                    Log.LogException(err);
                }
                return sRecipientEntryId;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress1");
            }
        }

        /// <summary>
        /// Same shape as the Email1 reader, using the Email2 property; the Email3 reader below
        /// follows it too.
        /// </summary>
        private static string GetRecipientEntryIdExchangeAddress2(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress2");
            try
            {
                string sRecipientEntryId = string.Empty;

                PropertyAccessor oPropertyAccessor = foundContact.PropertyAccessor;
                try
                {
                    object eIdProperty = oPropertyAccessor.GetProperty(Email2EntryIdPropertyAccessor);
                    if (eIdProperty != null)
                        sRecipientEntryId = oPropertyAccessor.BinaryToString(eIdProperty);
                }
                catch (Exception err)
                {
                    Log.LogException(err);
                }
                return sRecipientEntryId;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress2");
            }
        }

        private static string GetRecipientEntryIdExchangeAddress3(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress3");
            try
            {
                string sRecipientEntryId = string.Empty;

                PropertyAccessor oPropertyAccessor = foundContact.PropertyAccessor;
                try
                {
                    object eIdProperty = oPropertyAccessor.GetProperty(Email3EntryIdPropertyAccessor);
                    if (eIdProperty != null)
                        sRecipientEntryId = oPropertyAccessor.BinaryToString(eIdProperty);
                }
                catch (Exception err)
                {
                    Log.LogException(err);
                }
                return sRecipientEntryId;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetRecipientEntryIDExchangeAddress3");
            }
        }

        /// <summary>
        /// A null recipient, or one that Resolve() cannot match, yields an empty string without its
        /// address being read.
        /// </summary>
        private string GetSmtpFromRecepient(Recipient recipient)
        {
            Log.EnterMethod(Level.Debug, "GetSmtpFromRecepient");

            try
            {
                string sReturn = string.Empty;
                if (recipient != null && recipient.Resolve())
                {
                    sReturn = GetRecepientsMail(recipient);
                }
                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetSmtpFromRecepient");
            }
        }

        /// <summary>
        /// An address that passes IsSmtpFormat is used as it is. Anything else, such as an Exchange
        /// address without '@', is replaced by the primary SMTP address of the Exchange user behind
        /// it.
        /// </summary>
        private string GetRecepientsMail(Recipient recipient)
        {
            Log.EnterMethod(Level.Debug, "GetRecepientsMail");
            try
            {
                return !IsSmtpFormat(recipient.Address) ? GetMailInSmtpFromExchange(recipient) : recipient.Address;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetRecepientsMail");
            }
        }

        /// <summary>
        /// Returns an empty string when the recipient has no AddressEntry or GetExchangeUser
        /// returns null.
        /// </summary>
        private static string GetMailInSmtpFromExchange(Recipient recipient)
        {
            Log.EnterMethod(Level.Debug, "GetMailInSmtpFromExchange");
            try
            {
                string sReturn = string.Empty;

                if (recipient.AddressEntry != null)
                {
                    ExchangeUser exchangeItem = recipient.AddressEntry.GetExchangeUser();
                    if (exchangeItem != null)
                        sReturn = exchangeItem.PrimarySmtpAddress;
                }
                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "GetMailInSmtpFromExchange");
            }
        }

        private bool IsSmtpFormat(string sMail)
        {
            Log.EnterMethod(Level.Debug, this, "IsSmtpFormat");
            try
            {
                bool bReturn = false;
                if (string.IsNullOrEmpty(sMail))
                {
                    return false;
                }
                // Requires at least one character before and after the '@': "a@b" passes, "@ab"
                // and "ab@" fail.
                if (sMail.Length < 3)
                {
                    return false;
                }
                if (sMail.Contains("@"))
                {
                    int index = sMail.IndexOf('@');
                    if (index > 0 && index < sMail.Length - 1)
                    {
                        bReturn = true;
                    }
                }
                return bReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "IsSmtpFormat");
            }
        }

        // ContactItem can have either 3 e-mail addresses and/or GAL entries
        public string GetSmtpFrom(ContactItem foundContact)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpFrom");
            try
            {
                string sReturn = string.Empty;

                // The three addresses are only logged here; the result comes from the checks that
                // follow.
                if (!string.IsNullOrEmpty(foundContact.Email1Address))
                {
                    Log.LogMessage(@"foundContact.Email1Address:{0}", foundContact.Email1Address);
                }
                if (!string.IsNullOrEmpty(foundContact.Email2Address))
                {
                    Log.LogMessage(@"foundContact.Email2Address:{0}", foundContact.Email2Address);
                }
                if (!string.IsNullOrEmpty(foundContact.Email3Address))
                {
                    Log.LogMessage(@"foundContact.Email3Address:{0}", foundContact.Email3Address);
                }
                if (foundContact.Email1Address != null)
                {
                    sReturn = GetSmtpForExchangeAddress1(foundContact, sReturn);
                }

                if ((string.IsNullOrEmpty(sReturn)) && (foundContact.Email2Address != null))
                {
                    sReturn = GetSmtpForExchangeAddress2(foundContact, sReturn);
                }
                if ((string.IsNullOrEmpty(sReturn)) && (foundContact.Email3Address != null))
                {
                    sReturn = GetSmtpForExchangeAddress3(foundContact, sReturn);
                }

                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpFrom");
            }
        }

        private string GetSmtpForExchangeAddress1(ContactItem foundContact, string sReturn)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpForExchangeAddress1");
            try
            {
                // For address type 'EX', which is matched exactly and case-sensitively, the
                // address is resolved through the entry-ID property. For any other type the stored
                // Email1Address is returned unchanged, even when it is not SMTP-shaped.
                sReturn = "EX".Equals(foundContact.Email1AddressType)
                              ? GetSmtpFromExchangeAddress1(foundContact)
                              : foundContact.Email1Address;

                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpForExchangeAddress1");
            }
        }

        private string GetSmtpForExchangeAddress2(ContactItem foundContact, string sReturn)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpForExchangeAddress2");
            try
            {
                sReturn = "EX".Equals(foundContact.Email2AddressType)
                              ? GetSmtpFromExchangeAddress2(foundContact)
                              : foundContact.Email2Address;
                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpForExchangeAddress2");
            }
        }

        private string GetSmtpForExchangeAddress3(ContactItem foundContact, string sReturn)
        {
            Log.EnterMethod(Level.Debug, this, "GetSmtpForExchangeAddress3");
            try
            {
                sReturn = "EX".Equals(foundContact.Email3AddressType)
                              ? GetSmtpFromExchangeAddress3(foundContact)
                              : foundContact.Email3Address;
                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetSmtpForExchangeAddress3");
            }
        }
        #endregion

        #region FROMOUTLOOKCONTACTS

        /// <summary>
        /// Keeps only the characters IsDialableDigit accepts, so more than whitespace is removed:
        /// '+49 (89) 123.45' becomes '+49(89)12345'. Null or empty input returns an empty string,
        /// never null.
        /// </summary>
        private string RemoveWhiteSpaceFromPhoneNumber(string sNumber)
        {
            Log.EnterMethod(Level.Debug, this, "RemoveWhiteSpaceFromPhoneNumber");
            try
            {
                var sReturn = string.Empty;
                if (string.IsNullOrEmpty(sNumber))
                {
                    return sReturn;
                }
                int numLength = sNumber.Length;
                for (int i = 0; i < numLength; i++)
                {
                    // Each character is checked as a one-character string, so letters, such as
                    // those in vanity numbers, are dropped as well.
                    string sTemp = sNumber.Substring(i, 1);
                    if (IsDialableDigit(sTemp))
                    {
                        sReturn += sTemp;
                    }
                }
                return sReturn;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "RemoveWhiteSpaceFromPhoneNumber");
            }
        }

        /// <summary>
        /// Accepts only ASCII digits and + * # ( ) -. Every other character, including spaces,
        /// dots, slashes and non-ASCII digits, is rejected.
        /// </summary>
        private bool IsDialableDigit(string sTemp)
        {
            if (sTemp == "0" || sTemp == "1" || sTemp == "2" || sTemp == "3" || sTemp == "4" || sTemp == "5" ||
                sTemp == "6" || sTemp == "7" || sTemp == "8" || sTemp == "9" || sTemp == "+" || sTemp == "*" ||
                sTemp == "#" || sTemp == "(" || sTemp == ")" || sTemp == "-")
                return true;
            return false;
        }

        /// <summary>
        /// Builds the Contact from name, phone, business address, e-mail and fax fields. The three
        /// phone helpers write directly onto the new Contact. Pictures are read only when
        /// ImportProfilePictures is set and the paths dictionary holds the resized files.
        /// </summary>
        private Contact GetContactForContactItem(ContactItem foundContact, Dictionary<string, string> paths)
        {
            Log.EnterMethod(Level.Debug, this, "GetContactForContactItem");
            try
            {
                var contact = new Contact(foundContact.EntryID)
                {
                    FirstName = foundContact.FirstName,
                    MiddleName = foundContact.MiddleName,
                    Surname = foundContact.LastName,
                    Displayname = foundContact.FullName
                };
                GetBusinessPhoneFromContactItem(foundContact, contact);
                GetHomePhoneFromContactItem(foundContact, contact);
                GetMobilePhoneFromContactItem(foundContact, contact);

                // Stored as text in the invariant culture, so the format does not depend on the
                // user's regional settings.
                contact.LastModificationTime = foundContact.LastModificationTime.ToString(CultureInfo.InvariantCulture);

                contact.ImAddress = foundContact.IMAddress;
                contact.Title = foundContact.Title;
                contact.City = foundContact.BusinessAddressCity;
                contact.Street = foundContact.BusinessAddressStreet;
                contact.CountryName = foundContact.BusinessAddressCountry;
                contact.Department = foundContact.Department;
                contact.Company = foundContact.CompanyName;
                // May be empty when no address yields an SMTP value. An empty e-mail does not
                // cause the contact to be ignored.
                contact.Email = GetSmtpFrom(foundContact);
                contact.BusinessFaxNumber = foundContact.BusinessFaxNumber;
                contact.HomeFaxNumber = foundContact.HomeFaxNumber;
                contact.OtherFaxNumber = foundContact.OtherFaxNumber;
                if (Globals.ThisAddIn.Data.ImportProfilePictures)
                {
                    string profileSmallPicturePath;
                    // The key names must match those added in GetContactPicturePaths; the
                    // 'PicturePath' entry for the unresized file is not read here. Each Image is
                    // disposed right after encoding, which releases the lock Image.FromFile keeps
                    // on the file so a later cleanup can delete it.
                    if (paths.TryGetValue(@"smallPicturePath", out profileSmallPicturePath))
                        using (var image = Image.FromFile(profileSmallPicturePath))
                            contact.XLasPicturlS =
                                ImageUtils.ImageToBase64String(image, ImageFormat.Jpeg);
                    string profileLargePicturePath;
                    if (paths.TryGetValue(@"largePicturePath", out profileLargePicturePath))
                        using (var image = Image.FromFile(profileLargePicturePath))
                            contact.XLasPicturl =
                                ImageUtils.ImageToBase64String(image, ImageFormat.Jpeg);
                }
                return contact;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetContactForContactItem");
            }
        }

        /// <summary>
        /// The mobile number is cleaned only when it is non-empty, so it can stay null, while the
        /// home and business numbers end up as strings after cleaning.
        /// </summary>
        private void GetMobilePhoneFromContactItem(ContactItem foundContact, Contact contact)
        {
            Log.EnterMethod(Level.Debug, this, "GetMobilePhoneFromContactItem");
            try
            {
                contact.MobileNumber = foundContact.MobileTelephoneNumber;
                if (!string.IsNullOrEmpty(contact.MobileNumber))
                {
                    contact.MobileNumber = RemoveWhiteSpaceFromPhoneNumber(contact.MobileNumber);
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetMobilePhoneFromContactItem");
            }
        }

        private void GetHomePhoneFromContactItem(ContactItem foundContact, Contact contact)
        {
            Log.EnterMethod(Level.Debug, this, "GetHomePhoneFromContactItem");
            try
            {
                // Home2TelephoneNumber is used only when the first home number is null or empty
                // before cleaning. A first number that cleans down to nothing, such as 'n/a', is
                // not replaced and ends up empty.
                contact.HomeTelephone = foundContact.HomeTelephoneNumber;

                if (string.IsNullOrEmpty(contact.HomeTelephone))
                {
                    contact.HomeTelephone = foundContact.Home2TelephoneNumber;
                }
                contact.HomeTelephone = RemoveWhiteSpaceFromPhoneNumber(contact.HomeTelephone);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetHomePhoneFromContactItem");
            }
        }

        private void GetBusinessPhoneFromContactItem(ContactItem foundContact, Contact contact)
        {
            Log.EnterMethod(Level.Debug, this, "GetBusinessPhoneFromContactItem");
            try
            {
                // Same fallback for business numbers: Business2TelephoneNumber fills in only when
                // BusinessTelephoneNumber is empty before cleaning.
                contact.BusinessTelephone = foundContact.BusinessTelephoneNumber;
                if (string.IsNullOrEmpty(contact.BusinessTelephone))
                {
                    contact.BusinessTelephone = foundContact.Business2TelephoneNumber;
                }

                contact.BusinessTelephone = RemoveWhiteSpaceFromPhoneNumber(contact.BusinessTelephone);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetBusinessPhoneFromContactItem");
            }
        }
        #endregion

        #region CheckContacts

        #region EnumerateStores
        /// <summary>
        /// Enumerate the Contact Stores
        /// </summary>
        /// <param name="bwAsync"></param>
        /// <param name="e"></param>
        private void EnumerateStores(BackgroundWorker bwAsync, DoWorkEventArgs e)
        {
            // Walks each store in the session, whether or not it is a data-file store; the two
            // branches differ only in what they log.
            Stores stores = Globals.ThisAddIn.Application.Session.Session.Stores;
            Log.LogMessage("Found stores: {0} in EnumerateStores", stores.Count);
            foreach (Store store in stores)
            {
                // Checked once per store, and setting e.Cancel marks the reader's result as
                // Cancelled. A cancel seen inside EnumerateContactFolders returns control to this
                // loop, which stops at the next store's check.
                if (bwAsync.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                if (store.IsDataFileStore)
                {
                    Log.LogMessage(@"Found store which is a DataFileStore with DisplayName: {0} with FilePath: {1}", store.DisplayName, store.FilePath);
                    Folder rootFolder = store.GetRootFolder() as Folder;
                    Log.LogMessage(@"Enumerating Contact folders in store root folder with DisplayName:{0} and FilePath: {1}", store.DisplayName, store.FilePath);
                    EnumerateContactFolders(rootFolder, bwAsync, e);
                }
                else
                {
                    Log.LogMessage(@"Found store with DisplayName: {0} which is NOT a DataFileStore", store.DisplayName); 
                    Folder rootFolder = store.GetRootFolder() as Folder;
                    Log.LogMessage(@"Enumerating Contact folders in store root folder with DisplayName:{0}", store.DisplayName);
                    EnumerateContactFolders(rootFolder, bwAsync, e);
                }//if store is not DataFileStore
            }
        }
        #endregion
        /// <summary>
        /// Returns true only when the folder's hidden attribute can be read and is true. When it
        /// can't be read, the exception is logged and the folder counts as visible, so it is
        /// synced.
        /// </summary>
        private bool CheckForHiddenContactFolder(Folder folder)
        {
            Log.EnterMethod(Level.Debug, this, "checkForHiddenContactFolder");
            bool isHidden = false;
            try
            {
                object hidden = folder.PropertyAccessor.GetProperty(PrAttrHidden);
                if (hidden != null)
                {
                    isHidden = (bool)hidden;
                    if (isHidden)
                        Log.LogColored(Level.Message, Color.DarkRed,
                                   @"Found Hidden ContactFolder with Name: {0} and Description : {1} with FolderPath:{2}", folder.Name,
                                   folder.Description, folder.FolderPath);
                }
                return isHidden;
            }
            catch (Exception err)
            {
                Log.LogException(err);
                Log.LogMessage(@"PR_ATTR_HIDDEN attribute could not be found for folder with  FolderPath: {0} and Description :{1} with Name:{2}",
                            folder.FolderPath, folder.Description, folder.Name);
                return isHidden;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "checkForHiddenContactFolder");
            }
        }
        /// <summary>
        /// Applies only when ThisAddIn.IsOnlineMode() is true. Then a contact folder is skipped if
        /// its name contains '{' or exactly equals one of the six listed names (case-sensitive). In
        /// other modes these checks skip nothing, so a folder named 'GAL Contacts' is read.
        /// </summary>
        private bool shouldIgnorePredefinedFolderOnlineMode(Folder folder)
        {
            Log.EnterMethod(Level.Debug, this, "shouldIgnorePredefinedFolderOnlineMode");
            try
            {
                if (ThisAddIn.IsOnlineMode())
                    if (folder.Name.Contains("{") ||
                       folder.Name.Equals("PeopleCentricConversation Buddies") ||
                       folder.Name.Equals("Organizational Contacts") ||
                       folder.Name.Equals("GAL Contacts") ||
                       folder.Name.Equals("Recipient Cache") ||
                       folder.Name.Equals("PersonMetadata") ||
                       folder.Name.Equals("ExternalContacts")
                       )
                    {
                        Log.LogColored(Level.Message, Color.DarkRed, @"Ignoring childFolder with Name:{0}", folder.Name);
                        return true;
                    }
                    else return false;
                else
                    return false;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "shouldIgnorePredefinedFolderOnlineMode");
            }
        }

        /// <summary>
        /// Enumerate the Child Contact Folders of a store or a Parent Contact folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="bwAsync"></param>
        /// <param name="e"></param>
        private void EnumerateContactFolders(Folder folder, BackgroundWorker bwAsync, DoWorkEventArgs e)
        {
            // Depth-first walk over the folder's direct children. Only children whose default item
            // type is contact are read and descended into, so a contact folder below a mail or
            // calendar folder is not reached. Hidden folders and, in online mode, the listed
            // folders are skipped together with their subfolders.
            Log.EnterMethod(Level.Debug, this, "EnumerateContactFolders");
            try
            {
                Folders childFolders = folder.Folders;
                Log.LogMessage("Found {0} childFolders under folder with Name:{1}", childFolders.Count, folder.Name);

                // A folder with no children returns at once; this is where the recursion ends.
                if (childFolders.Count <= 0) return;

                foreach (Folder childFolder in childFolders)
                {
                    // On cancellation the current child, and inside the row loop also the table,
                    // are released before returning, because the early return skips the release at
                    // the end of the loop body.
                    if (bwAsync.CancellationPending)
                    {
                        e.Cancel = true;
                        Marshal.ReleaseComObject(childFolder);
                        return;
                    }

                    if (childFolder.DefaultItemType == OlItemType.olContactItem)
                    {
                        if (CheckForHiddenContactFolder(childFolder) || shouldIgnorePredefinedFolderOnlineMode(childFolder))
                            continue; 
                        Log.LogColored(Level.Message, Color.DarkSeaGreen,
                                    @"Found ChildFolder with DefaultItemType: olContactItem with FolderPath: {0} and Description :{1} in Parent Folder with Name:{2} and Description: {3}", childFolder.FolderPath, childFolder.Description, folder.Name, folder.Description);
                        // GetTable with olUserItems lists the folder's user items, and the filter
                        // keeps only rows whose message class is exactly 'IPM.Contact'.
                        // Distribution lists and derived classes such as 'IPM.Contact.Something'
                        // are therefore left out.
                        Table currentTable = childFolder.GetTable(@"[MessageClass] = 'IPM.Contact'",
                                                                    OlTableContents.olUserItems);

                        Log.LogColored(Level.Message, Color.LightGoldenrodYellow,
                                       @"Found {0} Contact Items in childFolder with Name:{1}", childFolders.Count, childFolder.Name);

                        try
                        {
                            if (currentTable != null)
                            {
                                Log.LogColored(Level.Message, Color.LightGoldenrodYellow,
                                       @"Found {0} Contact Items in childFolder with Name:{1}", currentTable.GetRowCount(), childFolder.Name);
                                // Rows are taken with GetNextRow until EndOfTable. Cancellation is
                                // checked before each row, so at most the row in progress is
                                // finished after CancelAsync.
                                while (!currentTable.EndOfTable)
                                {
                                    if (bwAsync.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        Marshal.ReleaseComObject(currentTable);
                                        Marshal.ReleaseComObject(childFolder);
                                        return;
                                    }
                                    Row currentRow = currentTable.GetNextRow();

                                    string sEntryID = (string) currentRow["EntryID"];

                                    // Only the EntryID column is read from the row, and the full
                                    // ContactItem is opened from it, because the mapping needs
                                    // many properties plus attachments.
                                    ContactItem oContactItem = (ContactItem)Globals.ThisAddIn.Application.Session.GetItemFromID(sEntryID, Type.Missing);

                                    if (oContactItem != null)
                                    {
                                        // Counted before any filtering, so SumOfContactsFound
                                        // includes contacts that GetAndAddContactForContactItem
                                        // later ignores. Pictures are extracted here for every
                                        // contact, regardless of ImportProfilePictures.
                                        SumOfContactsFound += 1;
                                        var paths = GetContactPicturePathDict(oContactItem);

                                        GetAndAddContactForContactItem(oContactItem, paths);

                                        string message =
                                            string.Format(
                                                Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status",
                                                                                                   "FoundContactMessage"),
                                                    oContactItem.FullName);
                                        // The progress percentage is always 0. The localized
                                        // 'found' message travels as UserState and is shown by
                                        // _bgwContactReaderChecker_ProgressChanged.
                                        _bgwContactReaderChecker.ReportProgress(0, message);

                                        Marshal.ReleaseComObject(oContactItem); //Release contactItem after use! else freeze
                                        oContactItem = null;
                                    }
                                }
                            }
                        } //Exception in case the Contact folder has no Contact items with access
                        catch (Exception err)
                        {
                            // An exception anywhere in the row loop, such as a failed cast or an
                            // item that can't be opened, abandons only the rest of this folder.
                            // The table is still released and the subfolders are still walked.
                            Log.LogError(
                                @"Exception occured durring EnumerateContactFolders. Remaining Contacts in folder may not be synced!!!.");
                            Log.LogException(err);
                        }
                        if (currentTable != null)
                        {
                            Marshal.ReleaseComObject(currentTable);
                        }
                        // Recurses into the contact folder; its children face the same hidden and
                        // online-mode filters.
                        EnumerateContactFolders(childFolder, bwAsync, e);
                    }//End IF - For Contactsfolders
                    else
                    {
                        Log.LogColored(Level.Message, Color.DarkGray,
                       @"Found ChildFolder with DefaultItemType: {0} with FolderPath: {1} and Description :{2} in Parent Folder with Name:{3} and Description: {4}",
                       childFolder.DefaultItemType, childFolder.FolderPath, childFolder.Description, folder.Name, folder.Description);
                    }

                    // childFolder is released here, and before the early returns on cancellation.
                    if (childFolder != null)
                    {
                        Marshal.ReleaseComObject(childFolder);
                    }
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "EnumerateContactFolders");
            }
        }


        /// <summary>
        /// Checks the Contacts.
        /// </summary>
        /// <param name="bwAsync"></param>
        /// <param name="e"></param>
        private void CheckContacts(BackgroundWorker bwAsync, DoWorkEventArgs e)
        {
            // Clears the ignored list and the contact queue, walks all stores, then reports the
            // totals. The events fire even after a cancel, carrying the partial counts reached so
            // far.
            Log.EnterMethod(Level.Debug, this, "CheckContacts");
            try
            {
                var watch = Stopwatch.StartNew();

                NumOfIgnoredContacts = 0;
                _tlIgnoredContacts.Clear();
                // Contacts left unsent by a cancelled upload are read again below.
                lock (_contactlock)
                {
                    _lContacts.Clear();
                }

                EnumerateStores(bwAsync, e);

                Log.LogMessage("Found {0} contacts", SumOfContactsFound);

                // Raised on the reader's worker thread, because CheckContacts runs inside DoWork.
                if (SumChangedEvent != null)
                {
                    Log.LogMessage(@"Notify sum of contacts found has changed: {0}", SumOfContactsFound);
                    SumChangedEvent(this, new SumOfContactsArgs(SumOfContactsFound));
                }

                if (IgnoredContactsEvent != null)
                {
                    Log.LogMessage(@"Notify num of Ignored Contacts has changed: {0}", NumOfIgnoredContacts);
                    IgnoredContactsEvent(this, new IgnoredContactsArgs(NumOfIgnoredContacts, _tlIgnoredContacts));
                }
                watch.Stop();
                Log.LogColored(Level.Message, Color.Blue, @"Time Elapsed for Reading Contacts from Outlook: {0}", watch.Elapsed);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "CheckContacts");
            }
        }

        /// <summary>
        /// Gets the Contact of the ContactItem and Adds It to the List of Contacts.
        /// </summary>
        /// <param name="foundContact"></param>
        /// <param name="paths"></param>
        private void GetAndAddContactForContactItem(ContactItem foundContact, Dictionary<string, string> paths)
        {
             // Decides for each contact whether it is queued or recorded as ignored. With
             // IgnoreContactsWithoutPhoneNumber the phone test comes first, so a contact lacking
             // both phone numbers and a name is ignored as NoTelephoneNumber. Example: no names,
             // company 'Acme', mobile '123' is queued; no names, no company, mobile '123' is
             // ignored as NoFullName.
             Log.EnterMethod(Level.Debug, this, "GetAndAddContactForContactItem");
            try
            {
                Contact c = GetContactForContactItem(foundContact, paths);
                // A missing Data object ends the method silently, so the contact is neither queued
                // nor counted as ignored.
                if (c == null || Globals.ThisAddIn.Data == null) return;

                if (Globals.ThisAddIn.Data.IgnoreContactsWithoutPhoneNumber)
                {
                    if (string.IsNullOrEmpty(c.HomeTelephone) && string.IsNullOrEmpty(c.BusinessTelephone) && string.IsNullOrEmpty(c.MobileNumber))
                    {
                        NumOfIgnoredContacts += 1;
                        _tlIgnoredContacts.Add(c, IgnoredContactReason.NoTelephoneNumber, c.OutlookEntryId);
                    }
                    else if (string.IsNullOrEmpty(c.Surname) && string.IsNullOrEmpty(c.FirstName) && string.IsNullOrEmpty(c.Company))
                    {
                        //Ignore empty or anonymous contact
                        NumOfIgnoredContacts += 1;
                        _tlIgnoredContacts.Add(c, IgnoredContactReason.NoFullName, c.OutlookEntryId);
                    }
                    else if (string.IsNullOrEmpty(c.Surname) && string.IsNullOrEmpty(c.FirstName) && !string.IsNullOrEmpty(c.Company))
                    {
                        AddContact(c);
                    }
                    else // dont ignore
                    {
                        AddContact(c);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(c.Surname) && string.IsNullOrEmpty(c.FirstName) && string.IsNullOrEmpty(c.Company))
                    {
                        //Ignore empty or anonymous contact
                        NumOfIgnoredContacts += 1;
                        _tlIgnoredContacts.Add(c, IgnoredContactReason.NoFullName, c.OutlookEntryId);
                    }
                    else if (string.IsNullOrEmpty(c.Surname) && string.IsNullOrEmpty(c.FirstName) && !string.IsNullOrEmpty(c.Company))
                    {
                        AddContact(c);
                    }
                    else // dont ignore
                    {
                        AddContact(c);
                    }
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetAndAddContactForContactItem");
            }
        }

        /// <summary>
        /// Add Contact to the Collection of Contacts
        /// </summary>
        /// <param name="contactToAdd"></param>
        private void AddContact(Contact contactToAdd)
        {
            Log.EnterMethod(Level.Debug, this, "AddContact");
            try
            {
                // Takes the lock because the upload worker may be draining the same list at the
                // same time.
                lock (_contactlock)
                {
                    _lContacts.Add(contactToAdd);
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "AddContact");
            }
        }

        /// <summary>
        /// Returns the FirstContact in the List and Removes it from the List.
        /// </summary>
        /// <returns>The Next Contact in the list</returns>
        private Contact GetNextContact()
        {
            // Takes the oldest queued contact, so uploads follow the read order. Returns null when
            // the queue is empty instead of waiting.
            Contact contact = null;
            lock (_contactlock)
            {
                if (_lContacts.Count > 0)
                {
                    contact = _lContacts[0];
                    _lContacts.Remove(contact);
                }
            }

            return contact;
        }

        /// <summary>
        /// The BackGroundWorker enumerates all Contacts in the List and send them to the WSI.
        /// </summary>
        /// <param name="bwAsync"></param>
        /// <param name="e"></param>
        private void WriteAllContactsToWsi(BackgroundWorker bwAsync, DoWorkEventArgs e)
        {
            // Sends the queued contacts between a 'start' and a 'finish' PhBookImportStage call.
            // An empty queue returns before 'start', so neither stage call is made, and
            // RunWorkerCompleted still reports success.
            Log.EnterMethod(Level.Debug, this, "WriteAllContactsToWsi");

            try
            {
                if (_lContacts.Count == 0) return;
                Log.LogColored(Level.Message, Color.Green, @"*** Start importing ALL Contacts ***");

                var watch = Stopwatch.StartNew();

                // The counter is reset through Globals.ThisAddIn.ContactSyncer, so the loop below
                // watches the count on the add-in's current syncer.
                Globals.ThisAddIn.ContactSyncer.NumOfImportedContacts = 0;

                // The target is fixed from the queue length at this moment; contacts added later
                // do not count toward it.
                _contactsToImport = _lContacts.Count;
                 Globals.ThisAddIn.Session.PhBookImportStage("start", CachedUsername, CachedSession);

                // The loop does not end when the queue empties. It repeats, with GetNextContact
                // returning null, until NumOfImportedContacts equals _contactsToImport. Example: 5
                // queued contacts are sent in five passes, and the loop then keeps checking until
                // the imported count reads 5.
                do
                {
                    if (bwAsync.CancellationPending)
                    {
                        // Lowering the target to the number already sent makes the finally block
                        // wait only for those. Example: a cancel after 3 of 10 sets the target to
                        // 3, the finally block waits until the imported count reaches 3, then
                        // sends 'finish'.
                        e.Cancel = true;
                        _contactsToImport = SyncedContacts;
                        return;
                    }

                    var contact = GetNextContact();
                    if (contact != null)
                    {
                        SyncedContacts += 1;
                        // Each contact is handed over with the cached username. SyncedContacts
                        // counts hand-overs, not confirmed imports.
                        Globals.ThisAddIn.Session.PhBookImport(contact, CachedUsername);

                        // The tuple of display name, business phone and small picture is what
                        // _bgwContactToWSISyncer_ProgressChanged casts UserState back to, so
                        // changing its shape here requires changing that cast.
                        var tuple = new Tuple<string, string, string>(contact.Displayname, contact.BusinessTelephone, contact.XLasPicturlS);
                        Log.LogColored(Level.Message, Color.Aqua, @"SyncedContacts : {0}", Globals.ThisAddIn.ContactSyncer.SyncedContacts);

                        _bgwContactToWsiSyncer.ReportProgress(SyncedContacts, tuple);
                    }
                } while (_contactsToImport != Globals.ThisAddIn.ContactSyncer.NumOfImportedContacts);

                watch.Stop();
                Log.LogColored(Level.Message, Color.Blue, @"Time Elapsed for Writing Contacts to WSI: {0}", watch.Elapsed);

                Globals.ThisAddIn.Session.PhBookImportStage("finish", CachedUsername, CachedSession);

                Log.LogColored(Level.Message, Color.Green, @"*** Finished importing ALL Contacts ***");
            }
            catch (Exception err)
            {
                // An exception during the upload is logged and swallowed. The worker then
                // completes with neither Error nor Cancelled, and RunWorkerCompleted reports
                // success and clears the cached credentials.
                Log.LogException(err);
            }
            finally
            {
                // On cancel, 'finish' is sent only after the imported count has caught up with
                // SyncedContacts, so the last hand-over is counted before the stage ends.
                if (e.Cancel)
                {
                    do
                    {
                    } while (SyncedContacts != Globals.ThisAddIn.ContactSyncer.NumOfImportedContacts);
                    Globals.ThisAddIn.Session.PhBookImportStage("finish", CachedUsername, CachedSession);
                }

                Log.LeaveMethod(Level.Debug, this, "WriteAllContactsToWsi");
            }
        }

        /// <summary>
        /// Runs on the context captured when the reader was started, and forwards the found-contact
        /// text as a Syncing status. A null UserState throws, and the exception is caught and
        /// logged.
        /// </summary>
        private void _bgwContactReaderChecker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (StatusChangedContactSyncerEvent != null)
                    StatusChangedContactSyncerEvent(this,
                        new ConnectionStatusEventArgs(ConnectionStatus.Syncing, e.UserState.ToString(), string.Empty));
            }
            catch (Exception err)
            {
                Log.LogException(err);
            }
        }

        /// <summary>
        /// Formats the ImportingContactMessage resource with the display name. It is skipped
        /// entirely when AppOptionsForm is null, because the resource string comes from that form.
        /// </summary>
        private void _bgwContactToWSISyncer_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                if (Globals.ThisAddIn.AppOptionsForm != null)
                {
                    var tuple = (Tuple<string, string, string>)e.UserState;
                    var displayName = tuple.Item1;

                    var message =
                        string.Format(
                            Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "ImportingContactMessage"),
                            displayName);

                    if (StatusChangedContactSyncerEvent != null)
                        StatusChangedContactSyncerEvent(this, new ConnectionStatusEventArgs(ConnectionStatus.Syncing, message, string.Empty));
                }
            }
            catch (Exception err)
            {
                Log.LogException(err);
            }
        }
        #endregion


        #region CALLBACKS

        /// <summary>
        /// Should be called when the ContactReaderBackground Worker Completed
        /// </summary>
        private void OnContactsReadFinished()
        {
            Log.EnterMethod(Level.Debug, this, @"onContactsReadFinished");

            try
            {
                // The count logged here is the queue after filtering, so it can be lower than
                // SumOfContactsFound by the number of ignored contacts.
                Log.LogMessage("The ContactSyncer has finished reading the contacts. {0} were added to Contact List", _lContacts.Count);

                // The warning comes before the upload start below, so the upload begins only after
                // the message box call returns.
                if (_lContacts.Count > MaxAllowedImports)
                {
                    Log.LogMessage("More than 3000 outlook contacts where found. Inform the user about the maximum import limit");
                    var parentWindow = Globals.ThisAddIn.Application.ActiveWindow();
                    var parentWinOut = new OutlookWin32Window(parentWindow);
                    MessageBoxEx.Show(parentWinOut,
                       Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "3000LimitMessage"),
                            AssemblyDetails.ProductName,
                            MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Normally the upload worker is idle here and starts at once. If an earlier upload
                // is still running, it gets a cancel request and a new upload worker replaces it,
                // wired through ReInitWsiSyncBackgroundWorker, so the fresh queue is uploaded
                // without waiting. The old worker later completes as a sender that no longer
                // matches the field.
                if (!_bgwContactToWsiSyncer.IsBusy)
                {
                    Log.LogMessage("_bgwContactToWsiSyncer worker is not busy. Will execute immediatelly.");
                    // When logged out, the queue stays filled; it is cleared when the next read
                    // starts.
                    if (Globals.ThisAddIn.Data.LoggedIn)
                    {
                        _bgwContactToWsiSyncer.RunWorkerAsync();
                    }
                    else
                    {
                        Log.LogMessage("_bgwContactToWsiSyncer.RunWorkerAsync() will not be run since client is not logged in");
                    }
                }
                else
                {
                    if (_bgwContactToWsiSyncer.IsBusy)
                    {
                        Log.LogMessage("_bgwContactToWsiSyncer worker is busy! Will execute after aborting the _bgwContactToWsiSyncer worker");
                        Globals.ThisAddIn.ContactSyncer._bgwContactToWSISyncer_Cancel_Operation();
                        if (Globals.ThisAddIn.Data.LoggedIn)
                        {
                            _bgwContactToWsiSyncer = new BackgroundWorker();
                            ReInitWsiSyncBackgroundWorker();
                            _bgwContactToWsiSyncer.RunWorkerAsync();
                        }
                        else
                        {
                            Log.LogMessage("_bgwContactToWsiSyncer.RunWorkerAsync() will not be run since client is not logged in");
                        }
                    }
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, @"onContactsReadFinished");
            }

        }


        private void OnContactsReadCancelled()
        {
            Log.EnterMethod(Level.Debug, this, "OnContactsReadCancelled");
            try
            {
                // Raised only after the reader has really stopped, which makes this the place to
                // react to a finished cancel.
                if (contactReaderReallyCancelled != null)
                    contactReaderReallyCancelled(this, EventArgs.Empty);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "OnContactsReadCancelled");
            }
        }

        private void OnContactToWsiSyncerCancelled()
        {
            Log.EnterMethod(Level.Debug, this, "OnContactToWSISyncerCancelled");
            try
            {
                // Counterpart for the upload worker, raised from its Cancelled completion after
                // the cancelled status text has been sent.
                if (contactToWsiSyncerReallyCancelled != null)
                    contactToWsiSyncerReallyCancelled(this, EventArgs.Empty);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "OnContactToWSISyncerCancelled");
            }
        }
        #endregion

        #region Helper_Methods

        #region ImageMethods
        private Dictionary<string, string> GetContactPicturePathDict(ContactItem contact)
        {
            Log.EnterMethod(Level.Debug, this, "GetContactPicturePathDict");
            try
            {
                // Makes sure the PCache folder under the temp path exists before
                // GetContactPicturePaths writes into it; the folder is created through
                // SmartInspectLogger.CreateDirectory.
                string cachePath = Path.GetTempPath() + @"\" + PictureCache;

                if (!Directory.Exists(cachePath))
                {
                    SmartInspectLogger.CreateDirectory(cachePath);
                }

                return GetContactPicturePaths(contact);
               
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetContactPicturePathDict");
            }
        }

        private void ReleaseOfficeObjects()
        {
            Log.EnterMethod(Level.Debug, this, "ReleaseOfficeObjects");
            try
            {
                // Two collect-and-finalize rounds: the second collects objects freed by finalizers
                // that ran in the first. This lets unreachable wrappers or images that still hold
                // a file be released before the picture file is deleted or written. It blocks the
                // worker thread while it runs.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            catch (Exception err)
            {
                Log.LogException(err);
            }
        }

        private Dictionary<string, string> GetContactPicturePaths(ContactItem contact)
        {
            Log.EnterMethod(Level.Debug, this, "GetContactPicturePaths");
            // Stays empty when the contact has no picture. For an attachment named exactly
            // 'ContactPicture.jpg', the original is saved as C_<EntryID>.jpg, then 40x40 and
            // 200x200 copies are written as C_<EntryID>_s.jpg and _l.jpg, and all three paths are
            // recorded. Each attachment is released after it is inspected.
            var paths = new Dictionary<string, string> { };
            try
            {
                var path = Path.GetTempPath();
                var attachmentPath = string.Empty;
                Log.LogColored(Level.Message, Color.LightSteelBlue, @"Found Contact with details: {0}",
                               contact.CompanyAndFullName );
                if (contact.HasPicture)
                {
                        foreach (Attachment attachment in contact.Attachments)
                        {
                            if (attachment.DisplayName == @"ContactPicture.jpg")
                            {
                                try
                                {
                                    // Files are named by EntryID, so a contact read again reuses
                                    // its own file names. An existing original is deleted before
                                    // saving, after ReleaseOfficeObjects, so that no lingering
                                    // object keeps it open.
                                    attachmentPath = path + @"\" + PictureCache + @"\C_" + contact.EntryID + ".jpg";
                                    if (File.Exists(attachmentPath))
                                    {
                                        ReleaseOfficeObjects();
                                        File.Delete(attachmentPath);
                                    }
                                    attachment.SaveAsFile(attachmentPath);
                                    // Dictionary.Add throws on a duplicate key, so a second
                                    // attachment with the same name fails here and again in the
                                    // resize step. Both failures are caught and logged, and the
                                    // keys from the first attachment stay in the dictionary.
                                    paths.Add(@"PicturePath", attachmentPath);
                                }
                                catch (Exception err)
                                {
                                    Log.LogWarning(
                                        @"Exception (first) @ GetContactPicturePaths for contact: {0} {1} {2}",
                                        contact.FirstName, contact.MiddleName, contact.LastName);
                                    Log.LogException(err);
                                }
                                try
                                {
                                    // Runs even when saving failed; in that case loading
                                    // attachmentPath throws and is logged, and only the entries
                                    // already added stay. The using declarations dispose all three
                                    // images at the end of this try block, which releases the
                                    // original file.
                                    using var originalImage = Image.FromFile(attachmentPath);
                                    using Image smallImage = ImageUtils.ResizeImage(originalImage, 40, 40);
                                    using Image largeImage = ImageUtils.ResizeImage(originalImage, 200, 200);
                                    var smallPicturePath = path + @"\" + PictureCache + @"\C_" +
                                                           contact.EntryID + @"_s.jpg";
                                    var largePicturePath = path + @"\" + PictureCache + @"\C_" + contact.EntryID +
                                                                 @"_l.jpg";
                                    ReleaseOfficeObjects();
                                    smallImage.Save(smallPicturePath);
                                    largeImage.Save(largePicturePath);
                                    paths.Add(@"smallPicturePath", smallPicturePath);
                                    paths.Add(@"largePicturePath", largePicturePath);
                                }
                                catch (Exception err)
                                {
                                    Log.LogWarning(
                                        @"Exception (second) @ GetContactPicturePaths for contact: {0} {1} {2}",
                                        contact.FirstName, contact.MiddleName, contact.LastName);
                                    Log.LogException(err);
                                }
                            }
                            if (attachment != null)
                            {
                                Marshal.ReleaseComObject(attachment);
                            }
                        }
                }
                return paths;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "GetContactPicturePaths");
            }
        }

        private void CleanupContactPictures()
        {
            Log.EnterMethod(Level.Debug, this, "CleanupContactPictures");
            // Called at each timer tick before the scheduled sync, so pictures extracted in the
            // previous run are removed. Does nothing when the cache folder is missing.
            var path = Path.GetTempPath();
            try
            {
                var pictureDir = path + @"\" + PictureCache + @"\";
                if (Directory.Exists(pictureDir))
                {
                    CleanupContactPictures(pictureDir);
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "CleanupContactPictures");
            }
        }
        private void CleanupContactPictures(string path) {
            Log.EnterMethod(Level.Debug, this, "CleanupContactPictures");
            try
            {
                // Only files matching C_*.jpg are targeted, which covers the originals and both
                // resized copies. A file that can't be deleted, for example because it is still
                // open, is logged and skipped.
                foreach (string file in Directory.GetFiles(path, @"C_*.jpg"))
                {
                    try {
                    File.Delete(file);
                    }
                    catch (Exception err) {
                        Log.LogException(err);
                    }
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "CleanupContactPictures");
            }
            }
        #endregion
        #region Timer_Methods
        /// <summary>
        /// Gets the DateTime for setting the for syncing the Contacts.
        /// </summary>
        /// <param name="syncTimeSpan">As SyncTimeSpan</param>
        /// <param name="interval">Interval configured to sync the Contacts</param>
        /// <returns></returns>
        private static DateTime SetDate(SyncTimeSpan syncTimeSpan, int interval)
        {
            // Never maps to a fixed marker date that SetTimer and DoWork recognize as manual-only.
            // The other spans add Interval units to now, so Hours with interval 6 at 10:00 gives
            // 16:00 the same day. Any other value leaves DateTime.Now.
            Log.EnterMethod(Level.Debug, "SetDate");
            try
            {
                var dateTime = DateTime.Now;
                switch (syncTimeSpan)
                {
                    case SyncTimeSpan.Never:
                        dateTime = new DateTime(1967, 2, 20);
                        break;
                    case SyncTimeSpan.Days:
                        dateTime = DateTime.Now + TimeSpan.FromDays(interval);
                        break;
                    case SyncTimeSpan.Hours:
                        dateTime = DateTime.Now + TimeSpan.FromHours(interval);
                        break;
                    case SyncTimeSpan.Minutes:
                        dateTime = DateTime.Now + TimeSpan.FromMinutes(interval);
                        break;
                }

                return dateTime;
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "SetDate");
            }
        }

        #region DoWork

        /// <summary>
        /// Checks the configure Settings for the date to sync the contacts.
        /// </summary>
        public void DoWork()
        {
            // Loads the stored schedule, repairs it when it doesn't match the selected index, and
            // arms the timer. Dates are written and parsed with the en-US culture, so the stored
            // text round-trips whatever the user's locale.
            Log.EnterMethod(Level.Debug, this, "DoWork");
            try
            {
                Log.LogMessage("Do work ContactSyncer.Interval: {0}  ContactSyncer.SyncTimeSpan:{1}", Interval, SyncTimeSpan);
                var currentSyncDate = Globals.ThisAddIn.Data.SyncAtDate;
                DateTime syncDate;
                int currentSyncIndex = Globals.ThisAddIn.Data.SyncIndex;
                // An empty stored date means no schedule was ever saved. The static defaults (one
                // day unless changed) give the next date, which is stored and saved together with
                // the span, the interval and the unchanged index.
                if (string.IsNullOrEmpty(currentSyncDate)) //First Run. Options not set.Default: Sync every day
                {
                    Log.LogMessage("First Run. syncDateString is empty");
                    syncDate = SetDate(SyncTimeSpan, Interval);
                    Globals.ThisAddIn.Data.SyncAtDate = syncDate.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                    Globals.ThisAddIn.Data.TimeSpan = SyncTimeSpan.ToString();
                    Globals.ThisAddIn.Data.SyncIndex = currentSyncIndex;
                    Globals.ThisAddIn.Data.SyncInterval = Interval;
                    Globals.ThisAddIn.Data.SaveSyncDataToSettings();
                }
                else
                {//Check the consistency of the SyncOptions, e.g. after manual changing of the settings, and reset the options if needed.
                    Log.LogMessage("This is not the first run! Will check for errors in sync settings");

                    // Enum.Parse throws when the stored TimeSpan text is not a SyncTimeSpan name,
                    // and the exception propagates to the caller. When the check fails, it has
                    // already replaced the static Interval and SyncTimeSpan with the pair that
                    // belongs to the index, and that pair is stored with a fresh date.
                    if (!CheckSyncSettingsForConsistency(Globals.ThisAddIn.Data.SyncIndex,
                                                         Globals.ThisAddIn.Data.SyncInterval,
                                                         (SyncTimeSpan)
                                                         Enum.Parse(typeof (SyncTimeSpan), Globals.ThisAddIn.Data.TimeSpan)))
                    {
                        Log.LogMessage("Sync Settings ARE NOT correct.");
                        //options not ok, set it to the default Sync Setting
                        Globals.ThisAddIn.Data.TimeSpan = SyncTimeSpan.ToString();
                        Globals.ThisAddIn.Data.SyncIndex = currentSyncIndex;
                        Globals.ThisAddIn.Data.SyncInterval = Interval;
                        syncDate = SetDate(SyncTimeSpan, Interval);
                        Globals.ThisAddIn.Data.SyncAtDate = syncDate.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                        Globals.ThisAddIn.Data.SaveSyncDataToSettings();
                    }
                    else Log.LogMessage("Sync Settings ARE OK.");
                }

                DateTime dateTimeToSyncContactsWith = Convert.ToDateTime(Globals.ThisAddIn.Data.SyncAtDate,
                                CultureInfo.CreateSpecificCulture("en-US"));

                // For a future date the timer is armed for it and the settings are left alone.
                // Otherwise, as on the call from TimerElapsed after a tick, the next date is
                // computed from the stored span and interval, the timer is armed and the schedule
                // is saved.
                if (DateTime.Compare(DateTime.Now, dateTimeToSyncContactsWith) < 0) //DateTime.Now is earlier, then the DateTime set to sync contacts with)
                {
                    Log.LogMessage(
                    "SetTimer is called because DateTime.Now is earlier, than the DateTime set to sync contacts with." +
                    "New dateTime:{0}", dateTimeToSyncContactsWith.ToString());
                    SetTimer(dateTimeToSyncContactsWith);
                }
                else//The dateTime set to sync contacts has passed or it is the same with current time. Start a Timer with a new dateTime for syncing with the new SyncDate.
                {
                    var syncTimeSpan = (SyncTimeSpan)Enum.Parse(typeof(SyncTimeSpan), Globals.ThisAddIn.Data.TimeSpan);
                    // The static Interval is reloaded from storage here, so later log lines and
                    // defaults use the stored value.
                    Interval = Globals.ThisAddIn.Data.SyncInterval;
                    var newDateToSyncContactsWith = SetDate(syncTimeSpan, Interval);
                    Log.LogMessage(
                        "SetTimer is called because The dateTime set to sync contacts has passed or it is the same with current time." +
                        "New dateTime:{0}", newDateToSyncContactsWith.ToString());
                    SetTimer(newDateToSyncContactsWith);
                    Globals.ThisAddIn.Data.SyncAtDate = newDateToSyncContactsWith.ToString(CultureInfo.CreateSpecificCulture("en-US"));
                    Globals.ThisAddIn.Data.TimeSpan = syncTimeSpan.ToString();
                    Globals.ThisAddIn.Data.SyncIndex = currentSyncIndex;
                    Globals.ThisAddIn.Data.SyncInterval = Interval;
                    Globals.ThisAddIn.Data.SaveSyncDataToSettings();
                    //sync manually if the user has chosen Sync never.
                    _syncOperationPending = true;
                    // _syncOperationPending has just been set to true for a real schedule.
                    // Comparing the new date with the marker resets it for manual-only, where
                    // SetDate returned the marker itself.
                    var checkForManualSyncSetting = DateTime.Compare(newDateToSyncContactsWith, new DateTime(1967, 2, 20));
                    Log.LogMessage("checkForManualSyncSetting is: {0}", checkForManualSyncSetting);
                    if (checkForManualSyncSetting == 0) _syncOperationPending = false;
                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "DoWork");
            }
        }

        private bool CheckSyncSettingsForConsistency(int comboSyncIndex, int syncInterval, SyncTimeSpan timeSpan)
        {
            Log.EnterMethod(Level.Debug, this, "CheckSyncSettingsForConsistency");
            try
            {
                // Each combo index from 0 to 10 maps to one expected pair: 0 is Never/0, 1 and 2
                // are Minutes 15/30, 3 to 5 are Hours 2/6/12, and 6 to 10 are Days 1/2/4/7/30. A
                // mismatch writes the expected pair into the statics and returns false. Example:
                // index 4 stored as Hours/2 becomes Interval 6 with Hours and returns false, and
                // DoWork then saves Hours/6.
                switch (comboSyncIndex)
                {
                    case 0:
                        Log.LogMessage("Sync Never.Only Manual Sync");
                        if (timeSpan == SyncTimeSpan.Never && syncInterval == 0)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 0;
                            SyncTimeSpan = SyncTimeSpan.Never;
                            return false;
                        }
                    case 1:
                        Log.LogMessage("Sync every 15 minutes");
                        if (timeSpan == SyncTimeSpan.Minutes && syncInterval == 15)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 15;
                            SyncTimeSpan = SyncTimeSpan.Minutes;
                            return false;
                        }
                    case 2:
                        Log.LogMessage("Sync every 30 minutes");
                        if (timeSpan == SyncTimeSpan.Minutes && syncInterval == 30)
                        {
                            return true;                        }
                        else
                        {
                            Interval = 30;
                            SyncTimeSpan = SyncTimeSpan.Minutes;
                            return false;
                        }
                    case 3:
                        Log.LogMessage("Sync every 2 hours");
                        if (timeSpan == SyncTimeSpan.Hours && syncInterval == 2)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 2;
                            SyncTimeSpan = SyncTimeSpan.Hours;
                            return false;
                        }
                    case 4:
                        Log.LogMessage("Sync every 6 Hours");
                        if (timeSpan == SyncTimeSpan.Hours && syncInterval == 6)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 6;
                            SyncTimeSpan = SyncTimeSpan.Hours;
                            return false;
                        }

                    case 5:
                        Log.LogMessage("Sync every 12 Hours");
                        if (timeSpan == SyncTimeSpan.Hours && syncInterval == 12)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 12;
                            SyncTimeSpan = SyncTimeSpan.Hours;
                            return false;
                        }
                    case 6:
                        Log.LogMessage("Sync every Day");
                        if (timeSpan == SyncTimeSpan.Days && syncInterval == 1)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 1;
                            SyncTimeSpan = SyncTimeSpan.Days;
                            return false;

                        }
                    case 7:
                        Log.LogMessage("Sync every 2 Days");
                        if (timeSpan == SyncTimeSpan.Days && syncInterval == 2)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 2;
                            SyncTimeSpan = SyncTimeSpan.Days;
                            return false;
                        }

                    case 8:
                        Log.LogMessage("Sync every 4 Days");
                        if (timeSpan == SyncTimeSpan.Days && syncInterval == 4)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 4;
                            SyncTimeSpan = SyncTimeSpan.Days;
                            return false;
                        }

                    case 9:
                        Log.LogMessage("Sync every Week");
                        if (timeSpan == SyncTimeSpan.Days && syncInterval == 7)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 7;
                            SyncTimeSpan = SyncTimeSpan.Days;
                            return false;
                        }

                    case 10:
                        Log.LogMessage("Sync every Month");
                        if (timeSpan == SyncTimeSpan.Days && syncInterval == 30)
                        {
                            return true;
                        }
                        else
                        {
                            Interval = 30;
                            SyncTimeSpan = SyncTimeSpan.Days;
                            return false;
                        }

                    default:
                        // An index outside 0 to 10 returns false without touching the statics, so
                        // DoWork stores whatever Interval and SyncTimeSpan already hold.
                        return false;

                }
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, this, "CheckSyncSettingsForConsistency");
            }

        }
        #endregion // DoWork

        /// <summary>
        /// Sets a timer for Contact Synchronisation.
        /// </summary>
        public void SetTimer(DateTime dateTime)
        {
            Log.EnterMethod(Level.Debug, "SetTimer");
            try
            {
                // The manual-only marker stops and drops any existing timer instead of arming one.
                // Any other date becomes a single delay on the shared static timer.
                var checkForManualSyncSetting = DateTime.Compare(dateTime, new DateTime(1967, 2, 20));
                Log.LogMessage("checkForManualSyncSetting is: {0}", checkForManualSyncSetting);
                if (checkForManualSyncSetting == 0)
                {
                    if (_timer != null)
                    {
                        _timer.Stop();
                        _timer = null;
                    }
                    Log.LogMessage("Manual Sync. WILL NOT set the Timer.");
                    return;
                }
                // Measured against the moment this line runs. Example: a target 30 minutes ahead
                // gives about 1,800,000 ms, and the int cast below cuts off fractional
                // milliseconds.
                var signalTime = dateTime - DateTime.Now;
                if (_timer != null)
                {
                    // The previous timer is stopped before a new one is created; its Elapsed
                    // subscription stays on that stopped instance.
                    _timer.Stop();
                }//Old timer should be stopped, because the user has changed the date to sync contacts with.
                // System.Timers.Timer rejects intervals above Int32.MaxValue ms, about 24.8 days,
                // so longer waits are capped just below that; TimerElapsed then recalculates via
                // DoWork.
                if (signalTime.TotalMilliseconds >= int.MaxValue)
                {
                    Log.LogMessage("Timer timespan milliseconds bigger than Int32.MaxValue");
                    signalTime = TimeSpan.FromMilliseconds(int.MaxValue - 1);
                }
                if (signalTime.TotalMilliseconds <= int.MinValue)
                {
                    Log.LogMessage("Timer timespan milliseconds smaller than Int32.MinValue");
                    signalTime = new TimeSpan(0, 0, 0, 0, int.MinValue);
                }
                if (signalTime.TotalMilliseconds < int.MaxValue && signalTime.TotalMilliseconds > int.MinValue)
                {
                    // Elapsed is raised on a thread-pool thread because no SynchronizingObject is
                    // set. AutoReset keeps its default, and TimerElapsed stops the timer as its
                    // first step, so each timer leads to one sync.
                    _timer = new System.Timers.Timer { Interval = (int)signalTime.TotalMilliseconds };
                    _timer.Elapsed += TimerElapsed;
                    _timer.Start();
                }
            }
            catch (ArgumentOutOfRangeException err)
            {
                // Only ArgumentOutOfRangeException from setting the interval is handled here. No
                // new timer runs afterwards and the error is logged.
                Log.LogError("Timer could not be set because the Interval value is out of range.");
                Log.LogException(err);
            }
            finally
            {
                Log.LeaveMethod(Level.Debug, "SetTimer");
            }
        }

        /// <summary>
        /// Stops the Timer and Syncs the Contacts.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread, so StartCheckingContacts and the workers it starts are
            // driven from there. The picture cache is emptied and SyncedContacts reset before the
            // sync; when logged out, only the schedule is renewed. DoWork runs last: when the
            // stored time has passed it arms the next tick, and after a capped wait it rearms for
            // the remaining time.
            Log.EnterThread(Level.Message, "TimerElapsed");
            try
            {
                Log.LogMessage("Timer elapsed at {0}. Stop the Timer and sync the Contacts", e.SignalTime);
                _timer.Stop();
                Log.LogMessage("Will start sync contacts...");
                CleanupContactPictures();
                SyncedContacts = 0;
                if (!Globals.ThisAddIn.Data.LoggedIn)
                {
                    Log.LogError(
                        "Not Logged in. Skipping contact syncing  StartCheckingContacts will not work");
                    Log.LogMessage(
                        "Contacts will sync again after ContactSyncer.Interval: {0} {1}", Interval,
                        SyncTimeSpan);
                    DoWork();
                    return;
                }
                // The scheduled flag makes StartCheckingContacts cancel any running sync without
                // asking before it starts the read.
                StartCheckingContacts(true); //Manual Sync is either cancelled or runned. Start sync scheduled
                Log.LogMessage("Contacts will sync again after ContactSyncer.Interval: {0} {1}", Interval,
                               SyncTimeSpan);
                DoWork();
            }
            finally
            {
                Log.LeaveThread(Level.Message, "TimerElapsed");
            }
        }
        #endregion
        #endregion

    }
}
