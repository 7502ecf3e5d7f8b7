// Stand-in for Windows Management Instrumentation (System.Management), which Mono does not implement:
// only Win32_Product, whose products are the keys under HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall
// with their DisplayName as Name; uninstalling one removes its key.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectSearcher
    {
        private const string ProductsKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public List<ManagementObject> Get()
        {
            Match match = Regex.Match(query, @"^SELECT \* FROM Win32_Product WHERE Name = '((?:[^'\\]|\\.)*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query");
            }

            string name = Regex.Replace(match.Groups[1].Value, @"\\(.)", "$1");
            using (RegistryKey products = Registry.LocalMachine.OpenSubKey(ProductsKey))
            {
                return (products == null ? new string[0] : products.GetSubKeyNames())
                    .Select(product => new ManagementObject(ProductsKey + @"\" + product, DisplayName(products, product)))
                    .Where(product => string.Equals(product["Name"] as string, name, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }
        }

        private static string DisplayName(RegistryKey products, string product)
        {
            using (RegistryKey key = products.OpenSubKey(product))
            {
                return key.GetValue("DisplayName") as string;
            }
        }
    }

    public class ManagementObject
    {
        private readonly string keyName;
        private readonly string name;

        public ManagementObject(string keyName, string name)
        {
            this.keyName = keyName;
            this.name = name;
        }

        public object this[string propertyName]
        {
            get
            {
                if (propertyName != "Name")
                {
                    throw new ManagementException("Not found");
                }
                return name;
            }
        }

        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "Uninstall")
            {
                throw new ManagementException("Method not found");
            }
            Registry.LocalMachine.DeleteSubKeyTree(keyName);
            return 0u;
        }
    }
}
