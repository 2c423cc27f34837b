/*
 * Shows and edits the server address, username and password held in the shared
 * Globals.ThisAddIn.Data object, keeping the two in step in both directions. Typing in a box
 * writes the value into Data and rebuilds the assistant link from the address and username boxes.
 * Data's PropertyChanged event pushes values back into the boxes and sets whether the login and
 * logout buttons are enabled. After each edit, DirtyFired reports whether the panel passes
 * validation, and TryLogin is set when it does. Property accessors and UI setters route through
 * Invoke when called off the thread that owns the controls, so Data can drive them from any
 * thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Gurock.SmartInspect;
using myPortalSmartAddin.Helpers;

namespace myPortalSmartAddin.Ui
{
  public class UcServer2UserControl : UserControl
  {
    #region FIELDS

    /// <summary>
    /// Holds the most recently shown change password dialog; the form is disposed as soon as its
    /// modal loop returns, but the field keeps the reference.
    /// </summary>
    private ChangePasswordForm _changePasswordForm;
    /// <summary>
    /// Becomes the MaxLength of the password box, which limits what the user can type but not text
    /// assigned in code.
    /// </summary>
    private const int Password_Length = 30;

    /// <summary>
    /// Raised after every text change in the three boxes, with the text box as sender; the argument
    /// is true when validation reports no errors for the panel's controls, false otherwise.
    /// </summary>
    public event EventHandler<DataEntities.DirtyEventArgs> DirtyFired;

    #endregion

    #region CONSTRUCTORS
    public UcServer2UserControl()
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "UcServer2UserControl");
      try
      {
        InitializeComponent();
        // InitControls fills the boxes before the TextChanged handlers below are attached, so
        // loading the stored values does not write back into Data, set TryLogin or raise
        // DirtyFired.
        InitControls();

        //Attach Events
        ipAddressTextBox.TextChanged += ipAddressTextBox_TextChanged;
        usernameTextBox.TextChanged += usernameTextBox_TextChanged;
        passwordTextBox.TextChanged += passwordTextBox_TextChanged;

        //Attach Validation Events
        ipAddressTextBox.Validating += ipAddressTextBox_Validating;
        usernameTextBox.Validating += usernameTextBox_Validating;
        passwordTextBox.Validating += passwordTextBox_Validating;

        // The shared Data outlives this control, so this subscription is undone in Dispose.
        Globals.ThisAddIn.Data.PropertyChanged += Data_PropertyChanged;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "UcServer2UserControl");
      }
    }
    #endregion

    #region PRIVATE METHODS
    /// <summary>
    /// Get string but only with <paramref name="target"/> as the content
    /// </summary>
    /// <param name="input">Input string</param>
    /// <param name="target">The target character</param>
    /// <returns>String with <paramref name="target"/> characters as the whole content</returns>
    private string ConcealPasswordString(string input, char target)
    {
      // Produces one target character per input character, for example "abc" with '*' gives "***"
      // and an empty input gives an empty string; only the length of the input is kept, and a null
      // input throws on input.Length.
      StringBuilder builder = new StringBuilder(input.Length);
      for (int i = 0; i < input.Length; i++)
      {
        builder.Append(target);
      }
      return builder.ToString();
    }

    /// <summary>
    /// Init all controls values
    /// </summary>
    private void InitControls()
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "InitControls");
      try
      {
        // The show-characters box starts hidden, so its CheckedChanged handler only matters if
        // other code shows it or sets Checked.
        showCharactersCheckBox.Visible = false;
        passwordTextBox.MaxLength = Password_Length;

        IpAddress = Globals.ThisAddIn.Data.ServerIp;
        Username = Globals.ThisAddIn.Data.Username;
        // The real password goes to the box's AdminPassword and the visible Text gets an equal
        // number of asterisks, so an 8 character password displays as "********".
        AdminPassword = Globals.ThisAddIn.Data.Password;
        Password = ConcealPasswordString(Globals.ThisAddIn.Data.Password, '*');

        // The link is built from the address and username in the boxes, here and whenever either changes.
        SetLinkToAssistant();

        //For cursor focus easier validating change
        AutoValidate = AutoValidate.EnableAllowFocusChange;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "InitControls");
      }
    }
    #endregion

    #region PROPERTIES
    /// <summary>
    /// Username property
    /// </summary>
    string Username
    {
      get
      {
        // Called off the owning thread, the getter re-enters itself through Invoke and returns
        // that result, so the box is only read on the thread that created it; the other properties
        // follow the same pattern.
        if (this.InvokeRequired)
        {
          return (string)Invoke(new Func<string>(() => Username));
        }

        return usernameTextBox.Text;
      }
      set
      {
        if (this.InvokeRequired)
        {
          Invoke(new Action( () => Username = value));
        }
        else
        {
          usernameTextBox.Text = value;
        }
      }
    }

    /// <summary>
    /// Admin password property
    /// </summary>
    string AdminPassword
    {
      get
      {
        if (this.passwordTextBox.InvokeRequired)
        {
          return (string)Invoke(new Func<string>(() => AdminPassword));
        }

        return this.passwordTextBox.AdminPassword;
      }
      set
      {
        if (this.passwordTextBox.InvokeRequired)
        {
          Invoke(new Action(() => AdminPassword = value));
        }
        else
        {
          this.passwordTextBox.AdminPassword = value;
        }
      }
    }

    /// <summary>
    /// Flattened password property
    /// </summary>
    string Password
    {
      // Unlike AdminPassword, this is the text the box displays, which InitControls and the
      // Password case of Data_PropertyChanged fill with asterisks.
      get
      {
        if (this.passwordTextBox.InvokeRequired)
        {
          return (string)Invoke(new Func<string>(() => Password));
        }

        return this.passwordTextBox.Text;
      }
      set
      {
        if (this.passwordTextBox.InvokeRequired)
        {
          Invoke(new Action(() => Password = value));
        }
        else
        {
          this.passwordTextBox.Text = value;
        }
      }
    }

    /// <summary>
    /// Ip Address property
    /// </summary>
    string IpAddress
    {
      get
      {
        if (this.ipAddressTextBox.InvokeRequired)
        {
          return (string)Invoke(new Func<string>(() => IpAddress));
        }

        return this.ipAddressTextBox.Text;
      }
      set
      {
        if (this.ipAddressTextBox.InvokeRequired)
        {
          Invoke(new Action(() => IpAddress = value));
        }
        else
        {
          this.ipAddressTextBox.Text = value;
        }
      }
    }

    /// <summary>
    /// Set IPaddress text
    /// </summary>
    /// <param name="text">IP address text</param>
    private void SetIpAddress(string text)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "SetIpAddress");
      try
      {
        // After marshalling, the call returns at once so the assignment below runs only once, on
        // the owning thread; when the text changes, the box's TextChanged handler writes it back
        // into Data.ServerIp and rebuilds the link.
        if (this.ipAddressTextBox.InvokeRequired)
        {
          Invoke(new Action( () => SetIpAddress(text)));
          return;
        }

        IpAddress = text;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "SetIpAddress");
      }
    }


    #endregion

    #region EVENTS

    /// <summary>
    /// Sets the enabled state of the login button
    /// </summary>
    /// <param name="enabled">Enabled property</param>
    private void ChangeLoginEnabled(Boolean enabled)
    {
      // Re-invokes itself on the button's thread and returns, so Enabled is only assigned on that
      // thread.
      if (this.loginButton.InvokeRequired)
      {
        Invoke(new Action( () => ChangeLoginEnabled(enabled)));
        return;
      }

      this.loginButton.Enabled = enabled;
    }

    /// <summary>
    /// Sets the enabled state of the logout button
    /// </summary>
    /// <param name="enabled">Enabled property</param>
    private void ChangeLogoutEnabled(Boolean enabled)
    {
      if (this.logoutButton.InvokeRequired)
      {
        Invoke(new Action(() => ChangeLogoutEnabled(enabled)));
        return;
      }

      this.logoutButton.Enabled = enabled;
    }

    /// <summary>
    /// Settings data changed event
    /// Trigger any relevant function to synchronize with current values
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    void Data_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Each case copies one Data property into the matching control; property names not listed
      // here are ignored.
      switch (e.PropertyName)
      {
        case "Username":
          Username = Globals.ThisAddIn.Data.Username;
          break;

        case "Password":
          // The real password is stored before the displayed text is replaced, so the TextChanged
          // handler that runs on the replacement reads the new AdminPassword.
          AdminPassword = Globals.ThisAddIn.Data.Password;

          //Don't want events in property changed
          Globals.ThisAddIn.Data.PropertyChanged -= Data_PropertyChanged;
          // Replacing the text fires passwordTextBox_TextChanged, which can assign Data.Password
          // again; with this handler detached, that assignment cannot re-enter this case and loop.
          Password = ConcealPasswordString(Globals.ThisAddIn.Data.Password, '*');
          Globals.ThisAddIn.Data.PropertyChanged += Data_PropertyChanged;

          break;

        case "ServerIp":
          SetIpAddress(Globals.ThisAddIn.Data.ServerIp);
          break;

        case "IsLoginEnabled":
          ChangeLoginEnabled(Globals.ThisAddIn.Data.IsLoginEnabled);
          break;

        case "IsLogoutEnabled":
          ChangeLogoutEnabled(Globals.ThisAddIn.Data.IsLogoutEnabled);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// IP address text box changed event
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void ipAddressTextBox_TextChanged(object sender, EventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "ipAddressTextBox_TextChanged");
      try
      {
        // Data receives every keystroke, valid or not, before validation is consulted; only
        // TryLogin and the dirty flag depend on the validation result.
        Globals.ThisAddIn.Data.ServerIp = IpAddress;
        SetLinkToAssistant();

        //Update with new change
        if (DirtyFired != null && !Helpers.Validation.HasValidationErrors(this.Controls))
        {
          // TryLogin is set only when DirtyFired has a subscriber and validation reports no
          // errors; with no subscriber, neither TryLogin nor the event is touched.
          SiAuto.Main.LogMessage("ipAddressTextBox_TextChanged set TryLogin to true");
          Globals.ThisAddIn.Data.TryLogin = true;
          DirtyFired(sender, new DataEntities.DirtyEventArgs(true));
        }
        else if (DirtyFired != null)
        {
          // Invalid input still raises DirtyFired, but with false, so subscribers learn of the
          // change without a login attempt being requested.
          DirtyFired(sender, new DataEntities.DirtyEventArgs(false));
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "ipAddressTextBox_TextChanged");
      }
    }

    /// <summary>
    /// Username text box changed event
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void usernameTextBox_TextChanged(object sender, EventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "usernameTextBox_TextChanged");
      try
      {
        // Same flow as the address box: Data.Username is updated first and the link is rebuilt
        // with the new username.
        Globals.ThisAddIn.Data.Username = Username;
        SetLinkToAssistant();

        //Update with new change
        if (DirtyFired != null && !Helpers.Validation.HasValidationErrors(this.Controls))
        {
          SiAuto.Main.LogMessage("usernameTextBox_TextChanged set TryLogin to true");
          Globals.ThisAddIn.Data.TryLogin = true;
          DirtyFired(sender, new DataEntities.DirtyEventArgs(true));
        }
        else if (DirtyFired != null)
        {
          DirtyFired(sender, new DataEntities.DirtyEventArgs(false));
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "usernameTextBox_TextChanged");
      }
    }

    /// <summary>
    /// Password text box changed event
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void passwordTextBox_TextChanged(object sender, EventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "passwordTextBox_TextChanged");
      try
      {
        if (DirtyFired != null && !Helpers.Validation.HasValidationErrors(this.Controls))
        {
          SiAuto.Main.LogMessage("passwordTextBox_TextChanged set TryLogin to true");
          // Unlike the other two boxes, Data.Password is written only on this valid path with a
          // subscriber present; invalid edits reach the box's AdminPassword but not Data.
          Globals.ThisAddIn.Data.TryLogin = true;
          
          //Don't want to reset the caret position in the text box
          //Save these values
          var startPos = passwordTextBox.SelectionStart;
          var selLength = passwordTextBox.SelectionLength;
          Point caretPoint;
          // Selection and caret are captured before Data.Password is assigned, because that
          // assignment comes back through Data_PropertyChanged and replaces the box text.
          TextBoxUtils.GetCaretPos(out caretPoint);

          //Setting password replaces the text box text so we must save and restore
          Globals.ThisAddIn.Data.Password = AdminPassword;

          //Restore
          passwordTextBox.Select(startPos, selLength);
          TextBoxUtils.SetCaretPos(caretPoint.X, caretPoint.Y);

          // Raised only after the selection and caret are restored, so subscribers see the box in
          // its final state.
          DirtyFired(sender, new DataEntities.DirtyEventArgs(true));
        }
        else if (DirtyFired != null)
        {
          DirtyFired(sender, new DataEntities.DirtyEventArgs(false));
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "passwordTextBox_TextChanged");
      }
    }

    /// <summary>
    /// Displayed password box and adminPassword box selection
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void showCharactersCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "showCharactersCheckBox_CheckedChanged");
      try
      {
        // Checked shows the real password; unchecked rebuilds asterisks from Data.Password rather
        // than from the box, so their count follows the stored password; either assignment fires
        // passwordTextBox_TextChanged.
        passwordTextBox.Text = showCharactersCheckBox.Checked ? 
                               AdminPassword :
                               ConcealPasswordString(Globals.ThisAddIn.Data.Password, '*');
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "showCharactersCheckBox_CheckedChanged");
      }
    }

    /// <summary>
    /// Validate IP Address
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void ipAddressTextBox_Validating(object sender, CancelEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "ipAddressTextBox_Validating");
      try
      {
        UpdateErrorStatus(CheckIfStringNotEmpty((Control)sender) && 
                          IsIPv4Valid(((Control)sender).Text),
                          (Control)sender,
                          e);
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "ipAddressTextBox_Validating");
      }
    }

    /// <summary>
    /// Validate Username
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void usernameTextBox_Validating(object sender, CancelEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "usernameTextBox_Validating");
      try
      {
        // Text is trimmed first, so a username of only spaces counts as empty and is flagged.
        UpdateErrorStatus(((Control)sender).Text.Trim().Length != 0, (Control)sender, e);
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "usernameTextBox_Validating");
      }
    }

    /// <summary>
    /// Validate Password
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void passwordTextBox_Validating(object sender, CancelEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "passwordTextBox_Validating");
      try
      {
        // The check runs on the displayed text, so a concealed password such as "****" passes as
        // non-empty.
        UpdateErrorStatus(((Control)sender).Text.Trim().Length != 0, (Control)sender, e);
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "passwordTextBox_Validating");
      }
    }

    #region THREAD SAFE FUNCTIONS
    /// <summary>
    /// Runs the method on the UI thread
    /// </summary>
    /// <param name="method"></param>
    protected virtual void ThreadSafe(MethodInvoker method)
    {
      // Invoke blocks until the delegate finishes on the owning thread, so effects made inside it
      // are visible to the caller when this returns.
      if (this.InvokeRequired)
        Invoke(method);
      else
        method();
    }

    /// <summary>
    /// Updates the format of the control to indicate if its text is valid.
    /// </summary>
    /// <param name="isValid">The is valid.</param>
    /// <param name="control">The control.</param>
    /// <param name="e">The <see cref="CancelEventArgs"/> instance containing the event data.</param>
    private void UpdateErrorStatus(Boolean isValid, Control control, CancelEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "UpdateErrorStatus");
      try
      {
        // Because ThreadSafe waits for the delegate, e.Cancel is already set when the Validating
        // handler returns to WinForms.
        ThreadSafe(new MethodInvoker(() =>
        {
          // The error text shown is the control's tooltip text set in InitializeComponent, so
          // changing a tooltip also changes the error message.
          var toolTipText = ucServerToolTip.GetToolTip(control);

          if (isValid)
          {
            ucServerErrorProvider.SetError(control, null);
          }
          else
          {
            ucServerErrorProvider.SetError(control, toolTipText);
            // With AutoValidate set to EnableAllowFocusChange in InitControls, cancelling marks
            // the box as invalid but still lets focus move to the next control.
            e.Cancel = true;
          }
        }));
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "UpdateErrorStatus");
      }
    }

    #endregion

    /// <summary>
    /// Checks if the string is blank or empty.
    /// </summary>
    /// <param name="control">The control.</param>
    /// <returns></returns>
    private Boolean CheckIfStringNotEmpty(Control control)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "checkIfStringNotEmpty");
      try
      {
        // Whitespace-only text counts as empty, for example " \t" trims to length 0.
        return control.Text.Trim().Length != 0;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "checkIfStringNotEmpty");
      }
    }

    /// <summary>
    /// Checks if string is valid IP v4
    /// </summary>
    /// <param name="ipV4Address">IP address string to check</param>
    /// <returns>If IP address is a valid IP v4 address</returns>
    private Boolean IsIPv4Valid(string ipV4Address)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "isIPv4Valid");
      try
      {
        string[] ipParts = ipV4Address.Split('.');

        if (ipParts.Length != 4)
        {
          return false;
        }

        // For current IP implementation
        foreach (string s in ipParts)
        {
          byte result;
          if (!byte.TryParse(s, out result))
          {
            return false;
          }
        }

        return true;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "isIPv4Valid");
      }
    }

    /// <summary>
    /// Load event of the control.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void UCServer2UserControl_Load(object sender, EventArgs e)
    {
      // Only traces entry and exit; the try block has no body.
      SiAuto.Main.EnterMethod(Level.Debug, this, "UCServer2UserControl_Load");
      try
      {

      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "UCServer2UserControl_Load");
      }
    }

    /// <summary>
    /// Visibility changed event of the control.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void UCServer2UserControl_VisibleChanged(object sender, EventArgs e)
    {
      // Only traces entry and exit, like the Load handler.
      SiAuto.Main.EnterMethod(Level.Debug, this, "UCServer2UserControl_VisibleChanged");
      try
      {

      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "UCServer2UserControl_VisibleChanged");
      }
    }
    
    /// <summary>
    /// Event handler for the login button.  
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void loginButton_Click(object sender, EventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "loginButton_Click");
      try
      {
        // Login is handed to the session; whether this button is enabled is driven by
        // Data.IsLoginEnabled through Data_PropertyChanged.
        Globals.ThisAddIn.Session.Login();
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "loginButton_Click");
      }
    }

    /// <summary>
    /// UC server logout
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
    private void logoutButton_Click(object sender, EventArgs e)
    {
      // Logout is handed to the session; this handler has no trace logging.
      Globals.ThisAddIn.Session.Logout();
    }

    /// <summary>
    /// Shows the change password form when logged in, otherwise a message.
    /// </summary>
    public void ShowChangePasswordForm()
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "ShowChangePasswordForm");
      try
      {
        // The dialog is offered only while logged in. Each call builds a new modal form owned by
        // this control, disposed once it is closed.
        if (Globals.ThisAddIn.Data.LoggedIn)
        {
          _changePasswordForm = new ChangePasswordForm();
          _changePasswordForm.ShowDialog(this);
          _changePasswordForm.Dispose();
        }
        else
        {
          // The message text is looked up by section and key through AppOptionsForm, and the
          // caption is the product name.
          MessageBoxEx.Show(this,
            Globals.ThisAddIn.AppOptionsForm.GetResourceString("Status", "LogInBeforeChangeMessage"),
            AssemblyDetails.ProductName,
            MessageBoxButtons.OK);
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "ShowChangePasswordForm");
      }
    }

    /// <summary>
    /// Event handler for the change password link
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
    private void changePasswordLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "changePasswordLinkLabel_LinkClicked");
      try
      {
        ShowChangePasswordForm();
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "changePasswordLinkLabel_LinkClicked");
      }
    }

    /// <summary>
    /// Event handler for the smart assistant link, opens its url
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
    private void smartAssistantLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "smartAssistantLinkLabel_LinkClicked");
      try
      {
        try
        {
          string linkUrl = String.Empty;

          // LinkData is the URL that SetLinkToAssistant attaches; when it is null the click is
          // only logged.
          if (e.Link.LinkData != null)
          {
            linkUrl = e.Link.LinkData.ToString();
            SiAuto.Main.LogMessage("url:{0}", linkUrl);
            // ProcessStartInfo is given the URL itself, so the shell opens it with the registered
            // handler rather than starting an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(linkUrl));

            // Resetting the visited flag keeps the label in its unvisited colour after each click.
            smartAssistantLinkLabel.LinkVisited = false;
          }
          else
          {
            SiAuto.Main.LogError("e.Link.LinkData is null");
          }
        }
        catch (Exception ex)
        {
          // Any failure to open the URL is logged and swallowed, leaving the control as it was.
          SiAuto.Main.LogException(ex);
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "smartAssistantLinkLabel_LinkClicked");
      }
    }

    /// <summary>
    /// Get Uri to smartAssistant
    /// </summary>
    /// <returns>Uri to smartAssistant</returns>
    private string GetUrlUcSmartAssistant()
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "GetUrlUCSmartAssistant");
      try
      {
        string urlLink = String.Empty;

        urlLink = "https://";
        urlLink += ipAddressTextBox.Text;
        urlLink += @":8803/LasAdminPortal/jsp/sclogin.jsp?sclogin=true&scuser=";
        urlLink += usernameTextBox.Text;

        SiAuto.Main.LogMessage("UC smart assistant link:{0}", urlLink);
        return urlLink;
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "GetUrlUCSmartAssistant");
      }
    }

    /// <summary>
    /// Set linkLabel link
    /// </summary>
    private void SetLinkToAssistant()
    {
      SiAuto.Main.EnterMethod(Level.Debug, this, "SetLinkToAssistant");
      try
      {
        try
        {
          //Build smartAssistant website link
          var labelLink = GetUrlUcSmartAssistant();

          //Attach to label link
          smartAssistantLinkLabel.Links.Remove(smartAssistantLinkLabel.Links[0]);
          // The first link is replaced by one spanning the whole label text with the new URL as
          // its data, which the click handler later reads. Any exception, such as an empty Links
          // collection, is logged and leaves the label unchanged.
          smartAssistantLinkLabel.Links.Add(0, smartAssistantLinkLabel.Text.Length, labelLink);
        }
        catch (Exception ex)
        {
          SiAuto.Main.LogException(ex);
        }
      }
      finally
      {
        SiAuto.Main.LeaveMethod(Level.Debug, this, "SetLinkToAssistant");
      }
    }
    #endregion

    #region DESIGNER

    /// <summary>
    /// Container that owns the tooltip and error provider created in InitializeComponent; it is
    /// disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Button logoutButton;
    private Button loginButton;
    private TextBox ipAddressTextBox;
    private LinkLabel changePasswordLinkLabel;
    private CheckBox showCharactersCheckBox;
    private Label ipAddressLabel;
    /// <summary>
    /// Keeps the real password in AdminPassword while its Text holds what is displayed.
    /// </summary>
    private PasswordTextBox passwordTextBox;
    private TextBox usernameTextBox;
    private Label passwordLabel;
    private Label usernameLabel;
    private ToolTip ucServerToolTip;
    private ErrorProvider ucServerErrorProvider;
    private Label ucServerLabel;
    private PictureBox ucServerPictureBox;
    private Label ucServerIpLabel;
    private Label otherLabel;
    private Label ucServerAccountLabel;
    private LinkLabel smartAssistantLinkLabel;
    private PictureBox smartAssistantPictureBox;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // The shared Data outlives this control, so its handler is removed here.
      if (disposing)
        Globals.ThisAddIn.Data.PropertyChanged -= Data_PropertyChanged;
      // The components container is disposed only on the managed path and only if
      // InitializeComponent created it.
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the child controls and applies text, layout, tooltips and error provider settings
    /// from the resources for this type, and wires the click, link, check box, Load and
    /// VisibleChanged handlers. The TextChanged and Validating handlers are attached later, in the
    /// constructor. The password box has shortcuts disabled, and the error provider never blinks
    /// and is attached to this control.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(UcServer2UserControl));
      this.logoutButton = new Button();
      this.loginButton = new Button();
      this.ipAddressTextBox = new TextBox();
      this.changePasswordLinkLabel = new LinkLabel();
      this.showCharactersCheckBox = new CheckBox();
      this.ipAddressLabel = new Label();
      this.usernameTextBox = new TextBox();
      this.passwordLabel = new Label();
      this.usernameLabel = new Label();
      this.ucServerToolTip = new ToolTip(this.components);
      this.passwordTextBox = new PasswordTextBox();
      this.ucServerLabel = new Label();
      this.ucServerIpLabel = new Label();
      this.ucServerAccountLabel = new Label();
      this.otherLabel = new Label();
      this.ucServerPictureBox = new PictureBox();
      this.smartAssistantPictureBox = new PictureBox();
      this.smartAssistantLinkLabel = new LinkLabel();
      this.ucServerErrorProvider = new ErrorProvider(this.components);
      ((ISupportInitialize)(this.ucServerPictureBox)).BeginInit();
      ((ISupportInitialize)(this.smartAssistantPictureBox)).BeginInit();
      ((ISupportInitialize)(this.ucServerErrorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // logoutButton
      // 
      resources.ApplyResources(this.logoutButton, "logoutButton");
      this.ucServerErrorProvider.SetError(this.logoutButton, resources.GetString("logoutButton.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.logoutButton, ((ErrorIconAlignment)(resources.GetObject("logoutButton.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.logoutButton, ((int)(resources.GetObject("logoutButton.IconPadding"))));
      this.logoutButton.Name = "logoutButton";
      this.ucServerToolTip.SetToolTip(this.logoutButton, resources.GetString("logoutButton.ToolTip"));
      this.logoutButton.UseVisualStyleBackColor = true;
      this.logoutButton.Click += new EventHandler(this.logoutButton_Click);
      // 
      // loginButton
      // 
      resources.ApplyResources(this.loginButton, "loginButton");
      this.ucServerErrorProvider.SetError(this.loginButton, resources.GetString("loginButton.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.loginButton, ((ErrorIconAlignment)(resources.GetObject("loginButton.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.loginButton, ((int)(resources.GetObject("loginButton.IconPadding"))));
      this.loginButton.Name = "loginButton";
      this.ucServerToolTip.SetToolTip(this.loginButton, resources.GetString("loginButton.ToolTip"));
      this.loginButton.UseVisualStyleBackColor = true;
      this.loginButton.Click += new EventHandler(this.loginButton_Click);
      // 
      // ipAddressTextBox
      // 
      resources.ApplyResources(this.ipAddressTextBox, "ipAddressTextBox");
      this.ucServerErrorProvider.SetError(this.ipAddressTextBox, resources.GetString("ipAddressTextBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.ipAddressTextBox, ((ErrorIconAlignment)(resources.GetObject("ipAddressTextBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ipAddressTextBox, ((int)(resources.GetObject("ipAddressTextBox.IconPadding"))));
      this.ipAddressTextBox.Name = "ipAddressTextBox";
      this.ucServerToolTip.SetToolTip(this.ipAddressTextBox, resources.GetString("ipAddressTextBox.ToolTip"));
      // 
      // changePasswordLinkLabel
      // 
      resources.ApplyResources(this.changePasswordLinkLabel, "changePasswordLinkLabel");
      this.ucServerErrorProvider.SetError(this.changePasswordLinkLabel, resources.GetString("changePasswordLinkLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.changePasswordLinkLabel, ((ErrorIconAlignment)(resources.GetObject("changePasswordLinkLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.changePasswordLinkLabel, ((int)(resources.GetObject("changePasswordLinkLabel.IconPadding"))));
      this.changePasswordLinkLabel.Name = "changePasswordLinkLabel";
      this.changePasswordLinkLabel.TabStop = true;
      this.ucServerToolTip.SetToolTip(this.changePasswordLinkLabel, resources.GetString("changePasswordLinkLabel.ToolTip"));
      this.changePasswordLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.changePasswordLinkLabel_LinkClicked);
      // 
      // showCharactersCheckBox
      // 
      resources.ApplyResources(this.showCharactersCheckBox, "showCharactersCheckBox");
      this.ucServerErrorProvider.SetError(this.showCharactersCheckBox, resources.GetString("showCharactersCheckBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.showCharactersCheckBox, ((ErrorIconAlignment)(resources.GetObject("showCharactersCheckBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.showCharactersCheckBox, ((int)(resources.GetObject("showCharactersCheckBox.IconPadding"))));
      this.showCharactersCheckBox.Name = "showCharactersCheckBox";
      this.ucServerToolTip.SetToolTip(this.showCharactersCheckBox, resources.GetString("showCharactersCheckBox.ToolTip"));
      this.showCharactersCheckBox.UseVisualStyleBackColor = true;
      this.showCharactersCheckBox.CheckedChanged += new EventHandler(this.showCharactersCheckBox_CheckedChanged);
      // 
      // ipAddressLabel
      // 
      resources.ApplyResources(this.ipAddressLabel, "ipAddressLabel");
      this.ucServerErrorProvider.SetError(this.ipAddressLabel, resources.GetString("ipAddressLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.ipAddressLabel, ((ErrorIconAlignment)(resources.GetObject("ipAddressLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ipAddressLabel, ((int)(resources.GetObject("ipAddressLabel.IconPadding"))));
      this.ipAddressLabel.Name = "ipAddressLabel";
      this.ucServerToolTip.SetToolTip(this.ipAddressLabel, resources.GetString("ipAddressLabel.ToolTip"));
      // 
      // usernameTextBox
      // 
      resources.ApplyResources(this.usernameTextBox, "usernameTextBox");
      this.ucServerErrorProvider.SetError(this.usernameTextBox, resources.GetString("usernameTextBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.usernameTextBox, ((ErrorIconAlignment)(resources.GetObject("usernameTextBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.usernameTextBox, ((int)(resources.GetObject("usernameTextBox.IconPadding"))));
      this.usernameTextBox.Name = "usernameTextBox";
      this.ucServerToolTip.SetToolTip(this.usernameTextBox, resources.GetString("usernameTextBox.ToolTip"));
      // 
      // passwordLabel
      // 
      resources.ApplyResources(this.passwordLabel, "passwordLabel");
      this.ucServerErrorProvider.SetError(this.passwordLabel, resources.GetString("passwordLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.passwordLabel, ((ErrorIconAlignment)(resources.GetObject("passwordLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.passwordLabel, ((int)(resources.GetObject("passwordLabel.IconPadding"))));
      this.passwordLabel.Name = "passwordLabel";
      this.ucServerToolTip.SetToolTip(this.passwordLabel, resources.GetString("passwordLabel.ToolTip"));
      // 
      // usernameLabel
      // 
      resources.ApplyResources(this.usernameLabel, "usernameLabel");
      this.ucServerErrorProvider.SetError(this.usernameLabel, resources.GetString("usernameLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.usernameLabel, ((ErrorIconAlignment)(resources.GetObject("usernameLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.usernameLabel, ((int)(resources.GetObject("usernameLabel.IconPadding"))));
      this.usernameLabel.Name = "usernameLabel";
      this.ucServerToolTip.SetToolTip(this.usernameLabel, resources.GetString("usernameLabel.ToolTip"));
      // 
      // passwordTextBox
      // 
      resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
      this.passwordTextBox.AdminPassword = "";
      this.ucServerErrorProvider.SetError(this.passwordTextBox, resources.GetString("passwordTextBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.passwordTextBox, ((ErrorIconAlignment)(resources.GetObject("passwordTextBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.passwordTextBox, ((int)(resources.GetObject("passwordTextBox.IconPadding"))));
      this.passwordTextBox.Name = "passwordTextBox";
      this.passwordTextBox.ShortcutsEnabled = false;
      this.ucServerToolTip.SetToolTip(this.passwordTextBox, resources.GetString("passwordTextBox.ToolTip"));
      // 
      // ucServerLabel
      // 
      resources.ApplyResources(this.ucServerLabel, "ucServerLabel");
      this.ucServerLabel.BackColor = SystemColors.ControlLightLight;
      this.ucServerErrorProvider.SetError(this.ucServerLabel, resources.GetString("ucServerLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.ucServerLabel, ((ErrorIconAlignment)(resources.GetObject("ucServerLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ucServerLabel, ((int)(resources.GetObject("ucServerLabel.IconPadding"))));
      this.ucServerLabel.Name = "ucServerLabel";
      this.ucServerToolTip.SetToolTip(this.ucServerLabel, resources.GetString("ucServerLabel.ToolTip"));
      // 
      // ucServerIpLabel
      // 
      resources.ApplyResources(this.ucServerIpLabel, "ucServerIpLabel");
      this.ucServerIpLabel.BackColor = SystemColors.Menu;
      this.ucServerErrorProvider.SetError(this.ucServerIpLabel, resources.GetString("ucServerIpLabel.Error"));
      this.ucServerIpLabel.FlatStyle = FlatStyle.Flat;
      this.ucServerErrorProvider.SetIconAlignment(this.ucServerIpLabel, ((ErrorIconAlignment)(resources.GetObject("ucServerIpLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ucServerIpLabel, ((int)(resources.GetObject("ucServerIpLabel.IconPadding"))));
      this.ucServerIpLabel.Name = "ucServerIpLabel";
      this.ucServerToolTip.SetToolTip(this.ucServerIpLabel, resources.GetString("ucServerIpLabel.ToolTip"));
      // 
      // ucServerAccountLabel
      // 
      resources.ApplyResources(this.ucServerAccountLabel, "ucServerAccountLabel");
      this.ucServerAccountLabel.BackColor = SystemColors.Menu;
      this.ucServerErrorProvider.SetError(this.ucServerAccountLabel, resources.GetString("ucServerAccountLabel.Error"));
      this.ucServerAccountLabel.FlatStyle = FlatStyle.Flat;
      this.ucServerErrorProvider.SetIconAlignment(this.ucServerAccountLabel, ((ErrorIconAlignment)(resources.GetObject("ucServerAccountLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ucServerAccountLabel, ((int)(resources.GetObject("ucServerAccountLabel.IconPadding"))));
      this.ucServerAccountLabel.Name = "ucServerAccountLabel";
      this.ucServerToolTip.SetToolTip(this.ucServerAccountLabel, resources.GetString("ucServerAccountLabel.ToolTip"));
      // 
      // otherLabel
      // 
      resources.ApplyResources(this.otherLabel, "otherLabel");
      this.otherLabel.BackColor = SystemColors.Menu;
      this.ucServerErrorProvider.SetError(this.otherLabel, resources.GetString("otherLabel.Error"));
      this.otherLabel.FlatStyle = FlatStyle.Flat;
      this.ucServerErrorProvider.SetIconAlignment(this.otherLabel, ((ErrorIconAlignment)(resources.GetObject("otherLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.otherLabel, ((int)(resources.GetObject("otherLabel.IconPadding"))));
      this.otherLabel.Name = "otherLabel";
      this.ucServerToolTip.SetToolTip(this.otherLabel, resources.GetString("otherLabel.ToolTip"));
      // 
      // ucServerPictureBox
      // 
      resources.ApplyResources(this.ucServerPictureBox, "ucServerPictureBox");
      this.ucServerErrorProvider.SetError(this.ucServerPictureBox, resources.GetString("ucServerPictureBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.ucServerPictureBox, ((ErrorIconAlignment)(resources.GetObject("ucServerPictureBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.ucServerPictureBox, ((int)(resources.GetObject("ucServerPictureBox.IconPadding"))));
      this.ucServerPictureBox.Image = Properties.Resources.ucServerToolStripButton_Image;
      this.ucServerPictureBox.Name = "ucServerPictureBox";
      this.ucServerPictureBox.TabStop = false;
      this.ucServerToolTip.SetToolTip(this.ucServerPictureBox, resources.GetString("ucServerPictureBox.ToolTip"));
      // 
      // smartAssistantPictureBox
      // 
      resources.ApplyResources(this.smartAssistantPictureBox, "smartAssistantPictureBox");
      this.ucServerErrorProvider.SetError(this.smartAssistantPictureBox, resources.GetString("smartAssistantPictureBox.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.smartAssistantPictureBox, ((ErrorIconAlignment)(resources.GetObject("smartAssistantPictureBox.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.smartAssistantPictureBox, ((int)(resources.GetObject("smartAssistantPictureBox.IconPadding"))));
      this.smartAssistantPictureBox.Image = Properties.Resources.url;
      this.smartAssistantPictureBox.Name = "smartAssistantPictureBox";
      this.smartAssistantPictureBox.TabStop = false;
      this.ucServerToolTip.SetToolTip(this.smartAssistantPictureBox, resources.GetString("smartAssistantPictureBox.ToolTip"));
      // 
      // smartAssistantLinkLabel
      // 
      resources.ApplyResources(this.smartAssistantLinkLabel, "smartAssistantLinkLabel");
      this.ucServerErrorProvider.SetError(this.smartAssistantLinkLabel, resources.GetString("smartAssistantLinkLabel.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this.smartAssistantLinkLabel, ((ErrorIconAlignment)(resources.GetObject("smartAssistantLinkLabel.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this.smartAssistantLinkLabel, ((int)(resources.GetObject("smartAssistantLinkLabel.IconPadding"))));
      this.smartAssistantLinkLabel.Name = "smartAssistantLinkLabel";
      this.smartAssistantLinkLabel.TabStop = true;
      this.ucServerToolTip.SetToolTip(this.smartAssistantLinkLabel, resources.GetString("smartAssistantLinkLabel.ToolTip"));
      this.smartAssistantLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.smartAssistantLinkLabel_LinkClicked);
      // 
      // ucServerErrorProvider
      // 
      this.ucServerErrorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
      this.ucServerErrorProvider.ContainerControl = this;
      resources.ApplyResources(this.ucServerErrorProvider, "ucServerErrorProvider");
      // 
      // UcServer2UserControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = SystemColors.ControlLightLight;
      this.Controls.Add(this.smartAssistantLinkLabel);
      this.Controls.Add(this.smartAssistantPictureBox);
      this.Controls.Add(this.otherLabel);
      this.Controls.Add(this.ucServerAccountLabel);
      this.Controls.Add(this.ucServerIpLabel);
      this.Controls.Add(this.ucServerLabel);
      this.Controls.Add(this.ucServerPictureBox);
      this.Controls.Add(this.logoutButton);
      this.Controls.Add(this.loginButton);
      this.Controls.Add(this.ipAddressTextBox);
      this.Controls.Add(this.changePasswordLinkLabel);
      this.Controls.Add(this.showCharactersCheckBox);
      this.Controls.Add(this.ipAddressLabel);
      this.Controls.Add(this.passwordTextBox);
      this.Controls.Add(this.usernameTextBox);
      this.Controls.Add(this.passwordLabel);
      this.Controls.Add(this.usernameLabel);
      this.ucServerErrorProvider.SetError(this, resources.GetString("$this.Error"));
      this.ucServerErrorProvider.SetIconAlignment(this, ((ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
      this.ucServerErrorProvider.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
      this.Name = "UcServer2UserControl";
      this.ucServerToolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
      this.Load += new EventHandler(this.UCServer2UserControl_Load);
      this.VisibleChanged += new EventHandler(this.UCServer2UserControl_VisibleChanged);
      ((ISupportInitialize)(this.ucServerPictureBox)).EndInit();
      ((ISupportInitialize)(this.smartAssistantPictureBox)).EndInit();
      ((ISupportInitialize)(this.ucServerErrorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
