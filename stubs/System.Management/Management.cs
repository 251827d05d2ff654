// Stand-in for the Windows Management Instrumentation service on a machine that has none: it
// answers WQL queries for the Win32 classes in LocalMachineClasses from this machine's own state
// at the time of the query. Only the members that the DealAxis Client calls are here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// The namespace that a query runs in; every query is answered by the local machine.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope(string p_path)
        {
        }
    }

    /// <summary>
    /// A WQL query: SELECT properties FROM class, with at most one WHERE name = value.
    /// </summary>
    public class ObjectQuery
    {
        private string m_queryString;

        public ObjectQuery(string p_queryString)
        {
            m_queryString = p_queryString;
        }

        internal string QueryString
        {
            get { return m_queryString; }
        }
    }

    /// <summary>
    /// Runs a query against the local machine's classes.
    /// </summary>
    public class ManagementObjectSearcher : Component
    {
        private static readonly Regex QueryPattern = new Regex(
            @"^\s*SELECT\s+(?<properties>.+?)\s+FROM\s+(?<class>\w+)(\s+WHERE\s+(?<name>\w+)\s*=\s*'?(?<value>[^']*?)'?)?\s*$",
            RegexOptions.IgnoreCase);

        private ObjectQuery m_query;

        public ManagementObjectSearcher(ManagementScope p_scope, ObjectQuery p_query)
        {
            m_query = p_query;
        }

        /// <summary>
        /// Reads the class's rows, keeps those that meet the WHERE clause, and gives each only
        /// the selected properties.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = QueryPattern.Match(m_query.QueryString);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query: " + m_query.QueryString);
            }

            string selected = match.Groups["properties"].Value.Trim();
            List<ManagementBaseObject> rows = new List<ManagementBaseObject>();
            foreach (Dictionary<string, object> properties in LocalMachineClasses.Read(match.Groups["class"].Value))
            {
                if (match.Groups["name"].Success && !string.Equals(Convert.ToString(properties[match.Groups["name"].Value], CultureInfo.InvariantCulture),
                    match.Groups["value"].Value, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Dictionary<string, object> row = properties;
                if (selected != "*")
                {
                    row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    foreach (string name in selected.Split(','))
                    {
                        row[name.Trim()] = properties[name.Trim()];
                    }
                }
                rows.Add(new ManagementObject(row));
            }
            return new ManagementObjectCollection(rows);
        }
    }

    /// <summary>
    /// One row of a query's result; reading a property that the query did not select throws.
    /// </summary>
    public class ManagementBaseObject
    {
        private Dictionary<string, object> m_properties;

        internal ManagementBaseObject(Dictionary<string, object> p_properties)
        {
            m_properties = p_properties;
        }

        public object this[string p_propertyName]
        {
            get { return m_properties[p_propertyName]; }
        }
    }

    /// <summary>
    /// A row that stands for one instance of a class.
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> p_properties)
            : base(p_properties)
        {
        }
    }

    /// <summary>
    /// The rows of a query, read when the query ran.
    /// </summary>
    public class ManagementObjectCollection : IDisposable
    {
        private List<ManagementBaseObject> m_rows;

        internal ManagementObjectCollection(List<ManagementBaseObject> p_rows)
        {
            m_rows = p_rows;
        }

        public int Count
        {
            get { return m_rows.Count; }
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(m_rows.GetEnumerator());
        }

        /// <summary>
        /// The rows hold no outside resource, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IDisposable
        {
            private List<ManagementBaseObject>.Enumerator m_enumerator;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator p_enumerator)
            {
                m_enumerator = p_enumerator;
            }

            public ManagementBaseObject Current
            {
                get { return m_enumerator.Current; }
            }

            public bool MoveNext()
            {
                return m_enumerator.MoveNext();
            }

            public void Dispose()
            {
                m_enumerator.Dispose();
            }
        }
    }
}
