/*
 * Restores a database from a .bak file through SMO. RestoreDatabase checks that the backup exists
 * and connects. If the database is missing, it creates it with its data and log files in a shared
 * data folder. It then ends the database's sessions and runs a replacing restore. The instance
 * keeps the result, server and restore objects in fields that each call overwrites. Both the
 * connection helper and the Complete handler write into the current result, so it must exist
 * before either runs.
 */
using Maintenance.Diagnostics.Application;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

namespace Maintenance.Diagnostics.SqlServer
{
    public class SqlRestore
    {
        private Restore restore;
        private BackupDeviceItem restoreDeviceItem;
        private ServerConnection connection;
        private Database database;
        private Server server;
        /// <summary>
        /// Created anew at the start of each RestoreDatabase call and then filled in by the helper
        /// and the event handler.
        /// </summary>
        private SqlRestoreResult result;

        /// <summary>
        /// Returns Renlevel SQL data root folder, creates if not exists
        /// </summary>
        private static string RenlevelSqlDataFolder
        {
            get
            {
                // Builds a fixed path under the common application data folder and creates it on
                // first use, so the data and log file paths below point at an existing directory.
                var mixRoot = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\EvveVik\\EvveVik" +
                                       "\\SQLData";

                if (!Directory.Exists(mixRoot))
                {
                    Directory.CreateDirectory(mixRoot);
                }
                return mixRoot;
            }
        }

        public SqlRestoreResult RestoreDatabase(string databaseName, string address, string bakFileName)
        {
            result = new SqlRestoreResult();

            // For address C:\Backups and bakFileName nightly, the file read is
            // C:\Backups\nightly.bak, because the extension is always appended.
            var bakFile = Path.Combine(address, bakFileName+".bak");
            if (!File.Exists(bakFile))
            {
                // A missing backup returns RestoreSuccess true with this message, so callers must
                // read Message to tell it apart from a completed restore.
                result.RestoreSuccess = true;
                result.Message = "Restore could not be done because there is no backup file present";
                return result;
            }

            if (!EstablishServerConnection())
            {
                result.RestoreSuccess = false;
                return result;
            }

            if (!server.Databases.Contains(databaseName))
            {
                var db = new Database(server, databaseName);
                db.FileGroups.Add(new FileGroup(db, "PRIMARY"));

                // For databaseName Shop, this places Shop.mdf and Shop_log.ldf in the data folder.
                var dataFile = new DataFile(db.FileGroups["PRIMARY"], "PriValue", Path.Combine(RenlevelSqlDataFolder, databaseName+".mdf"));
                db.FileGroups["PRIMARY"].Files.Add(dataFile);

                var logFile = new LogFile(db, "Log", Path.Combine(RenlevelSqlDataFolder, databaseName + "_log.ldf"));
                db.LogFiles.Add(logFile);

                db.Create();

                db.Refresh();
            }

            try
            {
                // Open sessions on the database are ended so the restore can take it over. Any
                // failure here is ignored, and the restore is still attempted.
                server.KillAllProcesses(databaseName);
            }
            catch (Exception)
            {
            }

            database = server.Databases[databaseName];
            // ReplaceDatabase lets the backup overwrite the existing database, including one
            // created just above.
            restore = new Restore
            {
                Action = RestoreActionType.Database,
                Database = database.Name,
                ReplaceDatabase = true
            };
            restoreDeviceItem = new BackupDeviceItem(bakFile, DeviceType.File);
            restore.Devices.Add(restoreDeviceItem);

            // The handler is attached before SqlRestore runs, so on completion the server's
            // message replaces Message.
            restore.Complete += RestoreCompleted;
            try
            {
                restore.SqlRestore(server);
                result.RestoreSuccess = true;
                return result;
            }
            catch (Exception e)
            {
                result.RestoreSuccess = false;
                var message = e.Message;
                result.Message = message;
                if (e.InnerException != null)
                {
                    // The outer and inner exception messages are joined with a space.
                    result.Message = message + " " + e.InnerException.Message;
                }
            }

            return result;
        }

        private bool EstablishServerConnection()
        {
            connection = new ServerConnection(new SqlConnection(ConfigurationManager.ConnectionStrings["SqlServer"].ConnectionString));
            try
            {
                server = new Server(connection);
                server.ConnectionContext.Connect();
                return true;
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes into Message, and
                // RestoreDatabase returns failure without attempting the restore.
                result.Message = e.ToString();
                return false;
            }
        }

        private void RestoreCompleted(object sender, ServerMessageEventArgs e)
        {
            // Overwrites any earlier Message with the server's completion text.
            result.Message = e.Error.Message;
        }
    }
}
