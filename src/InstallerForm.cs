/*
 * Lets an administrator pick Internet Explorer zones and site names, prefilled from the launch
 * URL, then install or remove the .Net code access permission set and registry settings for those
 * zones. It can also write a CASPOL batch script and a permission set XML file for the same
 * choices. Install, uninstall and script generation all read the same checkboxes and site boxes,
 * and all first pass CheckDialogInstallSettings. Install and uninstall also require administrator
 * rights. Install always runs the uninstall steps first with the same settings, and then installs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security;
using System.Security.Policy;
using System.Security.Permissions;
using System.Reflection;
using System.Diagnostics;
using System.Threading;

using Evnovio.DealAxis.Client.Processing;
using Evnovio.DealAxis.Client.Processing.Registry;

namespace Evnovio.DealAxis.Client
{
    public partial class InstallerForm : Form
    {
        /// <summary>
        /// The launch URL or argument string. It is parsed only in SetControlValues to prefill the
        /// host name and zone.
        /// </summary>
        private string m_url;

        /// <summary>
        /// One set name is shared by install, uninstall, the script and the XML, so all of them
        /// refer to the same permission set.
        /// </summary>
        private string m_permissionSetName = "DealAxis_Permissions";
        private string m_permissionsFileName = "DealAxis_Permissions.xml";
        private string m_caspolScriptName = "DealAxis_Caspol.bat";

        public InstallerForm(string p_url, bool p_standalone)
        {
            this.InitializeComponent();

            // A standalone run shows in the taskbar; otherwise the form is kept out of it.
            if (p_standalone == true)
            {
                this.StartPosition = FormStartPosition.CenterScreen;
                this.ShowInTaskbar = true;
            }
            else
            {
                this.ShowInTaskbar = false;
            }

            m_url = p_url;
        }

        private void InstallerForm_OnLoad(object sender, EventArgs e)
        {
            try
            {
                this.SetControlValues();
                // The assembly version is appended to the designer title after a space.
                this.Text += " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception exception)
            {
                // Any failure while prefilling is reported and then ends the application.
                this.DisplayError(exception);
                Application.Exit();
            }
        }

        private void SetControlValues()
        {
            string hostname = string.Empty;
            SecurityZone securityZone = SecurityZone.NoZone;

            string[] splitUrl = m_url.Split(new Char[] { '/' });
            if (splitUrl.Length >= 3)
            {
                string[] splitAuthority = splitUrl[2].Split(new Char[] { ':' });
                if (splitAuthority.Length >= 1)
                {
                    hostname = splitAuthority[0];
                }
            }

            if (hostname.Length > 0)
            {
                // The zone lookup runs only when a host was found.
                securityZone = Zone.CreateFromUrl(m_url).SecurityZone;
            }

            if (hostname.Length > 0 && securityZone != SecurityZone.NoZone)
            {
                // Only the Intranet, Internet and Trusted zones are prefilled. Any other zone
                // leaves every box unchecked for the user to choose.
                switch (securityZone)
                {
                    case SecurityZone.Intranet:
                        this.localIntranetZone.Checked = true;
                        this.localIntranetSite.Text = hostname;
                        break;
                    case SecurityZone.Internet:
                        this.internetZone.Checked = true;
                        this.internetSite.Text = hostname;
                        break;
                    case SecurityZone.Trusted:
                        this.trustedSitesZone.Checked = true;
                        this.trustedSitesSite.Text = hostname;
                        break;
                }
            }
        }
        
        private void linkCaspol_Click(object sender, EventArgs e)
        {
            this.GenerateCaspolScript();
        }
        private void buttonInstall_Click(object sender, EventArgs e)
        {
            // The administrator check runs before validation, so a non-administrator gets this
            // message and nothing is changed.
            if (!AdministratorAccess.UserIsAdministrator())
            {
                DisplayMessage("You must be an administrator of the local machine to change .Net security settings");
                return;
            }

            if (this.CheckDialogInstallSettings())
            {
                try
                {
                    bool fullWebAccess = this.unrestrictedWebAccess.Checked;

                    // The cursor is reset here only on success; on an exception DisplayError
                    // resets it.
                    this.Cursor = Cursors.WaitCursor;
                    // Running the uninstall first, with the same zones and sites, means the
                    // install starts from the state an uninstall leaves.
                    this.Uninstall(fullWebAccess);
                    this.Install(fullWebAccess);
                    this.Cursor = Cursors.Default;

                    this.DisplayMessage("Permissions were successfully installed");
                }
                catch (Exception exception)
                {
                    DisplayError(exception);
                }
            }
        }
        private void buttonUninstall_Click(object sender, EventArgs e)
        {
            if (!AdministratorAccess.UserIsAdministrator())
            {
                DisplayMessage("You must be an administrator of the local machine to change .Net security settings");
                return;
            }

            if (this.CheckDialogInstallSettings())
            {
                try
                {
                    bool fullWebAccess = this.unrestrictedWebAccess.Checked;

                    this.Cursor = Cursors.WaitCursor;
                    this.Uninstall(fullWebAccess);
                    this.Cursor = Cursors.Default;

                    this.DisplayMessage("Permissions were successfully uninstalled");
                }
                catch (Exception exception)
                {
                    DisplayError(exception);
                }
            }
        }

        private void Install(bool p_fullWebPermissions)
        {
            // The permission set is created first and passed to each checked zone. Save runs only
            // after all zones are added, and the registry settings after that.
            CodeAccessInstaller installer = new CodeAccessInstaller(m_permissionSetName, p_fullWebPermissions);
            NamedPermissionSet permissionSet = installer.InstallPermissionSet();
            if (this.localIntranetZone.Checked)
            {
                installer.InstallLocalIntranet(permissionSet);
            }
            if (this.internetZone.Checked)
            {
                // Internet and Trusted zones take a semicolon-separated list of sites; the Local
                // Intranet zone takes none.
                installer.InstallInternet(permissionSet, this.GetStringList(this.internetSite.Text));
            }
            if (this.trustedSitesZone.Checked)
            {
                installer.InstallTrusted(permissionSet, this.GetStringList(this.trustedSitesSite.Text));
            }
            installer.Save();

            // install registry security settings
            RegistryInstaller.Install();
        }
        private void Uninstall(bool p_fullWebPermissions)
        {
            CodeAccessInstaller installer = new CodeAccessInstaller(m_permissionSetName, p_fullWebPermissions);
            if (this.localIntranetZone.Checked)
            {
                installer.UninstallLocalIntranet();
            }
            if (this.internetZone.Checked)
            {
                installer.UninstallInternet(this.GetStringList(this.internetSite.Text));
            }
            if (this.trustedSitesZone.Checked)
            {
                installer.UninstallTrusted(this.GetStringList(this.trustedSitesSite.Text));
            }
            // Zone entries are removed before the permission set itself, and the result is saved
            // once at the end.
            installer.UninstallPermissionSet();
            installer.Save();

            // uninstall registry security settings
            RegistryInstaller.Uninstall();
        }

        private bool CheckDialogInstallSettings()
        {
            // At least one zone must be checked. Local Intranet needs no site name.
            if (!this.localIntranetZone.Checked && !this.internetZone.Checked && !this.trustedSitesZone.Checked)
            {
                DisplayMessage("You must select at least one Internet Explorer zone");
                return false;
            }

            if (this.internetZone.Checked)
            {
                if (this.internetSite.Text.Trim().Length == 0)
                {
                    DisplayMessage("For the Internet Zone a site must be specified");
                    return false;
                }
                else if (this.internetSite.Text.Contains(":") || this.internetSite.Text.Contains("/"))
                {
                    DisplayMessage("Internet site names must be specified using the domain name without a prefix or path, in the form 'demo.evnovio.com'");
                    return false;
                }
            }
            if (this.trustedSitesZone.Checked)
            {
                if (this.trustedSitesSite.Text.Trim().Length == 0)
                {
                    DisplayMessage("For the Trusted Sites Zone a site must be specified");
                    return false;
                }
                else if (this.trustedSitesSite.Text.Contains(":") || this.trustedSitesSite.Text.Contains("/"))
                {
                    DisplayMessage("Trusted site names must be specified using the domain name without a prefix or path, in the form 'demo.evnovio.com'");
                    return false;
                }
            }
            return true;
        }

        private void GenerateCaspolScript()
        {
            if (this.CheckDialogInstallSettings())
            {
                try
                {
                    // display the Save dialog
                    string folderPath = string.Empty;
                    // Becomes true only when the dialog returned OK and both files were written,
                    // so a cancel skips Explorer and the message.
                    bool scriptSaved = false;
                    using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                    {
                        dialog.Description = "Select folder to which the CASPOL script and permissions XML file should be saved";
                        // The dialog starts at the My Computer special folder.
                        dialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
                        if (dialog.ShowDialog() == DialogResult.OK)
                        {
                            // generate the caspol script
                            this.SaveCaspolScript(Path.Combine(dialog.SelectedPath, m_caspolScriptName));

                            // save the corresponding permission set xml
                            this.SavePermissionsXml(Path.Combine(dialog.SelectedPath, m_permissionsFileName));

                            folderPath = dialog.SelectedPath;
                            scriptSaved = true;
                        }
                    }

                    if (scriptSaved)
                    {
                        // show file in Explorer
                        using (Process explorerProcess = new Process())
                        {
                            explorerProcess.StartInfo.FileName = "explorer.exe";
                            // The "/Select," argument opens Explorer with the script file
                            // highlighted.
                            explorerProcess.StartInfo.Arguments = "/Select," + Path.Combine(folderPath, m_caspolScriptName);
                            explorerProcess.Start();
                        }

                        StringBuilder message = new StringBuilder();
                        message.AppendLine("The CASPOL script and permissions XML file were successfully generated");
                        message.AppendLine();
                        message.AppendFormat("These are the files {0} and {1}", m_caspolScriptName, m_permissionsFileName);
                        message.AppendLine();
                        message.AppendLine();
                        message.AppendLine("Run the script to install DealAxis .Net security settings");
                        message.AppendLine();
                        message.AppendLine("Run the script followed by /U to uninstall the security settings");

                        // After a one-second pause, Activate brings the form back to the front
                        // before the message box is shown.
                        Thread.Sleep(1000);
                        this.Activate();

                        this.DisplayMessage(message.ToString());
                    }
                }
                catch (Exception exception)
                {
                    this.DisplayError(exception);
                }
            }
        }
        private void SaveCaspolScript(string p_filePath)
        {
            // Initialise comes first, then the checked zones in the same order Install uses, and
            // Finalise returns the whole script text.
            CaspolGenerator generator = new CaspolGenerator(this.m_permissionSetName, this.m_permissionsFileName);
            generator.Initialise();
            if (this.localIntranetZone.Checked)
            {
                generator.AddLocalIntranet();
            }
            if (this.internetZone.Checked)
            {
                generator.AddInternet(this.GetStringList(this.internetSite.Text));
            }
            if (this.trustedSitesZone.Checked)
            {
                generator.AddTrusted(this.GetStringList(this.trustedSitesSite.Text));
            }
            string contents = generator.Finalise();

            // Passing false overwrites any existing file of that name instead of appending to it.
            using (StreamWriter sw = new StreamWriter(p_filePath, false))
            {
                sw.Write(contents);
            }
        }
        private void SavePermissionsXml(string p_filePath)
        {
            // create the permissions set
            CodeAccessInstaller installer = new CodeAccessInstaller(this.m_permissionSetName, this.unrestrictedWebAccess.Checked);
            // Built from the current Unrestricted Web Access checkbox, so the XML matches the
            // choice in effect when the script was generated.
            string contents = installer.GetPermissionSetXml();

            using (StreamWriter sw = new StreamWriter(p_filePath, false))
            {
                sw.Write(contents);
            }
        }

        /// <summary>
        /// Splits on ';'. Whitespace is trimmed and empty parts dropped, so " a.com ;
        /// ;b.com" yields ["a.com", "b.com"], and an empty string yields an empty list.
        /// </summary>
        private List<string> GetStringList(string p_semicolonSeparatedString)
        {
            List<string> list = new List<string>();
            string[] split = p_semicolonSeparatedString.Split(new char[] { ';' });
            foreach (string part in split)
            {
                string trimmed = part.Trim();
                if (trimmed.Length > 0)
                {
                    list.Add(trimmed);
                }
            }
            return list;
        }

        private void DisplayMessage(string p_message)
        {
            MessageBox.Show(p_message, "DealAxis Client", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        private void DisplayError(Exception p_exception)
        {
            // The wait cursor set by install and uninstall is not reset when they throw, so it is
            // reset here.
            this.Cursor = Cursors.Default;
            ErrorHandler.ReportError(p_exception, this, false);
        }
    }
}
