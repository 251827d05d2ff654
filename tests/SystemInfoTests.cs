/*
 * Checks the system information report that SystemInfoReader builds as XML, after seeding registry
 * values inside using blocks. Each test seeds only the keys it needs and then calls Read for a
 * fresh report. The Field and Value helpers then find fields by a path of row names. Compliance
 * shows up in two places: a NonCompliant Tag or Value on the field itself, and an entry in the
 * Summary row that names the failing area. The first test also shows the report in XmlInfoForm and
 * checks that the tree and list reflect the Summary.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Evnovio.DealAxis.Client.Processing;
using Microsoft.Win32;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// The system information report read from this machine, with settings seeded in Mono's
    /// registry, and the rules that make a setting compliant or not.
    /// </summary>
    public class SystemInfoTests
    {
        /// <summary>
        /// Under this key, svcVersion is read in the first test and Version in the IE 7 case; both
        /// feed the "System/InternetExplorer" Version field.
        /// </summary>
        private const string IEKey = @"SOFTWARE\Microsoft\Internet Explorer";
        /// <summary>
        /// The zone number is appended to this key: 1, 2 and 3 show up in the report as Local
        /// Intranet, Trusted Sites and Internet.
        /// </summary>
        private const string ZonesKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\";
        /// <summary>
        /// Its values, named after a zone, become that zone's Click Once field.
        /// </summary>
        private const string PromptingKey = @"SOFTWARE\Microsoft\.NETFramework\Security\TrustManager\PromptingLevel";
        private const string SetupKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";
        /// <summary>
        /// This is both the Tag on a failing field and, for the IE version, the Value itself.
        /// </summary>
        private const string NonCompliant = "NonCompliant";

        [Fact]
        public void TheReportShowsThisMachineAndTheSeededSettingsWithTheSummaryFirst()
        {
            // Setting only Release 378389 under v4\Full is enough to produce both the 4.0 and the
            // 4.5 framework rows, each with the seeded Version.
            using (new RegistrySeed().Set(Registry.LocalMachine, IEKey, "svcVersion", "11.0.9600")
                .Set(Registry.CurrentUser, ZonesKey + "3", "1200", 3)
                .Set(Registry.ClassesRoot, @"Word.Application\CurVer", string.Empty, "Word.Application.11")
                .Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Release", 378389)
                .Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Version", "4.5.50709")
                .Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\.NETFramework", "EnableIEHosting", 1))
            {
                XmlDocument report = Read();

                // The Summary row must come before every other row, because the form selects and
                // lists the first node.
                Assert.Equal("Summary", report.DocumentElement.FirstChild.Attributes["Name"].Value);
                // Single throws unless exactly one PRETTY_NAME line exists; the quotes around the
                // value are trimmed before comparing.
                string osName = File.ReadAllLines("/etc/os-release").Single(delegate (string p_line) { return p_line.StartsWith("PRETTY_NAME="); });
                Assert.Equal(osName.Substring("PRETTY_NAME=".Length).Trim('"'), Value(report, "System", "Operating System Name"));
                Assert.Equal(Environment.MachineName, Value(report, "System", "Computer Name"));
                Assert.Equal(Environment.UserName, Value(report, "System", "User Name"));
                Assert.Equal(Environment.ProcessorCount.ToString(), Value(report, "System", "Number of Logical Processors"));
                Assert.NotEqual(string.Empty, Value(report, "System", "Total Physical Memory (MB)"));
                // The path is selected from the document node, so the root element must be named
                // Data; every disk row needs a non-empty size.
                Assert.NotEmpty(report.SelectNodes("Data/Row/Row[@Name='Disk Space']/Row/Field[@Name='Size (MB)' and @Value!='']"));
                // CurVer "Word.Application.11" maps to Office 2003.
                Assert.Equal("Office 2003", Value(report, "System", "Microsoft Office Version"));

                Assert.Equal("11.0.9600", Value(report, "System/InternetExplorer", "Version"));
                // A supported version such as 11.0.9600 adds no Internet Explorer entry to the
                // Summary.
                Assert.Null(Field(report, "Summary", "Internet Explorer"));
                // Value 3 for setting 1200 reads as Disabled, which is non-compliant and so adds
                // the Internet zone entry to the Summary.
                Assert.Equal("Disabled", Value(report, "System/InternetExplorer/Permissions/Internet", "Run ActiveX Controls and Plugins"));
                Assert.Equal(NonCompliant, Field(report, "System/InternetExplorer/Permissions/Internet", "Run ActiveX Controls and Plugins").GetAttribute("Tag"));
                Assert.Equal("Permissions may not be DealAxis compatible", Value(report, "Summary", "Internet Explorer Internet Zone"));

                Assert.Equal("4.5.50709", Value(report, "System/.Net Framework/.Net Framework 4.0", "Version"));
                Assert.Equal("4.5.50709", Value(report, "System/.Net Framework/.Net Framework 4.5", "Version"));
                // EnableIEHosting 1 is reported as "True".
                Assert.Equal("True", Value(report, "System/.Net Framework/.Net Framework 4.5", "Enable IE Hosting"));

                using (XmlInfoForm form = new XmlInfoForm(report, true, false))
                {
                    form.Show();
                    TreeView tree = Modal.Find<TreeView>(form, "treeView");
                    ListView list = Modal.Find<ListView>(form, "listView");
                    Assert.Equal("DealAxis Client - System Information", form.Text);
                    // Only the top-level rows become root nodes, and the Summary node starts out
                    // selected.
                    Assert.Equal(new string[] { "Summary", "System" }, ReportWindowTests.Names(tree.Nodes));
                    Assert.Same(tree.Nodes[0], tree.SelectedNode);
                    Assert.Equal("Permissions may not be DealAxis compatible", ReportWindowTests.Value(list, "Internet Explorer Internet Zone"));
                    // The Summary holds only problems, so each item in its list is drawn in red.
                    Assert.All(list.Items.Cast<ListViewItem>(), delegate (ListViewItem p_item) { Assert.Equal(System.Drawing.Color.Red, p_item.ForeColor); });
                }
            }
        }

        [Fact]
        public void OnlyInternetExplorer8To11IsCompliant()
        {
            // Version 7.0.5730 parses but is below 8, so it is non-compliant with the reason
            // "Unsupported version".
            using (new RegistrySeed().Set(Registry.LocalMachine, IEKey, "Version", "7.0.5730"))
            {
                XmlDocument report = Read();
                Assert.Equal(NonCompliant, Value(report, "System/InternetExplorer", "Version"));
                Assert.Equal("Unsupported version", Value(report, "Summary", "Internet Explorer"));
            }
            // A version that does not parse gives "Unknown version" instead.
            using (new RegistrySeed().Set(Registry.LocalMachine, IEKey, "svcVersion", "eleven"))
            {
                XmlDocument report = Read();
                Assert.Equal(NonCompliant, Value(report, "System/InternetExplorer", "Version"));
                Assert.Equal("Unknown version", Value(report, "Summary", "Internet Explorer"));
            }
            // Once the seeds are disposed, no IE version is found at all, and that also counts as
            // "Unknown version".
            Assert.Equal("Unknown version", Value(Read(), "Summary", "Internet Explorer"));
        }

        /// <summary>
        /// Only 0 (Enabled) is compliant; Click Once counts against a zone only when Disabled.
        /// </summary>
        [Fact]
        public void ZonePermissionsAndClickOncePromptingDecideEachZone()
        {
            // Zone 1 gets one each of 0, 1, 3 and 7 for the four settings; zone 2 gets all 0; zone
            // 3 gets none, so its settings read "Not Found".
            using (new RegistrySeed().Set(Registry.CurrentUser, ZonesKey + "1", "2001", 0)
                .Set(Registry.CurrentUser, ZonesKey + "1", "2004", 1)
                .Set(Registry.CurrentUser, ZonesKey + "1", "1200", 3)
                .Set(Registry.CurrentUser, ZonesKey + "1", "1405", 7)
                .Set(Registry.CurrentUser, ZonesKey + "2", "2001", 0).Set(Registry.CurrentUser, ZonesKey + "2", "2004", 0)
                .Set(Registry.CurrentUser, ZonesKey + "2", "1200", 0).Set(Registry.CurrentUser, ZonesKey + "2", "1405", 0)
                .Set(Registry.LocalMachine, PromptingKey, "TrustedSites", "Enabled")
                .Set(Registry.LocalMachine, PromptingKey, "Internet", "Disabled"))
            {
                XmlDocument report = Read();
                string zone = "System/InternetExplorer/Permissions/Local Intranet";
                // With no Security_HKLM_only policy, zones are read from CurrentUser and reported
                // as "Per User".
                Assert.Equal("Per User", Value(report, "System/InternetExplorer/Permissions", "Configuration"));
                Assert.Equal("Enabled", Value(report, zone, "Run Components Signed with Authenticode"));
                // A compliant field has an empty Tag rather than a NonCompliant one.
                Assert.Equal(string.Empty, Field(report, zone, "Run Components Signed with Authenticode").GetAttribute("Tag"));
                // 1 reads as Prompt and is tagged NonCompliant, since only 0 passes.
                Assert.Equal("Prompt", Value(report, zone, "Run Components Not Signed with Authenticode"));
                Assert.Equal(NonCompliant, Field(report, zone, "Run Components Not Signed with Authenticode").GetAttribute("Tag"));
                Assert.Equal("Disabled", Value(report, zone, "Run ActiveX Controls and Plugins"));
                // A value outside the named ones is shown as "Custom Value:" followed by the
                // number.
                Assert.Equal("Custom Value:7", Value(report, zone, "Script ActiveX Controls marked Safe for Scripting"));
                // No PromptingLevel value is seeded for this zone, so it gets no Click Once field
                // at all.
                Assert.Null(Field(report, zone, "Click Once"));
                Assert.NotNull(Field(report, "Summary", "Internet Explorer Local Intranet Zone"));

                Assert.Equal("Enabled", Value(report, "System/InternetExplorer/Permissions/Trusted Sites", "Click Once"));
                // Trusted Sites has every setting at 0 and Click Once Enabled, so it adds nothing
                // to the Summary.
                Assert.Null(Field(report, "Summary", "Internet Explorer Trusted Sites Zone"));
                Assert.Equal("Not Found", Value(report, "System/InternetExplorer/Permissions/Internet", "Run ActiveX Controls and Plugins"));
                // Click Once Disabled tags the Internet zone's Click Once field as NonCompliant.
                Assert.Equal(NonCompliant, Field(report, "System/InternetExplorer/Permissions/Internet", "Click Once").GetAttribute("Tag"));
            }
            // Security_HKLM_only 1 switches the zone lookup to LocalMachine, so the zone value is
            // seeded there instead.
            using (new RegistrySeed().Set(Registry.LocalMachine, @"SOFTWARE\Policies\Microsoft\Windows\CurrentVersion\Internet Settings", "Security_HKLM_only", 1)
                .Set(Registry.LocalMachine, ZonesKey + "1", "2001", 0))
            {
                XmlDocument report = Read();
                Assert.Equal("Per Machine", Value(report, "System/InternetExplorer/Permissions", "Configuration"));
                Assert.Equal("Enabled", Value(report, "System/InternetExplorer/Permissions/Local Intranet", "Run Components Signed with Authenticode"));
            }
        }

        [Fact]
        public void TheFirstOfficeApplicationWithAKnownCurVerGivesTheRelease()
        {
            // Word's CurVer ends in 16, which maps to no release; Excel comes later in the lookup
            // and gives 12, Office 2007.
            using (new RegistrySeed().Set(Registry.ClassesRoot, @"Word.Application\CurVer", string.Empty, "Word.Application.16")
                .Set(Registry.ClassesRoot, @"Excel.Application\CurVer", string.Empty, "Excel.Application.12"))
            {
                Assert.Equal("Office 2007", Value(Read(), "System", "Microsoft Office Version"));
            }
            // With no CurVer seeded, the field reads "Not Found".
            Assert.Equal("Not Found", Value(Read(), "System", "Microsoft Office Version"));
        }

        [Fact]
        public void EachFrameworkIsFoundFromItsSetupValues()
        {
            // Version 1.0 is detected from the policy and Active Setup values; its Version
            // "1,0,3705,3" splits into version 1.0.3705 and service pack 3.
            using (new RegistrySeed().Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\.NETFramework\Policy\v1.0", "3705", "3321-3705")
                .Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\Active Setup\Installed Components\{78705f0d-e8db-4b2d-8193-982bdda15ecd}", "Version", "1,0,3705,3")
                .Set(Registry.LocalMachine, SetupKey + "v1.1.4322", "Install", 1).Set(Registry.LocalMachine, SetupKey + "v1.1.4322", "SP", 1)
                .Set(Registry.LocalMachine, SetupKey + "v2.0.50727", "Install", 1).Set(Registry.LocalMachine, SetupKey + "v2.0.50727", "Version", "2.0.50727.4927")
                .Set(Registry.LocalMachine, SetupKey + "v3.5", "Install", 0)
                .Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Install", 1).Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Servicing", 5)
                .Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Release", 378388))
            {
                XmlDocument report = Read();
                // None of the seeded frameworks satisfies the check, so Active Version is tagged
                // and the Summary reads "Unsupported version".
                Assert.Equal(NonCompliant, Field(report, "System/.Net Framework", "Active Version").GetAttribute("Tag"));
                Assert.Equal("1.0.3705", Value(report, "System/.Net Framework/.Net Framework 1.0", "Version"));
                Assert.Equal("3", Value(report, "System/.Net Framework/.Net Framework 1.0", "Service Pack"));
                Assert.Equal("1.1.4322", Value(report, "System/.Net Framework/.Net Framework 1.1", "Version"));
                Assert.Equal("1", Value(report, "System/.Net Framework/.Net Framework 1.1", "Service Pack"));
                Assert.Equal("2.0.50727.4927", Value(report, "System/.Net Framework/.Net Framework 2.0", "Version"));
                Assert.Null(Field(report, "System/.Net Framework/.Net Framework 3.5", "Version"));
                Assert.Equal("4.0", Value(report, "System/.Net Framework/.Net Framework 4.0", "Version"));
                Assert.Equal("5", Value(report, "System/.Net Framework/.Net Framework 4.0", "Service Pack"));
                Assert.Null(Field(report, "System/.Net Framework/.Net Framework 4.5", "Version"));
                Assert.Equal("Unsupported version", Value(report, "Summary", ".Net Framework"));

                // The nested seed replaces only Release inside the outer seed, which brings in the
                // 4.5 row while the other values stay in place.
                using (new RegistrySeed().Set(Registry.LocalMachine, SetupKey + @"v4\Full", "Release", 378389))
                {
                    report = Read();
                    // EnableIEHosting is unset here, so it reads False and is tagged NonCompliant
                    // once 4.5 is present.
                    Assert.Equal("False", Value(report, "System/.Net Framework/.Net Framework 4.5", "Enable IE Hosting"));
                    Assert.Equal(NonCompliant, Field(report, "System/.Net Framework/.Net Framework 4.5", "Enable IE Hosting").GetAttribute("Tag"));
                    // The Summary joins several framework reasons with a comma and no space.
                    Assert.Equal("Unsupported version,Enable IE Hosting registry key not set to 1 with .Net Framework 4.5 installed", Value(report, "Summary", ".Net Framework"));
                }
            }
        }

        /// <summary>
        /// A zone that keeps daylight saving is marked only while it is in effect; on most days one
        /// of these two zones is in standard time.
        /// </summary>
        [Fact]
        public void TheTimeZoneIsMarkedDaylightOnlyWhileDaylightSavingIsInEffect()
        {
            string timeZone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                // Berlin and Sydney keep daylight saving in opposite halves of the year, so over
                // the two zones both outcomes get tested.
                foreach (string zone in new string[] { "Europe/Berlin", "Australia/Sydney" })
                {
                    Environment.SetEnvironmentVariable("TZ", zone);
                    // TimeZoneInfo caches the local zone, so the cache is cleared after each TZ
                    // change for Local to see the new zone.
                    TimeZoneInfo.ClearCachedData();
                    Assert.Equal(TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now), Value(Read(), "System", "System Time Zone").EndsWith(" (Daylight Time)"));
                }
            }
            finally
            {
                // Restoring the saved TZ (which removes the variable when it was null) and
                // clearing the cache keeps later tests on the original zone.
                Environment.SetEnvironmentVariable("TZ", timeZone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// A new reader is built for each call, so each report reflects the registry and
        /// environment as they are at that moment.
        /// </summary>
        private static XmlDocument Read()
        {
            SystemInfoReader reader = new SystemInfoReader();
            reader.Read();
            return reader.ResultsDocument;
        }

        /// <summary>
        /// The field p_name of the row at p_rowPath, a path of row names such as "System/InternetExplorer".
        /// </summary>
        private static XmlElement Field(XmlDocument p_report, string p_rowPath, string p_name)
        {
            // "System/InternetExplorer" becomes Row[@Name='System']/Row[@Name='InternetExplorer'],
            // matched from the root element downward.
            string rows = string.Join("/", p_rowPath.Split('/').Select(delegate (string p_row) { return "Row[@Name='" + p_row + "']"; }));
            // The cast yields null when no field matches, which is what the Assert.Null checks
            // depend on.
            return (XmlElement)p_report.DocumentElement.SelectSingleNode(rows + "/Field[@Name='" + p_name + "']");
        }

        /// <summary>
        /// The field must exist, because a missing one makes GetAttribute throw on null instead of
        /// returning an empty string.
        /// </summary>
        private static string Value(XmlDocument p_report, string p_rowPath, string p_name)
        {
            return Field(p_report, p_rowPath, p_name).GetAttribute("Value");
        }
    }
}
