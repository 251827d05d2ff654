/*
 * Identifies the Windows release from the major and minor numbers in Environment.OSVersion. The
 * Win32 GetVersionEx product type is used only where one version pair covers both a workstation
 * and a server release, as 6.0 does for Vista and Server 2008. Each read of IsWorkstationOS
 * creates a new Win32OperatingSystemInfo and so calls GetVersionEx again.
 */
using System;
using System.Runtime.InteropServices;

namespace Evnovio.DealAxis.Client.Processing
{
	internal class OperatingSystemInfo
	{
		#region Class Constructors

		public OperatingSystemInfo()
		{

		}

		#endregion // Class Constructors

		#region Public Methods

		public bool IsWindows2000
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 5
						&& Environment.OSVersion.Version.Minor == 0);
			}
		}

		public bool IsWindows2003
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 5
						&& Environment.OSVersion.Version.Minor == 2);
			}
		}

		public bool IsWindowsVista
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 6
						&& Environment.OSVersion.Version.Minor == 0
						&& IsWorkstationOS);
			}
		}

		public bool IsWindows2008
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 6
						&& Environment.OSVersion.Version.Minor == 0
						&& !IsWorkstationOS);
			}
		}

		public bool IsWindows7
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 6
						&& Environment.OSVersion.Version.Minor == 1
						&& IsWorkstationOS);
			}
		}

		public bool IsWindows81
		{
			get
			{
				return (Environment.OSVersion.Version.Major == 6
						&& Environment.OSVersion.Version.Minor == 3
						&& IsWorkstationOS);
			}
		}

		/// <summary>
		/// Returns the upper 16 bits of the version's revision number.
		/// </summary>
		public int ServicePack
		{
			get
			{
				return Environment.OSVersion.Version.MajorRevision;
			}
		}

		public bool IsWorkstationOS
		{
			get
			{
				return new Win32OperatingSystemInfo().IsWorkstation;
			}
		}

		public string VersionString
		{
			get
			{
				return Environment.OSVersion.VersionString;
			}
		}

		#endregion // Public Methods

		#region Private Structures and Types

		/// <summary>
		/// Wraps a single GetVersionEx call made in the constructor; m_valid records whether that
		/// call succeeded.
		/// </summary>
		internal class Win32OperatingSystemInfo
		{
			#region Class Constructors

			public Win32OperatingSystemInfo()
			{
				m_valid = false;

				m_info = new OSVERSIONINFOEX();
				// GetVersionEx reads the size field to tell which structure it was given, so the
				// field must hold the marshalled size before the call.
				m_info.dwOSVersionInfoSize = Marshal.SizeOf(m_info);

				if (GetVersionEx(ref m_info))
				{
					m_valid = true;
				}
			}

			#endregion // Class Constructors

			#region Public Methods

			public bool IsWorkstation
			{
				get
				{
					// If GetVersionEx failed, this property and IsServer both return true. In that
					// case IsWindowsVista and IsWindows7 are true on matching versions, while
					// IsWindows2008 is false.
					return (!m_valid) || (m_info.wProductType == VER_NT_WORKSTATION);
				}
			}

			public bool IsServer
			{
				get
				{
					return (!m_valid) || (m_info.wProductType != VER_NT_WORKSTATION);
				}
			}

			#endregion // Public Methods

			#region Imports and Enums

			/// <summary>
			/// Field order and sizes follow the native OSVERSIONINFOEX. szCSDVersion is marshalled
			/// inline as a fixed 128-character buffer, with the character width chosen by
			/// CharSet.Auto.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
			private struct OSVERSIONINFOEX {
				public int dwOSVersionInfoSize;
				public int dwMajorVersion;
				public int dwMinorVersion;
				public int dwBuildNumber;
				public int dwPlatformId;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst=128)]
				public string szCSDVersion;
				public short wServicePackMajor;
				public short wServicePackMinor;
				public short wSuiteMask;
				public byte wProductType;
				public byte wReserved;
			}

			[DllImport("kernel32.dll", EntryPoint="GetVersionEx", CharSet=CharSet.Auto)]
			private static extern bool GetVersionEx(ref OSVERSIONINFOEX osVersionInfo);

			/// <summary>
			/// The only product type value tested; any other wProductType counts as a server.
			/// </summary>
			private const int VER_NT_WORKSTATION = 1;
			private const int VER_NT_DOMAIN_CONTROLLER = 2;
			private const int VER_NT_SERVER = 3;

			#endregion // Imports and Enums

			#region Private Fields

			private OSVERSIONINFOEX m_info;
			private bool m_valid;

			#endregion // Private Fields
		}

		#endregion // Private Structures and Types
	}
}
