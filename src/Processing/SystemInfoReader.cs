/*
 * Builds a "SYSTEMINFO" XML report on the local machine and checks it against the product's
 * requirements. Read gathers operating system, hardware, Internet Explorer and .NET runtime
 * details under one "System" row, and each failed check adds an entry to a status collection
 * shared by all the readers. WriteSummary then puts a "Summary" row ahead of "System", listing
 * those statuses or a single compatible message when none were added. ResultsDocument is complete
 * only after Read has run, and each further call to Read adds another pair of rows.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Permissions;
using System.Xml;
using System.Security.Policy;
using System.Collections.Specialized;
using System.Drawing.Printing;
using System.Security;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Management;
using Evnovio.DealAxis.Client.Processing;
using System.Deployment.Application;
using Solvovex.Software;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Reads details on the current system.
	/// </summary>
	public class SystemInfoReader
	{
		/// <summary>
		/// The one document the report accumulates in; ResultsDocument hands it out directly.
		/// </summary>
		private XmlInfoWriter m_writer = null;

		/// <summary>
		/// Initialises a new instance of the SystemInfoReader.
		/// </summary>
		public SystemInfoReader() 
		{
			this.m_writer = new XmlInfoWriter("SYSTEMINFO");
		}

		/// <summary>
		/// Reads the system info.
		/// </summary>
		public void Read()
		{
			// Settings must be read first because the statuses they collect decide what the
			// summary says.
			NameValueCollection statuses = ReadSettings();

			WriteSummary(statuses);
		}

		/// <summary>
		/// Gets the document containing the report.
		/// </summary>
		public XmlDocument ResultsDocument
		{
			get { return this.m_writer.ResultsDocument; }
		}

		private void WriteSummary(NameValueCollection p_statuses)
		{
			// CreateFirstNode inserts before the existing "System" row, so the summary appears
			// first although it is written last.
			XmlNode summaryNode = this.m_writer.CreateFirstNode("Summary");

			//if no statuses then compliant
			if (p_statuses.Count == 0)
			{
				this.m_writer.CreateFieldNode(summaryNode, "Overall Status", "The local PC is DealAxis compatible");
			}				
			else
			{
				foreach (string key in p_statuses.Keys)
				{
					// Keys yields each distinct key once, and the indexer joins every value added
					// under it with commas; if both framework checks fail, one ".Net Framework"
					// field carries both messages.
					this.m_writer.CreateFieldNode(summaryNode, key, p_statuses[key], Tags.NonCompliant);
				}
			}
		}

		private NameValueCollection ReadSettings()
		{
			NameValueCollection statuses = new NameValueCollection();
			XmlNode systemNode = this.m_writer.CreateRowNode(null, "System");

			// All three readers append to the same p_statuses, and their order fixes the order of
			// summary entries and of the rows under "System".
			ReadSystemSettings(systemNode, statuses);
			ReadInternetExplorerSettings(systemNode, statuses);
			ReadFrameworkSettings(systemNode, statuses);

			return statuses;
		}

		#region System

		private void ReadSystemSettings(XmlNode p_systemNode, NameValueCollection p_statuses)
		{
			// The WMI helper is disposed only after every field and disk row that reads it has
			// been written.
			using (WMISystemInfo wmiSystem = new WMISystemInfo())
			{
				string tag = null;

				// The operating system result is decided once and tags only the five operating
				// system and process fields, not the machine or user fields below them.
				if (!IsDealAxisCompliantOperatingSystem)
				{
					tag = Tags.NonCompliant;
					p_statuses.Add("Operating System", "Unsupported version");
				}

				this.m_writer.CreateFieldNode(p_systemNode, "Operating System Name", wmiSystem.OperatingSystemName, tag);
				this.m_writer.CreateFieldNode(p_systemNode, "Operating System Version", wmiSystem.OperatingSystemVersion, tag);
				this.m_writer.CreateFieldNode(p_systemNode, "Operating System Type", wmiSystem.OperatingSystemType, tag);
				this.m_writer.CreateFieldNode(p_systemNode, "Operating System Language", wmiSystem.OperatingSystemLanguage, tag);
				this.m_writer.CreateFieldNode(p_systemNode, "Process Size", wmiSystem.ProcessWordSize, tag);
				this.m_writer.CreateFieldNode(p_systemNode, "Computer Name", wmiSystem.ComputerName);
				this.m_writer.CreateFieldNode(p_systemNode, "Domain Name", wmiSystem.DomainName);
				this.m_writer.CreateFieldNode(p_systemNode, "User Name", Environment.UserName);
				this.m_writer.CreateFieldNode(p_systemNode, "User Locale", CultureInfo.CurrentCulture.DisplayName);
				this.m_writer.CreateFieldNode(p_systemNode, "System Time Zone", wmiSystem.TimeZone);
				this.m_writer.CreateFieldNode(p_systemNode, "Number of Logical Processors", wmiSystem.NumberOfLogicalProcessors);
				this.m_writer.CreateFieldNode(p_systemNode, "CPU Type", wmiSystem.ProcessorDescription);
				this.m_writer.CreateFieldNode(p_systemNode, "Total Physical Memory (MB)", wmiSystem.TotalPhysicalMemoryMB);
				this.m_writer.CreateFieldNode(p_systemNode, "Available Physical Memory (MB)", wmiSystem.AvailablePhysicalMemoryMB);
				this.m_writer.CreateFieldNode(p_systemNode, "Windows Folder", wmiSystem.WindowsFolder);
				this.m_writer.CreateFieldNode(p_systemNode, "Microsoft Office Version", OfficeVersionReader.GetVersionAsString());

				XmlNode diskSpaceNode = this.m_writer.CreateRowNode(p_systemNode, "Disk Space");
				// One row per disk, named after the disk, holding its size and free space in
				// megabytes.
				foreach (WMISystemInfo.DiskInfo diskInfo in wmiSystem.DisksInfo)
				{
					XmlNode diskNode = this.m_writer.CreateRowNode(diskSpaceNode, diskInfo.Name);
					this.m_writer.CreateFieldNode(diskNode, "Size (MB)", diskInfo.SizeMB);
					this.m_writer.CreateFieldNode(diskNode, "Free Space (MB)", diskInfo.FreeSpaceMB);
				}
			}
		}

		private bool IsDealAxisCompliantOperatingSystem
		{
			get
			{
				// Checks run in order and the first match wins: Windows 2003 and Vista need at
				// least service pack 1, while 2008, 7 and 8.1 pass at any service pack level;
				// every other system falls through to false.
				OperatingSystemInfo info = new OperatingSystemInfo();

				//compliant operating systems
				if (info.IsWindows2003 && info.ServicePack >= 1)
				{
					return true;
				}
				else if (info.IsWindowsVista && info.ServicePack >= 1)
				{
					return true;
				}
				else if (info.IsWindows2008)
				{
					return true;
				}
				else if (info.IsWindows7)
				{
					return true;
				}
				else if (info.IsWindows81)
				{
					return true;
				}

				return false;
			}
		}

		#endregion

		#region IE

		private void ReadInternetExplorerSettings(XmlNode systemNode, NameValueCollection statuses)
		{
			XmlNode ieNode = this.m_writer.CreateRowNode(systemNode, "InternetExplorer");

			//get IE version
			string ieVersion;
			bool processed = false;

			// The short-circuiting "or" tries "Version" only when "svcVersion" is missing or not a
			// string value; if both fail, processed stays false.
			if (RegistryAccessor.GetValue<string>(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "svcVersion", RegistryValueKind.String, out ieVersion) ||
			   RegistryAccessor.GetValue<string>(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Internet Explorer", "Version", RegistryValueKind.String, out ieVersion))
			{
				try
				{
					// The Version constructor rejects malformed text with the three exceptions
					// caught below, leaving processed false; "11.0.9600.16428" gives Major 11 and
					// passes, while "7.0.6000" gives 7 and is reported as unsupported.
					Version version = new Version(ieVersion);
					processed = true;
					// Accepts majors 8 through 11 inclusive.
					if (version.Major < 8 || version.Major > 11)
					{
						ieVersion = "NonCompliant";
						statuses.Add("Internet Explorer", "Unsupported version");
					}
				}
				catch (ArgumentException)
				{
					processed = false;
				}
				catch (OverflowException)
				{
					processed = false;
				}
				catch (FormatException)
				{
					processed = false;
				}
			}

			if (!processed)
			{
				ieVersion = "NonCompliant";
				statuses.Add("Internet Explorer", "Unknown version");
			}

			// The version field carries no tag; non-compliance shows through the replaced value
			// and the summary status.
			this.m_writer.CreateFieldNode(ieNode, "Version", ieVersion, null);

			XmlNode permissionsNode = this.m_writer.CreateRowNode(ieNode, "Permissions");

			// Reflects the same Security_HKLM_only test that GetIEPermission uses to choose which
			// hive it reads.
			this.m_writer.CreateFieldNode(permissionsNode, "Configuration", UsingMachineLevelSettings() ? "Per Machine" : "Per User");

			// Zone ids are the subkey names under Internet Settings\Zones that GetIEPermission
			// appends to its key path.
			ReadInternetExplorerZoneSettings(permissionsNode, "1", "Local Intranet", statuses);
			ReadInternetExplorerZoneSettings(permissionsNode, "2", "Trusted Sites", statuses);
			ReadInternetExplorerZoneSettings(permissionsNode, "3", "Internet", statuses);
		}
		#endregion

		#region Framework

		private void ReadFrameworkSettings(XmlNode p_systemNode, NameValueCollection p_statuses)
		{
			XmlNode frameworkNode = this.m_writer.CreateRowNode(p_systemNode, ".Net Framework");

			string tag = null;

			// Runtime compliance is a substring test on the version text, so "2.0.50727.8806"
			// passes and any 4.x runtime is flagged.
			if (!Environment.Version.ToString().Contains("2.0.50727"))
			{
				tag = Tags.NonCompliant;
				p_statuses.Add(".Net Framework", "Unsupported version");
			}

			this.m_writer.CreateFieldNode(frameworkNode, "Active Version", Environment.Version.ToString(), tag);

			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx10))
			{
				XmlNode framework10Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 1.0");

				this.m_writer.CreateFieldNode(framework10Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx10).ToString());
				this.m_writer.CreateFieldNode(framework10Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx10).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx11))
			{
				XmlNode framework11Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 1.1");

				this.m_writer.CreateFieldNode(framework11Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx11).ToString());
				this.m_writer.CreateFieldNode(framework11Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx11).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx20))
			{
				XmlNode framework20Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 2.0");
				// The 2.0 row is tagged by the runtime actually running, not by the installed 2.0
				// version it displays.
				string framework20tag = Environment.Version.ToString().Contains("2.0.50727") ? null : Tags.NonCompliant;

				this.m_writer.CreateFieldNode(framework20Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx20).ToString(), framework20tag);
				this.m_writer.CreateFieldNode(framework20Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx20).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx30))
			{
				XmlNode framework30Node = this.m_writer.CreateRowNode(frameworkNode, ".Net 3.0");

				this.m_writer.CreateFieldNode(framework30Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx30).ToString());
				this.m_writer.CreateFieldNode(framework30Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx30).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx35))
			{
				XmlNode framework35Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 3.5");

				this.m_writer.CreateFieldNode(framework35Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx35).ToString());
				this.m_writer.CreateFieldNode(framework35Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx35).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx40))
			{
				XmlNode framework40Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 4.0");

				this.m_writer.CreateFieldNode(framework40Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx40).ToString());
				this.m_writer.CreateFieldNode(framework40Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx40).ToString());
			}
			if (FrameworkVersionDetection.IsInstalled(FrameworkVersion.Fx45))
			{
				XmlNode framework45Node = this.m_writer.CreateRowNode(frameworkNode, ".Net Framework 4.5");

				this.m_writer.CreateFieldNode(framework45Node, "Version", FrameworkVersionDetection.GetExactVersion(FrameworkVersion.Fx45).ToString());
				this.m_writer.CreateFieldNode(framework45Node, "Service Pack", FrameworkVersionDetection.GetServicePackLevel(FrameworkVersion.Fx45).ToString());

				// The IE hosting check happens only when 4.5 is installed; without 4.5 it adds no
				// field and no status.
				string ieHostingTag = null;
				if (!FrameworkVersionDetection.IsEnableIEHostingSet())
				{
					// If the runtime check already failed, a second ".Net Framework" status is
					// added.
					ieHostingTag = Tags.NonCompliant;
					p_statuses.Add(".Net Framework", "Enable IE Hosting registry key not set to 1 with .Net Framework 4.5 installed");
				}
				// The displayed value comes from a second call to IsEnableIEHostingSet rather than
				// the result tested above.
				this.m_writer.CreateFieldNode(framework45Node, @"Enable IE Hosting", FrameworkVersionDetection.IsEnableIEHostingSet().ToString(), ieHostingTag);
			}
		}

		#endregion

		#region IE Zones

		private void ReadInternetExplorerZoneSettings(XmlNode p_parentNode, string p_zoneId, string p_zoneName, NameValueCollection p_statuses)
		{
			XmlNode node = this.m_writer.CreateRowNode(p_parentNode, p_zoneName);

			// Maps zone registry value names to display labels; Keys enumerates them in the order
			// added, which sets the field order.
			NameValueCollection permissions = new NameValueCollection();
			permissions.Add("2001", "Run Components Signed with Authenticode");
			permissions.Add("2004", "Run Components Not Signed with Authenticode");
			permissions.Add("1200", "Run ActiveX Controls and Plugins");
			permissions.Add("1405", "Script ActiveX Controls marked Safe for Scripting");

			bool compliant = true;

			foreach (string key in permissions.Keys)
			{
				bool permissionCompliant;
				string permissionString;

				// Every action is still written, but any single non-compliant one marks the whole
				// zone non-compliant.
				GetIEPermission(p_zoneId, key, out permissionCompliant, out permissionString);

				string tag = permissionCompliant ? null : Tags.NonCompliant;

				this.m_writer.CreateFieldNode(node, permissions[key], permissionString, tag);

				if (!permissionCompliant)
				{
					compliant = false;
				}
			}

			//zone names have no spaces, but UI uses spaces so strip them off
			string trimmedZoneName = p_zoneName.Replace(" ", "");

			// PromptingLevel values are named after the zone without spaces, so "Trusted Sites" is
			// looked up as "TrustedSites".
			string trustManagerKey = @"SOFTWARE\Microsoft\.NETFramework\Security\TrustManager\PromptingLevel";
			string promptValue = string.Empty;

			// When the value is missing or not a string, no Click Once field is written and the
			// zone's compliance is unaffected.
			if (RegistryAccessor.GetValue<string>(RegistryHive.LocalMachine, trustManagerKey, trimmedZoneName, RegistryValueKind.String, out promptValue))
			{
				// Only the exact text "Disabled" fails; any other prompting level is accepted.
				bool clickOnceCompliant = (promptValue != "Disabled");

				this.m_writer.CreateFieldNode(node, "Click Once", promptValue, clickOnceCompliant ? null : Tags.NonCompliant);

				if (!clickOnceCompliant)
				{
					compliant = false;
				}
			}

			if (!compliant)
			{
				// Adds one status per failing zone, for example "Internet Explorer Trusted Sites
				// Zone".
				p_statuses.Add(string.Format("Internet Explorer {0} Zone", p_zoneName), "Permissions may not be DealAxis compatible");
			}
		}

		#endregion

		#region Helper Methods

		private bool UsingMachineLevelSettings()
		{
			int value = 0;
			// True only when the value exists as a DWORD equal to 1; a missing value or any other
			// number means per-user settings.
			return RegistryAccessor.GetValue<int>(RegistryHive.LocalMachine, @"SOFTWARE\Policies\Microsoft\Windows\CurrentVersion\Internet Settings", "Security_HKLM_only", RegistryValueKind.DWord, out value) && value == 1;
		}

		private void GetIEPermission(string p_zoneId, string p_valueName, out bool p_compliant, out string p_permissionString)
		{
			//Security_HKLM_only may be set to enable machine level settings requiring all users to use the same permission			
			RegistryHive hive = this.UsingMachineLevelSettings() ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;

			// For zone "2" and value "1200" this reads value 1200 under Zones\2 in the chosen
			// hive.
			string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Zones\" + p_zoneId;
			int value = 0;

			if (RegistryAccessor.GetValue<int>(hive, key, p_valueName, RegistryValueKind.DWord, out value))
			{
				// Only 0 counts as compliant; 1 and 3 get names, and any other number, such as 2,
				// is shown as "Custom Value:2".
				switch(value)
				{
					case 0:
						p_compliant = true;
						p_permissionString = "Enabled";
						break;
					case 1:
						p_compliant = false;
						p_permissionString = "Prompt";
						break;
					case 3:
						p_compliant = false;
						p_permissionString = "Disabled";
						break;
					default:
						p_compliant = false;
						p_permissionString = "Custom Value:" + value.ToString();
						break;
				}
			}
			else
			{
				// A missing key, a missing value or a value that is not a DWORD is reported as
				// "Not Found" and counted as non-compliant.
				p_compliant = false;
				p_permissionString = "Not Found";
			}
		}

		#endregion
	}
}
