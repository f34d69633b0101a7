// Stand-in for SQL Server, which cannot run on these machines. It speaks just enough TDS 7.4 for
// System.Data.SqlClient (no encryption): it answers the login, then the parameterized statements
// that the library sends (through sp_executesql), from the tables of a DataSet:
//   - the existence check of DatabaseDefinitionStorage.IsDataTableExists (one INT, 1 or 0);
//   - EXEC sp_columns @table_name = @p (a COLUMN_NAME result set);
//   - select * from <table> where <column>=@p (the matching rows).
// Anything else, or a table it does not hold, is answered with an error of severity 16.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServer
{
    public class TdsServer
    {
        private const byte PacketPreLogin = 0x12;
        private const byte PacketLogin = 0x10;
        private const byte PacketRpc = 0x03;
        private const byte PacketReply = 0x04;
        private const int PacketSize = 4096;
        private const ushort SpExecuteSql = 10;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private static readonly Regex ExistsStatement = new Regex(
            @"^\s*if exists \(select \* from dbo\.sysobjects where .*QUOTENAME\((@\w+)\)", RegexOptions.IgnoreCase);
        private static readonly Regex ColumnsStatement = new Regex(
            @"^\s*EXEC\s+sp_columns\s+@table_name\s*=\s*(@\w+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex SelectStatement = new Regex(
            @"^\s*select\s+\*\s+from\s+(\w+)\s+where\s+(\w+)\s*=\s*(@\w+)\s*$", RegexOptions.IgnoreCase);

        private readonly DataSet database;
        private readonly TcpListener listener;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public TdsServer(int port, DataSet database)
        {
            this.database = database;
            // Binds to the loopback address only, so no other machine can connect, whereas SQL
            // Server can listen on every network interface.
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            listener.Start();
            Thread acceptThread = new Thread(AcceptClients);
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
            {
                foreach (TcpClient client in clients)
                    client.Close();
                clients.Clear();
            }
        }

        private void AcceptClients()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (clients)
                        clients.Add(client);
                    Thread clientThread = new Thread(() => Serve(client));
                    clientThread.IsBackground = true;
                    clientThread.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        byte[] reply;
                        if (type == PacketPreLogin)
                            reply = PreLoginReply();
                        else if (type == PacketLogin)
                            reply = LoginReply();
                        else if (type == PacketRpc)
                            reply = Execute(message);
                        else
                            reply = ErrorReply("Only parameterized statements (RPC) are supported.", 0xFD);
                        WriteMessage(stream, reply);
                    }
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                    clients.Remove(client);
            }
        }

        /// <summary>
        /// Reads packets up to the one marked end of message; null when the client closed.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            type = 0;
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            byte status;
            do
            {
                if (!ReadExactly(stream, header))
                    return null;
                type = header[0];
                status = header[1];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(stream, body))
                    return null;
                message.Write(body, 0, body.Length);
            }
            while ((status & 0x01) == 0);
            return message.ToArray();
        }

        private static bool ReadExactly(Stream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }

        private static void WriteMessage(Stream stream, byte[] message)
        {
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, message.Length - offset);
                bool last = offset + length == message.Length;
                int total = length + 8;
                byte[] header = { PacketReply, (byte)(last ? 1 : 0), (byte)(total >> 8), (byte)total, 0, 0, packetId++, 0 };
                stream.Write(header, 0, 8);
                stream.Write(message, offset, length);
                offset += length;
            }
            while (offset < message.Length);
            stream.Flush();
        }

        /// <summary>
        /// Options VERSION and ENCRYPTION (not supported), so no TLS follows.
        /// </summary>
        private static byte[] PreLoginReply()
        {
            return new byte[]
            {
                0x00, 0x00, 0x0B, 0x00, 0x06,
                0x01, 0x00, 0x11, 0x00, 0x01,
                0xFF,
                0x0C, 0x00, 0x00, 0x00, 0x00, 0x00,
                0x02
            };
        }

        /// <summary>
        /// Every login succeeds because the login message is never read, so user name, password and
        /// database go unchecked; SQL Server rejects unknown credentials.
        /// </summary>
        private static byte[] LoginReply()
        {
            TokenWriter tokens = new TokenWriter();
            tokens.Write((byte)0xE3);
            tokens.Write((ushort)(2 + Collation.Length + 1));
            tokens.Write((byte)7);
            tokens.Write((byte)Collation.Length);
            tokens.Write(Collation);
            tokens.Write((byte)0);

            tokens.Write((byte)0xE3);
            tokens.Write((ushort)(2 + 2 * 4 + 1));
            tokens.Write((byte)4);
            tokens.WriteBVarChar("4096");
            tokens.Write((byte)0);

            string programName = "SqlServer stand-in";
            tokens.Write((byte)0xAD);
            tokens.Write((ushort)(1 + 4 + 1 + 2 * programName.Length + 4));
            tokens.Write((byte)1);
            tokens.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            tokens.WriteBVarChar(programName);
            tokens.Write(new byte[] { 12, 0, 0, 0 });

            tokens.WriteDone(0xFD, 0, 0);
            return tokens.ToArray();
        }

        /// <summary>
        /// Reads an sp_executesql call: the statement, the declarations, then the named values.
        /// </summary>
        private byte[] Execute(byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message));
            reader.BaseStream.Position = reader.ReadInt32();
            if (reader.ReadUInt16() != 0xFFFF || reader.ReadUInt16() != SpExecuteSql)
                return ErrorReply("Only sp_executesql is supported.", 0xFE);
            reader.ReadUInt16();

            List<string> values = new List<string>();
            Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(reader.ReadBytes(2 * reader.ReadByte()));
                reader.ReadByte();
                // Only NVARCHAR parameters are accepted, and a call binding any other type fails
                // here, while SQL Server takes every parameter type.
                if (reader.ReadByte() != 0xE7)
                    return ErrorReply("Only NVARCHAR parameters are supported.", 0xFE);
                reader.ReadUInt16();
                reader.ReadBytes(Collation.Length);
                ushort length = reader.ReadUInt16();
                string value = length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
                values.Add(value);
                if (values.Count > 2)
                    parameters[name] = value;
            }
            return Answer(values.Count > 0 ? values[0] : string.Empty, parameters);
        }

        private byte[] Answer(string statement, Dictionary<string, string> parameters)
        {
            // Statements are recognized by pattern, never parsed or run. The existence check is
            // answered from the DataSet's table names rather than sysobjects, and differently
            // worded SQL that SQL Server would accept gets an error.
            Match match = ExistsStatement.Match(statement);
            if (match.Success)
            {
                int exists = FindTable(ParameterValue(parameters, match.Groups[1].Value)) == null ? 0 : 1;
                return ResultReply(new[] { string.Empty }, true, new List<object[]> { new object[] { exists } });
            }

            match = ColumnsStatement.Match(statement);
            if (match.Success)
            {
                string tableName = ParameterValue(parameters, match.Groups[1].Value);
                DataTable table = FindTable(tableName);
                if (table == null)
                    return InvalidObjectReply(tableName);
                List<object[]> rows = new List<object[]>();
                foreach (DataColumn column in table.Columns)
                    rows.Add(new object[] { column.ColumnName });
                // Only a COLUMN_NAME column is returned, in DataSet column order, whereas SQL
                // Server's sp_columns returns many more columns per row.
                return ResultReply(new[] { "COLUMN_NAME" }, false, rows);
            }

            match = SelectStatement.Match(statement);
            if (match.Success)
            {
                DataTable table = FindTable(match.Groups[1].Value);
                if (table == null)
                    return InvalidObjectReply(match.Groups[1].Value);
                if (!table.Columns.Contains(match.Groups[2].Value))
                    return ErrorReply(string.Format("Invalid column name '{0}'.", match.Groups[2].Value), 0xFE);
                string value = ParameterValue(parameters, match.Groups[3].Value);
                List<string> names = new List<string>();
                foreach (DataColumn column in table.Columns)
                    names.Add(column.ColumnName);
                List<object[]> rows = new List<object[]>();
                foreach (DataRow row in table.Rows)
                {
                    // Rows match on exact, case-sensitive equality between the cell's ToString
                    // text and the parameter, while SQL Server compares by the column's type and
                    // collation. As in SQL Server, a null parameter matches no row.
                    if (value != null && !row.IsNull(match.Groups[2].Value) && row[match.Groups[2].Value].ToString() == value)
                        rows.Add(row.ItemArray);
                }
                return ResultReply(names.ToArray(), false, rows);
            }

            return ErrorReply("The stand-in does not support this statement.", 0xFE);
        }

        private static string ParameterValue(Dictionary<string, string> parameters, string name)
        {
            string value;
            parameters.TryGetValue(name, out value);
            return value;
        }

        private DataTable FindTable(string name)
        {
            foreach (DataTable table in database.Tables)
            {
                if (string.Equals(table.TableName, name, StringComparison.OrdinalIgnoreCase))
                    return table;
            }
            return null;
        }

        private static byte[] InvalidObjectReply(string tableName)
        {
            return ErrorReply(string.Format("Invalid object name '{0}'.", tableName), 0xFE);
        }

        /// <summary>
        /// One result set (every column INT when isInt, else NVARCHAR), then the end of the call.
        /// </summary>
        private static byte[] ResultReply(string[] columns, bool isInt, List<object[]> rows)
        {
            TokenWriter tokens = new TokenWriter();
            tokens.Write((byte)0x81);
            tokens.Write((ushort)columns.Length);
            foreach (string column in columns)
            {
                tokens.Write(0);
                tokens.Write((ushort)0x0001);
                if (isInt)
                {
                    tokens.Write((byte)0x26);
                    tokens.Write((byte)4);
                }
                else
                {
                    // Each non-INT column is declared NVARCHAR and sent as text, whatever the
                    // DataColumn's type, whereas SQL Server sends each column in its own type.
                    tokens.Write((byte)0xE7);
                    tokens.Write((ushort)8000);
                    tokens.Write(Collation);
                }
                tokens.WriteBVarChar(column);
            }

            foreach (object[] row in rows)
            {
                tokens.Write((byte)0xD1);
                foreach (object value in row)
                {
                    if (isInt)
                    {
                        tokens.Write((byte)4);
                        tokens.Write((int)value);
                    }
                    else if (value == null || value == DBNull.Value)
                    {
                        tokens.Write((ushort)0xFFFF);
                    }
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes(value.ToString());
                        tokens.Write((ushort)text.Length);
                        tokens.Write(text);
                    }
                }
            }

            tokens.WriteDone(0xFF, 0x10, rows.Count);
            tokens.Write((byte)0x79);
            tokens.Write(0);
            tokens.WriteDone(0xFE, 0, 0);
            return tokens.ToArray();
        }

        /// <summary>
        /// An ERROR token of severity 16, then DONE (or DONEPROC for a call) marked as an error.
        /// </summary>
        private static byte[] ErrorReply(string text, byte doneToken)
        {
            string serverName = "SqlServer stand-in";
            TokenWriter tokens = new TokenWriter();
            tokens.Write((byte)0xAA);
            tokens.Write((ushort)(4 + 1 + 1 + 2 + 2 * text.Length + 1 + 2 * serverName.Length + 1 + 4));
            tokens.Write(208);
            tokens.Write((byte)1);
            tokens.Write((byte)16);
            tokens.Write((ushort)text.Length);
            tokens.Write(Encoding.Unicode.GetBytes(text));
            tokens.WriteBVarChar(serverName);
            tokens.WriteBVarChar(string.Empty);
            tokens.Write(1);
            tokens.WriteDone(doneToken, 0x02, 0);
            return tokens.ToArray();
        }

        private class TokenWriter : BinaryWriter
        {
            public TokenWriter() : base(new MemoryStream())
            {
            }

            public void WriteBVarChar(string text)
            {
                Write((byte)text.Length);
                Write(Encoding.Unicode.GetBytes(text));
            }

            public void WriteDone(byte token, ushort status, long rowCount)
            {
                Write(token);
                Write(status);
                Write((ushort)0);
                Write(rowCount);
            }

            public byte[] ToArray()
            {
                return ((MemoryStream)BaseStream).ToArray();
            }
        }
    }
}
