// Stand-in for SQL Server Management Objects (SMO): only the members that the Maintenance library calls.
// It does its work by sending T-SQL over the SqlConnection that it was given (see stubs/SqlServer).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Common
{
    public class ConnectionFailureException : Exception
    {
        public ConnectionFailureException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ServerMessageEventArgs : EventArgs
    {
        public ServerMessageEventArgs(SqlError error)
        {
            Error = error;
        }

        public SqlError Error { get; private set; }
    }

    public class ServerConnection
    {
        public ServerConnection(SqlConnection sqlConnection)
        {
            SqlConnectionObject = sqlConnection;
        }

        public SqlConnection SqlConnectionObject { get; private set; }

        public void Connect()
        {
            if (SqlConnectionObject.State == ConnectionState.Open)
            {
                return;
            }

            try
            {
                SqlConnectionObject.Open();
            }
            catch (SqlException e)
            {
                throw new ConnectionFailureException("Failed to connect to server " + SqlConnectionObject.DataSource + ".", e);
            }
        }

        public void ExecuteNonQuery(string sqlCommand)
        {
            Connect();
            using (SqlCommand command = new SqlCommand(sqlCommand, SqlConnectionObject))
            {
                command.ExecuteNonQuery();
            }
        }

        public List<string> ExecuteWithResults(string sqlCommand)
        {
            Connect();
            List<string> firstColumn = new List<string>();
            using (SqlCommand command = new SqlCommand(sqlCommand, SqlConnectionObject))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    firstColumn.Add(reader.GetString(0));
                }
            }
            return firstColumn;
        }
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public enum BackupActionType { Database }

    public enum RestoreActionType { Database }

    public enum DeviceType { File }

    public class NamedSmoObject
    {
        public string Name { get; protected set; }

        internal static string Quote(string literal)
        {
            return "N'" + literal.Replace("'", "''") + "'";
        }

        internal static string Bracket(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }

    public class SmoCollection<T> : List<T> where T : NamedSmoObject
    {
        public T this[string name]
        {
            get { return this.FirstOrDefault(item => string.Equals(item.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
            Information = new Information(this);
        }

        public ServerConnection ConnectionContext { get; private set; }

        public Information Information { get; private set; }

        public SmoCollection<Database> Databases
        {
            get
            {
                SmoCollection<Database> databases = new SmoCollection<Database>();
                databases.AddRange(ConnectionContext.ExecuteWithResults("SELECT name FROM sys.databases").Select(name => new Database(this, name)));
                return databases;
            }
        }

        public void KillAllProcesses(string databaseName)
        {
            // The stand-in server keeps no session on a database between statements: there is nothing to end.
        }
    }

    public class Information
    {
        private readonly Server server;

        public Information(Server server)
        {
            this.server = server;
        }

        public Version Version
        {
            get { return new Version(server.ConnectionContext.ExecuteWithResults("SELECT SERVERPROPERTY('ProductVersion')").Single()); }
        }
    }

    public class Database : NamedSmoObject
    {
        private readonly Server server;

        public Database(Server server, string name)
        {
            this.server = server;
            Name = name;
            FileGroups = new SmoCollection<FileGroup>();
            LogFiles = new SmoCollection<LogFile>();
        }

        public SmoCollection<FileGroup> FileGroups { get; private set; }

        public SmoCollection<LogFile> LogFiles { get; private set; }

        public void Create()
        {
            server.ConnectionContext.ExecuteNonQuery(string.Format("CREATE DATABASE {0} ON PRIMARY {1} LOG ON {2}", Bracket(Name),
                string.Join(", ", FileGroups["PRIMARY"].Files.Select(file => file.Specification)),
                string.Join(", ", LogFiles.Select(file => file.Specification))));
        }

        public void Refresh()
        {
            // nothing of the database is kept here that the server could have changed
        }
    }

    public class FileGroup : NamedSmoObject
    {
        public FileGroup(Database database, string name)
        {
            Name = name;
            Files = new SmoCollection<DataFile>();
        }

        public SmoCollection<DataFile> Files { get; private set; }
    }

    public class DatabaseFile : NamedSmoObject
    {
        public string FileName { get; protected set; }

        internal string Specification
        {
            get { return string.Format("(NAME = {0}, FILENAME = {1})", Quote(Name), Quote(FileName)); }
        }
    }

    public class DataFile : DatabaseFile
    {
        public DataFile(FileGroup fileGroup, string name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }
    }

    public class LogFile : DatabaseFile
    {
        public LogFile(Database database, string name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }
    }

    public class BackupDeviceItem
    {
        public BackupDeviceItem(string name, DeviceType deviceType)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class BackupRestoreBase
    {
        public BackupRestoreBase()
        {
            Devices = new List<BackupDeviceItem>();
        }

        public string Database { get; set; }

        public List<BackupDeviceItem> Devices { get; private set; }

        public event EventHandler<ServerMessageEventArgs> Complete;

        internal string DeviceList
        {
            get { return string.Join(", ", Devices.Select(device => "DISK = " + NamedSmoObject.Quote(device.Name))); }
        }

        /// <summary>
        /// Runs the statement and raises Complete with the last message that the server sent with it
        /// </summary>
        internal void Execute(Server server, string sqlCommand)
        {
            SqlError lastMessage = null;
            SqlInfoMessageEventHandler onMessage = (sender, e) => lastMessage = e.Errors[e.Errors.Count - 1];
            server.ConnectionContext.SqlConnectionObject.InfoMessage += onMessage;
            try
            {
                server.ConnectionContext.ExecuteNonQuery(sqlCommand);
            }
            finally
            {
                server.ConnectionContext.SqlConnectionObject.InfoMessage -= onMessage;
            }

            if (Complete != null && lastMessage != null)
            {
                Complete(this, new ServerMessageEventArgs(lastMessage));
            }
        }
    }

    public class Backup : BackupRestoreBase
    {
        public BackupActionType Action { get; set; }

        public bool Initialize { get; set; }

        public void SqlBackup(Server server)
        {
            Execute(server, string.Format("BACKUP DATABASE {0} TO {1}{2}", NamedSmoObject.Bracket(Database), DeviceList, Initialize ? " WITH INIT" : string.Empty));
        }
    }

    public class Restore : BackupRestoreBase
    {
        public RestoreActionType Action { get; set; }

        public bool ReplaceDatabase { get; set; }

        public void SqlRestore(Server server)
        {
            Execute(server, string.Format("RESTORE DATABASE {0} FROM {1}{2}", NamedSmoObject.Bracket(Database), DeviceList, ReplaceDatabase ? " WITH REPLACE" : string.Empty));
        }
    }
}
