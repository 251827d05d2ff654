/*
 * Opens InstallerForm windows and reads their controls through Modal, which finds a control by
 * name anywhere in the form and catches any message box that a click raises. The first test shows
 * how the start-up URL chooses a zone: a dotted host name ticks the Internet zone, a local host
 * name ticks the Local Intranet zone, and text that holds no URL ticks none. The second test walks
 * the settings checks in the order the form makes them. It fixes one fault at a time, so each
 * click meets the next failing check.
 */
using System.Windows.Forms;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// The Security Installer as it starts: the zone and site from the URL, and the dialog's checks.
    /// </summary>
    public class InstallerDialogTests
    {
        [Fact]
        public void TheUrlTicksItsZoneAndFillsItsSite()
        {
            // Only the host reaches the site box, without the scheme, the path or the query
            // string.
            using (InstallerForm form = new InstallerForm("http://demo.example.com/DealAxis.application?INSTALLNETSECURITY=Y", true))
            {
                form.Show();
                Assert.True(Modal.Find<CheckBox>(form, "internetZone").Checked);
                Assert.Equal("demo.example.com", Modal.Find<TextBox>(form, "internetSite").Text);
                Assert.False(Modal.Find<CheckBox>(form, "localIntranetZone").Checked);
                Assert.False(Modal.Find<CheckBox>(form, "trustedSitesZone").Checked);
                // The title carries the assembly's full version, as AssemblyName.Version gives it.
                Assert.Equal("DealAxis Security Installer " + typeof(InstallerForm).Assembly.GetName().Version, form.Text);
            }
            // The port is dropped as well, so only the host name fills the Local Intranet site
            // box.
            using (InstallerForm form = new InstallerForm("http://localhost:8080/DealAxis.application?INSTALLNETSECURITY=Y", true))
            {
                form.Show();
                Assert.True(Modal.Find<CheckBox>(form, "localIntranetZone").Checked);
                Assert.Equal("localhost", Modal.Find<TextBox>(form, "localIntranetSite").Text);
                Assert.False(Modal.Find<CheckBox>(form, "internetZone").Checked);
            }
            using (InstallerForm form = new InstallerForm("INSTALLNETSECURITY=Y", true))
            {
                form.Show();
                Assert.False(Modal.Find<CheckBox>(form, "localIntranetZone").Checked || Modal.Find<CheckBox>(form, "internetZone").Checked
                    || Modal.Find<CheckBox>(form, "trustedSitesZone").Checked);
            }
        }

        /// <summary>
        /// Each failed check answers with its message and goes no further; this runs as an
        /// administrator, so the administrator check passes.
        /// </summary>
        [Fact]
        public void TheChecksAnswerWithTheirMessages()
        {
            using (InstallerForm form = new InstallerForm(string.Empty, true))
            {
                form.Show();
                // Install, and the Uninstall and Caspol links used below, all meet the same
                // checks, so any of them can raise the next message.
                CommandLink install = Modal.Find<CommandLink>(form, "linkInstall");
                CheckBox internet = Modal.Find<CheckBox>(form, "internetZone");
                TextBox internetSite = Modal.Find<TextBox>(form, "internetSite");
                CheckBox trusted = Modal.Find<CheckBox>(form, "trustedSitesZone");
                TextBox trustedSite = Modal.Find<TextBox>(form, "trustedSitesSite");

                Assert.Equal("You must select at least one Internet Explorer zone", Modal.Message(install.PerformClick));
                internet.Checked = true;
                // A site of a single space counts as no site, so the check trims before it tests
                // for empty.
                internetSite.Text = " ";
                Assert.Equal("For the Internet Zone a site must be specified", Modal.Message(install.PerformClick));
                // A scheme prefix gets the site refused, and the message asks for the bare domain
                // name.
                internetSite.Text = "http://demo.example.com";
                Assert.Equal("Internet site names must be specified using the domain name without a prefix or path, in the form 'demo.evnovio.com'",
                    Modal.Message(Modal.Find<CommandLink>(form, "linkUninstall").PerformClick));
                internetSite.Text = "demo.example.com";
                trusted.Checked = true;
                Assert.Equal("For the Trusted Sites Zone a site must be specified", Modal.Message(Modal.Find<CommandLink>(form, "linkCaspol").PerformClick));
                // A path after the domain is refused in the same way for the Trusted Sites zone.
                trustedSite.Text = "demo.example.com/DealAxis";
                Assert.Equal("Trusted site names must be specified using the domain name without a prefix or path, in the form 'demo.evnovio.com'",
                    Modal.Message(install.PerformClick));
                trustedSite.Text = "demo.example.com";
                // Once every check passes, the private check method returns true and shows no
                // message; Modal.Call reaches it by reflection.
                Assert.True((bool)Modal.Call(form, "CheckDialogInstallSettings"));
            }
        }
    }
}
