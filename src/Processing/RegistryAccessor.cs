using System;
using System.Globalization;
using Microsoft.Win32;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Provides a set of methods for setting and retrieving registry values.
	/// </summary>
	public static class RegistryAccessor
	{
		/// <summary>
		/// Gets the value.
		/// </summary>
		/// <typeparam name="T">Type of the data.</typeparam>
		/// <param name="hive">The registry hive.</param>
		/// <param name="key">The registry key to open.</param>
		/// <param name="value">The value to check.</param>
		/// <param name="kind">The expected registry value kind.</param>
		/// <param name="data">Receives the registry value if found.</param>
		/// <returns>True if the value was found succussfully, otherwise false.</returns>
		public static bool GetValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, out T data)
		{
			bool successful = false;
			// The output is set before any lookup so callers always get default(T) when false is
			// returned.
			data = default(T);

			// The default view opens the local registry as the process sees it.
			using (RegistryKey regKeyHive = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
			{
				using (RegistryKey regKey = regKeyHive.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree))
				{
					if (regKey != null)
					{
						object regValue = regKey.GetValue(value, null);

						// The stored kind must match exactly, e.g. a number stored as a string
						// under a DWORD lookup returns false instead of converting.
						if (regValue != null && regKey.GetValueKind(value) == kind)
						{
							// Converts with the invariant culture so a value reads the same on any
							// user locale.
							data = (T)Convert.ChangeType(regValue, typeof(T), CultureInfo.InvariantCulture);
							successful = true;
						}
					}
				}
			}

			return successful;
		}

		/// <summary>
		/// Sets the value.
		/// </summary>
		/// <typeparam name="T">Type of the data.</typeparam>
		/// <param name="hive">The registry hive.</param>
		/// <param name="key">The registry key.</param>
		/// <param name="value">The name of the value.</param>
		/// <param name="kind">The value kind.</param>
		/// <param name="data">The value.</param>
		public static void SetValue<T>(RegistryHive hive, string key, string value, RegistryValueKind kind, T data)
		{
			using (RegistryKey regKeyHive = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
			{
				// CreateSubKey creates any missing keys along the path before writing.
				using (RegistryKey regKey = regKeyHive.CreateSubKey(key))
				{
					if (regKey != null)
					{
						regKey.SetValue(value, data, kind);
						regKey.Close();
					}
				}
			}
		}
	}
}
