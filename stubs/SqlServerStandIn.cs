// Stand-in for SQL Server, the spatial database's server, which can't be had here: a small TDS listener
// on 127.0.0.1 at the port of a connection string. It answers the two statements the library sends: the
// layer-dictionary SELECT ("SELECT cols FROM table WHERE col=number"), evaluated on the tables the host
// put in Tables, and "EXECUTE <db>.<owner>.SDE_versions_def_delete @VersionOwner,@VersionShortName",
// which deletes that version from the in-memory geodatabase <db>. Anything else gets an error.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ESRI.ArcGIS.Geodatabase;

namespace Stubs
{
    public class SqlServerStandIn
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly Regex SelectStatement = new Regex(@"^\s*SELECT\s+(.+?)\s+FROM\s+(\S+)\s+WHERE\s+(\w+)\s*=\s*(-?\d+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex DeleteVersionStatement = new Regex(@"^\s*EXEC(?:UTE)?\s+(\w+)\.\w+\.SDE_versions_def_delete\s+@VersionOwner\s*,\s*@VersionShortName\s*$", RegexOptions.IgnoreCase);

        private readonly TcpListener m_Listener;
        public readonly Dictionary<string, DataTable> Tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);

        // Listens at the port of the connection string's Data Source ("host,port").
        public SqlServerStandIn(string ConnectionString)
        {
            string source = new SqlConnectionStringBuilder(ConnectionString).DataSource;
            // Only the port after the comma in Data Source is used; the host part is ignored and
            // the listener is always on loopback, whereas SQL Server listens on the addresses it
            // is configured for.
            m_Listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(source.Substring(source.IndexOf(',') + 1)));
            m_Listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client = m_Listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                byte type;
                byte[] message;
                try
                {
                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        MemoryStream reply = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(reply);
                        if (type == 0x12) WritePreLogin(writer);
                        else if (type == 0x10) WriteLogin(writer);
                        else if (type == 0x01 || type == 0x03) WriteResult(writer, type, message);
                        else continue;
                        WritePackets(stream, reply.ToArray());
                    }
                }
                catch (IOException)
                {
                    // the client went away
                }
            }
        }

        // A message is one or more packets; the last has bit 0x01 in its status.
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            byte[] header;
            do
            {
                header = ReadExactly(stream, 8);
                if (header == null) return null;
                type = header[0];
                byte[] body = ReadExactly(stream, (header[2] << 8 | header[3]) - 8);
                if (body == null) return null;
                message.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0) return null;
            }
            return buffer;
        }

        private static void WritePackets(Stream stream, byte[] reply)
        {
            const int MaxBody = 4096 - 8;
            for (int offset = 0, id = 1; offset < reply.Length || offset == 0; offset += MaxBody, id++)
            {
                int length = Math.Min(MaxBody, reply.Length - offset);
                bool last = offset + length >= reply.Length;
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, (byte)id, 0 };
                stream.Write(header, 0, 8);
                stream.Write(reply, offset, length);
                if (last) break;
            }
        }

        // VERSION and ENCRYPTION (0x02: not supported) options.
        private static void WritePreLogin(BinaryWriter writer)
        {
            writer.Write(new byte[] { 0x00, 0x00, 0x0B, 0x00, 0x06, 0x01, 0x00, 0x11, 0x00, 0x01, 0xFF, 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02 });
        }

        // ENVCHANGE (SQL collation), LOGINACK (TDS 7.4), DONE.
        private static void WriteLogin(BinaryWriter writer)
        {
            // Any login is acknowledged without looking at its user, password or database, whereas
            // SQL Server authenticates the login and can refuse it.
            WriteToken(writer, 0xE3, body => { body.Write((byte)7); WriteBVarChar(body, Collation); body.Write((byte)0); });
            WriteToken(writer, 0xAD, body =>
            {
                body.Write((byte)1);
                body.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                WriteBVarChar(body, "SqlServerStandIn");
                body.Write(new byte[] { 1, 0, 0, 0 });
            });
            WriteDone(writer, 0xFD, 0, 0, 0);
        }

        private void WriteResult(BinaryWriter writer, byte type, byte[] message)
        {
            byte doneToken = (byte)(type == 0x03 ? 0xFE : 0xFD);
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                string statement = type == 0x01 ? ReadBatch(message) : ReadRpc(message, parameters);
                Match match = SelectStatement.Match(statement);
                if (match.Success)
                {
                    WriteTable(writer, Select(match), doneToken);
                    return;
                }
                match = DeleteVersionStatement.Match(statement);
                // Only the SELECT shape and the version-delete procedure are understood; any other
                // statement, which SQL Server would parse and run, comes back as an error.
                if (!match.Success) throw new NotSupportedException("Statement not supported: " + statement);
                int deleted = InMemoryGeodatabase.Find(match.Groups[1].Value).DeleteVersion(parameters["@VersionOwner"] + "." + parameters["@VersionShortName"]);
                WriteDone(writer, doneToken, 0x10, 0xC4, deleted);
            }
            catch (Exception ex)
            {
                WriteToken(writer, 0xAA, body =>
                {
                    body.Write(50000);
                    body.Write((byte)1);
                    body.Write((byte)16);
                    body.Write((ushort)ex.Message.Length);
                    body.Write(Encoding.Unicode.GetBytes(ex.Message));
                    WriteBVarChar(body, "");
                    WriteBVarChar(body, "");
                    body.Write(1);
                });
                WriteDone(writer, doneToken, 0x02, 0, 0);
            }
        }

        // The rows of the table whose column equals the number, with the named columns.
        private DataTable Select(Match match)
        {
            DataTable table;
            lock (Tables)
                if (!Tables.TryGetValue(match.Groups[2].Value, out table)) throw new ArgumentException("Invalid object name '" + match.Groups[2].Value + "'.");
            string[] columns = match.Groups[1].Value.Split(',').Select(c => c.Trim()).ToArray();
            DataView view = new DataView(table, match.Groups[3].Value + "=" + match.Groups[4].Value, "", DataViewRowState.CurrentRows);
            return view.ToTable(false, columns);
        }

        // Header block (its length in its first 4 bytes), then UCS-2 text.
        private static string ReadBatch(byte[] message)
        {
            int start = BitConverter.ToInt32(message, 0);
            return Encoding.Unicode.GetString(message, start, message.Length - start);
        }

        // sp_executesql: the statement, its declarations, then the named nvarchar parameters.
        private static string ReadRpc(byte[] message, Dictionary<string, string> parameters)
        {
            int position = BitConverter.ToInt32(message, 0) + 6;
            List<string> values = new List<string>();
            while (position < message.Length)
            {
                string name = Encoding.Unicode.GetString(message, position + 1, message[position] * 2);
                position += 1 + message[position] * 2 + 1;
                // Only nvarchar parameters are read here; SQL Server accepts parameters of other
                // types too.
                if (message[position] != 0xE7) throw new NotSupportedException("Parameter type not supported: " + message[position]);
                int length = BitConverter.ToUInt16(message, position + 8);
                position += 10;
                string value = length == 0xFFFF ? null : Encoding.Unicode.GetString(message, position, length);
                position += length == 0xFFFF ? 0 : length;
                if (name != "") parameters[name] = value;
                values.Add(value);
            }
            return values[0];
        }

        private static void WriteTable(BinaryWriter writer, DataTable table, byte doneToken)
        {
            writer.Write((byte)0x81);
            writer.Write((ushort)table.Columns.Count);
            foreach (DataColumn column in table.Columns)
            {
                writer.Write(0);
                writer.Write((ushort)0x0001);
                if (column.DataType == typeof(string))
                {
                    writer.Write((byte)0xE7);
                    writer.Write((ushort)8000);
                    writer.Write(Collation);
                }
                else writer.Write(new byte[] { 0x26, 4 });
                WriteBVarChar(writer, column.ColumnName);
            }
            foreach (DataRow row in table.Rows)
            {
                writer.Write((byte)0xD1);
                foreach (DataColumn column in table.Columns)
                {
                    bool isNull = row.IsNull(column);
                    if (column.DataType == typeof(string))
                    {
                        byte[] text = isNull ? null : Encoding.Unicode.GetBytes((string)row[column]);
                        writer.Write((ushort)(isNull ? 0xFFFF : text.Length));
                        if (!isNull) writer.Write(text);
                    }
                    else
                    {
                        writer.Write((byte)(isNull ? 0 : 4));
                        if (!isNull) writer.Write(Convert.ToInt32(row[column]));
                    }
                }
            }
            WriteDone(writer, doneToken, 0x10, 0xC1, table.Rows.Count);
        }

        // The client counts rows affected only for a command other than SELECT (0xC1); 0xC4 is DELETE.
        private static void WriteDone(BinaryWriter writer, byte token, ushort status, ushort command, long count)
        {
            writer.Write(token);
            writer.Write(status);
            writer.Write(command);
            writer.Write(count);
        }

        private static void WriteToken(BinaryWriter writer, byte token, Action<BinaryWriter> write)
        {
            MemoryStream body = new MemoryStream();
            write(new BinaryWriter(body));
            writer.Write(token);
            writer.Write((ushort)body.Length);
            writer.Write(body.ToArray());
        }

        private static void WriteBVarChar(BinaryWriter writer, byte[] value)
        {
            writer.Write((byte)value.Length);
            writer.Write(value);
        }

        private static void WriteBVarChar(BinaryWriter writer, string value)
        {
            writer.Write((byte)value.Length);
            writer.Write(Encoding.Unicode.GetBytes(value));
        }
    }
}
