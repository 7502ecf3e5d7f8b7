// Stand-in for Color Manager's installer (setup.exe). Run, it installs a stand-in Color Manager and exits 0, or 1
// when it cannot: launcher.exe (a copy of this program, so of the same file version) in Color Manager's folder, the
// product's Uninstall key, the MixLogicAppServer service key, and Color Manager's settings key started anew, empty.
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Setup
{
    public static class Program
    {
        private const string ColorManagerKey = @"SOFTWARE\JaltaVan\Color Manager";

        public static int Main()
        {
            try
            {
                string programFiles = Environment.Is64BitOperatingSystem ? Environment.GetEnvironmentVariable("ProgramFiles(x86)") : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                string folder = Path.Combine(programFiles, @"JaltaVan\JaltaVan CR Color Manager\shared");
                Directory.CreateDirectory(folder);
                File.Copy(Assembly.GetExecutingAssembly().Location, Path.Combine(folder, "launcher.exe"), true);

                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\JaltaVan Color Manager"))
                {
                    product.SetValue("DisplayName", "JaltaVan Automotive and Aerospace Coatings Color Manager");
                    product.SetValue("InstallLocation", folder);
                }
                using (RegistryKey service = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\MixLogicAppServer"))
                {
                    service.SetValue("Start", 2);
                }
                Registry.LocalMachine.DeleteSubKeyTree(ColorManagerKey, false);
                Registry.LocalMachine.CreateSubKey(ColorManagerKey).Close();
                Console.WriteLine("Color Manager is installed in " + folder);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Color Manager could not be installed: " + e.Message);
                return 1;
            }
        }
    }
}
