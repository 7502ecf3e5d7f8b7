/*
 * Outcome of a SQL Server backup: a success flag and a message.
 */
namespace Maintenance.Diagnostics.SqlServer
{
    public class SqlBackupResult
    {
        public bool BackupSuccess { get; set; }
        public string Message { get; set; }
    }
}
