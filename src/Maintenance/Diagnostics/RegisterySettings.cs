using System;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Maintenance.Diagnostics
{
    /// <summary>
    /// Color Manager's settings, each kept in a value of the same name under its registry key
    /// </summary>
    public class RegisterySettings
    {
        private const string ColorManagerKey = @"SOFTWARE\JaltaVan\Color Manager";

        private static readonly RegisterySettings instance = new RegisterySettings();

        public static RegisterySettings Instance
        {
            get { return instance; }
        }

        public string AccountNumber { get { return GetString(); } set { SetValue(value); } }
        public string AccountPassword { get { return GetString(); } set { SetValue(value); } }
        public string DataStoreName { get { return GetString(); } set { SetValue(value); } }
        public string BrandKey { get { return GetString(); } set { SetValue(value); } }
        public bool Configured { get { return GetBool(); } set { SetValue(value); } }
        public string FeatureKey { get { return GetString(); } set { SetValue(value); } }
        public string LanguageKey { get { return GetString(); } set { SetValue(value); } }
        public string ProxyServerAddress { get { return GetString(); } set { SetValue(value); } }
        public string ProxyServerPassword { get { return GetString(); } set { SetValue(value); } }
        public int ProxyServerPort { get { return GetInt(); } set { SetValue(value); } }
        public string ProxyServerUserName { get { return GetString(); } set { SetValue(value); } }
        public string ScrambledPassword { get { return GetString(); } set { SetValue(value); } }
        public bool UseProxyServer { get { return GetBool(); } set { SetValue(value); } }
        public string BackupHost { get { return GetString(); } set { SetValue(value); } }
        public bool BackupHostInternet { get { return GetBool(); } set { SetValue(value); } }
        public bool BackupHostLocal { get { return GetBool(); } set { SetValue(value); } }
        public bool BackupHostNone { get { return GetBool(); } set { SetValue(value); } }
        public bool BackupHostRemote { get { return GetBool(); } set { SetValue(value); } }
        public bool BackupHostSite { get { return GetBool(); } set { SetValue(value); } }
        public string PrimaryHost { get { return GetString(); } set { SetValue(value); } }
        public bool PrimaryHostInternet { get { return GetBool(); } set { SetValue(value); } }
        public bool PrimaryHostLocal { get { return GetBool(); } set { SetValue(value); } }
        public bool PrimaryHostRemote { get { return GetBool(); } set { SetValue(value); } }
        public bool PrimaryHostSite { get { return GetBool(); } set { SetValue(value); } }
        public string SQLServerInstance { get { return GetString(); } set { SetValue(value); } }
        public string SQLServerPassword { get { return GetString(); } set { SetValue(value); } }
        public string SQLServerUserName { get { return GetString(); } set { SetValue(value); } }
        public bool UseDefaultSQLSettings { get { return GetBool(); } set { SetValue(value); } }
        public string AMConnectionString { get { return GetString(); } set { SetValue(value); } }
        public string DataStoreConnectionString { get { return GetString(); } set { SetValue(value); } }

        private static object GetValue(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ColorManagerKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        private static string GetString([CallerMemberName] string name = null)
        {
            return GetValue(name) as string;
        }

        private static bool GetBool([CallerMemberName] string name = null)
        {
            return Convert.ToInt32(GetValue(name)) != 0;
        }

        private static int GetInt([CallerMemberName] string name = null)
        {
            return Convert.ToInt32(GetValue(name));
        }

        private static void SetValue(object value, [CallerMemberName] string name = null)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ColorManagerKey))
            {
                if (value == null)
                {
                    key.DeleteValue(name, false);
                }
                else
                {
                    key.SetValue(name, value is bool ? Convert.ToInt32(value) : value);
                }
            }
        }
    }
}
