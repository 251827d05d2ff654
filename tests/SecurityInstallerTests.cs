/*
 * Installs and removes the code-access permission set and its zone groups through
 * CodeAccessInstaller, on the Machine policy level that SecurityManager holds in this process. It
 * also checks the registry values that RegistryInstaller writes, seeded first through RegistrySeed
 * so that their change can be seen. The set is installed before the groups that grant it, and the
 * groups are removed before the set. The last two tests read the caspol batch script that
 * InstallerForm and CaspolGenerator write, and count its lines with Count. Group finds groups only
 * one step below the zone groups under the root code group.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Windows.Forms;
using Evnovio.DealAxis.Client.Processing;
using Evnovio.DealAxis.Client.Processing.Registry;
using Microsoft.Win32;
using Xunit;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// The Security Installer's jobs, joined as InstallerForm joins them, on the Machine policy
    /// level in memory: no test saves it, as Mono cannot (see README).
    /// </summary>
    public class SecurityInstallerTests
    {
        /// <summary>
        /// The set name that the form installs, and the name written into the caspol script.
        /// </summary>
        private const string SetName = "DealAxis_Permissions";
        private const string DotNetKey = @"SOFTWARE\MICROSOFT\.NetFramework";
        /// <summary>
        /// Registry key of the TLS 1.2 client protocol settings under SCHANNEL.
        /// </summary>
        private const string Tls12Key = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client";
        /// <summary>
        /// The client's public key in hex, in the form that
        /// StrongNameMembershipCondition.PublicKey.ToString() gives and that caspol's -hex argument
        /// takes; the LocalIntranet group must carry exactly this key.
        /// </summary>
        private const string ClientKey = "002400000480000094000000060200000024000052534131000400000100010065162B00F784AE8C766BA27963C59F7900C2496A8A1892880AC0C2B6DE1687FFC10F25D313635987B0F4A7E685CF4FDBE0C12909DB69D08263616BB970373C50640E8638433B50320C9C37298B716AEC8D74518D3526152353D5A6DB13EB327F6A91A1E82D4464BF277E30EBFAD4F78CC0A8767406FDAB182B6B5536867105DA";

        /// <summary>
        /// The same lists go to install and to removal, so every site group added here is removed
        /// again.
        /// </summary>
        private static readonly List<string> InternetSites = new List<string> { "a.example.com", "b.example.com" };
        private static readonly List<string> TrustedSites = new List<string> { "c.example.com" };

        [Fact]
        public void InstallAddsTheSetTheZoneGroupsAndTheRegistryValues()
        {
            // Each value is seeded at the opposite of what Install writes, so the asserts below
            // can pass only if Install changed them; the seed deletes them when the test ends.
            using (new RegistrySeed().Set(Registry.LocalMachine, DotNetKey, "EnableIEHosting", 0)
                .Set(Registry.LocalMachine, DotNetKey + @"\v2.0.50727", "SystemDefaultTlsVersions", 0)
                .Set(Registry.LocalMachine, Tls12Key, "DisabledByDefault", 1))
            {
                CodeAccessInstaller installer = Install(SetName, true);
                // The policy level lives in the process, so the finally removes the zone groups
                // even when an assert fails; otherwise later lookups through Group would still
                // find them.
                try
                {
                    RegistryInstaller.Install();

                    NamedPermissionSet set = Machine().GetNamedPermissionSet(SetName);
                    // The flags must be UnmanagedCode alone, not merely include it.
                    Assert.Equal(SecurityPermissionFlag.UnmanagedCode, ((SecurityPermission)set.GetPermission(typeof(SecurityPermission))).Flags);
                    Assert.NotNull(set.GetPermission(typeof(System.Drawing.Printing.PrintingPermission)));
                    // True was passed for full web permissions, so WebPermission is unrestricted
                    // here.
                    Assert.True(((WebPermission)set.GetPermission(typeof(WebPermission))).IsUnrestricted());

                    // The LocalIntranet zone gets one group, named after the set and matched by
                    // strong name rather than by site.
                    CodeGroup strongName = Group("LocalIntranet_Zone", SetName);
                    Assert.Equal(ClientKey, ((StrongNameMembershipCondition)strongName.MembershipCondition).PublicKey.ToString());
                    Assert.Equal(SetName, strongName.PermissionSetName);
                    // Each site gets two groups under its zone: one named after the site, which
                    // grants the set, and one named site_LocalIntranet, which grants the built-in
                    // LocalIntranet set.
                    foreach (string zoneSite in new string[] { "Internet_Zone a.example.com", "Internet_Zone b.example.com", "Trusted_Zone c.example.com" })
                    {
                        string zone = zoneSite.Split(' ')[0];
                        string site = zoneSite.Split(' ')[1];
                        Assert.Equal(site, ((SiteMembershipCondition)Group(zone, site).MembershipCondition).Site);
                        Assert.Equal(SetName, Group(zone, site).PermissionSetName);
                        Assert.Equal(site, ((SiteMembershipCondition)Group(zone, site + "_LocalIntranet").MembershipCondition).Site);
                        Assert.Equal("LocalIntranet", Group(zone, site + "_LocalIntranet").PermissionSetName);
                    }

                    // DWORD values come back as boxed ints, so they compare equal to int literals.
                    Assert.Equal(1, RegistrySeed.Get(Registry.LocalMachine, DotNetKey, "EnableIEHosting"));
                    Assert.Equal(1, RegistrySeed.Get(Registry.LocalMachine, DotNetKey + @"\v2.0.50727", "SystemDefaultTlsVersions"));
                    Assert.Equal(0, RegistrySeed.Get(Registry.LocalMachine, Tls12Key, "DisabledByDefault"));
                }
                finally
                {
                    UninstallZones(installer);
                }
            }
        }

        /// <summary>
        /// Each test installs a set of its own name: once added, Mono cannot remove it (README).
        /// </summary>
        [Fact]
        public void UninstallRemovesTheGroupsAndThenTheSetThatNoGroupUses()
        {
            // Seeded at the values that Install writes, so Uninstall must turn both to 0.
            using (new RegistrySeed().Set(Registry.LocalMachine, DotNetKey, "EnableIEHosting", 1)
                .Set(Registry.LocalMachine, DotNetKey + @"\v2.0.50727", "SystemDefaultTlsVersions", 1))
            {
                CodeAccessInstaller installer = Install("DealAxis_Uninstall", false);
                // With false for full web permissions, the set holds no WebPermission at all.
                Assert.Null(Machine().GetNamedPermissionSet("DealAxis_Uninstall").GetPermission(typeof(WebPermission)));

                // Groups still grant the set, so this removal leaves the set in place.
                installer.UninstallPermissionSet();
                Assert.NotNull(Machine().GetNamedPermissionSet("DealAxis_Uninstall"));

                // With the groups gone, nothing grants the set any longer, so the second removal
                // below can act.
                UninstallZones(installer);
                RegistryInstaller.Uninstall();

                Assert.Null(Group("LocalIntranet_Zone", "DealAxis_Uninstall"));
                foreach (string zoneSite in new string[] { "Internet_Zone a.example.com", "Internet_Zone b.example.com", "Trusted_Zone c.example.com" })
                {
                    Assert.Null(Group(zoneSite.Split(' ')[0], zoneSite.Split(' ')[1]));
                    Assert.Null(Group(zoneSite.Split(' ')[0], zoneSite.Split(' ')[1] + "_LocalIntranet"));
                }
                // Mono's PermissionSet.Equals throws inside RemoveNamedPermissionSet for this set;
                // elsewhere the set is removed.
                Exception failure = Record.Exception(delegate { installer.UninstallPermissionSet(); });
                Assert.True(failure is ArgumentOutOfRangeException || Machine().GetNamedPermissionSet("DealAxis_Uninstall") == null);
                Assert.Equal(0, RegistrySeed.Get(Registry.LocalMachine, DotNetKey, "EnableIEHosting"));
                Assert.Equal(0, RegistrySeed.Get(Registry.LocalMachine, DotNetKey + @"\v2.0.50727", "SystemDefaultTlsVersions"));
            }
        }

        [Fact]
        public void GenerateCaspolScriptWritesTheTickedZonesAndSites()
        {
            // A fresh folder under the temp path, so the script file cannot clash with another
            // run.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The form is built but not shown; its controls are set directly.
            using (InstallerForm form = new InstallerForm(string.Empty, true))
            {
                Modal.Find<CheckBox>(form, "internetZone").Checked = true;
                // Two sites in one box, separated by a semicolon, each become lines of their own
                // in the script.
                Modal.Find<TextBox>(form, "internetSite").Text = "a.example.com; b.example.com";
                Modal.Find<CheckBox>(form, "trustedSitesZone").Checked = true;
                Modal.Find<TextBox>(form, "trustedSitesSite").Text = "c.example.com";
                // SaveCaspolScript is private, so Modal.Call invokes it by reflection with the
                // target path.
                Modal.Call(form, "SaveCaspolScript", Path.Combine(folder, "DealAxis_Caspol.bat"));
            }
            string script = File.ReadAllText(Path.Combine(folder, "DealAxis_Caspol.bat"));
            // The folder is removed before the asserts, so a failing assert leaves no file behind.
            Directory.Delete(folder, true);

            foreach (string zoneSite in new string[] { "Internet_Zone -site a.example.com", "Internet_Zone -site b.example.com", "Trusted_Zone -site c.example.com" })
            {
                // The site is the last word of the entry, after the last space.
                string site = zoneSite.Substring(zoneSite.LastIndexOf(' ') + 1);
                // Each line twice: in the 32-bit block and in the 64-bit one.
                Assert.Equal(2, Count(script, "caspol.exe -m -addgroup " + zoneSite + " DealAxis_Permissions -n " + site + Environment.NewLine));
                Assert.Equal(2, Count(script, "caspol.exe -m -addgroup " + zoneSite + " LocalIntranet -n " + site + "_LocalIntranet" + Environment.NewLine));
                Assert.Equal(2, Count(script, "caspol.exe -m -remgroup " + site + Environment.NewLine));
                Assert.Equal(2, Count(script, "caspol.exe -m -remgroup " + site + "_LocalIntranet" + Environment.NewLine));
            }
            // The Local Intranet box was left unticked, so no line names its zone.
            Assert.Equal(0, Count(script, "LocalIntranet_Zone"));
            Assert.Equal(2, Count(script, "caspol.exe -addpset DealAxis_Permissions.xml DealAxis_Permissions"));
            Assert.Equal(2, Count(script, "caspol.exe -rempset DealAxis_Permissions"));
            // Searching back from the first -rempset for the last site's last group removal shows
            // that, in the first block, the set is removed only after the groups that grant it.
            Assert.True(script.IndexOf("-rempset") > script.LastIndexOf("-remgroup c.example.com_LocalIntranet", script.IndexOf("-rempset")));
            // The 32-bit caspol path is set before the test for the 64-bit framework folder, whose
            // absence jumps to ENDPATH.
            Assert.True(script.IndexOf(@"set CASPOLPATH=%WINDIR%\Microsoft.NET\Framework\v2.0.50727") < script.IndexOf(@"IF NOT EXIST %WINDIR%\Microsoft.NET\Framework64\v2.0.50727\ GOTO :ENDPATH"));
            // The registry edits come after the ENDPATH label, and so after the caspol blocks.
            Assert.True(script.IndexOf(":ENDPATH") < script.IndexOf("/v EnableIEHosting"));
            Assert.Contains(@"reg.exe add HKLM\SOFTWARE\MICROSOFT\.NetFramework\v2.0.50727 /v SystemDefaultTlsVersions", script);
            // The DisabledByDefault data comes from the batch variable REGVALUE, not from a fixed
            // number.
            Assert.Contains(@"TLS 1.2\Client"" /v DisabledByDefault /t REG_DWORD /d %REGVALUE% /f", script);
            // The script ends with PAUSE, so its console window waits for a key before it closes.
            Assert.EndsWith("PAUSE" + Environment.NewLine, script);
        }

        [Fact]
        public void TheLocalIntranetScriptLinesCarryTheClientKey()
        {
            // The generator is driven in order: Initialise, then each zone to add, then Finalise,
            // which returns the script text.
            CaspolGenerator generator = new CaspolGenerator(SetName, "DealAxis_Permissions.xml");
            generator.Initialise();
            generator.AddLocalIntranet();
            string script = generator.Finalise();

            // The strong-name group is matched by key alone: -noname and -noversion leave the
            // assembly name and version out of the condition.
            Assert.Equal(2, Count(script, "caspol.exe -m -addgroup LocalIntranet_Zone -strong -hex " + ClientKey + " -noname -noversion DealAxis_Permissions -n DealAxis_Permissions"));
            Assert.Equal(2, Count(script, "caspol.exe -m -remgroup DealAxis_Permissions"));
        }

        /// <summary>
        /// The calls that InstallerForm.Install makes, but for the save.
        /// </summary>
        private static CodeAccessInstaller Install(string p_setName, bool p_fullWebPermissions)
        {
            // The set is installed first because each group is created with the set that it
            // grants.
            CodeAccessInstaller installer = new CodeAccessInstaller(p_setName, p_fullWebPermissions);
            NamedPermissionSet permissionSet = installer.InstallPermissionSet();
            installer.InstallLocalIntranet(permissionSet);
            installer.InstallInternet(permissionSet, InternetSites);
            installer.InstallTrusted(permissionSet, TrustedSites);
            return installer;
        }

        /// <summary>
        /// The zone calls that InstallerForm.Uninstall makes before it removes the set.
        /// </summary>
        private static void UninstallZones(CodeAccessInstaller p_installer)
        {
            p_installer.UninstallLocalIntranet();
            p_installer.UninstallInternet(InternetSites);
            p_installer.UninstallTrusted(TrustedSites);
        }

        private static PolicyLevel Machine()
        {
            // Walks the process's policy hierarchy for the level labelled Machine; null if there
            // is none, which makes Group throw.
            System.Collections.IEnumerator levels = SecurityManager.PolicyHierarchy();
            while (levels.MoveNext())
            {
                if (((PolicyLevel)levels.Current).Label == "Machine")
                {
                    return (PolicyLevel)levels.Current;
                }
            }
            return null;
        }

        private static CodeGroup Group(string p_zoneGroup, string p_name)
        {
            // Searches only the direct children of the zone groups under the root; null means that
            // no such group exists there.
            foreach (CodeGroup zone in Machine().RootCodeGroup.Children)
            {
                if (zone.Name == p_zoneGroup)
                {
                    foreach (CodeGroup group in zone.Children)
                    {
                        if (group.Name == p_name)
                        {
                            return group;
                        }
                    }
                }
            }
            return null;
        }

        private static int Count(string p_text, string p_part)
        {
            // Removing every occurrence shortens the text by count times the part's length, so
            // "abab" with "ab" gives (4 - 0) / 2 = 2; occurrences are counted without overlap, and
            // an empty part makes Replace throw.
            return (p_text.Length - p_text.Replace(p_part, string.Empty).Length) / p_part.Length;
        }
    }
}
