namespace myPortalSmartAddin.Ui
{
    partial class ApplicationOptionsForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer optionsSplitContainer;
        private System.Windows.Forms.ToolStrip optionsToolStrip;
        private System.Windows.Forms.ToolStripButton ucServerToolStripButton;
        private System.Windows.Forms.ToolStripButton userPrefToolStripButton;
        private System.Windows.Forms.ToolStripButton advancedToolStripButton;
        private System.Windows.Forms.ToolStripButton aboutToolStripButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.PictureBox statusPictureBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.ToolTip appOptionFormTooltip;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationOptionsForm));
            this.optionsSplitContainer = new System.Windows.Forms.SplitContainer();
            this.optionsToolStrip = new System.Windows.Forms.ToolStrip();
            this.ucServerToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.userPrefToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.advancedToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.aboutToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.statusPictureBox = new System.Windows.Forms.PictureBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.appOptionFormTooltip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.optionsSplitContainer)).BeginInit();
            this.optionsSplitContainer.Panel1.SuspendLayout();
            this.optionsSplitContainer.SuspendLayout();
            this.optionsToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // optionsSplitContainer
            // 
            this.optionsSplitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.optionsSplitContainer, "optionsSplitContainer");
            this.optionsSplitContainer.Name = "optionsSplitContainer";
            // 
            // optionsSplitContainer.Panel1
            // 
            this.optionsSplitContainer.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.optionsSplitContainer.Panel1.Controls.Add(this.optionsToolStrip);
            // 
            // optionsToolStrip
            // 
            this.optionsToolStrip.BackColor = System.Drawing.SystemColors.ControlLightLight;
            resources.ApplyResources(this.optionsToolStrip, "optionsToolStrip");
            this.optionsToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.optionsToolStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.optionsToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ucServerToolStripButton,
            this.userPrefToolStripButton,
            this.advancedToolStripButton,
            this.aboutToolStripButton});
            this.optionsToolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.optionsToolStrip.Name = "optionsToolStrip";
            // 
            // ucServerToolStripButton
            // 
            this.ucServerToolStripButton.Image = global::myPortalSmartAddin.Properties.Resources.ucServerToolStripButton_Image;
            resources.ApplyResources(this.ucServerToolStripButton, "ucServerToolStripButton");
            this.ucServerToolStripButton.Name = "ucServerToolStripButton";
            this.ucServerToolStripButton.Click += new System.EventHandler(this.ucServerToolStripButton_Click);
            // 
            // userPrefToolStripButton
            // 
            this.userPrefToolStripButton.Image = global::myPortalSmartAddin.Properties.Resources.contactsToolStripButton_Image;
            resources.ApplyResources(this.userPrefToolStripButton, "userPrefToolStripButton");
            this.userPrefToolStripButton.Name = "userPrefToolStripButton";
            this.userPrefToolStripButton.Click += new System.EventHandler(this.userPrefToolStripButton_Click);
            // 
            // advancedToolStripButton
            // 
            this.advancedToolStripButton.Image = global::myPortalSmartAddin.Properties.Resources.advancedToolStripButton_Image;
            resources.ApplyResources(this.advancedToolStripButton, "advancedToolStripButton");
            this.advancedToolStripButton.Name = "advancedToolStripButton";
            this.advancedToolStripButton.Click += new System.EventHandler(this.advancedToolStripButton_Click);
            // 
            // aboutToolStripButton
            // 
            resources.ApplyResources(this.aboutToolStripButton, "aboutToolStripButton");
            this.aboutToolStripButton.Name = "aboutToolStripButton";
            this.aboutToolStripButton.Click += new System.EventHandler(this.aboutToolStripButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // statusPictureBox
            // 
            this.statusPictureBox.Image = global::myPortalSmartAddin.Properties.Resources.statusOk;
            resources.ApplyResources(this.statusPictureBox, "statusPictureBox");
            this.statusPictureBox.Name = "statusPictureBox";
            this.statusPictureBox.TabStop = false;
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // ApplicationOptionsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.statusPictureBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.optionsSplitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ApplicationOptionsForm";
            this.Load += new System.EventHandler(this.ApplicationOptionsForm_Load);
            this.VisibleChanged += new System.EventHandler(this.ApplicationOptionsForm_VisibleChanged);
            this.optionsSplitContainer.Panel1.ResumeLayout(false);
            this.optionsSplitContainer.Panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.optionsSplitContainer)).EndInit();
            this.optionsSplitContainer.ResumeLayout(false);
            this.optionsToolStrip.ResumeLayout(false);
            this.optionsToolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
