using System;
using Microsoft.Win32;

namespace Solvovex.Software {
    /// <summary>
    /// Detects the installed versions of the .Net Framework from the registry values that their
    /// setup writes under HKEY_LOCAL_MACHINE.
    /// </summary>
    public static class FrameworkVersionDetection {
        private const string SetupKeyName = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";
        private const string Framework10KeyName = @"SOFTWARE\Microsoft\.NETFramework\Policy\v1.0";
        private const string Framework10SetupKeyName = @"SOFTWARE\Microsoft\Active Setup\Installed Components\{78705f0d-e8db-4b2d-8193-982bdda15ecd}";
        private const string DotNetFrameworkKeyName = @"SOFTWARE\Microsoft\.NETFramework";

        /// <summary>
        /// The lowest Release value that 4.5 writes under v4\Full.
        /// </summary>
        private const int Framework45Release = 378389;

        /// <summary>
        /// Setup key of each version below NDP, by FrameworkVersion; 1.0 has none.
        /// </summary>
        private static readonly string[] SetupKeyNames = { null, "v1.1.4322", "v2.0.50727", "v3.0", "v3.5", @"v4\Full", @"v4\Full" };

        /// <summary>
        /// Version of each FrameworkVersion where its setup key holds no Version string.
        /// </summary>
        private static readonly string[] DefaultVersions = { "1.0.3705", "1.1.4322", "2.0.50727", "3.0", "3.5", "4.0", "4.5" };

        /// <summary>
        /// 1.0 is installed when its policy key has the value 3705, 4.5 when v4\Full has a Release
        /// of 378389 or more, and the others when their setup key's Install is 1; 4.5 updates 4.0
        /// in place, so it stands for 4.0 too.
        /// </summary>
        public static bool IsInstalled(FrameworkVersion p_version) {
            switch (p_version) {
                case FrameworkVersion.Fx10:
                    return GetValue(Framework10KeyName, "3705") != null;
                case FrameworkVersion.Fx40:
                    return GetDWord(GetSetupKeyName(p_version), "Install") == 1 || IsInstalled(FrameworkVersion.Fx45);
                case FrameworkVersion.Fx45:
                    return GetDWord(GetSetupKeyName(p_version), "Release") >= Framework45Release;
                default:
                    return GetDWord(GetSetupKeyName(p_version), "Install") == 1;
            }
        }

        /// <summary>
        /// The setup key's Version string, or the version's own number where there is none.
        /// </summary>
        public static Version GetExactVersion(FrameworkVersion p_version) {
            string version = null;
            if (p_version != FrameworkVersion.Fx10) {
                version = GetValue(GetSetupKeyName(p_version), "Version") as string;
            }
            return new Version(version ?? DefaultVersions[(int)p_version]);
        }

        /// <summary>
        /// 1.0 keeps its service pack as the last number of its Active Setup Version, 4.0 and 4.5
        /// as Servicing, the others as SP.
        /// </summary>
        public static int GetServicePackLevel(FrameworkVersion p_version) {
            switch (p_version) {
                case FrameworkVersion.Fx10:
                    string version = GetValue(Framework10SetupKeyName, "Version") as string;
                    if (version == null) {
                        return 0;
                    }
                    string[] parts = version.Split(',', '.');
                    return int.Parse(parts[parts.Length - 1]);
                case FrameworkVersion.Fx40:
                case FrameworkVersion.Fx45:
                    return GetDWord(GetSetupKeyName(p_version), "Servicing");
                default:
                    return GetDWord(GetSetupKeyName(p_version), "SP");
            }
        }

        /// <summary>
        /// True when the EnableIEHosting DWORD is 1.
        /// </summary>
        public static bool IsEnableIEHostingSet() {
            return GetDWord(DotNetFrameworkKeyName, "EnableIEHosting") == 1;
        }

        private static string GetSetupKeyName(FrameworkVersion p_version) {
            return SetupKeyName + SetupKeyNames[(int)p_version];
        }

        private static object GetValue(string p_keyName, string p_valueName) {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(p_keyName)) {
                return key == null ? null : key.GetValue(p_valueName);
            }
        }

        /// <summary>
        /// A missing value, or one that is no DWORD, reads as 0.
        /// </summary>
        private static int GetDWord(string p_keyName, string p_valueName) {
            object value = GetValue(p_keyName, p_valueName);
            return value is int ? (int)value : 0;
        }
    }
}
