namespace Evnovio.DealAxis.Client
{
    partial class LoaderForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoaderForm));
            this.groupBoxSummary = new System.Windows.Forms.GroupBox();
            this.listSummary = new System.Windows.Forms.ListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnValue = new System.Windows.Forms.ColumnHeader();
            this.linkSystemInfo = new CommandLink();
            this.linkSecurity = new CommandLink();
            this.linkInstall = new CommandLink();
            this.groupBoxSummary.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSummary
            // 
            this.groupBoxSummary.Controls.Add(this.listSummary);
            this.groupBoxSummary.Location = new System.Drawing.Point(12, 11);
            this.groupBoxSummary.Name = "groupBoxSummary";
            this.groupBoxSummary.Size = new System.Drawing.Size(436, 150);
            this.groupBoxSummary.TabIndex = 0;
            this.groupBoxSummary.TabStop = false;
            this.groupBoxSummary.Text = "System Configuration";
            // 
            // listSummary
            // 
            this.listSummary.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnValue});
            this.listSummary.Location = new System.Drawing.Point(12, 22);
            this.listSummary.Name = "listSummary";
            this.listSummary.Size = new System.Drawing.Size(413, 117);
            this.listSummary.TabIndex = 1;
            this.listSummary.UseCompatibleStateImageBehavior = false;
            this.listSummary.View = System.Windows.Forms.View.Details;
            // 
            // columnName
            // 
            this.columnName.Text = "Name";
            this.columnName.Width = 150;
            // 
            // columnValue
            // 
            this.columnValue.Text = "Value";
            this.columnValue.Width = 240;
            // 
            // linkSystemInfo
            // 
            this.linkSystemInfo.BackColor = System.Drawing.SystemColors.Control;
            this.linkSystemInfo.Description = null;
            this.linkSystemInfo.Location = new System.Drawing.Point(12, 170);
            this.linkSystemInfo.Name = "linkSystemInfo";
            this.linkSystemInfo.Size = new System.Drawing.Size(436, 41);
            this.linkSystemInfo.TabIndex = 2;
            this.linkSystemInfo.TabStop = false;
            this.linkSystemInfo.Text = "View System Information";
            this.linkSystemInfo.UseVisualStyleBackColor = false;
            this.linkSystemInfo.Click += new System.EventHandler(this.linkSystemInfo_Click);
            // 
            // linkSecurity
            // 
            this.linkSecurity.BackColor = System.Drawing.SystemColors.Control;
            this.linkSecurity.Description = null;
            this.linkSecurity.Location = new System.Drawing.Point(12, 217);
            this.linkSecurity.Name = "linkSecurity";
            this.linkSecurity.Size = new System.Drawing.Size(436, 41);
            this.linkSecurity.TabIndex = 3;
            this.linkSecurity.TabStop = false;
            this.linkSecurity.Text = "View .Net Security";
            this.linkSecurity.UseVisualStyleBackColor = false;
            this.linkSecurity.Click += new System.EventHandler(this.linkSecurity_Click);
            // 
            // linkInstall
            // 
            this.linkInstall.BackColor = System.Drawing.SystemColors.Control;
            this.linkInstall.Description = null;
            this.linkInstall.Location = new System.Drawing.Point(12, 264);
            this.linkInstall.Name = "linkInstall";
            this.linkInstall.Size = new System.Drawing.Size(436, 41);
            this.linkInstall.Style = CommandLink.DisplayStyle.Shield;
            this.linkInstall.TabIndex = 4;
            this.linkInstall.TabStop = false;
            this.linkInstall.Text = "Install Security Settings";
            this.linkInstall.UseVisualStyleBackColor = false;
            this.linkInstall.Click += new System.EventHandler(this.linkInstall_Click);
            // 
            // LoaderForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(461, 315);
            this.Controls.Add(this.linkInstall);
            this.Controls.Add(this.linkSecurity);
            this.Controls.Add(this.linkSystemInfo);
            this.Controls.Add(this.groupBoxSummary);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "LoaderForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DealAxis Client";
            this.groupBoxSummary.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBoxSummary;
        private System.Windows.Forms.ListView listSummary;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnValue;
        private CommandLink linkSystemInfo;
        private CommandLink linkSecurity;
        private CommandLink linkInstall;
    }
}
