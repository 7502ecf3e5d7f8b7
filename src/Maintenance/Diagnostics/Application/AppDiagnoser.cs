using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using Maintenance.Diagnostics.Application.Enum;
using Microsoft.Win32;

namespace Maintenance.Diagnostics.Application
{
    public static class AppDiagnoser
    {
        public static Bitness Architecture
        {
            get { return Environment.Is64BitOperatingSystem ? Bitness.X64 : Bitness.X86; }
        }

        /// <summary>
        /// Returns the folder of the running program
        /// </summary>
        public static string ExecutingDir
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static bool DoesFileExist(string filePath)
        {
            return File.Exists(filePath);
        }

        public static string GetFileVersion(string filePath)
        {
            return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
        }

        public static void KillProcess(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        public static void StartService(string serviceName)
        {
            using (ServiceController service = new ServiceController(serviceName))
            {
                if (service.Status != ServiceControllerStatus.Running)
                {
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
        }

        public static void SetServiceAutoStart(string serviceName)
        {
            using (RegistryKey serviceKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + serviceName, true))
            {
                serviceKey.SetValue("Start", 2, RegistryValueKind.DWord);
            }
        }
    }
}
