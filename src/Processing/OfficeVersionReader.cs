/*
 * Detects which Office release is installed by reading the CurVer value under an application's
 * ProgID in HKEY_CLASSES_ROOT and mapping the number after its last dot to a release. For example,
 * "Excel.Application.11" yields "11", which maps to v2003 and then to "Office 2003". Applications
 * are tried in the fixed order Word, Excel, Outlook, Access, PowerPoint, and the first one that
 * yields a known number wins.
 */
using System;
using Evnovio.DealAxis.Client.Processing;
using Microsoft.Win32;

namespace Evnovio.DealAxis.Client.Processing
{
	public class OfficeVersionReader
	{
		public enum eOfficeApp
		{
			Word,
			Excel,
			Outlook,
			Access,
			PowerPoint
		}
		
		public enum eOfficeVersion
		{
			vUnknown=0,
			v95=1,
			v97=2,
			v2000=3,
			vXP=4,
			v2003=5,
			v2007=6
		}

		public static string GetVersionAsString()
		{
			return GetVersionAsString(GetOfficeVersion());
		}

		/// <summary>
		/// Returns a display name; PowerPoint comes back as "Powerpoint". A value outside the enum
		/// gives an empty string.
		/// </summary>
		public static string GetApplicationAsString(OfficeVersionReader.eOfficeApp officeApp)
		{
			switch (officeApp)
			{
				case OfficeVersionReader.eOfficeApp.Word:
					return "Word";
				case OfficeVersionReader.eOfficeApp.Excel:
					return "Excel";
				case OfficeVersionReader.eOfficeApp.Outlook:
					return "Outlook";
				case OfficeVersionReader.eOfficeApp.Access:
					return "Access";
				case OfficeVersionReader.eOfficeApp.PowerPoint:
					return "Powerpoint";
				default:
					return "";
			}
		}
		
		private static string GetVersionAsString(eOfficeVersion officeVersion)
		{
			switch (officeVersion)
			{
				case eOfficeVersion.vUnknown:
					return "Not Found";
				case eOfficeVersion.v95:
					return "Office 95";
				case eOfficeVersion.v97:
					return "Office 97";
				case eOfficeVersion.v2000:
					return "Office 2000";
				case eOfficeVersion.vXP:
					return "Office XP";
				case eOfficeVersion.v2003:
					return "Office 2003";
				case eOfficeVersion.v2007:
					return "Office 2007";
				default:
					return "";
			}
		}

		private static string GetProgID(eOfficeApp officeApp)
		{
			switch (officeApp)
			{
				case eOfficeApp.Word:
					return "Word.Application";
				case eOfficeApp.Excel:
					return "Excel.Application";
				case eOfficeApp.Outlook:
					return "Outlook.Application";
				case eOfficeApp.Access:
					return "Access.Application";
				case eOfficeApp.PowerPoint:
					return "Powerpoint.Application";
				default:
					return "";
			}
		}
		
		/// <summary>
		/// Only "7" to "12" are recognised. Any other text, such as "14" or an empty string, gives
		/// vUnknown, which makes GetOfficeVersion move on to the next application.
		/// </summary>
		private static eOfficeVersion StringToVersion(string versionString)
		{
			if(versionString == "7")
			{
				return eOfficeVersion.v95;
			}
			else if(versionString == "8")
			{
				return eOfficeVersion.v97;
			}
			else if(versionString == "9")
			{
				return eOfficeVersion.v2000;
			}
			else if(versionString == "10")
			{
				return eOfficeVersion.vXP;
			}
			else if (versionString == "11")
			{
				return eOfficeVersion.v2003;
			}
			else if (versionString == "12")
			{
				return eOfficeVersion.v2007;
			}
			else
			{
				return eOfficeVersion.vUnknown;
			}
		}

		private static eOfficeVersion GetOfficeVersion()
		{
			// This order decides the result when several applications report different versions,
			// because the first known version is returned.
			eOfficeApp[] toCheck = new eOfficeApp[] {
														eOfficeApp.Word,
														eOfficeApp.Excel,
														eOfficeApp.Outlook,
														eOfficeApp.Access,
														eOfficeApp.PowerPoint
													};

			foreach (eOfficeApp app in toCheck)
			{
				eOfficeVersion checkVersion = GetApplicationVersion(app);
				if (eOfficeVersion.vUnknown != checkVersion)
				{
					return checkVersion;
				}
			}

			return eOfficeVersion.vUnknown;
		}

		private static eOfficeVersion GetApplicationVersion(eOfficeApp appToCheck)
		{
			string curverString = string.Empty;
			// Reads the value with an empty value name under ProgID\CurVer. If the read fails, the
			// application counts as not found.
			if (RegistryAccessor.GetValue(RegistryHive.ClassesRoot, GetProgID(appToCheck) + @"\CurVer", "", RegistryValueKind.String, out curverString))
			{
				// With no dot, or with the dot as the last character (leaving an empty suffix),
				// the result is vUnknown.
				int lastDotPos = curverString.LastIndexOf('.');
				if (lastDotPos != -1)
				{
					int startVersionPos = lastDotPos+1;
					return StringToVersion(curverString.Substring(startVersionPos, curverString.Length-startVersionPos));
				}
			}
			return eOfficeVersion.vUnknown;
		}
	}
}
