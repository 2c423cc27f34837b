// Test helper: the stand-in phone server and the stand-in Outlook with the add-in loaded, as a user runs them. One
// instance serves every test (collection "Outlook", tests run one after another). Outlook runs in-process on its own
// STA thread with a message loop, like stubs/Outlook/Program.cs; tests act on that thread (Ui, Later) and poll for
// outcomes (Until). Settings (Mono's registry, the add-in's key and Office's key) are saved, cleared and restored;
// the log folder and the program that opens a folder (explorer.exe) live in a temp folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Win32;
using OutlookStandIn.Model;
using Xunit;
using Xunit.Sdk;
using AddInUi = myPortalSmartAddin.Ui;

namespace myPortalSmartAddin.Tests
{
    [CollectionDefinition("Outlook")]
    public class OutlookCollection : ICollectionFixture<Outlook> { }

    public sealed class Outlook : IDisposable
    {
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string Mailbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "mailbox.xml");
        public static readonly string Temp = Path.Combine(Path.GetTempPath(), "myPortalSmartAddin.Tests");
        /// <summary>Where the add-in's RegistrySettingsProvider keeps the settings (company name less its last letter).</summary>
        public static readonly string SettingsKey = SettingsPath();
        private static readonly string[] IsolatedKeys = { SettingsKey.Substring(0, SettingsKey.IndexOf('\\', 9)), @"Software\Microsoft\Office" };
        private static readonly Type HostType = typeof(OutlookApplication).Assembly.GetType("OutlookStandIn.ExplorerForm");
        private readonly List<SavedKey> _saved = new List<SavedKey>();
        private readonly BlockingCollection<Action> _starts = new BlockingCollection<Action>();
        private readonly ManualResetEventSlim _closed = new ManualResetEventSlim(true);

        public OutlookApplication App { get; private set; }
        public ThisAddIn AddIn { get; private set; }
        public IRibbonExtensibility RibbonObject { get; private set; }
        public Form Window { get; private set; }
        /// <summary>Whether the options dialog was open right after the add-in started.</summary>
        public bool OptionsShownAtStart { get; private set; }
        public string LogFile => Path.Combine(Temp, "data", "myPortalSmartAddin", "Logs", "myPortalSmartAddin.sil");
        /// <summary>Lines the stand-in file manager was started with.</summary>
        public string Opened => File.Exists(Path.Combine(Temp, "opened.txt")) ? File.ReadAllText(Path.Combine(Temp, "opened.txt")) : string.Empty;

