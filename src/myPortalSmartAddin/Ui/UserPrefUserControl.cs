/*
 * Connects the contact-sync preferences panel to the add-in's shared settings object and its
 * contact syncer. On construction it loads the sync interval, the two checkbox options and the
 * contact counts into the controls. It then subscribes to user edits, to syncer count events and
 * to the settings object's PropertyChanged, so changes flow both ways. A user edit writes the
 * matching setting and raises DirtyFired. A settings change pushes the new value back into the
 * controls. Control access goes through properties that use Invoke when called off the UI thread,
 * because syncer events may arrive on another thread.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using myPortalSmartAddin.Contacts;
using myPortalSmartAddin.Helpers;
using myPortalSmartAddin.DataEntities;
using Gurock.SmartInspect;

namespace myPortalSmartAddin.Ui
{
    public partial class UserPrefUserControl : UserControl
    {
        #region Events
        /// <summary>
        /// Raised after each user edit, with true when Validation.HasValidationErrors finds no
        /// errors among the child controls and false otherwise; it is only raised when something
        /// has subscribed.
        /// </summary>
        public event System.EventHandler<DirtyEventArgs> DirtyFired;
        #endregion

        #region Data members

        /// <summary>
        /// Looks up the localized strings used at run time (ignored-contact reasons, details form
        /// title), keyed as "id_attribute"; it is set by InitResourceManagement before InitControls
        /// needs it.
        /// </summary>
        private ResourceManager _resourceManager;
        /// <summary>
        /// Created once with the control and reused: each ignored-contacts event clears and refills
        /// its grid, and each link click shows the same instance.
        /// </summary>
        private readonly StatusDetailsForm _detailForm = new StatusDetailsForm();

        #endregion

        #region Constructor

        public UserPrefUserControl()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "UserPrefUserControl");
            try
            {
                // The order matters: the designer controls must exist before resources and
                // controls are set up, and InitControls calls GetResourceString indirectly, so
                // _resourceManager has to be created first.
                InitializeComponent();

                InitResourceManagement();

                InitControls();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "UserPrefUserControl");
            }
        }

        #endregion

        /// <summary>
        /// Add new resource manager
        /// </summary>
        private void InitResourceManagement()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "InitResourceManagement");
            try
            {
                // The base name matches this control's own resource file, so run-time strings come
                // from the same resources the designer reads.
                _resourceManager = new ResourceManager("myPortalSmartAddin.Ui.UserPrefUserControl", Assembly.GetExecutingAssembly());
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitResourceManagement");
            }
        }

        /// <summary>
        /// Builds the key from the two parts joined by an underscore, e.g. ("Status",
        /// "IgnoredContactReason1") looks up "Status_IgnoredContactReason1". The culture is asked
        /// from the add-in on every call, so a UI culture change applies to the next lookup.
        /// ResourceManager.GetString returns null when no key matches.
        /// </summary>
        private string GetResourceString(string id, string attribute)
        {
            return _resourceManager.GetString(string.Format("{0}_{1}", id, attribute), new CultureInfo(Globals.ThisAddIn.GetUiCultureNoDependencies()));
        }


        /// <summary>
        /// Init the controls of the UserControl
        /// </summary>
        private void InitControls()
        {

            SiAuto.Main.EnterMethod(Level.Debug, this, "InitControls");
            try
            {
                // Selects the combo entry from the stored SyncIndex; setting SelectedIndex in code
                // does not raise SelectionChangeCommitted, so this does not write the settings
                // back.
                SetContactSyncOption();

                // At this point the label still holds the text applied from the designer
                // resources; its number picks the starting link colour, black for zero and red
                // otherwise, the same rule ContactSyncerIgnoredContacts applies later.
                if (Convert.ToInt32(ignoredNumLabel.Text) == 0)
                {
                    LinkLabelLinkColor = Color.Black;
                    LinkLabelActiveLinkColor = Color.Black;
                }
                else
                {
                    LinkLabelLinkColor = Color.Red;
                    LinkLabelActiveLinkColor = Color.Red;
                }

                ignoredNumLabel.LinkBehavior = LinkBehavior.NeverUnderline;

                // The syncer may be null, in which case no work is started and no count events are
                // hooked up below.
                if (Globals.ThisAddIn.ContactSyncer != null)
                    Globals.ThisAddIn.ContactSyncer.DoWork();

                // The checkboxes get their stored values before their CheckedChanged handlers are
                // attached, so this first load neither writes back to Data nor raises DirtyFired.
                IgnoreContactsWithoutPhone =
                    Globals.ThisAddIn.Data.IgnoreContactsWithoutPhoneNumber;
                ImportProfilePictures =
                    Globals.ThisAddIn.Data.ImportProfilePictures;

                IgnoreContactsWithoutPhoneCheckBox.CheckedChanged +=
                    contactsWithoutPhoneCheckBox_CheckedChanged;

                importPicturesCheckbox.CheckedChanged +=
                    importPicturesCheckbox_CheckedChanged;

                contactSyncOptionComboBox.SelectionChangeCommitted += contactSyncOptionComboBox_SelectionChangeCommitted;

                // After the two count events are subscribed, the current total is read directly,
                // so the label starts with the syncer's present count and does not wait for the
                // next event.
                if (Globals.ThisAddIn.ContactSyncer != null)
                {
                    Globals.ThisAddIn.ContactSyncer.SumChangedEvent += _contactSyncer_sumChanged;
                    Globals.ThisAddIn.ContactSyncer.IgnoredContactsEvent += ContactSyncerIgnoredContacts;
                    SetNumberOfContactsInOutlook(Globals.ThisAddIn.ContactSyncer.SumOfContactsFound.ToString());
                }

                // Subscribed last; Dispose removes this handler again.
                Globals.ThisAddIn.Data.PropertyChanged += Data_PropertyChanged;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "InitControls");
            }
        }

        /// <summary>
        /// An event that notifies the UserPrefUserControl that the number of contacts that 
        /// have changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _contactSyncer_sumChanged(object sender, SumOfContactsArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "_contactSyncer_sumChanged");
            try
            {
                // Can be raised from the syncer's thread; SetNumberOfContactsInOutlook moves the
                // label update onto the UI thread.
                SetNumberOfContactsInOutlook((e.Sum).ToString());
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "_contactSyncer_sumChanged");
            }
        }

        /// <summary>
        /// An event that notifies the UserPrefUserControl of the ignored contacts,
        /// and fills the list of ignored contacts with the reason for each one.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContactSyncerIgnoredContacts(object sender, IgnoredContactsArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ContactSyncerIgnoredContacts");

            try
            {
                // The label shows NumOfIgnored, while the link colour further down follows the
                // number of entries in the list.
                SetNumberOfIgnoredContactsInOutlook(e.NumOfIgnored.ToString());
                // The grid is rebuilt from scratch on every event, so it lists only the contacts
                // from the latest report.
                _detailForm.ClearIgnoredContactGrid();

                foreach (var contact in e.IgnoreContactsList)
                {
                    // Each non-empty part gets a leading space, e.g. first name "Ann" and company
                    // "Acme" give " Ann Acme". The email is used only when first name, surname and
                    // company are all empty; if the email is empty too the name stays empty.
                    var contactName = string.Empty;
                    if (!string.IsNullOrEmpty(contact.Item1.FirstName))
                    {
                        contactName += string.Format(" {0}", contact.Item1.FirstName);
                    }
                    if(!string.IsNullOrEmpty(contact.Item1.Surname))
                    {
						contactName += string.Format(" {0}", contact.Item1.Surname);
                    }
                    if (!string.IsNullOrEmpty(contact.Item1.Company))
                    {
						contactName += string.Format(" {0}", contact.Item1.Company);
                    }

                    if (string.IsNullOrEmpty(contact.Item1.FirstName) &&
                        string.IsNullOrEmpty(contact.Item1.Surname) &&
                        string.IsNullOrEmpty(contact.Item1.Company))
                    {
                        if (!string.IsNullOrEmpty(contact.Item1.Email))
                        {
                            contactName += string.Format(" {0}", contact.Item1.Email);
                        }
                    }

                    // Only the two known reasons get a localized text; any other
                    // IgnoredContactReason leaves the reason column empty.
                    var reason = string.Empty;
                    if (contact.Item2 == IgnoredContactReason.NoTelephoneNumber)
                    {
                        reason = GetResourceString("Status", "IgnoredContactReason1");
                    }
                    else if(contact.Item2 == IgnoredContactReason.NoFullName)
                    {
                        reason = GetResourceString("Status", "IgnoredContactReason2");
                    }
                    // The third tuple item is passed on to the grid unchanged.
                    _detailForm.AddIgnoredContactGridRow(contactName, reason, contact.Item3);
                }

                // Red marks that at least one ignored contact is listed; the setters marshal to
                // the UI thread if needed.
                if (e.IgnoreContactsList.Count > 0)
                {
                    LinkLabelLinkColor = Color.Red;
                    LinkLabelActiveLinkColor = Color.Red;
                }
                else
                {
                    LinkLabelLinkColor = Color.Black;
                    LinkLabelActiveLinkColor = Color.Black;
                }
                
            }
            catch (Exception ex)
            {
                // Any failure while filling the grid is logged and not rethrown, so the event
                // source keeps running; the grid may then hold only part of the list.
                SiAuto.Main.LogException(ex);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ContactSyncerIgnoredContacts");
            }
        }

        /// <summary>
        /// Keeps the controls in step with settings changed elsewhere; property names other than
        /// the three below are ignored.
        /// </summary>
        void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            switch (e.PropertyName)
            {
                case "SyncIndex":
                    // Both branches reselect the combo entry; when the add-in is migrating
                    // settings, the flag is also cleared so it applies to just this one SyncIndex
                    // change.
                    if (Globals.ThisAddIn.MigrateSettings)
                    {
                        SetContactSyncOption();
                        Globals.ThisAddIn.SetMigrateSettings(false);
                    }
                    else
                        SetContactSyncOption();
                    break;

                case "IgnoreContactsWithoutPhoneNumber":
                    // Setting Checked raises CheckedChanged when the value differs, which writes
                    // the value back to Data and raises DirtyFired.
                    IgnoreContactsWithoutPhone = Globals.ThisAddIn.Data.IgnoreContactsWithoutPhoneNumber;
                    break;

                case "ImportProfilePictures":
                    ImportProfilePictures = Globals.ThisAddIn.Data.ImportProfilePictures;
                    break;
            }
        }

        private void importPicturesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "importPicturesCheckbox_CheckedChanged");
            try
            {
                SiAuto.Main.LogMessage("importPicturesCheckbox_CheckedChanged");

                // Writes straight to the shared settings object, which in turn raises its
                // PropertyChanged for this property to any listener, including this control.
                Globals.ThisAddIn.Data.ImportProfilePictures = importPicturesCheckbox.Checked;

                // The dirty flag is true only when the child controls pass validation, so a
                // listener can enable saving only for valid input.
                if (DirtyFired != null)
                {
                    if (!Validation.HasValidationErrors(Controls))
                    {
                        DirtyFired(sender, new DirtyEventArgs(true));
                    }
                    else
                    {
                        DirtyFired(sender, new DirtyEventArgs(false));
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "importPicturesCheckbox_CheckedChanged");
            }
        }

        /// <summary>
        /// An event that notifies the UserPrefUserControl that the "IgnoreContactsWithoutPhone"
        /// CheckBox have changed, and updates the correct parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contactsWithoutPhoneCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "contactsWithoutPhoneCheckBox_CheckedChanged");
            try
            {
                SiAuto.Main.LogMessage("contactsWithoutPhoneCheckBox_CheckedChanged");
                // Same pattern as the picture option: store the new value in Data, then report
                // dirty state through DirtyFired.
                Globals.ThisAddIn.Data.IgnoreContactsWithoutPhoneNumber = IgnoreContactsWithoutPhoneCheckBox.Checked;

                if(DirtyFired != null)
                {
                    if (!Validation.HasValidationErrors(Controls))
                    {
                        DirtyFired(sender, new DirtyEventArgs(true));
                    }
                    else
                    {
                        DirtyFired(sender, new DirtyEventArgs(false));
                    }
                }
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "contactsWithoutPhoneCheckBox_CheckedChanged");
            }
        }

        /// <summary>
        /// Turns a combo index into the ContactSyncer type's time unit and interval, then stores
        /// the index, unit name, next sync time and interval in Data. For example index 3 gives
        /// Hours and 2, so SyncAtDate becomes now plus two hours and SyncInterval 2.
        /// </summary>
        private void ReadCurrentSyncSettings(int selectedIndex)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ReadCurrentSyncSettings");
            try
            {
                // The eleven cases match the eleven combo items in order. An index outside 0 to
                // 10, such as -1 when nothing is selected, leaves the ContactSyncer values as they
                // were, but that index is still stored in Data.SyncIndex below.
                switch (selectedIndex)
                {
                    case 0:
                        SiAuto.Main.LogMessage("Sync Manually Only");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Never;
                        ContactSyncer.Interval = 0;
                        break;
                    case 1:
                        SiAuto.Main.LogMessage("Sync every 15 minutes");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Minutes;
                        ContactSyncer.Interval = 15;
                        break;
                    case 2:
                        SiAuto.Main.LogMessage("Sync every 30 minutes");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Minutes;
                        ContactSyncer.Interval = 30;
                        break;
                    case 3:
                        SiAuto.Main.LogMessage("Sync every 2 hours");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Hours;
                        ContactSyncer.Interval = 2;
                        break;
                    case 4:
                        SiAuto.Main.LogMessage("Sync every 6 Hours");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Hours;
                        ContactSyncer.Interval = 6;
                        break;
                    case 5:
                        SiAuto.Main.LogMessage("Sync every 12 Hours");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Hours;
                        ContactSyncer.Interval = 12;
                        break;
                    case 6:
                        SiAuto.Main.LogMessage("Sync every Day");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Days;
                        ContactSyncer.Interval = 1;
                        break;
                    case 7:
                        SiAuto.Main.LogMessage("Sync every 2 Days");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Days;
                        ContactSyncer.Interval = 2;
                        break;
                    case 8:
                        SiAuto.Main.LogMessage("Sync every 4 Days");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Days;
                        ContactSyncer.Interval = 4;
                        break;
                    case 9:
                        SiAuto.Main.LogMessage("Sync every Week");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Days;
                        ContactSyncer.Interval = 7;
                        break;
                    case 10:
                        SiAuto.Main.LogMessage("Sync every Month");
                        ContactSyncer.SyncTimeSpan = SyncTimeSpan.Days;
                        ContactSyncer.Interval = 30;
                        break;
                }

                var syncAtDate = DateTime.Now;
                Globals.ThisAddIn.Data.SyncIndex = selectedIndex;
                // The unit stored as text in Data comes from whatever ContactSyncer.SyncTimeSpan
                // now holds, so it follows the case chosen above or the earlier value.
                switch (ContactSyncer.SyncTimeSpan)
                {
                    case SyncTimeSpan.Never:
                        Globals.ThisAddIn.Data.TimeSpan = "Never";
                        // With manual sync no next run is scheduled, so a fixed date in the past
                        // is stored instead of a future time.
                        syncAtDate = new DateTime(1967, 2, 20);
                        break;
                    case SyncTimeSpan.Days:
                        Globals.ThisAddIn.Data.TimeSpan = "Days";
                        syncAtDate = DateTime.Now + TimeSpan.FromDays(ContactSyncer.Interval);
                        break;
                    case SyncTimeSpan.Hours:
                        Globals.ThisAddIn.Data.TimeSpan = "Hours";
                        syncAtDate = DateTime.Now + TimeSpan.FromHours(ContactSyncer.Interval);
                        break;
                    case SyncTimeSpan.Minutes:
                        Globals.ThisAddIn.Data.TimeSpan = "Minutes";
                        syncAtDate = DateTime.Now + TimeSpan.FromMinutes(ContactSyncer.Interval);
                        break;
                }

                // The date is formatted with a fixed culture, so the stored text does not depend
                // on the user's regional settings.
                var culInfo = CultureInfo.CreateSpecificCulture("en-US");
                Globals.ThisAddIn.Data.SyncAtDate = syncAtDate.ToString(culInfo);
                Globals.ThisAddIn.Data.SyncInterval = ContactSyncer.Interval;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ReadCurrentSyncSettings");
            }
        }

        /// <summary>
        /// An event that notifies the UserPrefUserControl that the contactSyncOptionComboBox
        /// option have changed, and updates the correct parameter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void contactSyncOptionComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "contactSyncOptionComboBox_SelectionChangeCommitted");
            try
            {
                SiAuto.Main.LogMessage("contactSyncOptionComboBox - SelectionChangeCommitted");

                // Handled on SelectionChangeCommitted, which fires for user choices only, so the
                // programmatic selection done by SetContactSyncOption never reaches this.
                ReadCurrentSyncSettings(contactSyncOptionComboBox.SelectedIndex);

                if (DirtyFired != null)
                {
                    if (!Validation.HasValidationErrors(Controls))
                    {
                        DirtyFired(sender, new DirtyEventArgs(true));
                    }
                    else
                    {
                        DirtyFired(sender, new DirtyEventArgs(false));
                    }
                }

            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "contactSyncOptionComboBox_SelectionChangeCommitted");
            }
        }

        /// <summary>
        /// Sets the number of contacts shown in the interface
        /// </summary>
        /// <param name="text"></param>
        private void SetNumberOfContactsInOutlook(string text)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetNumberOfContactsInOutlook");
            try
            {
                // Syncer events can arrive on a worker thread; Invoke runs this same method again
                // on the UI thread and waits, and the worker returns at once.
                if (InvokeRequired)
                {
                    Invoke(new System.Action(() => SetNumberOfContactsInOutlook(text)));
                    return;
                }
                numLabel.Text = text;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetNumberOfContactsInOutlook");
            }
        }

        /// <summary>
        /// Sets the number of ignored contacts shown in the interface
        /// </summary>
        /// <param name="text"></param>
        private void SetNumberOfIgnoredContactsInOutlook(string text)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetNumberOfIgnoredContactsInOutlook");
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new System.Action(() => SetNumberOfIgnoredContactsInOutlook(text)));
                    return;
                }
                // Reached on the UI thread; the new text is what the link click handler parses to
                // decide whether to open the details form.
                ignoredNumLabel.Text = text;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetNumberOfIgnoredContactsInOutlook");
            }
        }

        /// <summary>
        /// Wraps the combo's SelectedIndex; both accessors call themselves through Invoke when used
        /// off the UI thread, so the control is only touched on the thread that owns it.
        /// </summary>
        private int ContactSyncComboSelIndex
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get ContactSyncComboSelIndex");
                try
                {
                    if (contactSyncOptionComboBox.InvokeRequired)
                    {
                        return (int)Invoke(new Func<int>(() => ContactSyncComboSelIndex));
                    }

                    return contactSyncOptionComboBox.SelectedIndex;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get ContactSyncComboSelIndex");
                }
            }
            set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set ContactSyncComboSelIndex");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new System.Action(() => ContactSyncComboSelIndex = value));
                        return;
                    }
                    contactSyncOptionComboBox.SelectedIndex = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set ContactSyncComboSelIndex");
                }
            }
        }

        /// <summary>
        /// Thread-safe view of the "ignore contacts without phone" checkbox; the getter returns the
        /// result of the Invoke call, which runs the same getter on the UI thread.
        /// </summary>
        private bool IgnoreContactsWithoutPhone
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get IgnoreContactsWithoutPhone");
                try
                {
                    if (InvokeRequired)
                    {
                        return (bool)Invoke(new Func<bool>(() => IgnoreContactsWithoutPhone));
                    }

                    return IgnoreContactsWithoutPhoneCheckBox.Checked;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get IgnoreContactsWithoutPhone");
                }
            }
            set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set IgnoreContactsWithoutPhone");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new System.Action(() => IgnoreContactsWithoutPhone = value));
                        return;
                    }

                    IgnoreContactsWithoutPhoneCheckBox.Checked = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set IgnoreContactsWithoutPhone");
                }
            }
        }

        /// <summary>
        /// Thread-safe access to the normal link colour of the ignored-count label, which is set
        /// together with LinkLabelActiveLinkColor so both always show the same colour.
        /// </summary>
        private Color LinkLabelLinkColor
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get LinkLabelLinkColor");
                try
                {
                    if (InvokeRequired)
                    {
                        return (Color)Invoke(new Func<Color>(() => LinkLabelLinkColor));
                    }

                    return ignoredNumLabel.LinkColor;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get LinkLabelLinkColor");
                }
            }
            set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set LinkLabelLinkColor");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke((System.Action)(() => LinkLabelLinkColor = value));
                        return;
                    }
                    ignoredNumLabel.LinkColor = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set LinkLabelLinkColor");
                }
            }
        }

        /// <summary>
        /// Same marshalling pattern for the colour the link shows while it is being clicked.
        /// </summary>
        private Color LinkLabelActiveLinkColor
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get LinkLabelActiveLinkColor");
                try
                {
                    if (InvokeRequired)
                    {
                        return (Color)Invoke(new Func<Color>(() => LinkLabelActiveLinkColor));
                    }

                    return ignoredNumLabel.ActiveLinkColor;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get LinkLabelActiveLinkColor");
                }
            }
            set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set LinkLabelActiveLinkColor");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke((System.Action)(() => LinkLabelActiveLinkColor = value));
                        return;
                    }
                    ignoredNumLabel.ActiveLinkColor = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set LinkLabelActiveLinkColor");
                }
            }
        }

        /// <summary>
        /// Thread-safe view of the profile picture checkbox; setting it raises CheckedChanged when
        /// the value differs.
        /// </summary>
        private bool ImportProfilePictures
        {
            get
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Get ImportProfilePictures");
                try
                {
                    if (InvokeRequired)
                    {
                        return (bool)Invoke(new Func<bool>(() => ImportProfilePictures));
                    }

                    return importPicturesCheckbox.Checked;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Get ImportProfilePictures");
                }
            }
            set
            {
                SiAuto.Main.EnterMethod(Level.Debug, this, "Set ImportProfilePictures");
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new System.Action(() => ImportProfilePictures = value));
                        return;
                    }

                    importPicturesCheckbox.Checked = value;
                }
                finally
                {
                    SiAuto.Main.LeaveMethod(Level.Debug, this, "Set ImportProfilePictures");
                }
            }
        }

        /// <summary>
        /// Sets the selected option on the contactSyncOptionComboBox
        /// </summary>
        private void SetContactSyncOption()
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "SetContactSyncOption");
            try
            {
                // A negative SyncIndex falls back to 0, the manual-only entry; e.g. -1 selects
                // item 0 and 4 selects item 4.
                ContactSyncComboSelIndex = (Globals.ThisAddIn.Data.SyncIndex > -1) ? Globals.ThisAddIn.Data.SyncIndex : 0;
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "SetContactSyncOption");
            }
        }

        private void syncNowButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "syncNowButton_Click");
            try
            {
                SiAuto.Main.LogMessage("syncNowButton was clicked");
                // Without a login nothing is started and the click is only logged.
                if (!Globals.ThisAddIn.Data.LoggedIn)
                {
                    SiAuto.Main.LogMessage("Not Logged in syncNowButton_Click will skip StartCheckingContacts");
                    return;
                }
                // Starts the contact check through the add-in; the count labels are updated later
                // by the syncer's events.
                Globals.ThisAddIn.StartCheckingContacts(false);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "syncNowButton_Click");
            }
        }

        private void deleteContactsButton_Click(object sender, EventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "deleteContactsButton_Click");
            try
            {
                SiAuto.Main.LogMessage("deleteContactsButton was clicked");
                if (!Globals.ThisAddIn.Data.LoggedIn)
                {
                    SiAuto.Main.LogMessage("Not Logged in deleteContactsButton_Click will skip Globals.ThisAddIn.Session.DirectoryDelete");
                    return;
                }
                // Also only runs when logged in; the arguments are passed to the session as they
                // stand.
                Globals.ThisAddIn.Session.DirectoryDelete(true, string.Empty);
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "deleteContactsButton_Click");
            }
        }

        private void ignoredNumLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SiAuto.Main.EnterMethod(Level.Debug, this, "ignoredNumLabel_LinkClicked");
            try
            {
                SiAuto.Main.LogMessage("ignoredNumLabel was clicked");
                // A count of zero means there is nothing to show, so the form stays closed; the
                // label text must be a number, as Convert.ToInt32 parses it.
                if (Convert.ToInt32(((LinkLabel)sender).Text).Equals(0))
                    return;

                // The title is read again on each click, so it follows the current UI culture;
                // Show reuses the one form built with the control.
                _detailForm.FormTitle = GetResourceString("Status", "IgnoredContactsFormTitle");
                _detailForm.Show();
            }
            finally
            {
                SiAuto.Main.LeaveMethod(Level.Debug, this, "ignoredNumLabel_LinkClicked");
            }
        }

    }
}
