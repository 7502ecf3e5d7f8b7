namespace Maintenance.Diagnostics.Application.Model
{
    public class ApplicationSettings
    {
        public string AccountNumber { get; set; }
        public string AccountPassword { get; set; }
        public string ActiveDataStore { get; set; }
        public string BrandKey { get; set; }
        public bool Configured { get; set; }
        public string FeatureKey { get; set; }
        public string LanguageKey { get; set; }
        public string ProxyServerAddress { get; set; }
        public string ProxyServerPassword { get; set; }
        public int ProxyServerPort { get; set; }
        public string ProxyServerUserName { get; set; }
        public string ScrambledPassword { get; set; }
        public bool UseProxyServer { get; set; }
        public string BackupHost { get; set; }
        public bool BackupHostInternet { get; set; }
        public bool BackupHostLocal { get; set; }
        public bool BackupHostNone { get; set; }
        public bool BackupHostRemote { get; set; }
        public bool BackupHostSite { get; set; }
        public string PrimaryHost { get; set; }
        public bool PrimaryHostInternet { get; set; }
        public bool PrimaryHostLocal { get; set; }
        public bool PrimaryHostRemote { get; set; }
        public bool PrimaryHostSite { get; set; }
        public string SQLServerInstance { get; set; }
        public string SQLServerPassword { get; set; }
        public string SQLServerUserName { get; set; }
        public bool UseDefaultSQLSettings { get; set; }
        public string AMConnectionString { get; set; }
        public string DataStoreConnectionString { get; set; }
    }
}
