// Stand-in for Microsoft SQL Server: one named instance on this machine, for the repair kit's database checks, backups and restores.
// It answers the SQL Server Browser's instance lookups on UDP 127.0.0.1:1434 and TDS on a TCP port of 127.0.0.1,
// and runs only the statements that stubs/Smo and SqlDiagnoser send, over a plain text catalog of databases:
// one line a database, its name, state, data file and log file separated by tabs.
// Usage: mono SqlServer.exe INSTANCE VERSION [FOLDER]   (FOLDER holds catalog.txt; by default CommonApplicationData/MSSQL.INSTANCE)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace SqlServer
{
    public static class Program
    {
        private const string Name = @"\[((?:[^\]]|\]\])+)\]";
        private const string Text = @"N'((?:[^']|'')*)'";
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly object CatalogLock = new object();
        private static string instance;
        private static Version version;
        private static byte[] versionBytes;
        private static string catalogPath;

        public static void Main(string[] args)
        {
            instance = args[0];
            version = new Version(args[1]);
            versionBytes = new byte[] { (byte)version.Major, (byte)version.Minor, (byte)(version.Build >> 8), (byte)version.Build };
            string folder = args.Length > 2 ? args[2] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MSSQL." + instance);
            Directory.CreateDirectory(folder);
            catalogPath = Path.Combine(folder, "catalog.txt");
            File.AppendAllText(catalogPath, string.Empty);

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
            {
                key.SetValue("InstalledInstances", new[] { instance });
                key.Flush();
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\SQLBrowser"))
            {
                key.SetValue("Start", key.GetValue("Start", 3));
                key.Flush();
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            UdpClient browser = new UdpClient(new IPEndPoint(IPAddress.Loopback, 1434));
            new Thread(() => AnswerBrowser(browser, port)) { IsBackground = true }.Start();
            Console.WriteLine("SQL Server {0} {1} listens on 127.0.0.1:{2}, catalog {3}", instance, version, port, catalogPath);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// SQL Server Browser: a request for this machine's instances (0x03) or for this one by name (0x04) is answered
        /// 0x05, the length, and the instance's name, version and TCP port
        /// </summary>
        private static void AnswerBrowser(UdpClient browser, int port)
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] request = browser.Receive(ref sender);
                if (request[0] != 0x03 && (request.Length < 2 || request[0] != 0x04 || !string.Equals(Encoding.ASCII.GetString(request, 1, request.Length - 1).TrimEnd('\0'), instance, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }

                byte[] text = Encoding.ASCII.GetBytes(string.Format("ServerName;{0};InstanceName;{1};IsClustered;No;Version;{2};tcp;{3};;", Environment.MachineName, instance, version, port));
                byte[] answer = new byte[] { 0x05, (byte)text.Length, (byte)(text.Length >> 8) }.Concat(text).ToArray();
                browser.Send(answer, answer.Length, sender);
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(reply);
                        switch (type)
                        {
                            case 0x12: // PRELOGIN: version, and encryption not supported
                                writer.Write(new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF });
                                writer.Write(versionBytes);
                                writer.Write(new byte[] { 0, 0, 0x02 });
                                break;
                            case 0x10: // LOGIN7: any login is accepted
                                Token(writer, 0xE3, body => { body.Write((byte)7); body.Write((byte)Collation.Length); body.Write(Collation); body.Write((byte)0); });
                                Token(writer, 0xAD, body =>
                                {
                                    body.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
                                    WriteBVarChar(body, "Microsoft SQL Server");
                                    body.Write(versionBytes);
                                });
                                Done(writer, 0, 0);
                                break;
                            case 0x01: // SQL batch
                                int headers = BitConverter.ToInt32(message, 0);
                                Execute(writer, Encoding.Unicode.GetString(message, headers, message.Length - headers), new Dictionary<string, string>());
                                break;
                            case 0x03: // RPC: sp_executesql
                                Dictionary<string, string> parameters = ReadRpcParameters(message);
                                Execute(writer, parameters[string.Empty], parameters);
                                break;
                            default: // attention
                                Done(writer, 0x20, 0);
                                break;
                        }
                        WriteMessage(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFully(stream, header))
                {
                    return null;
                }
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                ReadFully(stream, payload);
                message.Write(payload, 0, payload.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int offset = 0, read; offset < buffer.Length; offset += read)
            {
                if ((read = stream.Read(buffer, offset, buffer.Length - offset)) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        private static void WriteMessage(Stream stream, byte[] message)
        {
            const int MaxPayload = 4088;
            byte packetId = 1;
            for (int offset = 0; offset == 0 || offset < message.Length; offset += MaxPayload)
            {
                int length = Math.Min(MaxPayload, message.Length - offset);
                bool last = offset + length >= message.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(message, offset, length);
            }
        }

        /// <summary>
        /// Reads the parameters of an sp_executesql call: the statement under the empty name, the others under their names
        /// </summary>
        private static Dictionary<string, string> ReadRpcParameters(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = reader.ReadInt32();
            if (reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != 10)
            {
                throw new IOException("Only sp_executesql is answered");
            }
            reader.ReadUInt16();

            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (reader.BaseStream.Position < message.Length)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte();
                byte type = reader.ReadByte();
                if (type != 0xE7)
                {
                    throw new IOException("Only nvarchar parameters are answered");
                }
                ushort maxLength = reader.ReadUInt16();
                reader.ReadBytes(5);
                MemoryStream value = new MemoryStream();
                if (maxLength == 0xFFFF)
                {
                    reader.ReadUInt64();
                    for (int chunk; (chunk = reader.ReadInt32()) != 0;)
                    {
                        value.Write(reader.ReadBytes(chunk), 0, chunk);
                    }
                }
                else
                {
                    ushort length = reader.ReadUInt16();
                    value.Write(reader.ReadBytes(length == 0xFFFF ? 0 : length), 0, length == 0xFFFF ? 0 : length);
                }
                string key = parameters.Count == 0 ? string.Empty : name;
                if (!parameters.ContainsKey(key))
                {
                    parameters.Add(key, Encoding.Unicode.GetString(value.ToArray()));
                }
            }
            return parameters;
        }

        private static void Execute(BinaryWriter writer, string statement, Dictionary<string, string> parameters)
        {
            statement = statement.Trim().TrimEnd(';');
            Match match;
            try
            {
                lock (CatalogLock)
                {
                    List<string[]> catalog = File.ReadAllLines(catalogPath).Where(line => line.Trim().Length > 0).Select(line => line.Split('\t')).ToList();
                    if (Regex.IsMatch(statement, @"^SELECT SERVERPROPERTY\('ProductVersion'\)$", RegexOptions.IgnoreCase))
                    {
                        Rows(writer, string.Empty, new[] { version.ToString() });
                    }
                    else if (Regex.IsMatch(statement, @"^SELECT name FROM sys\.databases$", RegexOptions.IgnoreCase))
                    {
                        Rows(writer, "name", catalog.Select(database => database[0]).ToArray());
                    }
                    else if ((match = Regex.Match(statement, @"^SELECT DATABASEPROPERTYEX \((?:@(\w+)|" + Text + @"), N'STATUS'\) AS N'Status'$", RegexOptions.IgnoreCase)).Success)
                    {
                        string name = match.Groups[1].Success ? parameters["@" + match.Groups[1].Value] : Literal(match.Groups[2].Value);
                        string[] database = Find(catalog, name);
                        Rows(writer, "Status", new[] { database == null ? null : database[1] });
                    }
                    else if ((match = Regex.Match(statement, @"^CREATE DATABASE " + Name + @" ON PRIMARY \(NAME = " + Text + ", FILENAME = " + Text + @"\) LOG ON \(NAME = " + Text + ", FILENAME = " + Text + @"\)$", RegexOptions.IgnoreCase)).Success)
                    {
                        string name = match.Groups[1].Value.Replace("]]", "]");
                        if (Find(catalog, name) != null)
                        {
                            throw new ServerError(1801, string.Format("Database '{0}' already exists. Choose a different database name.", name));
                        }
                        string dataFile = Literal(match.Groups[3].Value), logFile = Literal(match.Groups[5].Value);
                        Copy(null, dataFile, 5123, dataFile);
                        Copy(null, logFile, 5123, logFile);
                        File.AppendAllText(catalogPath, string.Join("\t", name, "ONLINE", dataFile, logFile) + Environment.NewLine);
                        Done(writer, 0, 0);
                    }
                    else if ((match = Regex.Match(statement, "^(BACKUP|RESTORE) DATABASE " + Name + " (?:TO|FROM) DISK = " + Text + "(?: WITH (?:INIT|REPLACE))?$", RegexOptions.IgnoreCase)).Success)
                    {
                        bool backup = match.Groups[1].Value.ToUpperInvariant() == "BACKUP";
                        string name = match.Groups[2].Value.Replace("]]", "]"), device = Literal(match.Groups[3].Value);
                        string[] database = Find(catalog, name);
                        if (database == null)
                        {
                            throw new ServerError(911, string.Format("Database '{0}' does not exist. Make sure that the name is entered correctly.", name));
                        }
                        long bytes = backup ? Copy(database[2], device, 3201, device) : Copy(device, database[2], 3201, device);
                        Message(writer, 0xAB, 3014, 0, string.Format("{0} DATABASE successfully processed {1} bytes of database '{2}' {3} '{4}'.", match.Groups[1].Value.ToUpperInvariant(), bytes, name, backup ? "to" : "from", device));
                        Done(writer, 0, 0);
                    }
                    else
                    {
                        throw new ServerError(102, string.Format("Incorrect syntax near '{0}'.", statement));
                    }
                }
            }
            catch (ServerError e)
            {
                Message(writer, 0xAA, e.Number, 16, e.Message);
                Done(writer, 0x02, 0);
            }
        }

        private static string[] Find(List<string[]> catalog, string name)
        {
            return catalog.FirstOrDefault(database => string.Equals(database[0], name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Literal(string text)
        {
            return text.Replace("''", "'");
        }

        /// <summary>
        /// Copies a file (or creates an empty one when there is no source); a file that cannot be opened is the server's error
        /// </summary>
        private static long Copy(string from, string to, int errorNumber, string subject)
        {
            try
            {
                if (from == null)
                {
                    File.Create(to).Close();
                    return 0;
                }
                File.Copy(from, to, true);
                return new FileInfo(to).Length;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new ServerError(errorNumber, string.Format("Cannot open '{0}'. Operating system error: {1}", subject, e.Message));
            }
        }

        private static void Rows(BinaryWriter writer, string column, string[] values)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)1);
            writer.Write(0);
            writer.Write((ushort)1);
            writer.Write((byte)0xE7);
            writer.Write((ushort)8000);
            writer.Write(Collation);
            WriteBVarChar(writer, column);
            foreach (string value in values)
            {
                writer.Write((byte)0xD1);
                byte[] data = value == null ? null : Encoding.Unicode.GetBytes(value);
                writer.Write(data == null ? (ushort)0xFFFF : (ushort)data.Length);
                writer.Write(data ?? new byte[0]);
            }
            Done(writer, 0x10, values.Length);
        }

        private static void Message(BinaryWriter writer, byte token, int number, byte severity, string text)
        {
            Token(writer, token, body =>
            {
                body.Write(number);
                body.Write((byte)1);
                body.Write(severity);
                body.Write((ushort)text.Length);
                body.Write(Encoding.Unicode.GetBytes(text));
                WriteBVarChar(body, instance);
                WriteBVarChar(body, string.Empty);
                body.Write(1);
            });
        }

        private static void Token(BinaryWriter writer, byte token, Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            write(new BinaryWriter(body));
            writer.Write(token);
            writer.Write((ushort)body.Length);
            writer.Write(body.ToArray());
        }

        private static void Done(BinaryWriter writer, ushort status, long rows)
        {
            writer.Write((byte)0xFD);
            writer.Write(status);
            writer.Write((ushort)0);
            writer.Write(rows);
        }

        private static void WriteBVarChar(BinaryWriter writer, string text)
        {
            writer.Write((byte)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }

        private class ServerError : Exception
        {
            public ServerError(int number, string message) : base(message)
            {
                Number = number;
            }

            public int Number { get; private set; }
        }
    }
}
