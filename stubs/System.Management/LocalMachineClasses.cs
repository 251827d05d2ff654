// Part of the System.Management stand-in: the Win32 classes that it answers, each read from this
// machine's own state when a query runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace System.Management
{
    /// <summary>
    /// Reads the rows of a Win32 class, each a set of properties named as WMI names them.
    /// </summary>
    internal static class LocalMachineClasses
    {
        public static List<Dictionary<string, object>> Read(string p_className)
        {
            switch (p_className.ToLowerInvariant())
            {
                case "win32_operatingsystem":
                    return ReadOperatingSystem();
                case "win32_computersystem":
                    return ReadComputerSystem();
                case "win32_timezone":
                    return ReadTimeZone();
                case "win32_processor":
                    return ReadProcessors();
                case "win32_logicaldisk":
                    return ReadLogicalDisks();
                default:
                    // Any other class name throws ArgumentException here, unlike WMI, which
                    // reports an invalid class as a ManagementException.
                    throw new ArgumentException("Invalid class: " + p_className);
            }
        }

        private static List<Dictionary<string, object>> ReadOperatingSystem()
        {
            Dictionary<string, string> osRelease = ReadNameValues("/etc/os-release", '=');
            Dictionary<string, string> memory = ReadNameValues("/proc/meminfo", ':');
            Dictionary<string, object> row = NewRow();

            row["Caption"] = osRelease.ContainsKey("PRETTY_NAME") ? osRelease["PRETTY_NAME"].Trim('"') : Environment.OSVersion.VersionString;
            row["Version"] = Environment.OSVersion.Version.ToString(3);
            // Gives an empty string where no service pack is installed, unlike WMI, which leaves
            // CSDVersion null.
            row["CSDVersion"] = Environment.OSVersion.ServicePack;
            row["BuildNumber"] = Environment.OSVersion.Version.Build.ToString(CultureInfo.InvariantCulture);
            row["OSLanguage"] = (uint)CultureInfo.InstalledUICulture.LCID;
            row["CSName"] = Environment.MachineName;
            // /proc/meminfo gives kB, the unit that WMI uses for these two.
            row["TotalVisibleMemorySize"] = ulong.Parse(memory["MemTotal"].Replace("kB", "").Trim(), CultureInfo.InvariantCulture);
            row["FreePhysicalMemory"] = ulong.Parse(memory["MemAvailable"].Replace("kB", "").Trim(), CultureInfo.InvariantCulture);
            row["WindowsDirectory"] = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            return new List<Dictionary<string, object>> { row };
        }

        private static List<Dictionary<string, object>> ReadComputerSystem()
        {
            Dictionary<string, object> row = NewRow();
            // On a 64-bit machine this reads "X64-based PC", where WMI writes "x64-based PC".
            row["SystemType"] = RuntimeInformation.OSArchitecture.ToString() + "-based PC";
            row["Domain"] = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            row["DaylightInEffect"] = TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now);
            return new List<Dictionary<string, object>> { row };
        }

        private static List<Dictionary<string, object>> ReadTimeZone()
        {
            Dictionary<string, object> row = NewRow();
            row["Caption"] = TimeZoneInfo.Local.DisplayName;
            return new List<Dictionary<string, object>> { row };
        }

        /// <summary>
        /// One row for each processor package, as WMI gives, with the number of logical processors
        /// of /proc/cpuinfo that sysfs places in it; where /proc/cpuinfo names no model, as on Arm,
        /// the name is the architecture's.
        /// </summary>
        private static List<Dictionary<string, object>> ReadProcessors()
        {
            Dictionary<string, Dictionary<string, object>> packages = new Dictionary<string, Dictionary<string, object>>();
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row = null;
            foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
            {
                string[] nameValue = line.Split(new char[] { ':' }, 2);
                string name = nameValue[0].Trim();
                if (name == "processor")
                {
                    string packagePath = "/sys/devices/system/cpu/cpu" + nameValue[1].Trim() + "/topology/physical_package_id";
                    string package = File.Exists(packagePath) ? File.ReadAllText(packagePath).Trim() : "0";
                    if (!packages.TryGetValue(package, out row))
                    {
                        row = NewRow();
                        row["Name"] = RuntimeInformation.OSArchitecture.ToString() + " processor";
                        row["NumberOfLogicalProcessors"] = 0u;
                        packages[package] = row;
                        rows.Add(row);
                    }
                    row["NumberOfLogicalProcessors"] = (uint)row["NumberOfLogicalProcessors"] + 1;
                }
                else if (row != null && name == "model name")
                {
                    row["Name"] = nameValue[1].Trim();
                }
            }
            return rows;
        }

        private static List<Dictionary<string, object>> ReadLogicalDisks()
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    Dictionary<string, object> row = NewRow();
                    row["Name"] = drive.Name;
                    row["Size"] = (ulong)drive.TotalSize;
                    row["FreeSpace"] = (ulong)drive.TotalFreeSpace;
                    // DriveType numbers the kinds of drive as WMI does: 3 is a fixed drive.
                    row["DriveType"] = (uint)drive.DriveType;
                    rows.Add(row);
                }
            }
            return rows;
        }

        private static Dictionary<string, object> NewRow()
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the lines "name(separator)value" of a file, such as /etc/os-release or
        /// /proc/meminfo.
        /// </summary>
        private static Dictionary<string, string> ReadNameValues(string p_path, char p_separator)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(p_path))
            {
                foreach (string line in File.ReadAllLines(p_path))
                {
                    string[] nameValue = line.Split(new char[] { p_separator }, 2);
                    if (nameValue.Length == 2)
                    {
                        values[nameValue[0].Trim()] = nameValue[1].Trim();
                    }
                }
            }
            return values;
        }
    }
}
