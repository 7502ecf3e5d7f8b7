using System;
using System.Diagnostics;
using System.IO;

namespace Maintenance.Diagnostics.Application
{
    public class AppInstall
    {
        public AppInstallResult Install(string fileName)
        {
            AppInstallResult installResult = new AppInstallResult();
            try
            {
                using (Process process = Process.Start(Path.Combine(AppDiagnoser.ExecutingDir, fileName)))
                {
                    process.WaitForExit();
                    installResult.ExitCode = process.ExitCode;
                    installResult.Message = string.Format("{0} finished with exit code {1}", fileName, process.ExitCode);
                }
            }
            catch (Exception e)
            {
                installResult.ExitCode = -1;
                installResult.Message = e.ToString();
            }
            return installResult;
        }
    }
}
