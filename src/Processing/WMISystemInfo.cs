/*
 * Gathers a description of the local machine from WMI. The constructor runs five queries against
 * the root\cimv2 namespace and keeps each result collection, and each property then reads fields
 * from those collections and formats them as display text. Most properties take the first row of
 * one result, while the processor count and the disk list go through every row. Raw values pass
 * through GetRowValue, which converts them to the requested type and falls back to the type's
 * default when a field can't be read. Dispose releases the five collections, so it belongs after
 * the properties have been read.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Globalization;

namespace Evnovio.DealAxis.Client.Processing
{
  public class WMISystemInfo : IDisposable
  {
    #region Private variables
    /// <summary>
    /// Each collection holds the result of one query, is filled once in the constructor and is
    /// released in Dispose.
    /// </summary>
    private ManagementObjectCollection m_osInfo;
    private ManagementObjectCollection m_computerInfo;
    private ManagementObjectCollection m_timeZoneInfo;
    private ManagementObjectCollection m_processorInfo;
    private ManagementObjectCollection m_diskInfo;
    #endregion // Private variables

    //--------------------------------------------------------------------------
    public WMISystemInfo()
    {
      // need to get Query info:
      ManagementScope scope = new ManagementScope(@"\\localhost\root\cimv2");
      m_osInfo = RunQuery(scope, "SELECT * FROM Win32_OperatingSystem");
      m_computerInfo = RunQuery(scope, "SELECT * FROM Win32_ComputerSystem");
      m_timeZoneInfo =
        RunQuery(scope, "SELECT Caption FROM Win32_TimeZone");
      m_processorInfo = RunQuery(scope, "SELECT * FROM Win32_Processor");
      m_diskInfo =
        RunQuery(scope, "SELECT Name, Size, FreeSpace from Win32_LogicalDisk Where DriveType = 3");  // Fixed drives only.
    }
    //--------------------------------------------------------------------------
    public void Dispose()
    {
      m_osInfo.Dispose();
      m_computerInfo.Dispose();
      m_timeZoneInfo.Dispose();
      m_processorInfo.Dispose();
      m_diskInfo.Dispose();
    }
    //--------------------------------------------------------------------------
    private ManagementObjectCollection RunQuery(ManagementScope p_scope, string p_queryText)
    {
      // The searcher is disposed when the using block exits, but the collection it returned is
      // handed to the caller, which then owns it until Dispose.
      ObjectQuery query = new ObjectQuery(p_queryText);
      using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(p_scope, query))
      {
        return searcher.Get();
      }
    }
    //--------------------------------------------------------------------------
    public string OperatingSystemName
    {
      get
      {
        return GetFirstRowValue(m_osInfo, "Caption");
      }
    }
    //--------------------------------------------------------------------------
    public string OperatingSystemVersion
    {
      get
      {
        string osVersion = GetFirstRowValue(m_osInfo, "Version");
        string osServicePack = GetFirstRowValue(m_osInfo, "CSDVersion");
        string osBuildNumber = GetFirstRowValue(m_osInfo, "BuildNumber");
        // For example, Version "6.1.7601", CSDVersion "Service Pack 1" and BuildNumber "7601" give
        // "6.1.7601 Service Pack 1 Build 7601"; an empty CSDVersion leaves two spaces before
        // "Build".
        return string.Format("{0} {1} Build {2}", osVersion, osServicePack, osBuildNumber);
      }
    }
    //--------------------------------------------------------------------------
    public string OperatingSystemType
    {
      get
      {
        return GetFirstRowValue(m_computerInfo, "SystemType");
      }
    }
    //--------------------------------------------------------------------------
    public string OperatingSystemLanguage
    {
      get
      {
        // OSLanguage is a numeric culture identifier, so for example 1033 maps to the English
        // (United States) culture, whose display name is returned.
        return CultureInfo.GetCultureInfo(GetFirstRowValue<int>(m_osInfo, "OSLanguage")).DisplayName;
      }
    }
    //--------------------------------------------------------------------------
    public string ComputerName
    {
      get
      {
        return GetFirstRowValue(m_osInfo, "CSName");
      }
    }
    //--------------------------------------------------------------------------
    public string DomainName
    {
      get
      {
        return GetFirstRowValue(m_computerInfo, "Domain");
      }
    }
    //--------------------------------------------------------------------------
    public string TimeZone
    {
      get
      {
        string timeZone = GetFirstRowValue(m_timeZoneInfo, "Caption");
        // DaylightInEffect tells whether daylight saving is in effect now, and the caption is
        // suffixed to show it.
        if (GetFirstRowValue(m_computerInfo, "DaylightInEffect") == bool.TrueString)
        {
          // The match works because a WMI boolean converted to string reads "True"; an unreadable
          // value gives "", and the caption is left without the suffix.
          timeZone += " (Daylight Time)";
        }

        return timeZone;
      }
    }
    //--------------------------------------------------------------------------
    public string TotalPhysicalMemoryMB
    {
      get
      {
        long memoryInKB = GetFirstRowValue<long>(m_osInfo, "TotalVisibleMemorySize");
        // The WMI value is in KB, e.g. 8,388,608 KB gives 8,192. A missing value (0) gives "".
        return (memoryInKB / 1024.0).ToString("#,##");  // To MB
      }
    }
    //--------------------------------------------------------------------------
    public string AvailablePhysicalMemoryMB
    {
      get
      {
        long memoryInKB = GetFirstRowValue<long>(m_osInfo, "FreePhysicalMemory");
        // Converted the same way as total memory, e.g. 524,288 KB gives "512".
        return (memoryInKB / 1024.0).ToString("#,##");  // To MB
      }
    }
    //--------------------------------------------------------------------------
    public string ProcessWordSize
    {
      get
      {
        // Reports the pointer size of the running process rather than that of the operating
        // system: 4 bytes gives "32 bit" and 8 gives "64 bit".
        return string.Format("{0} bit", IntPtr.Size * 8);
      }
    }
    //--------------------------------------------------------------------------
    public string WindowsFolder
    {
      get
      {
        return GetFirstRowValue(m_osInfo, "WindowsDirectory");
      }
    }
    //--------------------------------------------------------------------------
    public string NumberOfLogicalProcessors
    {
      get
      {
        // Win32_Processor has one row for each processor package, so the logical processors of
        // all rows are added up.
        int logicalProcessors = 0;
        foreach (ManagementObject processor in m_processorInfo)
        {
          // A row whose property can't be read adds 0 to the total.
          logicalProcessors += GetRowValue<int>(processor, "NumberOfLogicalProcessors");
        }
        return logicalProcessors.ToString();
      }
    }
    //--------------------------------------------------------------------------
    public string ProcessorDescription
    {
      get
      {
        // Only the first processor row's name is shown, even when there are several.
        return GetFirstRowValue(m_processorInfo, "Name");
      }
    }
    //--------------------------------------------------------------------------
    public class DiskInfo
    {
      /// <summary>
      /// Sizes are kept as raw byte counts and are turned into MB text only when they are read.
      /// </summary>
      private string m_name;
      private long m_size;
      private long m_freeSpace;
      public DiskInfo(string p_name, long p_size, long p_freeSpace)
      {
        m_name = p_name;
        m_size = p_size;
        m_freeSpace = p_freeSpace;
      }
      public string Name 
      { 
        get { return m_name; }
      }
      public string SizeMB
      {
        get
        {
          // Bytes to MB, e.g. 1,073,741,824 bytes gives "1,024"; the "#,##" format gives "" for
          // values below one.
          return (m_size / (1024.0 * 1024.0)).ToString("#,##");
        }
      }
      public string FreeSpaceMB
      {
        get
        {
          return (m_freeSpace / (1024.0 * 1024.0)).ToString("#,##");
        }
      }
    }
    /// <summary>
    /// A new list is built from the query rows on each read.
    /// </summary>
    public List<DiskInfo> DisksInfo
    {
      get
      {
        List<DiskInfo> drives = new List<DiskInfo>();
        foreach (ManagementObject drive in m_diskInfo)
        {
          string name = GetRowValue(drive, "Name");
          long size = GetRowValue<long>(drive, "Size");
          long freeSpace = GetRowValue<long>(drive, "FreeSpace");
          // Rows with an empty name, zero size or zero free space are left out, so a drive that is
          // completely full does not appear in the list.
          if (name.Length > 0 && size != 0 && freeSpace != 0)
            drives.Add(new DiskInfo(name, size, freeSpace));
        }
        return drives;
      }
    }
    #region GetValues
    //--------------------------------------------------------------------------
    private string GetFirstRowValue(ManagementObjectCollection p_resultsTable, string p_fieldName)
    {
      // A null value becomes an empty string and any other value is trimmed, so callers can
      // compare and display the result without null checks.
      string value = GetFirstRowValue<string>(p_resultsTable, p_fieldName);
      if (value == null)
        return string.Empty;
      else
        return value.Trim();
    }
    //--------------------------------------------------------------------------
    private T GetFirstRowValue<T>(ManagementObjectCollection p_resultsTable, string p_fieldName)
    {
      T value = default(T);
      // The loop reads only the first row and then breaks; an empty collection leaves the default,
      // which is null for strings and 0 for numbers.
      foreach (ManagementObject resultsRow in p_resultsTable)
      {
        value = GetRowValue<T>(resultsRow, p_fieldName);
        break;
      }
      return value;
    }
    //--------------------------------------------------------------------------
    private string GetRowValue(ManagementObject p_resultsRow, string p_fieldName)
    {
      string value = GetRowValue<string>(p_resultsRow, p_fieldName);
      if (value == null)
        return string.Empty;
      else
        return value.Trim();
    }
    //--------------------------------------------------------------------------
    private T GetRowValue<T>(ManagementObject p_resultsRow, string p_fieldName)
    {
      object rawValue;
      try
      {
        // A field the row can't supply makes the indexer throw, and the catch turns that into the
        // type's default instead of failing the whole property.
        rawValue = p_resultsRow[p_fieldName];
      }
      catch
      {
        return default(T);
      }
      // Convert.ChangeType maps WMI's raw types onto the requested type, e.g. an unsigned 64-bit
      // memory size to long; a value outside the target type's range throws OverflowException.
      return (T)Convert.ChangeType(rawValue, typeof(T));
    }
    #endregion // GetValues
  }
}
