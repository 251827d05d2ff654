/*
 * Compares what LoaderForm lists with what SystemInfoReader reads by itself. It then clicks each
 * of the loader's three links and checks that each opens its window modally over the loader.
 */
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Evnovio.DealAxis.Client.Processing;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// The loader as an administrator starts it: the summary of this PC, and its three windows.
    /// </summary>
    public class LoaderTests
    {
        [Fact]
        public void TheLoaderListsTheSummaryAndOpensEachWindowOverItself()
        {
            SystemInfoReader reader = new SystemInfoReader();
            reader.Read();
            // The expected summary, as Name=Value strings in the order of the fields in the
            // reader's Summary row.
            string[] summary = reader.ResultsDocument.SelectNodes("Data/Row[@Name='Summary']/Field").Cast<XmlElement>()
                .Select(delegate (XmlElement p_field) { return p_field.GetAttribute("Name") + "=" + p_field.GetAttribute("Value"); }).ToArray();

            using (LoaderForm loader = new LoaderForm("http://demo.example.com/DealAxis.application"))
            {
                loader.Show();
                ListView list = Modal.Find<ListView>(loader, "listSummary");
                // The list is filled after the form shows, so messages are pumped until its first
                // row arrives; if no row ever arrives, this loop does not end.
                while (list.Items.Count == 0)
                {
                    Application.DoEvents();
                }
                // The comparison follows order, so the loader must list the fields in the same
                // order as the document.
                Assert.Equal(summary, list.Items.Cast<ListViewItem>().Select(delegate (ListViewItem p_item) { return p_item.Text + "=" + p_item.SubItems[1].Text; }));

                Modal.Expect<XmlInfoForm>(Modal.Find<CommandLink>(loader, "linkSystemInfo").PerformClick, delegate (XmlInfoForm p_form)
                {
                    Assert.Equal("DealAxis Client - System Information", p_form.Text);
                    // Owned by the loader and kept off the taskbar, the window stays above the
                    // loader.
                    Assert.Same(loader, p_form.Owner);
                    Assert.False(p_form.ShowInTaskbar);
                });
                Modal.Expect<XmlInfoForm>(Modal.Find<CommandLink>(loader, "linkSecurity").PerformClick, delegate (XmlInfoForm p_form)
                {
                    Assert.Equal("DealAxis Client - .Net Security", p_form.Text);
                });
                Modal.Expect<InstallerForm>(Modal.Find<CommandLink>(loader, "linkInstall").PerformClick, delegate (InstallerForm p_form)
                {
                    Assert.Same(loader, p_form.Owner);
                    Assert.False(p_form.ShowInTaskbar);
                    // The installer gets the host of the URL that the loader was started with.
                    Assert.Equal("demo.example.com", Modal.Find<TextBox>(p_form, "internetSite").Text);
                });
            }
        }
    }
}
