namespace MaintenanceApp
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Management;
    using System.Security.Principal;
    using System.Threading;
    using System.Windows.Forms;
    using Maintenance.Diagnostics.Application;
    using Maintenance.Diagnostics.SqlServer;

    static class Program
    {
        /// <summary>
        /// Prevents multiple instances of the app from running
        /// </summary>
        private static readonly Mutex mutex = new Mutex(true, AppDomain.CurrentDomain.FriendlyName);

        private static string ColorManagerInstallationPath
        {
            get
            {
                var colorManagerInstallationpath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                if (AppDiagnoser.Architecture == Maintenance.Diagnostics.Application.Enum.Bitness.X64)
                {
                    colorManagerInstallationpath = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                }

                return Path.Combine(colorManagerInstallationpath, @"JaltaVan\JaltaVan CR Color Manager\shared");
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Don't allow another instance of this app to run.
            if (!mutex.WaitOne(TimeSpan.Zero, true))
            {
                MessageBox.Show(Properties.Resources.AlreadyRunning, Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }
           
            // Check if Color Manager is running, abort when still running
            if (IsColorManagerRunning())
            {
                MessageBox.Show(Properties.Resources.ColorManagerStillRunning, Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            // check if running as administrator
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            bool hasAdministrativeRight = principal.IsInRole(WindowsBuiltInRole.Administrator);
            if (!hasAdministrativeRight)
            {
                MessageBox.Show(Properties.Resources.AdminRightsRequired, Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
                return;
            }

            // show a warning to the user
           DialogResult dialogueResult = MessageBox.Show(Properties.Resources.RepairImportantText, Properties.Resources.DialogWarningCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
           if (dialogueResult == DialogResult.Cancel)
           {
               Application.Exit();
           }
           if (dialogueResult == DialogResult.OK)
           {
               // Run the application.
               if (SystemOk())
               {
                   Application.Run(new Form1());
                   return;
               }
               Application.Exit();
           }
        }

        private static bool IsColorManagerRunning()
        {
            // check if Color Manager is running
            Process[] colorManagerProcs = Process.GetProcessesByName("Launcher");
            return colorManagerProcs.Length > 0;
        }

        /// <summary>
        /// Checks to ensure that MS SQL is installed and is the correct version.
        /// </summary>
        /// <returns>True if all is ok.</returns>
        private static bool SystemOk()
        {
            if (!SqlDiagnoser.IsSqlInstalled())
            {
                MessageBox.Show(Properties.Resources.SqlNotInstalled, Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (!SqlDiagnoser.IsSqlVersionCorrect())
            {
                MessageBox.Show(Properties.Resources.SqlIncorrectVersion, Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string setupFilePath = Path.Combine(AppDiagnoser.ExecutingDir, "setup.exe");
            if (!AppDiagnoser.DoesFileExist(setupFilePath))
            {
                MessageBox.Show("The setup.exe does not exist. Make sure the repair tool is placed within the Color Manager installation root directory.", Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string launcherPath = Path.Combine(ColorManagerInstallationPath, "launcher.exe");
            if (!AppDiagnoser.DoesFileExist(launcherPath))
            {
                MessageBox.Show("Color manager is not installed.", Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            string installerVersion = AppDiagnoser.GetFileVersion(setupFilePath);
            string installedVersion = AppDiagnoser.GetFileVersion(launcherPath);

            if (installerVersion != installedVersion)
            {
                MessageBox.Show(string.Format("The repair tool can only be used on the same version of the installed version of Color Manager. Installed version: {0} required version: {1}", installedVersion, installerVersion), Properties.Resources.DialogErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }
    }
}
