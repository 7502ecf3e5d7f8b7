using Maintenance.Diagnostics.SqlServer;
using Microsoft.Win32;
using System.Data.SqlClient;
using Xunit;

namespace Maintenance.Tests
{
    public class SqlDiagnoserTests
    {
        public SqlDiagnoserTests()
        {
            TestRegistry.Use();
        }

        [Fact]
        public void IsSqlInstalledFollowsTheSqlServerKey()
        {
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server").Close();
            Assert.True(SqlDiagnoser.IsSqlInstalled());

            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Microsoft SQL Server");
            Assert.False(SqlDiagnoser.IsSqlInstalled());
        }

        [Fact]
        public void WhenNoServerAnswersTheVersionIsWrongAndTheStatusFails()
        {
            Assert.False(SqlDiagnoser.IsSqlVersionCorrect());
            Assert.Throws<SqlException>(() => SqlDiagnoser.GetSqlDatabaseStatus("UserData"));
        }
    }
}
