using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Maintenance.Diagnostics.SqlServer;
using Xunit;

namespace Maintenance.Tests
{
    [Collection("SqlServer")]
    public class SqlServerTests
    {
        private readonly SqlServerFixture sqlServer;

        public SqlServerTests(SqlServerFixture sqlServer)
        {
            this.sqlServer = sqlServer;
        }

        [Fact]
        public void IsSqlVersionCorrectAcceptsTheServersVersion()
        {
            Assert.True(SqlDiagnoser.IsSqlVersionCorrect());
        }

        [Fact]
        public void GetSqlInstancesStartsTheBrowserAndListsTheInstance()
        {
            DataTable instances = SqlDiagnoser.GetSqlInstances();

            Assert.Equal("EVVEVIK", instances.Rows.Cast<DataRow>().Single()["InstanceName"]);
            using (ServiceController browser = new ServiceController("SQLBrowser"))
            {
                Assert.Equal(ServiceControllerStatus.Running, browser.Status);
            }
        }

        [Fact]
        public void DatabasesAndTheirStatesComeFromTheServer()
        {
            Assert.Subset(new HashSet<string>(SqlDiagnoser.GetSqlDatabases()), new HashSet<string> { "UserData", "DataStore", "AMOwnColorBank" });
            Assert.Equal(DatabaseState.ONLINE, SqlDiagnoser.GetSqlDatabaseStatus("UserData"));
            Assert.Equal(DatabaseState.SUSPECT, SqlDiagnoser.GetSqlDatabaseStatus("DataStore"));
            Assert.Equal(DatabaseState.RECOVERY_PENDING, SqlDiagnoser.GetSqlDatabaseStatus("AMOwnColorBank"));
            Assert.Null(SqlDiagnoser.GetSqlDatabaseStatus("NoSuchDatabase"));
        }

        [Fact]
        public void RestoreBringsBackWhatWasBackedUp()
        {
            SqlBackupResult backupResult = new SqlBackup().BackupDatabase("UserData", sqlServer.Folder, "UserData");
            Assert.True(backupResult.BackupSuccess, backupResult.Message);
            Assert.Contains("BACKUP DATABASE successfully processed", backupResult.Message);

            File.WriteAllText(sqlServer.DataFile("UserData"), "damaged");
            SqlRestoreResult restoreResult = new SqlRestore().RestoreDatabase("UserData", sqlServer.Folder, "UserData");

            Assert.True(restoreResult.RestoreSuccess, restoreResult.Message);
            Assert.Contains("RESTORE DATABASE successfully processed", restoreResult.Message);
            Assert.Equal("UserData data", File.ReadAllText(sqlServer.DataFile("UserData")));
        }

        [Fact]
        public void RestoreCreatesADatabaseThatTheServerDoesNotHold()
        {
            File.WriteAllText(Path.Combine(sqlServer.Folder, "ColorBank.bak"), "ColorBank data");

            SqlRestoreResult result = new SqlRestore().RestoreDatabase("ColorBank", sqlServer.Folder, "ColorBank");

            Assert.True(result.RestoreSuccess, result.Message);
            Assert.Contains("ColorBank", SqlDiagnoser.GetSqlDatabases());
            Assert.Equal(DatabaseState.ONLINE, SqlDiagnoser.GetSqlDatabaseStatus("ColorBank"));
        }

        [Fact]
        public void BackupOfAMissingDatabaseFailsWithTheServersMessage()
        {
            SqlBackupResult result = new SqlBackup().BackupDatabase("NoSuchDatabase", sqlServer.Folder, "NoSuchDatabase");

            Assert.False(result.BackupSuccess);
            Assert.Contains("Database 'NoSuchDatabase' does not exist", result.Message);
        }
    }
}
