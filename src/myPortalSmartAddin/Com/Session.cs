/*
 * Keeps the add-in's one connection to the phone server and turns its XML answers into state in
 * Data and StatusChanged events. Each public command builds a parameter dictionary, usually from
 * CurrentSession, and hands it to Send. Send passes the request to Communication, and Answered
 * routes the parsed answer, or an error text, to callbacks given for that call. Login chains the
 * set-up: on success it fetches the presence and calls EventStart, which starts the self-repeating
 * GetEvents long poll. The shared counter _eventLoop tags each chain, and callbacks that change
 * state first check IsCurrent, so answers from an older login, logout or stop are dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Gurock.SmartInspect;
using myPortalSmartAddin.Contacts;
using myPortalSmartAddin.DataEntities;
using myPortalSmartAddin.Helpers;
using static myPortalSmartAddin.Com.Message;

namespace myPortalSmartAddin.Com
{
    /// <summary>
    /// The add-in's session with the phone server: login and logout, the event channel (GetEvents), presence, calls,
    /// password change and the phone book import. Requests go through Communication.Get as
    /// cmd=Command&amp;user=..&amp;session=..&amp;..., values escaped here. Every answer is
    /// &lt;gadgetapi cmd="Command" result="ok|error" error="text"&gt;children&lt;/gadgetapi&gt;; answers arrive on
    /// thread-pool threads.
    /// </summary>
    internal class Session
    {
        #region private members

        /// <summary>
        /// One instance serves all commands: Send builds the logged query text with its
        /// ParametersToString and issues each request with its Get.
        /// </summary>
        private readonly Communication _communication = new Communication();
        /// <summary>
        /// Serializes AddCall and AddMessage, whose callbacks can run on several thread-pool
        /// threads at once.
        /// </summary>
        private readonly object _messagesLock = new object();
        /// <summary>
        /// Guards the increment of ContactSyncer.NumOfImportedContacts, since the answers of many
        /// PhBookImport requests can arrive together.
        /// </summary>
        private readonly object _importLock = new object();
        // Numbers the event loops. Login, Logout and EventStop start a new one, so the late answers of an older loop
        // or session change nothing.
        private int _eventLoop;
        // GetEvents failures in a row that were neither an HTTP error nor a refused connection.
        private int _pollFailures;
        /// <summary>
        /// Set from the login answer and cleared by a successful ChangePw; while it is set,
        /// EventStart raises no logged-in status.
        /// </summary>
        private bool _weakPassword;

        /// <summary>
        /// The presence state shown while no session exists; ReadPresence yields "0" and up for
        /// server states 1 and up, so a real state never equals it.
        /// </summary>
        private const string NotConnected = "-1";

        #endregion

        /// <summary>
        /// Until a login the presence shows "not connected".
        /// </summary>
        public Session()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Session");
            try
            {
                // Only an empty status is filled, so a presence already held in Data is not
                // overwritten by a new Session.
                if (Data.GetData().CurrentPresenceStatus == null)
                    Data.GetData().CurrentPresenceStatus = new PresenceStatus(null, NotConnected, "0", "0", string.Empty, "0", "0");
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Session");
            }
        }

        /// <summary>
        /// Handlers run on whatever thread calls RaiseStatus: the caller's thread for the status
        /// Login raises before sending, and otherwise usually a thread-pool thread that delivered
        /// an answer.
        /// </summary>
        public event EventHandler<ConnectionStatusEventArgs> StatusChanged;

        /// <summary>
        /// Every read goes through Globals, so Session keeps no copy of the add-in's data of its
        /// own.
        /// </summary>
        private static Data Data
        {
            get { return Globals.ThisAddIn.Data; }
        }

        #region public methods

        public void Login()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Login");
            try
            {
                // A new loop number is taken before sending, so from here on the answers of every
                // earlier Login, Logout, EventStop or poll chain are ignored.
                int loop = Interlocked.Increment(ref _eventLoop);
                // Credentials and address are read once, so the success callback stores exactly
                // what was sent, even if the settings change while the request is open.
                string userName = Data.Username;
                string password = Data.Password;
                string url = Data.Url;
                // Raised synchronously on the caller's thread, before any answer can arrive.
                RaiseStatus(ConnectionStatus.WillTryLogin, Command.Login, "Logging in...", string.Empty);

                Send(Command.Login, new Dictionary<string, string> { { "user", userName }, { "gsPass", password } }, answer =>
                {
                    if (!IsCurrent(loop))
                        return;
                    // A successful answer carries a session element with id and weak attributes;
                    // if the element is absent this line throws, and Answered catches and logs the
                    // exception without calling onError.
                    XElement session = answer.Element("session");
                    // Any weak value other than "1", or none at all, counts as a strong password.
                    _weakPassword = (string)session.Attribute("weak") == "1";
                    // Must come before CurrentSession below, because GetPresenceXml and EventStart
                    // read the session id from Data.
                    SetSessionId((string)session.Attribute("id"));
                    Data.SetLoginFlags(false, true);
                    // EventStop and Logout go to this address, even after the settings changed.
                    Data.StorePreviousUserCredentials(userName, password, url);
                    Globals.ThisAddIn.InvalidateRibbon();
                    if (Globals.ThisAddIn.AppOptionsForm != null)
                    {
                        Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = true;
                        Globals.ThisAddIn.AppOptionsForm.CancelCheckIfLasIsUpAndRunning();
                    }

                    // Sent right before EventStart without waiting, so both requests are open at
                    // once; the loop check keeps a late presence answer of an older login out of
                    // Data.
                    Send(Command.GetPresenceXml, CurrentSession(), presence =>
                    {
                        if (IsCurrent(loop))
                            Data.CurrentPresenceStatus = ReadPresence(presence.Element("presence"));
                    }, (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.GetPresenceXml, error, longError));
                    // Gets the same loop number, so the event chain stops as soon as another
                    // Login, Logout or EventStop moves the counter on.
                    EventStart(loop);

                    // Last, because the options form answers it with the modal password dialog.
                    if (_weakPassword)
                        RaiseStatus(ConnectionStatus.LoginPasswordWeakError, Command.Login, "The password is weak, please change it", string.Empty);
                }, (error, longError) =>
                {
                    if (!IsCurrent(loop))
                        return;
                    // Logged out now, also when the answers of the EventStop and Logout before this login came too late
                    // to count.
                    Data.SetLoginFlags(false, false);
                    // Uses PreviousUserName, which only a successful login updates, so it still
                    // names the last user who logged in.
                    SetNotConnected();
                    Globals.ThisAddIn.InvalidateRibbon();
                    if (Globals.ThisAddIn.AppOptionsForm != null)
                        Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                    RaiseStatus(ConnectionStatus.Error, Command.Login, error, longError);
                });
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Login");
            }
        }

        public void Logout()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Logout");
            try
            {
                // Moving the counter first ends the running GetEvents chain at its next answer,
                // whatever the server then says to the logout.
                int loop = Interlocked.Increment(ref _eventLoop);
                // Logged out here also when the server can't be reached or no longer knows the session.
                Send(Command.Logout, CurrentSession(), answer => LoggedOut(loop), (error, longError) =>
                {
                    // Read before LoggedOut, because the error is only reported for the newest
                    // operation; LoggedOut checks the loop again by itself.
                    bool current = IsCurrent(loop);
                    LoggedOut(loop);
                    if (current)
                        RaiseStatus(ConnectionStatus.Error, Command.Logout, error, longError);
                });
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Logout");
            }
        }

        public void EventStop(string userName)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EventStop");
            try
            {
                // The counter moves even when there is no session, so a running poll chain still
                // stops.
                int loop = Interlocked.Increment(ref _eventLoop);
                if (string.IsNullOrEmpty(Data.SessionId))
                {
                    SiAuto.Main.LogMessage("No session, no event channel to stop");
                    return;
                }
                // Uses the given user name rather than PreviousUserName; Send sends EventStop to
                // PreviousServerIp when one is stored.
                Send(Command.EventStop, new Dictionary<string, string> { { "user", userName }, { "session", Data.SessionId } }, answer =>
                {
                    // Only the presence is reset; the session id and the login flags stay as they
                    // are.
                    if (IsCurrent(loop))
                        SetNotConnected();
                }, (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.EventStop, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EventStop");
            }
        }

        public void Getversion()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Getversion");
            try
            {
                // Carries only cmd, with no user or session.
                Send(Command.Getversion, new Dictionary<string, string>(), answer =>
                {
                    XElement v = answer.Element("version");
                    GetVersionRes version = new GetVersionRes((string)v.Attribute("branding"), (string)v.Attribute("application"),
                        (string)v.Attribute("platformType"), (string)v.Attribute("version"), (string)v.Attribute("variant"));
                    // The version is only logged; the answer matters here as the sign that the
                    // server is reachable.
                    SiAuto.Main.LogMessage("Server answers, version {0}", (string)v.Attribute("version"));
                    // Only the outage probe asks; the server is back, so log in again.
                    if (!Data.LoggedIn)
                        Login();
                }, (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.Getversion, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Getversion");
            }
        }

        public void ChangePw(string oldPassword, string newPassword)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ChangePw");
            try
            {
                // The old and new password go with the current session; Send drops any of them
                // that is null or empty.
                Dictionary<string, string> parameters = CurrentSession();
                parameters.Add("gsPass", oldPassword);
                parameters.Add("gsPassNew", newPassword);
                Send(Command.ChangePw, parameters, answer =>
                {
                    // Clearing the flag lets the next EventStart raise the logged-in status again.
                    _weakPassword = false;
                    Data.Password = Data.NewPassword;
                    RaiseStatus(ConnectionStatus.NoError, Command.ChangePw, "Password changed", string.Empty);
                    Data.SaveDataToSettings(true);
                }, (error, longError) => RaiseStatus(ConnectionStatus.PasswordChangeError, Command.ChangePw, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ChangePw");
            }
        }

        public void SetPresence(string state)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetPresence");
            try
            {
                Dictionary<string, string> parameters = CurrentSession();
                parameters.Add("state", state);
                // The answer's content is not used; only a failure is reported through
                // StatusChanged.
                Send(Command.SetPresence, parameters, answer => { },
                    (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.SetPresence, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetPresence");
            }
        }

        public void MkCall(string number)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "MkCall");
            try
            {
                Dictionary<string, string> parameters = CurrentSession();
                parameters.Add("number", number);
                // The call enters Data only after the server accepted it, with the last logged-in
                // user as caller and the local clock as timestamp; a refused call leaves no entry.
                Send(Command.MkCall, parameters, answer => AddCall(new Call(Data.PreviousUserName, number, DateTime.Now.Ticks)),
                    (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.MkCall, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "MkCall");
            }
        }

        /// <summary>
        /// Deletes the synced entries of the user's phone book: all of them, or the one with that Outlook entry id.
        /// </summary>
        public void DirectoryDelete(bool all, string objid)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "DirectoryDelete");
            try
            {
                Dictionary<string, string> parameters = CurrentSession();
                // all is sent as the text "true" or "false"; a null or empty objid is dropped by
                // Send, so a request with all set needs none.
                parameters.Add("all", all ? "true" : "false");
                parameters.Add("objid", objid);
                Send(Command.DirectoryDelete, parameters, answer => SiAuto.Main.LogMessage("Synced contacts deleted"),
                    (error, longError) => RaiseStatus(ConnectionStatus.Error, Command.DirectoryDelete, error, longError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "DirectoryDelete");
            }
        }

        /// <summary>
        /// Opens ("start") or closes ("finish") an import. Returns once the server answered (30 s at most), so that
        /// the imports that follow come after it.
        /// </summary>
        public void PhBookImportStage(string stage, string userName, string sessionId)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "PhBookImportStage");
            try
            {
                // Set by either callback, so the wait ends on any answer, not only on success.
                ManualResetEvent answered = new ManualResetEvent(false);
                Send(Command.PhBookImportStage, new Dictionary<string, string> { { "user", userName }, { "session", sessionId }, { "stage", stage } },
                    answer => answered.Set(), (error, longError) =>
                    {
                        answered.Set();
                        RaiseStatus(ConnectionStatus.Error, Command.PhBookImportStage, error, longError);
                    });
                // WaitOne returns after 30000 ms even without an answer, and its result is not
                // checked; on an invalid server address Send calls onError synchronously, so the
                // wait ends at once.
                answered.WaitOne(30000);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "PhBookImportStage");
            }
        }

        /// <summary>
        /// Imports one contact into the user's phone book, then uploads its picture. Whatever the outcome, the
        /// contact is counted once in ContactSyncer.NumOfImportedContacts, which the syncer's upload loop waits for.
        /// </summary>
        public void PhBookImport(Contact contact, string userName)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "PhBookImport");
            int counted = 0;
            // count can be reached from the answer callback, the error callback and the catch
            // below; exchanging counted from 0 to 1 lets only the first call increment, so a
            // contact is never counted twice.
            Action count = () =>
            {
                if (Interlocked.Exchange(ref counted, 1) == 0)
                    lock (_importLock)
                        Globals.ThisAddIn.ContactSyncer.NumOfImportedContacts++;
            };
            try
            {
                // The session cached by the syncer, not Data.SessionId, is used for the import and
                // for the picture upload that follows it.
                string sessionId = Globals.ThisAddIn.ContactSyncer.CachedSession;
                // Fields with a null or empty value, such as a contact without a mobile number,
                // are left out of the request by Send.
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "user", userName }, { "session", sessionId }, { "objid", contact.OutlookEntryId },
                    { "firstname", contact.FirstName }, { "surname", contact.Surname }, { "company", contact.Company },
                    { "business", contact.BusinessTelephone }, { "home", contact.HomeTelephone }, { "mobile", contact.MobileNumber },
                    { "email", contact.Email }, { "SytaLixPicturl", contact.XLasPicturl }
                };
                Send(Command.PhBookImport, parameters, answer =>
                {
                    // Counted before the picture upload starts, so the syncer never waits for
                    // pictures; SavePicture reports only to the log.
                    count();
                    if (!string.IsNullOrEmpty(contact.XLasPicturl))
                        SavePicture(userName, sessionId, contact.OutlookEntryId, contact.XLasPicturl);
                }, (error, longError) =>
                {
                    count();
                    SiAuto.Main.LogError("Contact {0} not imported: {1} {2}", contact.OutlookEntryId, error, longError);
                });
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
                // Covers exceptions thrown before the request was sent, such as a null contact;
                // without it the syncer's loop would wait for a contact that is never counted.
                count();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "PhBookImport");
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Example: Login takes number 5, Logout then raises it to 6, and a late login answer
        /// checking 5 is dropped.
        /// </summary>
        private bool IsCurrent(int loop)
        {
            return loop == Volatile.Read(ref _eventLoop);
        }

        /// <summary>
        /// The user and session of the current login.
        /// </summary>
        private static Dictionary<string, string> CurrentSession()
        {
            // A new dictionary on every call, so callers may add their own parameters;
            // PreviousUserName is the user stored by the last successful Login.
            return new Dictionary<string, string> { { "user", Data.PreviousUserName }, { "session", Data.SessionId } };
        }

        private void EventStart(int loop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "EventStart");
            try
            {
                Send(Command.EventStart, CurrentSession(), answer =>
                {
                    if (!IsCurrent(loop))
                        return;
                    // Resets the failure count so the new chain gets its own single retry.
                    _pollFailures = 0;
                    // The poll chain starts before the status is raised, so events are already
                    // being fetched when the options dialog reacts.
                    GetEvents(loop);
                    // The event channel is up: the options dialog shows "logged in" and hides. After a weak password
                    // it stays for the password dialog.
                    if (!_weakPassword)
                        RaiseStatus(ConnectionStatus.NoError, Command.EventEnd, ResourceString("LoggedInMessage"), ResourceString("LoggedInSucMessage"));
                }, (error, longError) =>
                {
                    if (IsCurrent(loop))
                        RaiseStatus(ConnectionStatus.Error, Command.EventStart, error, longError);
                });
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "EventStart");
            }
        }

        /// <summary>
        /// One long poll of the event loop; each answer asks again until the loop ends.
        /// </summary>
        private void GetEvents(int loop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "GetEvents");
            try
            {
                Send(Command.GetEvents, CurrentSession(), answer =>
                {
                    if (!IsCurrent(loop))
                        return;
                    _pollFailures = 0;
                    // Children are handled in answer order; elements other than presence and call
                    // are skipped.
                    foreach (XElement e in answer.Elements())
                    {
                        if (e.Name == "presence")
                            Data.CurrentPresenceStatus = ReadPresence(e);
                        else if (e.Name == "call")
                            AddCall(new Call((string)e.Attribute("caller"), (string)e.Attribute("called"), (long)e.Attribute("timestamp"))
                            {
                                Incoming = (string)e.Attribute("incoming") == "1"
                            });
                    }
                    // The next poll goes out only after this answer is handled, so each loop has
                    // at most one GetEvents request open at a time.
                    GetEvents(loop);
                }, (error, longError) =>
                {
                    if (!IsCurrent(loop))
                        return;
                    // A dropped poll is asked again once. An HTTP error, a refused connection or a second failure
                    // ends the loop; the options form then probes the server.
                    if (longError.Length > 0 && longError != WebExceptionStatus.ConnectFailure.ToString() && ++_pollFailures < 2)
                    {
                        // Worked case: a timeout gives the long error "Timeout", so the first
                        // failure raises _pollFailures to 1 and polls again; a second one raises
                        // it to 2 and falls through. An HTTP error or an error answer from the
                        // server has an empty long error and falls through at once.
                        GetEvents(loop);
                        return;
                    }
                    // Only one failing callback may end the loop: the exchange moves the counter
                    // to loop + 1 only if nothing moved it first, and afterwards IsCurrent is
                    // false for this loop.
                    if (Interlocked.CompareExchange(ref _eventLoop, loop + 1, loop) != loop)
                        return;
                    // Ending the chain is treated as losing the login, so the options form's probe
                    // with Getversion leads to a new Login.
                    Data.SetLoginFlags(false, false);
                    SetNotConnected();
                    RaiseStatus(ConnectionStatus.Error, Command.GetEvents, error, longError);
                });
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "GetEvents");
            }
        }

        private void LoggedOut(int loop)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "LoggedOut");
            try
            {
                // A newer login started meanwhile: this answer belongs to the session before it.
                if (!IsCurrent(loop))
                    return;
                // Cleared in Data and in the settings, so CurrentSession then sends no session
                // parameter, because Send drops empty values.
                SetSessionId(string.Empty);
                Data.SetLoginFlags(false, false);
                SetNotConnected();
                Globals.ThisAddIn.InvalidateRibbon();
                if (Globals.ThisAddIn.AppOptionsForm != null)
                    Globals.ThisAddIn.AppOptionsForm.UserPrefToolStripButtonEnabled = false;
                RaiseStatus(ConnectionStatus.NoError, Command.Logout, "Logged out", string.Empty);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "LoggedOut");
            }
        }

        /// <summary>
        /// Kept in the settings too, because the options form reloads Data from them.
        /// </summary>
        private static void SetSessionId(string sessionId)
        {
            Data.SessionId = sessionId;
            Properties.Settings.Default.SessionId = sessionId;
            // Saved at once so that a reload from the settings sees the same session id.
            Data.SaveSettings();
        }

        private static void SetNotConnected()
        {
            // The counters are all "0" and the state is NotConnected; only the user name is
            // carried over from the last login.
            Data.CurrentPresenceStatus = new PresenceStatus(Data.PreviousUserName, NotConnected, "0", "0", string.Empty, "0", "0");
        }

        /// <summary>
        /// The server numbers the states from 1, the ribbon's gallery from 0.
        /// </summary>
        private static PresenceStatus ReadPresence(XElement p)
        {
            // Example: state="3" gives "2"; the int cast throws on a missing or non-numeric state,
            // and Answered logs the exception.
            string state = ((int)p.Attribute("state") - 1).ToString(CultureInfo.InvariantCulture);
            // Without ptime the short constructor is used; with it, ptext and the time are passed
            // too, the time parsed in invariant culture with RoundtripKind, so a trailing Z or an
            // offset sets the DateTime's kind.
            if (p.Attribute("ptime") == null)
                return new PresenceStatus((string)p.Attribute("user"), state, (string)p.Attribute("online"), (string)p.Attribute("inout"),
                    (string)p.Attribute("calltype"), (string)p.Attribute("callstate"), (string)p.Attribute("connected"));
            return new PresenceStatus((string)p.Attribute("user"), state, (string)p.Attribute("ptext"),
                DateTime.Parse((string)p.Attribute("ptime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                (string)p.Attribute("online"), (string)p.Attribute("inout"), (string)p.Attribute("calltype"),
                (string)p.Attribute("callstate"), (string)p.Attribute("connected"));
        }

        private void AddCall(Call call)
        {
            // Shares _messagesLock with AddMessage, so calls and messages are never changed by two
            // answers at the same moment.
            lock (_messagesLock)
                Data.AddCall(call);
        }

        private void AddMessage(Message message)
        {
            // The list is no safe place for answers arriving at once.
            lock (_messagesLock)
                Data.AddMessage(message);
        }

        private static string ResourceString(string id)
        {
            // Without the options form the id itself comes back, so the status text is then the
            // key, such as "LoggedInMessage".
            return Globals.ThisAddIn.AppOptionsForm != null ? Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", id) : id;
        }

        private void RaiseStatus(ConnectionStatus status, Command cmd, string error, string longError)
        {
            SiAuto.Main.LogMessage("Status {0}, {1}: {2} {3}", status, cmd, error, longError);
            // Copied to a local first, so a handler removed on another thread between the check
            // and the call cannot cause a null call.
            EventHandler<ConnectionStatusEventArgs> handler = StatusChanged;
            if (handler != null)
                handler(this, new ConnectionStatusEventArgs(status, cmd, error, longError));
        }

        /// <summary>
        /// Sends cmd with the parameters that have a value, and hands the answer to onAnswer, or an error
        /// text and long error to onError: the server's error text, an HTTP error as "... (500) ...", a failed
        /// connection with its WebExceptionStatus as the long error ("ConnectFailure").
        /// </summary>
        private void Send(Command cmd, Dictionary<string, string> parameters, Action<XElement> onAnswer, Action<string, string> onError)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Send");
            try
            {
                // Communication swallows a malformed address without calling back; here it is an error like any other.
                string url = (cmd == Command.EventStop || cmd == Command.Logout) && !string.IsNullOrEmpty(Data.PreviousServerIp) ? Data.PreviousServerIp : Data.Url;
                // EventStop and Logout go to PreviousServerIp, the address of the last successful
                // login, when one is stored; all other commands use the current Url.
                if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    // Reported synchronously on the caller's thread before Send returns, through
                    // the same onError a failed request would use.
                    onError("Invalid server address " + url, string.Empty);
                    return;
                }
                // cmd comes first; parameters with a null or empty value are left out, so an unset
                // session or field never reaches the server as an empty value.
                Dictionary<string, string> request = new Dictionary<string, string> { { "cmd", cmd.ToString() } };
                foreach (KeyValuePair<string, string> p in parameters)
                    if (!string.IsNullOrEmpty(p.Value))
                        request.Add(p.Key, p.Value);
                // Logs the outgoing request with no answer yet; Answered adds a second message
                // with the answer text or the error.
                AddMessage(new Message(cmd, _communication.ParametersToString(request), null));
                // The callback runs when Communication completes the request; everything after
                // that happens in Answered.
                _communication.Get(request, ar => Answered(cmd, ar, onAnswer, onError));
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Send");
            }
        }

        private void Answered(Command cmd, IAsyncResult ar, Action<XElement> onAnswer, Action<string, string> onError)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "Answered");
            try
            {
                // PhBookImport hands over a Tuple with the request first, the other commands the request.
                HttpWebRequest request = ar.AsyncState as HttpWebRequest ?? ((Tuple<HttpWebRequest, string, string, string, string>)ar.AsyncState).Item1;
                XElement answer;
                try
                {
                    // EndGetResponse throws WebException both for HTTP error codes and for failed
                    // connections, so both end in the catch below instead of in parsing.
                    using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(ar))
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        string text = reader.ReadToEnd();
                        SiAuto.Main.LogMessage("{0} answer: {1}", cmd, HttpResponseUtils.FormatXml(text, 2));
                        AddMessage(new Message(cmd, request.RequestUri.ToString(), text));
                        answer = XElement.Parse(text);
                    }
                }
                catch (WebException e)
                {
                    AddMessage(new Message(cmd, request.RequestUri.ToString(), e.Message));
                    // Example: a 500 answer has status ProtocolError and gives an empty long
                    // error, while a refused connection gives "ConnectFailure"; GetEvents tells
                    // the cases apart by this second text.
                    onError(e.Message, e.Status == WebExceptionStatus.ProtocolError ? string.Empty : e.Status.ToString());
                    return;
                }
                catch (XmlException e)
                {
                    // A body that is not XML is reported with an empty long error, like an HTTP
                    // error; its raw text was already added as a message above.
                    onError(e.Message, string.Empty);
                    return;
                }

                // Any result other than "ok", a missing attribute included, counts as an error,
                // with the error attribute as text, which is null when that attribute is absent.
                if ((string)answer.Attribute("result") == "ok")
                    onAnswer(answer);
                else
                    onError((string)answer.Attribute("error"), string.Empty);
            }
            catch (Exception e)
            {
                // Exceptions thrown by onAnswer or onError end up here and are only logged; no
                // other callback runs.
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "Answered");
            }
        }

        /// <summary>
        /// Uploads a contact's picture (base64 JPEG) as a multipart POST: the fields, then the picture as a file.
        /// </summary>
        private void SavePicture(string userName, string sessionId, string objid, string picture)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SavePicture");
            try
            {
                // The parts are written in this order, the picture last; a null field value is
                // written as empty text.
                Tuple<PostDataParamType, string, string>[] parts =
                {
                    Tuple.Create(PostDataParamType.Field, "cmd", Command.SavePicture.ToString()),
                    Tuple.Create(PostDataParamType.Field, "user", userName),
                    Tuple.Create(PostDataParamType.Field, "session", sessionId),
                    Tuple.Create(PostDataParamType.Field, "objid", objid),
                    Tuple.Create(PostDataParamType.File, "picture", picture)
                };
                // A new boundary for every upload; the "N" format gives 32 hex digits without
                // dashes.
                string boundary = "----" + Guid.NewGuid().ToString("N");
                MemoryStream body = new MemoryStream();
                foreach (Tuple<PostDataParamType, string, string> part in parts)
                {
                    bool file = part.Item1 == PostDataParamType.File;
                    // Each part is the boundary line, its Content-Disposition (for the picture
                    // also filename objid.jpg and Content-Type image/jpeg), an empty line, the
                    // value and a CRLF.
                    byte[] head = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"{2}\r\n\r\n", boundary, part.Item2,
                        file ? "; filename=\"" + objid + ".jpg\"\r\nContent-Type: image/jpeg" : string.Empty));
                    // The picture is decoded from base64 to raw bytes; invalid base64 throws
                    // FormatException, which the outer catch logs, and then nothing is sent.
                    byte[] value = file ? Convert.FromBase64String(part.Item3) : Encoding.UTF8.GetBytes(part.Item3 ?? string.Empty);
                    body.Write(head, 0, head.Length);
                    body.Write(value, 0, value.Length);
                    body.Write(Encoding.UTF8.GetBytes("\r\n"), 0, 2);
                }
                // The closing boundary ends in two dashes, which marks the end of the multipart
                // body.
                byte[] end = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");
                body.Write(end, 0, end.Length);

                // No validation callback: the default one accepts no certificate error either.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Data.Url + "/cgi-bin/gadgetapi");
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                // The body is built fully in memory first, so its length is known before the
                // request stream opens.
                request.ContentLength = body.Length;
                AddMessage(new Message(Command.SavePicture, request.RequestUri + "?objid=" + objid, null));
                // The stream is opened asynchronously; the body is written and the response
                // requested inside this callback, so the caller is never blocked.
                request.BeginGetRequestStream(sent =>
                {
                    try
                    {
                        using (Stream stream = request.EndGetRequestStream(sent))
                            body.WriteTo(stream);
                        // The request itself is passed as state, which Answered reads back from
                        // ar.AsyncState.
                        request.BeginGetResponse(ar => Answered(Command.SavePicture, ar, answer => { },
                            (error, longError) => SiAuto.Main.LogError("Picture of {0} not saved: {1} {2}", objid, error, longError)), request);
                    }
                    catch (Exception e)
                    {
                        // Exceptions on this thread are only logged; no status is raised for a
                        // failed picture upload.
                        SiAuto.Main.LogException(e);
                    }
                }, null);
            }
            catch (Exception e)
            {
                SiAuto.Main.LogException(e);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SavePicture");
            }
        }

        #endregion
    }
}
