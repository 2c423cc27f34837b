namespace myPortalSmartAddin.Ui
{
    partial class AdvancedUserControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            // The shared Data outlives this control, so its handler is removed here.
            if (disposing)
                Globals.ThisAddIn.Data.PropertyChanged -= Data_PropertyChanged;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedUserControl));
            this.ucServerIpLabel = new System.Windows.Forms.Label();
            this.ucServerLabel = new System.Windows.Forms.Label();
            this.logLevelLabel = new System.Windows.Forms.Label();
            this.enableLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.loggingPictureBox = new System.Windows.Forms.PictureBox();
            this.ucServerPictureBox = new System.Windows.Forms.PictureBox();
            this.logLevelComboBox = new System.Windows.Forms.ComboBox();
            this.openLogFolderLinkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.loggingPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ucServerPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ucServerIpLabel
            // 
            this.ucServerIpLabel.BackColor = System.Drawing.SystemColors.Menu;
            this.ucServerIpLabel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.ucServerIpLabel, "ucServerIpLabel");
            this.ucServerIpLabel.Name = "ucServerIpLabel";
            // 
            // ucServerLabel
            // 
            resources.ApplyResources(this.ucServerLabel, "ucServerLabel");
            this.ucServerLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ucServerLabel.Name = "ucServerLabel";
            // 
            // logLevelLabel
            // 
            resources.ApplyResources(this.logLevelLabel, "logLevelLabel");
            this.logLevelLabel.Name = "logLevelLabel";
            // 
            // enableLoggingCheckBox
            // 
            resources.ApplyResources(this.enableLoggingCheckBox, "enableLoggingCheckBox");
            this.enableLoggingCheckBox.Name = "enableLoggingCheckBox";
            this.enableLoggingCheckBox.UseVisualStyleBackColor = true;
            // 
            // loggingPictureBox
            // 
            this.loggingPictureBox.Image = global::myPortalSmartAddin.Properties.Resources.Logging;
            resources.ApplyResources(this.loggingPictureBox, "loggingPictureBox");
            this.loggingPictureBox.Name = "loggingPictureBox";
            this.loggingPictureBox.TabStop = false;
            // 
            // ucServerPictureBox
            // 
            resources.ApplyResources(this.ucServerPictureBox, "ucServerPictureBox");
            this.ucServerPictureBox.Image = global::myPortalSmartAddin.Properties.Resources.advancedToolStripButton_Image;
            this.ucServerPictureBox.Name = "ucServerPictureBox";
            this.ucServerPictureBox.TabStop = false;
            // 
            // logLevelComboBox
            // 
            this.logLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.logLevelComboBox.FormattingEnabled = true;
            this.logLevelComboBox.Items.AddRange(new object[] {
            resources.GetString("logLevelComboBox.Items"),
            resources.GetString("logLevelComboBox.Items1"),
            resources.GetString("logLevelComboBox.Items2")});
            resources.ApplyResources(this.logLevelComboBox, "logLevelComboBox");
            this.logLevelComboBox.Name = "logLevelComboBox";
            // 
            // openLogFolderLinkLabel
            // 
            resources.ApplyResources(this.openLogFolderLinkLabel, "openLogFolderLinkLabel");
            this.openLogFolderLinkLabel.Name = "openLogFolderLinkLabel";
            this.openLogFolderLinkLabel.TabStop = true;
            this.openLogFolderLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.openLogFolderLinkLabel_LinkClicked);
            // 
            // AdvancedUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.openLogFolderLinkLabel);
            this.Controls.Add(this.logLevelComboBox);
            this.Controls.Add(this.loggingPictureBox);
            this.Controls.Add(this.enableLoggingCheckBox);
            this.Controls.Add(this.ucServerIpLabel);
            this.Controls.Add(this.ucServerLabel);
            this.Controls.Add(this.ucServerPictureBox);
            this.Controls.Add(this.logLevelLabel);
            this.Name = "AdvancedUserControl";
            ((System.ComponentModel.ISupportInitialize)(this.loggingPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ucServerPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label ucServerIpLabel;
        private System.Windows.Forms.Label ucServerLabel;
        private System.Windows.Forms.PictureBox ucServerPictureBox;
        private System.Windows.Forms.Label logLevelLabel;
        private System.Windows.Forms.CheckBox enableLoggingCheckBox;
        private System.Windows.Forms.PictureBox loggingPictureBox;
        private System.Windows.Forms.ComboBox logLevelComboBox;
        private System.Windows.Forms.LinkLabel openLogFolderLinkLabel;
    }
}
