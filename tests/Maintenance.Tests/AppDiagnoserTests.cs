using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Maintenance.Diagnostics.Application;
using Xunit;

namespace Maintenance.Tests
{
    public class AppDiagnoserTests
    {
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
        public void InstallOfAMissingInstallerFails()
        {
            AppInstallResult result = new AppInstall().Install("no-such-setup.exe");

            Assert.Equal(-1, result.ExitCode);
        }
    }
}
