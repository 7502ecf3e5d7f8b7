namespace MaintenanceApp
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Maintenance.Diagnostics;
    using Maintenance.Diagnostics.Application;
    using Maintenance.Diagnostics.Application.Model;
    using Maintenance.Diagnostics.SqlServer;
    using System.Management;
    public partial class Form1 : Form
    {
        private const bool Failed = true;
        internal const int SC_CLOSE = 0xF060;
        internal const int MF_GRAYED = 0x1;
        internal const int MF_ENABLED = 0x0;
        internal const int MF_DISABLED = 0x2;

        public Form1()
        {
            InitializeComponent();
            this.label1.Text = "Press start to start the repair process";
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(DoWork);
            bw.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
        }

        private static readonly BackgroundWorker bw = new BackgroundWorker();
        private readonly string fileNamePreFix = DateTime.Now.ToString("yyyyMMddHHmmss");

        private static string SqlBackupFolder
        {
            get
            {
                var sqlBackupFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ComputerLogic\SQLBackup";
                if (!System.IO.Directory.Exists(sqlBackupFolder))
                {
                    System.IO.Directory.CreateDirectory(sqlBackupFolder);
                }

                return sqlBackupFolder;
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = "Process failed";

            // determine current settings before the installation of Color Manager. Otherwise we do not know what the settings were
            ApplicationSettings currentSettings = DetermineCurrentSettings();
            bool proceed;

            // check if databases are already in suspected status
            if (CheckAllDatabases())
            {
                proceed = Show4ThLineMessage("One of the database is in suspect state. Please contact 4th line support for assistance. Proceed?");
                if (!proceed)
                {
                    return;
                }
            }

            // backup databases
            if (!this.BackupDatabases())
            {
                proceed = Show4ThLineMessage("Backup databases failed. Please contact 4th line support for assistance. Proceed?");
                if (!proceed)
                {
                    return;
                }
            }

            // uninstall
            if (!UninstallApplication())
            {
                proceed = Show4ThLineMessage("Uninstalling Color Manager failed. Please contact 4th line support for assistance. Proceed?");
                if (!proceed)
                {
                    return;
                }
            }

            // install
            if (!InstallApplication())
            {
                proceed = Show4ThLineMessage("Installing Color Manager failed. Please contact 4th line support for assistance. Proceed?");
                if (!proceed)
                {
                    return;
                }
            }

            // restore databases
            if (!this.RestoreDatabases())
            {
                proceed = Show4ThLineMessage("Restoreing databases failed. Please contact 4th line support for assistance. Proceed?");
                if (!proceed)
                {
                    return;
                }
            }

            // restore settings so Color Manager will work as before uninstalling
            RestoreSettings(currentSettings);

            // start the application server
            AppDiagnoser.StartService("MixLogicAppServer");

            e.Result = "Process completed";
            bw.ReportProgress(0, "Repair process completed. Please confirm if Color Manager is working properly.");

            // notify the user that we are ready
            MessageBox.Show("Repair process completed. Please confirm if Color Manager is working properly.", Properties.Resources.DialogInformationCaption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private static void RestoreSettings(ApplicationSettings currentSettings)
        {
            bw.ReportProgress(0, "Restoring current registery settings");
            RegisterySettings.Instance.AccountNumber = currentSettings.AccountNumber;
            RegisterySettings.Instance.AccountPassword = currentSettings.AccountPassword;
            RegisterySettings.Instance.BrandKey = currentSettings.BrandKey;
            RegisterySettings.Instance.Configured = currentSettings.Configured;
            RegisterySettings.Instance.DataStoreName = currentSettings.ActiveDataStore;
            RegisterySettings.Instance.FeatureKey = currentSettings.FeatureKey;
            RegisterySettings.Instance.LanguageKey = currentSettings.LanguageKey;
            RegisterySettings.Instance.ProxyServerAddress = currentSettings.ProxyServerAddress;
            RegisterySettings.Instance.ProxyServerPassword = currentSettings.ProxyServerPassword;
            RegisterySettings.Instance.ProxyServerPort = currentSettings.ProxyServerPort;
            RegisterySettings.Instance.ProxyServerUserName = currentSettings.ProxyServerUserName;
            RegisterySettings.Instance.ScrambledPassword = currentSettings.ScrambledPassword;
            RegisterySettings.Instance.UseProxyServer = currentSettings.UseProxyServer;
            RegisterySettings.Instance.BackupHost = currentSettings.BackupHost;
            RegisterySettings.Instance.BackupHostInternet = currentSettings.BackupHostInternet;
            RegisterySettings.Instance.BackupHostLocal = currentSettings.BackupHostLocal;
            RegisterySettings.Instance.BackupHostNone = currentSettings.BackupHostNone;
            RegisterySettings.Instance.BackupHostRemote = currentSettings.BackupHostRemote;
            RegisterySettings.Instance.BackupHostSite = currentSettings.BackupHostSite;
            RegisterySettings.Instance.PrimaryHost = currentSettings.PrimaryHost;
            RegisterySettings.Instance.PrimaryHostInternet = currentSettings.PrimaryHostInternet;
            RegisterySettings.Instance.PrimaryHostLocal = currentSettings.PrimaryHostLocal;
            RegisterySettings.Instance.PrimaryHostRemote = currentSettings.PrimaryHostRemote;
            RegisterySettings.Instance.PrimaryHostSite = currentSettings.PrimaryHostSite;
            RegisterySettings.Instance.SQLServerInstance = currentSettings.SQLServerInstance;
            RegisterySettings.Instance.SQLServerPassword = currentSettings.SQLServerPassword;
            RegisterySettings.Instance.SQLServerUserName = currentSettings.SQLServerUserName;
            RegisterySettings.Instance.UseDefaultSQLSettings = currentSettings.UseDefaultSQLSettings;
            RegisterySettings.Instance.AMConnectionString = currentSettings.AMConnectionString;
            RegisterySettings.Instance.DataStoreConnectionString = currentSettings.DataStoreConnectionString;
            bw.ReportProgress(0, string.Empty);
        }

        private static ApplicationSettings DetermineCurrentSettings()
        {
            bw.ReportProgress(0, "Determining current registery settings");

            // get data from windows registery
            string activeDataStore = RegisterySettings.Instance.DataStoreName;
            bw.ReportProgress(0, string.Format("Active datastore: {0}", activeDataStore));
            bw.ReportProgress(0, string.Empty);

            return new ApplicationSettings
            {
                ActiveDataStore = activeDataStore,
                AccountNumber = RegisterySettings.Instance.AccountNumber,
                AccountPassword = RegisterySettings.Instance.AccountPassword,
                BrandKey = RegisterySettings.Instance.BrandKey,
                Configured = RegisterySettings.Instance.Configured,
                FeatureKey = RegisterySettings.Instance.FeatureKey,
                LanguageKey = RegisterySettings.Instance.LanguageKey,
                ProxyServerAddress = RegisterySettings.Instance.ProxyServerAddress,
                ProxyServerPassword = RegisterySettings.Instance.ProxyServerPassword,
                ProxyServerPort = RegisterySettings.Instance.ProxyServerPort,
                ProxyServerUserName = RegisterySettings.Instance.ProxyServerUserName,
                ScrambledPassword = RegisterySettings.Instance.ScrambledPassword,
                UseProxyServer = RegisterySettings.Instance.UseProxyServer,
                BackupHost = RegisterySettings.Instance.BackupHost,
                BackupHostInternet = RegisterySettings.Instance.BackupHostInternet,
                BackupHostLocal = RegisterySettings.Instance.BackupHostLocal,
                BackupHostNone = RegisterySettings.Instance.BackupHostNone,
                BackupHostRemote = RegisterySettings.Instance.BackupHostRemote,
                BackupHostSite = RegisterySettings.Instance.BackupHostSite,
                PrimaryHost = RegisterySettings.Instance.PrimaryHost,
                PrimaryHostInternet = RegisterySettings.Instance.PrimaryHostInternet,
                PrimaryHostLocal = RegisterySettings.Instance.PrimaryHostLocal,
                PrimaryHostRemote = RegisterySettings.Instance.PrimaryHostRemote,
                PrimaryHostSite = RegisterySettings.Instance.PrimaryHostSite,
                SQLServerInstance = RegisterySettings.Instance.SQLServerInstance,
                SQLServerPassword = RegisterySettings.Instance.SQLServerPassword,
                SQLServerUserName = RegisterySettings.Instance.SQLServerUserName,
                UseDefaultSQLSettings = RegisterySettings.Instance.UseDefaultSQLSettings,
                AMConnectionString = RegisterySettings.Instance.AMConnectionString,
                DataStoreConnectionString = RegisterySettings.Instance.DataStoreConnectionString
            };
        }

        private static bool Show4ThLineMessage(string message)
        {
            DialogResult result = MessageBox.Show(message, "Color Manager Repair", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
            return result == DialogResult.Yes;
        }

        private static bool CheckAllDatabases()
        {
            bool suspectFound = false;
            List<string> databases = SqlDiagnoser.GetSqlDatabases();
            foreach (string database in databases)
            {
                DatabaseState? state = SqlDiagnoser.GetSqlDatabaseStatus(database);
                bw.ReportProgress(0, string.Format("Database {0} state is: {1}", database, state));

                if (state == DatabaseState.SUSPECT)
                {
                    suspectFound = true;
                    break;
                }
            }

            bw.ReportProgress(0, string.Empty);
            return suspectFound;
        }

        private static bool InstallApplication()
        {
            bw.ReportProgress(0, "Starting installation of Color Manager");
            AppInstall appInstall = new AppInstall();

            AppInstallResult installResult = appInstall.Install("setup.exe");
            AppDiagnoser.KillProcess("Launcher");

            // eg AppInstall is finished
            bw.ReportProgress(0, installResult.Message);
            bw.ReportProgress(0, string.Empty);
            return installResult.ExitCode == 0;
        }

        private bool RestoreDatabases()
        {
            SqlRestore sqlRestore = new SqlRestore();
            bw.ReportProgress(0, "Starting restore databases");
            SqlRestoreResult restoreUserDataResult = sqlRestore.RestoreDatabase("UserData", SqlBackupFolder, this.fileNamePreFix + "_Backup_UserData");
            bw.ReportProgress(0, "UserData: " + restoreUserDataResult.Message);

            SqlRestoreResult restoreDataStoreResult = sqlRestore.RestoreDatabase("DataStore", SqlBackupFolder, this.fileNamePreFix + "_Backup_DataStore");
            bw.ReportProgress(0, "DataStore: " + restoreDataStoreResult.Message);

            SqlRestoreResult restoreAMOwnColorBankResult = sqlRestore.RestoreDatabase("AMOwnColorBank", SqlBackupFolder, this.fileNamePreFix + "_Backup_AMOwnColorBank");
            bw.ReportProgress(0, "AMOwnColorBank: " + restoreAMOwnColorBankResult.Message);
            bw.ReportProgress(0, string.Empty);
            return restoreDataStoreResult.RestoreSuccess && restoreUserDataResult.RestoreSuccess && restoreAMOwnColorBankResult.RestoreSuccess;
        }

        private static bool UninstallApplication()
        {
            AppUninstall appUninstall = new AppUninstall();
            bw.ReportProgress(0, "Starting uninstalling Color Manager");
            AppUninstallResult unInstallResult = appUninstall.Uninstall("JaltaVan Automotive and Aerospace Coatings Color Manager");
            bw.ReportProgress(0, unInstallResult.Message);
            bw.ReportProgress(0, string.Empty);
            return unInstallResult.UninstallSuccess;
        }


        private bool BackupDatabases()
        {
            SqlBackup sqlBackup = new SqlBackup();
            bw.ReportProgress(0, "Starting backup databases");
            SqlBackupResult backupUserDataResult = sqlBackup.BackupDatabase("UserData", SqlBackupFolder, this.fileNamePreFix + "_Backup_UserData");
            bw.ReportProgress(0, "UserData: " + backupUserDataResult.Message);

            SqlBackupResult backupDataStoreResult = sqlBackup.BackupDatabase("DataStore", SqlBackupFolder, this.fileNamePreFix + "_Backup_DataStore");
            bw.ReportProgress(0, "DataStore: " + backupDataStoreResult.Message);

            SqlBackupResult backupAMOwnColorBankResult = sqlBackup.BackupDatabase("AMOwnColorBank", SqlBackupFolder, this.fileNamePreFix + "_Backup_AMOwnColorBank");
            bw.ReportProgress(0, "AMOwnColorBank: " + backupAMOwnColorBankResult.Message);
            bw.ReportProgress(0, string.Empty);
            return backupDataStoreResult.BackupSuccess && backupUserDataResult.BackupSuccess && backupAMOwnColorBankResult.BackupSuccess;
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.resultTextBox.Text += e.UserState + Environment.NewLine;
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                this.label1.Text = e.Error.Message;
                this.pictureBox1.Visible = false;
                this.button1.Enabled = true;
                this.EnableCloseButton();
            }
            else if (e.Cancelled)
            {
                label1.Text = "Process cancelled.";
                this.button1.Enabled = true;
            }
            else
            {
                this.label1.Text = e.Result.ToString();
                this.pictureBox1.Visible = false;
                this.button1.Enabled = true;
                this.EnableCloseButton();
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.resultTextBox.Clear();
            this.pictureBox1.Visible = true;
            this.button1.Enabled = false;
            this.DisableCloseButton();
            // start do work
            bw.RunWorkerAsync();
        }

        public void EnableCloseButton()
        {
            EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_ENABLED);
        }

        public void DisableCloseButton()
        {
            EnableMenuItem(GetSystemMenu(this.Handle, false), SC_CLOSE, MF_GRAYED);
        }
    }
}
