/*
 * Inspects the local SQL Server setup: it lists network instances after setting up the SQL Browser
 * service, reads database names and a database's status through the "SqlServer" connection string,
 * checks the registry for an installation, and tests the server version. Each static method opens
 * and disposes its own connection, so calls share no state and need no order.
 */
using Maintenance.Diagnostics.Application;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceProcess;

namespace Maintenance.Diagnostics.SqlServer
{
    public class SqlDiagnoser
    {
        public static DataTable GetSqlInstances()
        {
            // The browser service is set to automatic and started before the enumeration, so the
            // lookup runs with it active.
            AppDiagnoser.SetServiceAutoStart("SQLBrowser");

            AppDiagnoser.StartService("SQLBrowser");

            return SqlDataSourceEnumerator.Instance.GetDataSources();
        }

        public static List<string> GetSqlDatabases()
        {
            List<string> databaseList = new List<string>();

            // A missing "SqlServer" entry makes the indexer return null, so this throws before any
            // connection is made.
            using (SqlConnection connection = new SqlConnection(
                        ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString))
            {
                Server server = new Server(new ServerConnection(connection));
                databaseList.AddRange(server.Databases.Cast<Database>().Select(d => d.Name));
            }
            return databaseList;
        }

        public static DatabaseState? GetSqlDatabaseStatus(string sqlDatabase)
        {
            DatabaseState? dbStatus = null;
            using (SqlConnection sqlConnection = new SqlConnection(
                    ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString))
            {
                SqlCommand sqlCommand = new SqlCommand("SELECT DATABASEPROPERTYEX (@databaseName, N'STATUS') AS N'Status'", sqlConnection);
                // A null name is sent as DBNull. The server then returns a NULL status, the loop
                // body never runs, and the method returns null, as it does for an unknown
                // database.
                sqlCommand.Parameters.AddWithValue("@databaseName", (object)sqlDatabase ?? DBNull.Value);
                try
                {
                    sqlCommand.Connection.Open();
                    SqlDataReader dataReader = sqlCommand.ExecuteReader();

                    if (dataReader.HasRows)
                    {
                        while (dataReader.Read() && !dataReader.IsDBNull(0))
                        {
                            string status = dataReader.GetString(0);
                            // Text such as "ONLINE" maps by name onto DatabaseState. Text matching
                            // no member makes Enum.Parse throw ArgumentException, which the
                            // SqlException handler does not catch.
                            dbStatus = (DatabaseState)Enum.Parse(typeof(DatabaseState), status);
                        }
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ex);
                    // The error is printed and rethrown unchanged, and the finally block still
                    // closes the connection.
                    throw;
                }
                finally
                {
                    sqlCommand.Connection.Close();
                }
            }
            return dbStatus;
        }

        public static bool IsSqlInstalled()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server");

            return registryKey != null;
        }

        public static bool IsSqlVersionCorrect()
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(
                        ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString))
                {
                    Server server = new Server(new ServerConnection(connection));
                    Version mssqlserverVersion = server.Information.Version;

                    // Only version 10.50 with build 1600 or higher passes. For example, 10.50.4000
                    // passes, while 10.50.1599 and 11.0.2100 fail.
                    return mssqlserverVersion.Major == 10 && mssqlserverVersion.Minor == 50 && mssqlserverVersion.Build >= 1600;
                }
            }
            catch (ConnectionFailureException)
            {
                // Only connection failures become false, and other exceptions propagate.
                return false;
            }
        }
    }

    /// <summary>
    /// Member names must match the server's STATUS text exactly, because GetSqlDatabaseStatus
    /// parses it by name.
    /// </summary>
    public enum DatabaseState
    {
        ONLINE,
        OFFLINE,
        RESTORING,
        RECOVERING,
        RECOVERY_PENDING,
        SUSPECT,
        EMERGENCY
    }
}
