using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Maintenance.Tests
{
    /// <summary>
    /// Runs the SQL Server stand-in (stubs/SqlServer) as instance EVVEVIK over a catalog of its own:
    /// UserData, DataStore (SUSPECT) and AMOwnColorBank (RECOVERY_PENDING)
    /// </summary>
    public class SqlServerFixture : IDisposable
    {
        private readonly Process server;

        public SqlServerFixture()
        {
            TestRegistry.Use();
            SqlConnection.ClearAllPools();
            Folder = Path.Combine(Path.GetTempPath(), "maintenance-tests-sql-" + Guid.NewGuid());
            Directory.CreateDirectory(Folder);
            Dictionary<string, string> states = new Dictionary<string, string> { { "UserData", "ONLINE" }, { "DataStore", "SUSPECT" }, { "AMOwnColorBank", "RECOVERY_PENDING" } };
            foreach (string database in states.Keys)
            {
                File.WriteAllText(DataFile(database), database + " data");
                File.AppendAllText(Path.Combine(Folder, "catalog.txt"), string.Join("\t", database, states[database], DataFile(database), DataFile(database) + ".ldf") + "\n");
            }

            server = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServer.exe"), "EVVEVIK 10.50.1600.1 " + Folder)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            server.StandardOutput.ReadLine();
        }

        public string Folder { get; private set; }

        public string DataFile(string database)
        {
            return Path.Combine(Folder, database + ".mdf");
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
            SqlConnection.ClearAllPools();
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture>
    {
    }
}
