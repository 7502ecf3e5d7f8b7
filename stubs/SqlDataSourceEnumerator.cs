// Stand-in for System.Data.Sql.SqlDataSourceEnumerator, whose GetDataSources Mono does not implement. The Maintenance
// library compiles it in place of System.Data's. It asks the SQL Server Browser of this machine (UDP 1434, request
// 0x03) for its instances and lists them in the columns of SQL Server's enumerator.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace System.Data.Sql
{
    internal class SqlDataSourceEnumerator
    {
        public static SqlDataSourceEnumerator Instance
        {
            get { return new SqlDataSourceEnumerator(); }
        }

        public DataTable GetDataSources()
        {
            DataTable dataSources = new DataTable("SqlDataSources");
            string[] columns = { "ServerName", "InstanceName", "IsClustered", "Version" };
            foreach (string column in columns)
            {
                dataSources.Columns.Add(column);
            }

            using (UdpClient browser = new UdpClient("localhost", 1434))
            {
                browser.Client.ReceiveTimeout = 1000;
                browser.Send(new byte[] { 0x03 }, 1);
                try
                {
                    IPEndPoint sender = null;
                    byte[] answer = browser.Receive(ref sender);
                    foreach (string instance in Encoding.ASCII.GetString(answer, 3, answer.Length - 3).Split(new[] { ";;" }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] fields = instance.Split(';');
                        dataSources.Rows.Add(Array.ConvertAll(columns, column => fields[Array.IndexOf(fields, column) + 1]));
                    }
                }
                catch (SocketException)
                {
                    // no SQL Server Browser answered: there are no instances to list
                }
            }
            return dataSources;
        }
    }
}