        public Outlook()
        {
            if (Directory.Exists(Temp)) Directory.Delete(Temp, true);
            Directory.CreateDirectory(Path.Combine(Temp, "bin"));
            foreach (var program in new[] { "explorer.exe" })
            {
                var path = Path.Combine(Temp, "bin", program);
                File.WriteAllText(path, "#!/bin/sh\necho \"$(basename \"$0\") $*\" >> '" + Path.Combine(Temp, "opened.txt") + "'\n");
                Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Temp, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Temp, "data"));
            foreach (var key in IsolatedKeys)
            {
                SavedKey.Save(Registry.CurrentUser, key, _saved);
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
            // a first start: no server, user or password; logging on; old settings to migrate; dial menus on
            Store("EnableLogging", "True", "LogLevel", "Everything", "SyncIndex", "0", "TimeSpan", "Minutes",
                "DevOptions", "EnableRibbonContextMenus");
            Server.Start();
            var ui = new Thread(() =>
            {
                Application.ThreadException += (s, e) => File.AppendAllText(Path.Combine(Temp, "ui-errors.txt"), e.Exception + "\n");
                foreach (var start in _starts.GetConsumingEnumerable())
                    start();
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            _describe = Describe;
            Start(Mailbox);
            FirstStart = new Dictionary<string, string>
            {
                ["options shown"] = OptionsShownAtStart.ToString(), ["SyncIndex"] = Setting("SyncIndex"),
                ["TimeSpan"] = Setting("TimeSpan"), ["log"] = ReadShared(LogFile),
                ["sync timer"] = ((System.Timers.Timer)GetStatic(typeof(Contacts.ContactSyncer), "_timer"))?.Enabled.ToString()
            };
        }

        /// <summary>What the first start (nothing stored but old settings) left: options shown, settings, log.</summary>
        public readonly Dictionary<string, string> FirstStart;

        public static string ReadShared(string path)
        {
            if (!File.Exists(path)) return string.Empty;
            using (var s = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var r = new StreamReader(s))
                return r.ReadToEnd();
        }

        public void Dispose()
        {
            try { Close(); }
            finally
            {
                _starts.CompleteAdding();
                Server.Stop();
                foreach (var key in IsolatedKeys)
                    Registry.CurrentUser.DeleteSubKeyTree(key, false);
                foreach (var key in _saved)
                    key.Restore(Registry.CurrentUser);
            }
        }

        #region Start, close, restart

        /// <summary>
        /// Starts Outlook as Program.cs does: the mailbox, the add-in (Load), its ribbon object, the main window. Every
        /// start runs on the same UI thread (Mono's WinForms posts to the first UI thread for good).
        /// </summary>
        private void Start(string mailbox, CultureInfo culture = null)
        {
            var shown = new ManualResetEventSlim();
            Exception failed = null;
            _closed.Reset();
            _starts.Add(() =>
            {
                var original = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = culture ?? original;
                    App = new OutlookApplication(mailbox);
                    AddIn = new ThisAddIn(new Factory(), App);
                    AddIn.Load();
                    OptionsShownAtStart = AddIn.AppOptionsForm != null && AddIn.AppOptionsForm.Visible;
                    RibbonObject = AddIn.GetRibbonExtensibility();
                    Window = (Form)Activator.CreateInstance(HostType, App, AddIn, RibbonObject);
                    Window.Shown += (s, e) => shown.Set();
                    Application.Run(Window);
                    // like Program.cs: the add-in's last requests (event stop, logout) go out asynchronously
                    for (var until = DateTime.Now.AddSeconds(2); DateTime.Now < until; Thread.Sleep(50))
                        Application.DoEvents();
                    // the process would end here: the add-in's other windows go with it
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                        form.Dispose();
                }
                catch (Exception e)
                {
                    failed = e;
                    shown.Set();
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = original;
                    _closed.Set();
                }
            });
            if (!shown.Wait(TimeSpan.FromSeconds(60)) || failed != null)
                throw new XunitException("The stand-in Outlook did not start: " + failed);
        }

        /// <summary>Closes the main window as the user does (Shutdown) and waits until Outlook has ended.</summary>
        public void Close()
        {
            if (_closed.IsSet)
                return;
            // as a user can: once the last message box has returned (it stays Modal, though hidden, until its loop has ended)
            for (var until = DateTime.Now.AddSeconds(10); _lastBox != null && _lastBox.Modal && DateTime.Now < until; Thread.Sleep(50))
                Ui(() => 0);
            Later(Window.Close);
            if (_closed.Wait(TimeSpan.FromSeconds(30)))
                return;
            // a message box left open holds the main window: close it, so that the next tests find Outlook as usual
            var open = Describe();
            Later(() => Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList().ForEach(f => f.Close()));
            Later(Window.Close);
            _closed.Wait(TimeSpan.FromSeconds(30));
            throw new XunitException("Outlook did not close: " + open);
        }

        /// <summary>
        /// Closes Outlook and starts it again. The add-in's static state is set back as a new process would have it,
        /// and the settings are read again from the registry (where <paramref name="before"/> may change them).
        /// </summary>
        public void Restart(Action before = null, string mailbox = null, CultureInfo culture = null)
        {
            Close();
            before?.Invoke();
            SetStatic(typeof(DataEntities.Data), "_instance", null);
            var timer = (System.Timers.Timer)GetStatic(typeof(Contacts.ContactSyncer), "_timer");
            timer?.Dispose();
            SetStatic(typeof(Contacts.ContactSyncer), "_timer", null);
            Contacts.ContactSyncer.SyncTimeSpan = Contacts.SyncTimeSpan.Days;
            Contacts.ContactSyncer.Interval = 1;
            Properties.Settings.Default.Reload();
            Start(mailbox ?? Mailbox, culture);
            // with a login stored the add-in logs in at the start; the dialog takes the outcome in (and hides)
            if (new[] { "ServerIp", "Username", "Password" }.All(n => !string.IsNullOrEmpty(Setting(n))))
                UntilLoginDone("the login at the start");
        }

        /// <summary>Waits until the dialog has taken in a login's outcome (after a clean one it has hidden).</summary>
        public void UntilLoginDone(string what) =>
            UntilUi(() => Get(AddIn.AppOptionsForm, "_lastConnectionStatusEventArgs") is DataEntities.ConnectionStatusEventArgs e
                && (e.Command == Com.Message.Command.EventEnd || e.Status == DataEntities.ConnectionStatus.Error), what);

        #endregion

        #region Acting on the UI thread and waiting

        public void Ui(Action action) => Window.Invoke(action);

        public T Ui<T>(Func<T> func) => (T)Window.Invoke(func);

        /// <summary>Runs the action on the UI thread without waiting for it (it may open a modal dialog).</summary>
        public void Later(Action action) => Window.BeginInvoke(action);

        /// <summary>Polls until the probe gives a value (not null, not false), or fails after the timeout.</summary>
        public static T Until<T>(Func<T> probe, string what, int seconds = 20)
        {
            for (var until = DateTime.Now.AddSeconds(seconds); ; Thread.Sleep(100))
            {
                var value = probe();
                if (!Equals(value, default(T)))
                    return value;
                if (DateTime.Now > until)
                    throw new XunitException("Timed out waiting for: " + what + "\nAdd-in: " + _describe?.Invoke() + "\nServer log (end):\n"
                        + Server.Log.Substring(Math.Max(0, Server.Log.Length - 1500)) + "\nUI errors:\n" + ReadShared(Path.Combine(Temp, "ui-errors.txt")));
            }
        }

        private static Func<string> _describe;

        /// <summary>The add-in's login state and open windows, for a failure message (not waiting long for a busy UI).</summary>
        private string Describe()
        {
            var d = AddIn?.Data;
            var forms = Window.BeginInvoke(new Func<string>(() => string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => f.Visible).Select(f => f.GetType().Name + " '" + f.Text + "'" + (f.GetType().Name == "MessageBoxForm" ? ": " + Text(f) : "")))));
            return d == null ? "not started" : $"LoggedIn={d.LoggedIn} TryLogin={d.TryLogin} User={d.Username} Presence={d.CurrentPresenceStatus?._state}"
                + " Windows: " + (forms.AsyncWaitHandle.WaitOne(2000) ? Window.EndInvoke(forms) : "(UI busy)");
        }

        public void UntilUi(Func<bool> probe, string what, int seconds = 20) => Until(() => Ui(probe), what, seconds);

        /// <summary>The add-in's state of login (read on the UI thread).</summary>
        public bool LoggedIn => Ui(() => AddIn.Data.LoggedIn && !AddIn.Data.TryLogin);

        #endregion

        #region Windows, controls, dialogs

        /// <summary>An open window of that type (and title), once it is shown.</summary>
        public T Shown<T>(string text = null) where T : Form => (T)Until(() => Ui(() => Application.OpenForms.Cast<Form>()
            .FirstOrDefault(f => f is T && f.Visible && (text == null || f.Text == text))), "a window " + typeof(T).Name + " " + text);

        /// <summary>A message box once it is shown (Mono's MessageBoxForm).</summary>
        public Form Box(string caption = null) => _lastBox = Until(() => Ui(() => Application.OpenForms.Cast<Form>()
            .FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible && (caption == null || f.Text == caption))),
            "a message box " + caption);

        private volatile Form _lastBox;

        public static string Text(Form messageBox) => (string)Get(messageBox, "msgbox_text");

        /// <summary>Answers a message box with the button of that text (OK, Yes, No...).</summary>
        public void Answer(Form messageBox, string button) => Later(() => messageBox.Controls.OfType<Button>()
            .First(b => b.Text.Replace("&", "") == button).PerformClick());

        public bool NoMessageBox => Ui(() => !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm" && f.Visible));

        public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

        /// <summary>The ribbon tab's button with that label (as the host shows it).</summary>
        public Button RibbonButton(string label) => Ui(() => All(Window).OfType<Button>().First(b => b.Text == label));

        public static IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>A click: runs the control's click as the mouse does, later on the UI thread.</summary>
        public void Click(Control control) => Later(() =>
        {
            if (control is Button button) button.PerformClick();
            else if (control is LinkLabel link) Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
            else Call(control, "OnClick", EventArgs.Empty);
        });

        public void Click(ToolStripItem item) => Later(() => Call(item, "OnClick", EventArgs.Empty));

        /// <summary>The user picks an entry of a drop-down list.</summary>
        public void Choose(ComboBox box, int index) => Ui(() =>
        {
            box.SelectedIndex = index;
            Call(box, "OnSelectionChangeCommitted", EventArgs.Empty);
        });

        /// <summary>Types into a text box: a password box gets key presses (it keeps what is typed apart from what it shows).</summary>
        public void Type(TextBox box, string text) => Ui(() =>
        {
            if (box is AddInUi.PasswordTextBox)
            {
                box.SelectAll();
                if (text.Length == 0) Call(box, "OnKeyPress", new KeyPressEventArgs('\b'));
                foreach (var c in text) Call(box, "OnKeyPress", new KeyPressEventArgs(c));
            }
            else
                box.Text = text;
        });

        #endregion

        #region The add-in's options dialog

        public AddInUi.ApplicationOptionsForm Options => Ui(() => AddIn.AppOptionsForm);

        /// <summary>Opens the options dialog through the ribbon's Settings button, on the given page (its tool button).</summary>
        public AddInUi.ApplicationOptionsForm OpenOptions(string page = "ucServerToolStripButton")
        {
            if (!Ui(() => AddIn.AppOptionsForm.Visible))
                Click(RibbonButton("Settings"));
            UntilUi(() => AddIn.AppOptionsForm.Visible, "the options dialog");
            var strip = Find<ToolStrip>(Options, "optionsToolStrip");
            Click(Ui(() => strip.Items[page]));
            Ui(() => { });
            return Options;
        }

        public Control Page => Ui(() => Find<SplitContainer>(AddIn.AppOptionsForm, "optionsSplitContainer").Panel2.Controls[0]);

        public string Status => Ui(() => Find<Label>(AddIn.AppOptionsForm, "statusLabel").Text);

        /// <summary>
        /// Logged in as that user, as after an earlier session that stored the login: the settings hold it and Outlook
        /// starts (typing it into the server page has its own test).
        /// </summary>
        public void LogIn(string user = "alice", string password = "Alice-2024")
        {
            if (LoggedIn && Ui(() => AddIn.Data.Username == user && AddIn.Data.Password == password))
                return;
            Restart(() => Store("ServerIp", "127.0.0.1", "Username", user, "Password", password));
            Until(() => LoggedIn, "logged in as " + user);
        }

        public void LogOut()
        {
            if (!Ui(() => AddIn.Data.LoggedIn))
                return;
            Click(Find<Button>(OpenOptions(), "logoutButton"));
            UntilUi(() => !AddIn.Data.LoggedIn, "logged out");
        }

        /// <summary>Whether Apply is enabled (read on the UI thread).</summary>
        public bool ApplyEnabled => Ui(() => Find<Button>(AddIn.AppOptionsForm, "applyButton").Enabled);

        public static string Setting(string name) => (string)Registry.CurrentUser.OpenSubKey(SettingsKey)?.GetValue(name);

        /// <summary>The stored password, decrypted for this user as the add-in reads it.</summary>
        public static string Password() => System.Text.Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(
            Convert.FromBase64String(Setting("Password")), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));

        public static void Store(params string[] nameValues)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                for (var i = 0; i < nameValues.Length; i += 2)
                    key.SetValue(nameValues[i], nameValues[i + 1]);
        }

        #endregion

        #region Menus of the stand-in Outlook (what a right-click shows, what an item window is)

        private object HostRibbon => Get(Window, "_ribbon");

        public OutlookExplorer Explorer => App.ActiveExplorer();

        /// <summary>Selects the item in the main window's list, as a click does (the explorer's selection follows).</summary>
        public void Select(object item) => Ui(() =>
        {
            var list = (ListView)Get(Window, "_list");
            list.SelectedItems.Clear();
            list.Items.Cast<ListViewItem>().First(i => i.Tag == item).Selected = true;
        });

        /// <summary>The add-in's entries of the menu a right-click on a contact or mail shows (the host's FillContextMenu).</summary>
        public ToolStripItemCollection ItemMenu(object item)
        {
            Select(item);
            return Ui(() =>
            {
                var menu = new ContextMenuStrip();
                Call(HostRibbon, "FillContextMenu", menu.Items, item is OutlookMail ? "ContextMenuMailItem" : "ContextMenuContactItem", Explorer.Selection);
                return menu.Items;
            });
        }

        /// <summary>The add-in's entries of the menu a right-click on the selected mail's sender (contact card) shows.</summary>
        public ToolStripItemCollection CardMenu(OutlookMail mail)
        {
            Select(mail);
            return Ui(() =>
            {
                if (Get(Window, "_cardRibbon") == null)
                    Set(Window, "_cardRibbon", Activator.CreateInstance(HostRibbon.GetType(), RibbonObject, "Microsoft.Mso.IMLayerUI", null, Window));
                var menu = new ContextMenuStrip();
                Call(Get(Window, "_cardRibbon"), "FillContextMenu", menu.Items, "ContextMenuContactCardRecipient", new OutlookStandIn.ContactCard(App, mail.ContactCardAddress));
                return menu.Items;
            });
        }

        /// <summary>Opens a (dynamic) menu entry: its content is asked for, as when the mouse rests on it.</summary>
        public ToolStripItem[] Open(ToolStripItem entry) => Ui(() =>
        {
            Call(entry, "OnDropDownShow", EventArgs.Empty);
            return ((ToolStripMenuItem)entry).DropDownItems.Cast<ToolStripItem>().ToArray();
        });

        /// <summary>The presence gallery's entries as its button shows them (the host's FillGallery).</summary>
        public ToolStripItem[] Gallery() => Ui(() =>
        {
            var ribbon = HostRibbon;
            var xml = ((System.Xml.Linq.XElement)Get(ribbon, "_ui")).Descendants().First(e => e.Name.LocalName == "gallery");
            var control = Activator.CreateInstance(ribbon.GetType().Assembly.GetType("OutlookStandIn.RibbonControl"), "presenceGallery", Explorer, null);
            var menu = new ContextMenuStrip();
            Call(ribbon, "FillGallery", menu.Items, xml, control);
            return menu.Items.Cast<ToolStripItem>().ToArray();
        });

        /// <summary>Opens the item's window as a double-click does.</summary>
        public Form OpenItem(object item)
        {
            Select(item);
            Later(() => Call(Window, "OpenSelected"));
            return Until(() => Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "InspectorForm" && f.Visible)), "the item's window");
        }

        /// <summary>The texts of menu entries (trimmed).</summary>
        public string[] Labels(IEnumerable<ToolStripItem> items) => Ui(() => items.Select(i => i.Text.Trim()).ToArray());

        public T Item<T>(Func<T, bool> match) where T : OutlookItem =>
            App.Stores.SelectMany(s => s.RootFolder.AllItems).OfType<T>().First(match);

        #endregion

        #region Reflection (private parts of the host and the add-in)

        private static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null) return field;
            }
            throw new MissingFieldException(name);
        }

        public static object Get(object o, string field) => Field(o.GetType(), field).GetValue(o);
        public static void Set(object o, string field, object value) => Field(o.GetType(), field).SetValue(o, value);
        public static object GetStatic(Type type, string field) => Field(type, field).GetValue(null);
        public static void SetStatic(Type type, string field, object value) => Field(type, field).SetValue(null, value);

        public static object Call(object o, string method, params object[] args)
        {
            for (var type = o.GetType(); type != null; type = type.BaseType)
            {
                var m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(o.GetType().Name, method);
        }

        #endregion

        /// <summary>The test mailbox with a further contacts folder of many contacts (a sync that takes a while).</summary>
        public static string BulkMailbox(int count)
        {
            var doc = System.Xml.Linq.XDocument.Load(Mailbox);
            doc.Descendants("Folder").First(f => (string)f.Attribute("Name") == "Contacts").Add(new System.Xml.Linq.XElement("Folder",
                new System.Xml.Linq.XAttribute("Name", "Bulk"), new System.Xml.Linq.XAttribute("DefaultItemType", "olContactItem"),
                Enumerable.Range(1, count).Select(i => System.Xml.Linq.XElement.Parse(
                    $"<Contact FirstName='Bulk' LastName='Contact {i}' BusinessTelephoneNumber='+49 89 {100000 + i}' />"))));
            var path = Path.Combine(Temp, "bulk.xml");
            doc.Save(path);
            return path;
        }

        private static string FindRoot(string dir)
        {
            while (!File.Exists(Path.Combine(dir, "myPortalSmartAddin.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        private static string SettingsPath()
        {
            var assembly = typeof(ThisAddIn).Assembly;
            var company = assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
            return @"Software\" + company.Remove(company.Length - 1) + @"\" + assembly.GetCustomAttribute<AssemblyProductAttribute>().Product
                + @"\" + assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
        }

        /// <summary>A registry key with its values and subkeys, kept to put it back after the tests.</summary>
        private sealed class SavedKey
        {
            private string _path;
            private readonly List<Tuple<string, object, RegistryValueKind>> _values = new List<Tuple<string, object, RegistryValueKind>>();

            public static void Save(RegistryKey root, string path, List<SavedKey> into)
            {
                using (var key = root.OpenSubKey(path))
                {
                    if (key == null) return;
                    var saved = new SavedKey { _path = path };
                    foreach (var name in key.GetValueNames())
                        saved._values.Add(Tuple.Create(name, key.GetValue(name), key.GetValueKind(name)));
                    into.Add(saved);
                    foreach (var sub in key.GetSubKeyNames())
                        Save(root, path + @"\" + sub, into);
                }
            }

            public void Restore(RegistryKey root)
            {
                using (var key = root.CreateSubKey(_path))
                    foreach (var v in _values)
                        key.SetValue(v.Item1, v.Item2, v.Item3);
            }
        }
    }

    /// <summary>The stand-in phone server, started and stopped through its start script; its log has a line per command.</summary>
    public static class Server
    {
        private static readonly string Dir = Path.Combine(Outlook.Root, "stubs", "Server");
        private static string LogPath => Path.Combine(Dir, "server.log");

        public static void Start(string version = "1.2.0.0")
        {
            var start = new ProcessStartInfo("bash", "start-server.sh --version " + version)
            {
                WorkingDirectory = Dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (var p = Process.Start(start))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                var errors = p.StandardError.ReadToEnd();
                if (!p.WaitForExit(180000) || p.ExitCode != 0)
                    throw new XunitException("The stand-in server did not start: " + output.Result + errors);
            }
        }

        public static void Stop()
        {
            var pidFile = Path.Combine(Dir, "server.pid");
            if (!File.Exists(pidFile)) return;
            var pid = File.ReadAllText(pidFile).Trim();
            Process.Start("kill", pid).WaitForExit();
            Outlook.Until(() => !Directory.Exists("/proc/" + pid), "the server to stop", 30);
            File.Delete(pidFile);
        }

        public static string Log => Outlook.ReadShared(LogPath);

        /// <summary>Where the log stands now; later lines are the answers to what a test does next.</summary>
        public static int Mark() => Log.Length;

        public static string Since(int mark)
        {
            var log = Log;
            return mark <= log.Length ? log.Substring(mark) : log;
        }

        /// <summary>The first log line since the mark that holds all the given parts.</summary>
        public static string Line(int mark, params string[] parts) => Outlook.Until(() => Since(mark).Split('\n')
            .FirstOrDefault(l => parts.All(l.Contains)), "a server log line with " + string.Join(" ", parts));

        public static bool Has(int mark, params string[] parts) => Since(mark).Split('\n').Any(l => parts.All(l.Contains));

        /// <summary>Sends a command to the server as another client would (plain http).</summary>
        public static string Send(string query)
        {
            using (var client = new System.Net.WebClient())
                return client.DownloadString("http://127.0.0.1:8801/cgi-bin/gadgetapi?" + query);
        }
    }
}
