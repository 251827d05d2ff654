namespace Evnovio.DealAxis.Client
{
    partial class InstallerForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallerForm));
            this.localIntranetZone = new System.Windows.Forms.CheckBox();
            this.internetZone = new System.Windows.Forms.CheckBox();
            this.trustedSitesZone = new System.Windows.Forms.CheckBox();
            this.groupBoxZones = new System.Windows.Forms.GroupBox();
            this.labelSite = new System.Windows.Forms.Label();
            this.labelZone = new System.Windows.Forms.Label();
            this.internetSite = new System.Windows.Forms.TextBox();
            this.localIntranetSite = new System.Windows.Forms.TextBox();
            this.trustedSitesSite = new System.Windows.Forms.TextBox();
            this.groupBoxInformation = new System.Windows.Forms.GroupBox();
            this.labelMessage2 = new System.Windows.Forms.Label();
            this.labelMessage1 = new System.Windows.Forms.Label();
            this.groupBoxAdvanced = new System.Windows.Forms.GroupBox();
            this.unrestrictedWebAccess = new System.Windows.Forms.CheckBox();
            this.linkCaspol = new CommandLink();
            this.linkUninstall = new CommandLink();
            this.linkInstall = new CommandLink();
            this.groupBoxZones.SuspendLayout();
            this.groupBoxInformation.SuspendLayout();
            this.groupBoxAdvanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // localIntranetZone
            // 
            this.localIntranetZone.AutoSize = true;
            this.localIntranetZone.Location = new System.Drawing.Point(12, 45);
            this.localIntranetZone.Name = "localIntranetZone";
            this.localIntranetZone.Size = new System.Drawing.Size(91, 17);
            this.localIntranetZone.TabIndex = 1;
            this.localIntranetZone.Text = "Local Intranet";
            this.localIntranetZone.UseVisualStyleBackColor = true;
            // 
            // internetZone
            // 
            this.internetZone.AutoSize = true;
            this.internetZone.Location = new System.Drawing.Point(12, 68);
            this.internetZone.Name = "internetZone";
            this.internetZone.Size = new System.Drawing.Size(62, 17);
            this.internetZone.TabIndex = 3;
            this.internetZone.Text = "Internet";
            this.internetZone.UseVisualStyleBackColor = true;
            // 
            // trustedSitesZone
            // 
            this.trustedSitesZone.AutoSize = true;
            this.trustedSitesZone.Location = new System.Drawing.Point(12, 91);
            this.trustedSitesZone.Name = "trustedSitesZone";
            this.trustedSitesZone.Size = new System.Drawing.Size(88, 17);
            this.trustedSitesZone.TabIndex = 5;
            this.trustedSitesZone.Text = "Trusted Sites";
            this.trustedSitesZone.UseVisualStyleBackColor = true;
            // 
            // groupBoxZones
            // 
            this.groupBoxZones.Controls.Add(this.labelSite);
            this.groupBoxZones.Controls.Add(this.labelZone);
            this.groupBoxZones.Controls.Add(this.internetSite);
            this.groupBoxZones.Controls.Add(this.localIntranetSite);
            this.groupBoxZones.Controls.Add(this.trustedSitesSite);
            this.groupBoxZones.Controls.Add(this.internetZone);
            this.groupBoxZones.Controls.Add(this.trustedSitesZone);
            this.groupBoxZones.Controls.Add(this.localIntranetZone);
            this.groupBoxZones.Location = new System.Drawing.Point(12, 11);
            this.groupBoxZones.Name = "groupBoxZones";
            this.groupBoxZones.Size = new System.Drawing.Size(436, 113);
            this.groupBoxZones.TabIndex = 7;
            this.groupBoxZones.TabStop = false;
            this.groupBoxZones.Text = "Detected Settings";
            // 
            // labelSite
            // 
            this.labelSite.AutoSize = true;
            this.labelSite.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelSite.Location = new System.Drawing.Point(161, 23);
            this.labelSite.Name = "labelSite";
            this.labelSite.Size = new System.Drawing.Size(100, 13);
            this.labelSite.TabIndex = 0;
            this.labelSite.Text = "DealAxis Site Name";
            // 
            // labelZone
            // 
            this.labelZone.AutoSize = true;
            this.labelZone.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.labelZone.Location = new System.Drawing.Point(9, 23);
            this.labelZone.Name = "labelZone";
            this.labelZone.Size = new System.Drawing.Size(112, 13);
            this.labelZone.TabIndex = 0;
            this.labelZone.Text = "Internet Explorer Zone";
            // 
            // internetSite
            // 
            this.internetSite.Location = new System.Drawing.Point(164, 66);
            this.internetSite.Name = "internetSite";
            this.internetSite.Size = new System.Drawing.Size(261, 20);
            this.internetSite.TabIndex = 4;
            // 
            // localIntranetSite
            // 
            this.localIntranetSite.Location = new System.Drawing.Point(164, 43);
            this.localIntranetSite.Name = "localIntranetSite";
            this.localIntranetSite.Size = new System.Drawing.Size(261, 20);
            this.localIntranetSite.TabIndex = 2;
            // 
            // trustedSitesSite
            // 
            this.trustedSitesSite.Location = new System.Drawing.Point(164, 89);
            this.trustedSitesSite.Name = "trustedSitesSite";
            this.trustedSitesSite.Size = new System.Drawing.Size(261, 20);
            this.trustedSitesSite.TabIndex = 6;
            // 
            // groupBoxInformation
            // 
            this.groupBoxInformation.Controls.Add(this.labelMessage2);
            this.groupBoxInformation.Controls.Add(this.labelMessage1);
            this.groupBoxInformation.Location = new System.Drawing.Point(12, 199);
            this.groupBoxInformation.Name = "groupBoxInformation";
            this.groupBoxInformation.Size = new System.Drawing.Size(436, 62);
            this.groupBoxInformation.TabIndex = 10;
            this.groupBoxInformation.TabStop = false;
            this.groupBoxInformation.Text = "Information";
            // 
            // labelMessage2
            // 
            this.labelMessage2.AutoSize = true;
            this.labelMessage2.ForeColor = System.Drawing.Color.Red;
            this.labelMessage2.Location = new System.Drawing.Point(9, 40);
            this.labelMessage2.Name = "labelMessage2";
            this.labelMessage2.Size = new System.Drawing.Size(422, 13);
            this.labelMessage2.TabIndex = 0;
            this.labelMessage2.Text = "After the installation please close all instances of Internet Explorer before using DealAxis.";
            // 
            // labelMessage1
            // 
            this.labelMessage1.AutoSize = true;
            this.labelMessage1.ForeColor = System.Drawing.Color.Red;
            this.labelMessage1.Location = new System.Drawing.Point(9, 22);
            this.labelMessage1.Name = "labelMessage1";
            this.labelMessage1.Size = new System.Drawing.Size(412, 13);
            this.labelMessage1.TabIndex = 0;
            this.labelMessage1.Text = "Click 'Install Security Settings' to deploy DealAxis .Net security settings to the local PC.";
            // 
            // groupBoxAdvanced
            // 
            this.groupBoxAdvanced.Controls.Add(this.linkCaspol);
            this.groupBoxAdvanced.Controls.Add(this.unrestrictedWebAccess);
            this.groupBoxAdvanced.Location = new System.Drawing.Point(12, 134);
            this.groupBoxAdvanced.Name = "groupBoxAdvanced";
            this.groupBoxAdvanced.Size = new System.Drawing.Size(436, 54);
            this.groupBoxAdvanced.TabIndex = 9;
            this.groupBoxAdvanced.TabStop = false;
            this.groupBoxAdvanced.Text = "Advanced";
            // 
            // unrestrictedWebAccess
            // 
            this.unrestrictedWebAccess.AutoSize = true;
            this.unrestrictedWebAccess.Checked = true;
            this.unrestrictedWebAccess.CheckState = System.Windows.Forms.CheckState.Checked;
            this.unrestrictedWebAccess.Location = new System.Drawing.Point(12, 23);
            this.unrestrictedWebAccess.Name = "unrestrictedWebAccess";
            this.unrestrictedWebAccess.Size = new System.Drawing.Size(147, 17);
            this.unrestrictedWebAccess.TabIndex = 8;
            this.unrestrictedWebAccess.Text = "Unrestricted Web Access";
            this.unrestrictedWebAccess.UseVisualStyleBackColor = true;
            // 
            // linkCaspol
            // 
            this.linkCaspol.BackColor = System.Drawing.SystemColors.Control;
            this.linkCaspol.Description = null;
            this.linkCaspol.Location = new System.Drawing.Point(179, 9);
            this.linkCaspol.Name = "linkCaspol";
            this.linkCaspol.Size = new System.Drawing.Size(252, 41);
            this.linkCaspol.TabIndex = 9;
            this.linkCaspol.TabStop = false;
            this.linkCaspol.Text = "Generate CASPOL Script ...";
            this.linkCaspol.UseVisualStyleBackColor = false;
            this.linkCaspol.Click += new System.EventHandler(this.linkCaspol_Click);
            // 
            // linkUninstall
            // 
            this.linkUninstall.BackColor = System.Drawing.SystemColors.Control;
            this.linkUninstall.Description = null;
            this.linkUninstall.Location = new System.Drawing.Point(220, 274);
            this.linkUninstall.Name = "linkUninstall";
            this.linkUninstall.Size = new System.Drawing.Size(228, 41);
            this.linkUninstall.Style = CommandLink.DisplayStyle.Shield;
            this.linkUninstall.TabIndex = 12;
            this.linkUninstall.TabStop = false;
            this.linkUninstall.Text = "Uninstall Security Settings";
            this.linkUninstall.UseVisualStyleBackColor = false;
            this.linkUninstall.Click += new System.EventHandler(this.buttonUninstall_Click);
            // 
            // linkInstall
            // 
            this.linkInstall.BackColor = System.Drawing.SystemColors.Control;
            this.linkInstall.Description = null;
            this.linkInstall.Location = new System.Drawing.Point(12, 274);
            this.linkInstall.Name = "linkInstall";
            this.linkInstall.Size = new System.Drawing.Size(210, 41);
            this.linkInstall.Style = CommandLink.DisplayStyle.Shield;
            this.linkInstall.TabIndex = 11;
            this.linkInstall.TabStop = false;
            this.linkInstall.Text = "Install Security Settings";
            this.linkInstall.UseVisualStyleBackColor = false;
            this.linkInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // InstallerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(461, 323);
            this.Controls.Add(this.groupBoxAdvanced);
            this.Controls.Add(this.linkUninstall);
            this.Controls.Add(this.groupBoxInformation);
            this.Controls.Add(this.linkInstall);
            this.Controls.Add(this.groupBoxZones);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "InstallerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DealAxis Security Installer";
            this.Load += new System.EventHandler(this.InstallerForm_OnLoad);
            this.groupBoxZones.ResumeLayout(false);
            this.groupBoxZones.PerformLayout();
            this.groupBoxInformation.ResumeLayout(false);
            this.groupBoxInformation.PerformLayout();
            this.groupBoxAdvanced.ResumeLayout(false);
            this.groupBoxAdvanced.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox localIntranetZone;
        private System.Windows.Forms.CheckBox internetZone;
        private System.Windows.Forms.CheckBox trustedSitesZone;
        private System.Windows.Forms.GroupBox groupBoxZones;
        private System.Windows.Forms.GroupBox groupBoxInformation;
        private System.Windows.Forms.Label labelMessage1;
        private System.Windows.Forms.Label labelMessage2;
        private System.Windows.Forms.Label labelSite;
        private System.Windows.Forms.Label labelZone;
        private System.Windows.Forms.TextBox internetSite;
        private System.Windows.Forms.TextBox localIntranetSite;
        private System.Windows.Forms.TextBox trustedSitesSite;
        private System.Windows.Forms.GroupBox groupBoxAdvanced;
        private System.Windows.Forms.CheckBox unrestrictedWebAccess;
        private CommandLink linkCaspol;
        private CommandLink linkInstall;
        private CommandLink linkUninstall;
    }
}
