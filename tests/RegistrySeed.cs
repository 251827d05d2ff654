/*
 * Each Set writes a value at once and queues its deletion; Dispose runs the queued deletions, so a
 * using block around a test removes what it seeded. Values are deleted rather than restored.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Evnovio.DealAxis.Client.Tests
{
    /// <summary>
    /// Sets registry values for a test, in Mono's registry files, and deletes them afterwards.
    /// </summary>
    internal class RegistrySeed : IDisposable
    {
        /// <summary>
        /// One deletion for each Set call, kept in call order.
        /// </summary>
        private List<Action> m_deletes = new List<Action>();

        public RegistrySeed Set(RegistryKey p_hive, string p_key, string p_name, object p_value)
        {
            using (RegistryKey key = p_hive.CreateSubKey(p_key))
            {
                key.SetValue(p_name, p_value);
            }
            m_deletes.Add(delegate
            {
                using (RegistryKey key = p_hive.OpenSubKey(p_key, true))
                {
                    // Passing false lets a value that is already gone be skipped without an
                    // exception.
                    key.DeleteValue(p_name, false);
                }
            });
            return this;
        }

        public static object Get(RegistryKey p_hive, string p_key, string p_name)
        {
            using (RegistryKey key = p_hive.OpenSubKey(p_key))
            {
                // Null when the key does not exist, so a test can read a value that was never
                // written.
                return key == null ? null : key.GetValue(p_name);
            }
        }

        public void Dispose()
        {
            m_deletes.ForEach(delegate (Action p_delete) { p_delete(); });
        }
    }
}
