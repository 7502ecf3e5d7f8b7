namespace Maintenance.Diagnostics.Application
{
    public class AppInstallResult
    {
        public int ExitCode { get; set; }
        public string Message { get; set; }
    }
}
