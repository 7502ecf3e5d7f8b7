namespace Maintenance.Diagnostics.SqlServer
{
    public class SqlRestoreResult
    {
        public bool RestoreSuccess { get; set; }
        public string Message { get; set; }
    }
}
