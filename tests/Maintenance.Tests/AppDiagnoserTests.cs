using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using Maintenance.Diagnostics.Application;
using Microsoft.Win32;
using Xunit;

namespace Maintenance.Tests
{
    public class AppDiagnoserTests
    {
        public AppDiagnoserTests()
        {
            TestRegistry.Use();
        }

        [Fact]
        public void GetFileVersionReadsTheFileVersion()
        {
            Assembly library = typeof(AppDiagnoser).Assembly;
            Assert.Equal(library.GetCustomAttribute<AssemblyFileVersionAttribute>().Version, AppDiagnoser.GetFileVersion(library.Location));
        }

        [Fact]
        public void KillProcessEndsEveryProcessOfThatName()
        {
            string launcher = Path.Combine(Path.GetTempPath(), "Launcher");
            File.Copy("/bin/sleep", launcher, true);
            Process[] launchers = { Process.Start(launcher, "60"), Process.Start(launcher, "60") };

            AppDiagnoser.KillProcess("Launcher");

            Assert.All(launchers, process => Assert.True(process.HasExited));
            Assert.Empty(Process.GetProcessesByName("Launcher"));
        }

        [Fact]
        public void StartServiceLeavesARegisteredServiceRunning()
        {
            Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MixLogicAppServer").Close();

            AppDiagnoser.StartService("MixLogicAppServer");

            using (ServiceController service = new ServiceController("MixLogicAppServer"))
            {
                Assert.Equal(ServiceControllerStatus.Running, service.Status);
            }
            Assert.Throws<InvalidOperationException>(() => AppDiagnoser.StartService("NoSuchService"));
        }

        [Fact]
        public void SetServiceAutoStartSetsTheStartTypeToAutomatic()
        {
            const string ServiceKey = @"SYSTEM\CurrentControlSet\Services\SQLBrowser";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServiceKey))
            {
                key.SetValue("Start", 4);
            }

            AppDiagnoser.SetServiceAutoStart("SQLBrowser");

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ServiceKey))
            {
                Assert.Equal(2, key.GetValue("Start"));
                Assert.Equal(RegistryValueKind.DWord, key.GetValueKind("Start"));
            }
        }

        [Fact]
        public void UninstallRemovesAnInstalledProductOnly()
        {
            const string ProductKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{ColorManager}";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
            {
                key.SetValue("DisplayName", "JaltaVan Automotive and Aerospace Coatings Color Manager");
            }

            AppUninstallResult result = new AppUninstall().Uninstall("JaltaVan Automotive and Aerospace Coatings Color Manager");

            Assert.True(result.UninstallSuccess, result.Message);
            Assert.Null(Registry.LocalMachine.OpenSubKey(ProductKey));
            Assert.False(new AppUninstall().Uninstall("JaltaVan Automotive and Aerospace Coatings Color Manager").UninstallSuccess);
        }

        [Fact]
        public void InstallRunsSetupWhichInstallsColorManager()
        {
            string programFiles = Path.Combine(Path.GetTempPath(), "maintenance-tests-programfiles");
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", programFiles);

            AppInstallResult result = new AppInstall().Install("setup.exe");

            Assert.Equal(0, result.ExitCode);
            string launcher = Path.Combine(programFiles, @"JaltaVan\JaltaVan CR Color Manager\shared", "launcher.exe");
            Assert.Equal(AppDiagnoser.GetFileVersion(Path.Combine(AppDiagnoser.ExecutingDir, "setup.exe")), AppDiagnoser.GetFileVersion(launcher));
            Assert.True(new AppUninstall().Uninstall("JaltaVan Automotive and Aerospace Coatings Color Manager").UninstallSuccess);
        }

        [Fact]
        public void InstallOfAMissingInstallerFails()
        {
            AppInstallResult result = new AppInstall().Install("no-such-setup.exe");

            Assert.Equal(-1, result.ExitCode);
        }
    }
}
