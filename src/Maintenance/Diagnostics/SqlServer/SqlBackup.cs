using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;

namespace Maintenance.Diagnostics.SqlServer
{
    public class SqlBackup
    {
        private Backup backup;
        private BackupDeviceItem backupDeviceItem;
        private ServerConnection connection;
        private Server server;
        private SqlBackupResult result;

        public SqlBackupResult BackupDatabase(string databaseName, string address, string bakFileName)
        {
            result = new SqlBackupResult();

            var bakFile = Path.Combine(address, bakFileName + ".bak");

            if (!EstablishServerConnection())
            {
                result.BackupSuccess = false;
                return result;
            }

            backup = new Backup
            {
                Action = BackupActionType.Database,
                Database = databaseName,
                Initialize = true
            };
            backupDeviceItem = new BackupDeviceItem(bakFile, DeviceType.File);
            backup.Devices.Add(backupDeviceItem);

            backup.Complete += BackupCompleted;
            try
            {
                backup.SqlBackup(server);
                result.BackupSuccess = true;
                return result;
            }
            catch (Exception e)
            {
                result.BackupSuccess = false;
                var message = e.Message;
                result.Message = message;
                if (e.InnerException != null)
                {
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
                result.Message = e.ToString();
                return false;
            }
        }

        private void BackupCompleted(object sender, ServerMessageEventArgs e)
        {
            result.Message = e.Error.Message;
        }
    }
}
