/*
 * Outcome of AppUninstall.Uninstall: a success flag, plus "Done" or exception text.
 */
namespace Maintenance.Diagnostics.Application
{
    public class AppUninstallResult
    {
        public bool UninstallSuccess { get; set; }
        public string Message { get; set; }
    }
}
