using System;
using System.Windows.Forms;
using System.Xml;

using Evnovio.DealAxis.Client.Processing;

namespace Evnovio.DealAxis.Client
{
    /// <summary>
    /// The loader: checks the system configuration when it is shown, lists the summary, and opens
    /// the system report, the security report and the Security Installer.
    /// </summary>
    public partial class LoaderForm : Form
    {
        /// <summary>
        /// Full activation URL or first command-line argument as received from Program.
        /// </summary>
        private string m_url;

        private SystemInfoReader m_reader = new SystemInfoReader();

        public LoaderForm(string p_url)
        {
            this.InitializeComponent();

            m_url = p_url;
        }

        /// <summary>
        /// Lists each field of the report's Summary row: the PC is compatible, or each
        /// non-compliant item.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            try
            {
                this.Cursor = Cursors.WaitCursor;
                m_reader.Read();
                foreach (XmlNode fieldNode in m_reader.ResultsDocument.DocumentElement.SelectNodes("Row[@Name='Summary']/Field"))
                {
                    this.listSummary.Items.Add(fieldNode.Attributes["Name"].Value).SubItems.Add(fieldNode.Attributes["Value"].Value);
                }
                this.Cursor = Cursors.Default;
            }
            catch (Exception exception)
            {
                this.DisplayError(exception);
            }
        }

        private void linkSystemInfo_Click(object sender, EventArgs e)
        {
            this.ShowReport(delegate { return m_reader.ResultsDocument; });
        }
        private void linkSecurity_Click(object sender, EventArgs e)
        {
            this.ShowReport(CodeAccessReader.Read);
        }

        /// <summary>
        /// An administrator gets the installer over the loader; anyone else starts this program
        /// again elevated, with INSTALLNETSECURITY=Y added to the URL so that it opens the
        /// installer.
        /// </summary>
        private void linkInstall_Click(object sender, EventArgs e)
        {
            try
            {
                if (AdministratorAccess.UserIsAdministrator())
                {
                    using (InstallerForm form = new InstallerForm(m_url, false))
                    {
                        form.ShowDialog(this);
                    }
                }
                else
                {
                    string url = m_url + (m_url.Contains("?") ? "&" : "?") + "INSTALLNETSECURITY=Y";
                    AdministratorAccess.RunAsAdministrator(Application.ExecutablePath, "\"" + url + "\"");
                }
            }
            catch (Exception exception)
            {
                this.DisplayError(exception);
            }
        }

        private void ShowReport(Func<XmlDocument> p_read)
        {
            try
            {
                using (XmlInfoForm form = new XmlInfoForm(p_read(), false, false))
                {
                    form.ShowDialog(this);
                }
            }
            catch (Exception exception)
            {
                this.DisplayError(exception);
            }
        }

        private void DisplayError(Exception p_exception)
        {
            this.Cursor = Cursors.Default;
            ErrorHandler.ReportError(p_exception, this, false);
        }
    }
}
