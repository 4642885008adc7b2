// Stand-in for Windows Management Instrumentation (WMI), which Mono lacks. It answers the WQL
// query "select <properties> from <class> [where <condition>]" from a repository of instances:
// the XML file named by the environment variable WMI_REPOSITORY, read as a DataSet, one table a
// class, one row an instance, one column a property. The condition is applied with
// DataTable.Select; a class that the repository lacks has no instances.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private static readonly Regex Query = new Regex(@"^\s*select\s+.+?\s+from\s+(?<class>\w+)(\s+where\s+(?<condition>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match match = Query.Match(queryString);
            if (!match.Success)
            {
                throw new ArgumentException("Invalid query: " + queryString);
            }

            List<ManagementObject> instances = new List<ManagementObject>();
            string repository = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            if (!string.IsNullOrEmpty(repository) && File.Exists(repository))
            {
                DataSet dataSet = new DataSet();
                dataSet.ReadXml(repository);
                DataTable table = dataSet.Tables[match.Groups["class"].Value];
                if (table != null)
                {
                    foreach (DataRow row in match.Groups["condition"].Success ? table.Select(match.Groups["condition"].Value) : table.Select())
                    {
                        instances.Add(new ManagementObject(row));
                    }
                }
            }

            return new ManagementObjectCollection(instances);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return instances.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly DataRow row;

        internal ManagementObject(DataRow row)
        {
            this.row = row;
        }

        /// <summary>
        /// The property's value; null where the instance has none. An unknown property throws.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                object value = row[propertyName];
                return value is DBNull ? null : value;
            }
        }
    }
}
