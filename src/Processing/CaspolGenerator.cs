/*
 * Builds the text of a Windows batch file that runs caspol.exe to add a named permission set and
 * the code groups that grant it, or to remove them when the script's first argument is /U, and
 * then sets three registry values with reg.exe. The caller must call Initialise first, then any of
 * AddLocalIntranet, AddInternet and AddTrusted, and then Finalise once to get the script. Each Add
 * method appends matching install and uninstall lines to four buffers: one install and uninstall
 * pair for the 32-bit framework section and one pair for the 64-bit section. Finalise inlines
 * those buffers into the main script under INSTALL and UNINSTALL labels, and the 64-bit section
 * runs only when the Framework64 folder exists.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Evnovio.DealAxis.Client.Processing
{
    /// <summary>
    /// Generates a Caspol batch script to deploy security settings on a machine
    /// </summary>
    public class CaspolGenerator
    {
        /// <summary>
        /// Only stores the names and allocates empty buffers. Nothing is written until Initialise
        /// is called, so skipping it leaves Finalise output without the opening header and without
        /// the 32-bit -addpset line.
        /// </summary>
        public CaspolGenerator(string p_permissionSetName, string p_permissionsFileName)
        {
            m_permissionSetName = p_permissionSetName;
            m_permissionsFileName = p_permissionsFileName;

            m_mainScript = new StringBuilder();
            m_installScript = new StringBuilder();
            m_uninstallScript = new StringBuilder();
            m_installScript64bit = new StringBuilder();
            m_uninstallScript64bit = new StringBuilder();

        }

        /// <summary>
        /// Must run before any Add method so that the -addpset line is the first install line in
        /// both sections, ahead of the -addgroup lines that name the permission set. WriteStart
        /// also writes the 32-bit header and the /U jump into m_mainScript.
        /// </summary>
        public void Initialise()
        {
            this.WriteStart();
            this.AddPermissionSet64bit();
        }

        /// <summary>
        /// Initialise already calls this. Each further call adds another -addpset line to the
        /// 64-bit install section.
        /// </summary>
        public void AddPermissionSet64bit()
        {
            m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -addpset " + m_permissionsFileName + " " + m_permissionSetName);
        }

        /// <summary>
        /// Adds one Machine-level group under LocalIntranet_Zone whose membership is the
        /// strong-name public key m_strongNameKey. Because of -noname and -noversion, it matches
        /// any assembly signed with that key, whatever its name or version. The group is named
        /// after the permission set with -n, which is why the uninstall line removes it by that
        /// same name.
        /// </summary>
        public void AddLocalIntranet()
        {
            m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup LocalIntranet_Zone -strong -hex " + m_strongNameKey + " -noname -noversion " + m_permissionSetName + " -n " + m_permissionSetName);
            m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + m_permissionSetName);

            // The same pair of lines goes to the 64-bit buffers so that both framework sections
            // create identical groups.
            m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup LocalIntranet_Zone -strong -hex " + m_strongNameKey + " -noname -noversion " + m_permissionSetName + " -n " + m_permissionSetName);
            m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + m_permissionSetName);
        }

        /// <summary>
        /// For each site, adds two groups under Internet_Zone matched by -site. One grants the
        /// custom permission set and is named after the site; the other grants the built-in
        /// LocalIntranet set and is named site + "_LocalIntranet". With site "portal" the names are
        /// "portal" and "portal_LocalIntranet", and the uninstall lines remove exactly those names.
        /// Site strings go into the command line as given, and an empty list appends nothing.
        /// </summary>
        public void AddInternet(List<string> p_sites)
        {
            foreach (string site in p_sites)
            {
                m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Internet_Zone -site " + site + " " + m_permissionSetName + " -n " + site);
                m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Internet_Zone -site " + site + " LocalIntranet -n " + site + "_LocalIntranet");
                m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site);
                m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site + "_LocalIntranet");

                m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Internet_Zone -site " + site + " " + m_permissionSetName + " -n " + site);
                m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Internet_Zone -site " + site + " LocalIntranet -n " + site + "_LocalIntranet");
                m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site);
                m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site + "_LocalIntranet");
            }
        }

        /// <summary>
        /// Adds the same two groups per site as AddInternet, but under Trusted_Zone. The group
        /// names do not include the zone, so the uninstall lines for a given site are identical in
        /// both methods.
        /// </summary>
        public void AddTrusted(List<string> p_sites)
        {
            foreach (string site in p_sites)
            {
                m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Trusted_Zone -site " + site + " " + m_permissionSetName + " -n " + site);
                m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Trusted_Zone -site " + site + " LocalIntranet -n " + site + "_LocalIntranet");
                m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site);
                m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site + "_LocalIntranet");

                m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Trusted_Zone -site " + site + " " + m_permissionSetName + " -n " + site);
                m_installScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -addgroup Trusted_Zone -site " + site + " LocalIntranet -n " + site + "_LocalIntranet");
                m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site);
                m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -m -remgroup " + site + "_LocalIntranet");
            }
        }

        /// <summary>
        /// Must be called once, after all Add calls. It appends the 32-bit INSTALL/UNINSTALL/FINISH
        /// block, then the 64-bit block, then the registry commands and a final PAUSE, and returns
        /// the whole text. A second call would append all of it again, because the buffers are
        /// never cleared.
        /// </summary>
        public string Finalise()
        {
            this.WriteFinish();

            // The 64-bit block reuses the labels INSTALL, UNINSTALL and FINISH. Because cmd's goto
            // searches forward from the current line before wrapping to the top, each goto in this
            // block reaches the label that follows it rather than the 32-bit one.
            this.WriteStart64bit();
            this.WriteFinish64bit();

            // The registry commands come after the :ENDPATH label. They therefore run in both
            // install and uninstall modes, whether or not the 64-bit framework is present.
            WriteRegistryEntries();

            // PAUSE makes every run wait for a key press before the script ends.
            m_mainScript.AppendLine("PAUSE");
            return m_mainScript.ToString();
        }

        /// <summary>
        /// Writes reg.exe commands that set EnableIEHosting to 1 on install, or to 0 when the first
        /// argument is exactly /U. The System32 reg.exe always runs; the sysWOW64 copy runs only
        /// when that folder exists. REGVALUE is cleared afterwards so that the next block starts
        /// from its own set command.
        /// </summary>
        private void AddEnableIEHostingRegistryCommand()
        {
            m_mainScript.AppendLine();
            m_mainScript.AppendLine(Comment("Set value for registry entry to enable (1) or disable (0) IE hosting"));
            m_mainScript.AppendLine(@"set REGVALUE=1");
            m_mainScript.AppendLine(@"if ""%1"" == ""/U"" set REGVALUE=0");

            m_mainScript.AppendLine(Comment("Set EnableIEHosting registry entry via system32 version of reg.exe"));
            m_mainScript.AppendLine(@"%WINDIR%\System32\reg.exe add HKLM\SOFTWARE\MICROSOFT\.NetFramework /v EnableIEHosting /t REG_DWORD /d %REGVALUE% /f");
            // goto searches forward first, so this jump lands on the :ENDREGISTRY written three
            // lines below, even though later blocks write the same label again.
            m_mainScript.AppendLine(@"IF NOT EXIST %WINDIR%\sysWOW64 GOTO :ENDREGISTRY");
            m_mainScript.AppendLine(Comment("If processor is 64-bit, also need to set 32-bit registry entry via sysWOW64 version of reg.exe"));
            m_mainScript.AppendLine(@"%WINDIR%\sysWOW64\reg.exe add HKLM\SOFTWARE\MICROSOFT\.NetFramework /v EnableIEHosting /t REG_DWORD /d %REGVALUE% /f");
            m_mainScript.AppendLine(@":ENDREGISTRY");
            m_mainScript.AppendLine(@"set REGVALUE=");
            m_mainScript.AppendLine();
        }

        /// <summary>
        /// Follows the same pattern as the IE hosting block, for SystemDefaultTlsVersions under the
        /// v2.0.50727 framework key. The value is 1 on install and 0 with /U, and it is written
        /// through both reg.exe copies when sysWOW64 exists.
        /// </summary>
        private void AddSystemDefaultTlsVersionsRegistryCommand()
        {
            m_mainScript.AppendLine();
            m_mainScript.AppendLine(Comment("Set value for registry entry to set default Tls version"));
            // Set value to 0 if uninstalling, and 1 if installing
            m_mainScript.AppendLine(@"set REGVALUE=1");
            m_mainScript.AppendLine(@"if ""%1"" == ""/U"" set REGVALUE=0");

            m_mainScript.AppendLine(Comment("Set SystemDefaultTlsVersions registry entry via system32 version of reg.exe"));
            m_mainScript.AppendLine(@"%WINDIR%\System32\reg.exe add HKLM\SOFTWARE\MICROSOFT\.NetFramework\v2.0.50727 /v SystemDefaultTlsVersions /t REG_DWORD /d %REGVALUE% /f");
            m_mainScript.AppendLine(@"IF NOT EXIST %WINDIR%\sysWOW64 GOTO :ENDREGISTRY");
            m_mainScript.AppendLine(Comment("If processor is 64-bit, also need to set 32-bit registry entry via sysWOW64 version of reg.exe"));
            m_mainScript.AppendLine(@"%WINDIR%\sysWOW64\reg.exe add HKLM\SOFTWARE\MICROSOFT\.NetFramework\v2.0.50727 /v SystemDefaultTlsVersions /t REG_DWORD /d %REGVALUE% /f");
            m_mainScript.AppendLine(@":ENDREGISTRY");
            m_mainScript.AppendLine(@"set REGVALUE=");
            m_mainScript.AppendLine();
        }

        /// <summary>
        /// Unlike the two blocks before it, this one ignores /U and always writes DisabledByDefault
        /// = 0 for the TLS 1.2 client key, through the System32 reg.exe only. No goto targets its
        /// :ENDREGISTRY label, so execution simply passes through it.
        /// </summary>
        private void AddDisabledByDefaultRegistryCommand()
        {
            m_mainScript.AppendLine();
            m_mainScript.AppendLine(Comment("Set value for registry entry to not disable Tls 1.2"));
            m_mainScript.AppendLine(@"set REGVALUE=0");

            m_mainScript.AppendLine(Comment("Set DisabledByDefault registry entry via system32 version of reg.exe"));
            m_mainScript.AppendLine(@"%WINDIR%\System32\reg.exe add ""HKLM\SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2\Client"" /v DisabledByDefault /t REG_DWORD /d %REGVALUE% /f");
            m_mainScript.AppendLine(@":ENDREGISTRY");
            m_mainScript.AppendLine(@"set REGVALUE=");
            m_mainScript.AppendLine();
        }

        private void WriteRegistryEntries()
        {
            AddEnableIEHostingRegistryCommand();

            AddSystemDefaultTlsVersionsRegistryCommand();
            AddDisabledByDefaultRegistryCommand();
        }

        /// <summary>
        /// Opens the script. CASPOLPATH points at the 32-bit v2.0.50727 framework, caspol prompting
        /// is turned off so the later commands run unattended, and a /U argument jumps to the first
        /// UNINSTALL label. The -addpset line goes into the install buffer, not the main script, so
        /// it lands at the top of the INSTALL section when WriteFinish inlines the buffer.
        /// </summary>
        private void WriteStart()
        {
            m_mainScript.AppendLine("@echo off");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Set script variables"));
            m_mainScript.AppendLine(@"set CASPOLPATH=%WINDIR%\Microsoft.NET\Framework\v2.0.50727");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Turn off user prompts"));
            m_mainScript.AppendLine(@"%CASPOLPATH%\caspol.exe -polchgprompt off");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Uninstall if required"));
            m_mainScript.AppendLine(@"if ""%1"" == ""/U"" goto UNINSTALL");
            m_mainScript.AppendLine();

            m_installScript.AppendLine("%CASPOLPATH%\\caspol.exe -addpset " + m_permissionsFileName + " " + m_permissionSetName);
        }

        /// <summary>
        /// Opens the 64-bit block, which is appended after the 32-bit :FINISH. If the Framework64
        /// v2.0.50727 folder is missing, the whole block is skipped by jumping to :ENDPATH.
        /// Otherwise CASPOLPATH, which the 32-bit FINISH step cleared, is set to the 64-bit
        /// framework, and the same prompt and /U handling is repeated.
        /// </summary>
        private void WriteStart64bit()
        {
            m_mainScript.AppendLine("@echo off");
            m_mainScript.AppendLine();
            m_mainScript.AppendLine(@"IF NOT EXIST %WINDIR%\Microsoft.NET\Framework64\v2.0.50727\ GOTO :ENDPATH ");
            m_mainScript.AppendLine(":FRAMEWORK64 ");
            m_mainScript.AppendLine(Comment("Set script variables"));
            m_mainScript.AppendLine(@"set CASPOLPATH=%WINDIR%\Microsoft.NET\Framework64\v2.0.50727");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Turn off user prompts"));
            m_mainScript.AppendLine(@"%CASPOLPATH%\caspol.exe -polchgprompt off");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Uninstall if required"));
            m_mainScript.AppendLine(@"if ""%1"" == ""/U"" goto UNINSTALL");
            m_mainScript.AppendLine();
        }

        /// <summary>
        /// Inlines the 32-bit install and uninstall buffers under their labels. The install part
        /// ends with goto FINISH to skip the uninstall lines, while the uninstall part falls
        /// through into FINISH, which turns caspol prompts back on and clears CASPOLPATH.
        /// </summary>
        private void WriteFinish()
        {
            // The -rempset line is appended last, after every -remgroup line added by the Add
            // methods, so the groups that name the set are removed before the set itself.
            m_uninstallScript.AppendLine("%CASPOLPATH%\\caspol.exe -rempset " + m_permissionSetName);

            m_mainScript.AppendLine(Comment("Install security settings"));
            m_mainScript.AppendLine(":INSTALL");
            m_mainScript.AppendLine(m_installScript.ToString());
            m_mainScript.AppendLine(Comment("Move to the end of the script after installing"));
            m_mainScript.AppendLine(@"goto FINISH");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Uninstall security settings"));
            m_mainScript.AppendLine(":UNINSTALL");
            m_mainScript.AppendLine(m_uninstallScript.ToString());

            m_mainScript.AppendLine(Comment("Complete the script"));
            m_mainScript.AppendLine(":FINISH");
            m_mainScript.AppendLine(@"%CASPOLPATH%\caspol.exe -polchgprompt on");
            m_mainScript.AppendLine(@"set CASPOLPATH=");
        }

        /// <summary>
        /// Uses the same layout as WriteFinish with the 64-bit buffers. It then closes the block
        /// with the :ENDPATH label that WriteStart64bit jumps to when there is no 64-bit framework.
        /// </summary>
        private void WriteFinish64bit()
        {
            m_uninstallScript64bit.AppendLine("%CASPOLPATH%\\caspol.exe -rempset " + m_permissionSetName);

            m_mainScript.AppendLine(Comment("Install security settings"));
            m_mainScript.AppendLine(":INSTALL");
            m_mainScript.AppendLine(m_installScript64bit.ToString());
            m_mainScript.AppendLine(Comment("Move to the end of the script after installing"));
            m_mainScript.AppendLine(@"goto FINISH");
            m_mainScript.AppendLine();

            m_mainScript.AppendLine(Comment("Uninstall security settings"));
            m_mainScript.AppendLine(":UNINSTALL");
            m_mainScript.AppendLine(m_uninstallScript64bit.ToString());

            m_mainScript.AppendLine(Comment("Complete the script"));
            m_mainScript.AppendLine(":FINISH");
            m_mainScript.AppendLine(@"%CASPOLPATH%\caspol.exe -polchgprompt on");
            m_mainScript.AppendLine(@"set CASPOLPATH=");

            m_mainScript.AppendLine(@":ENDPATH");
        }

        /// <summary>
        /// Formats a batch comment as three REM lines, with the text framed above and below by as
        /// many asterisks as it has characters. For "Uninstall if required" (21 characters), each
        /// frame line is REM followed by 21 asterisks. No newline follows the last line; the
        /// caller's AppendLine adds it.
        /// </summary>
        private string Comment(string p_text)
        {
            string comment = "REM " + new string('*', p_text.Length);
            string text = "REM " + p_text;
            return comment + Environment.NewLine +
                   text + Environment.NewLine +
                   comment;
        }

        private string m_permissionSetName;
        private string m_permissionsFileName;

        /// <summary>
        /// Holds the finished script text; only the Write methods, the registry methods and
        /// Finalise append to it directly.
        /// </summary>
        private StringBuilder m_mainScript;
        /// <summary>
        /// Holds install and uninstall lines for the 32-bit section until WriteFinish inlines them.
        /// </summary>
        private StringBuilder m_installScript;
        private StringBuilder m_uninstallScript;

        /// <summary>
        /// Public key passed to caspol -strong -hex, and read by CodeGroupInstaller. A group built
        /// from it matches only assemblies signed with the corresponding key.
        /// </summary>
        internal const string m_strongNameKey = "002400000480000094000000060200000024000052534131000400000100010065162B00F784AE8C766BA27963C59F7900C2496A8A1892880AC0C2B6DE1687FFC10F25D313635987B0F4A7E685CF4FDBE0C12909DB69D08263616BB970373C50640E8638433B50320C9C37298B716AEC8D74518D3526152353D5A6DB13EB327F6A91A1E82D4464BF277E30EBFAD4F78CC0A8767406FDAB182B6B5536867105DA";

        /// <summary>
        /// These are the 64-bit counterparts of the 32-bit buffers. They are kept separate because
        /// they are inlined after the 32-bit FINISH, where CASPOLPATH points at a different
        /// framework.
        /// </summary>
        private StringBuilder m_installScript64bit;
        private StringBuilder m_uninstallScript64bit;
    }
}
