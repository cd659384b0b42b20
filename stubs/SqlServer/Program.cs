// SQL Server stand-in: SQL Server can't be had on these machines, so this small TDS server answers the
// requests that System.Data.SqlClient makes (pre-login without encryption, login, SQL batches, RPC calls of
// stored procedures and sp_executesql, transaction requests) and runs each of them on MariaDB through
// MySqlConnector, in the MariaDB database named by the login's Initial Catalog, with the login's user and
// password. No canned answers: all data comes from MariaDB. A stored procedure call becomes a CALL with the
// arguments in the procedure's own order, read from information_schema; a MariaDB parameter named like the
// SQL Server one without '@' (a leading "p_" is allowed) takes its value, and an OUT parameter ReturnValue
// that the caller does not pass gives the procedure's return status. T-SQL text is made fit for MariaDB as
// Tsql.cs says; the rest goes to MariaDB as it is.
// Settings (App.config, or environment variables SQLSERVER_STANDIN_<NAME>): Port, MariaDbHost, MariaDbPort.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    static class Program
    {
        static void Main()
        {
            int port = int.Parse(Setting("Port", "14330"));
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:{0}, MariaDB at {1}:{2}", port, Setting("MariaDbHost", "127.0.0.1"), Setting("MariaDbPort", "3306"));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
            }
        }

        public static string Setting(string name, string fallback) =>
            Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_" + name.ToUpperInvariant()) ?? ConfigurationManager.AppSettings[name] ?? fallback;
    }

    /// <summary>An error to send back to the client as an ERROR token (a SqlException there).</summary>
    class TdsError : Exception
    {
        public readonly int Number;
        public TdsError(int number, string message) : base(message) { Number = number; }
    }

    /// <summary>One client connection and the MariaDB connection that serves it.</summary>
    class Session
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        const ushort CmdSelect = 0xC1, CmdExecute = 0xE0;
        /// <summary>
        /// Index 5 is the snapshot level of the TDS begin request. It runs as SERIALIZABLE here,
        /// where SQL Server would use row versioning.
        /// </summary>
        static readonly string[] IsolationLevels = { null, "READ UNCOMMITTED", "READ COMMITTED", "REPEATABLE READ", "SERIALIZABLE", "SERIALIZABLE" };

        readonly TcpClient _client;
        readonly NetworkStream _net;
        readonly MemoryStream _buf = new MemoryStream();
        readonly BinaryWriter _w;
        MySqlConnection _db;
        string _loginDatabase;
        int _reset;
        int _packetSize = 4096;
        long _transaction;

        public Session(TcpClient client)
        {
            _client = client;
            _net = client.GetStream();
            _w = new BinaryWriter(_buf, Encoding.Unicode);
        }

        public void Run()
        {
            try
            {
                for (byte[] body; (body = ReadMessage(out byte type)) != null;)
                {
                    _buf.SetLength(0);
                    if (_reset != 0 && _db != null) ResetSession();
                    if (!Handle(type, new TdsReader(body))) break;
                }
            }
            catch (IOException) { }
            catch (Exception ex) { Console.WriteLine("connection ended: " + ex); }
            finally
            {
                _db?.Dispose();
                _client.Close();
            }
        }

        /// <summary>Reads one message (all its packets up to end-of-message); null when the client has gone.</summary>
        byte[] ReadMessage(out byte type)
        {
            type = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            do
            {
                if (!ReadFully(header, 8)) return null;
                type = header[0];
                _reset |= header[1] & 0x18;                         // RESETCONNECTION(SKIPTRAN): a pooled connection taken again
                var part = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadFully(part, part.Length)) return null;
                body.Write(part, 0, part.Length);
            } while ((header[1] & 0x01) == 0);
            return body.ToArray();
        }

        bool ReadFully(byte[] into, int count)
        {
            for (int got = 0, n; got < count; got += n)
                if ((n = _net.Read(into, got, count - got)) <= 0) return false;
            return true;
        }

        /// <summary>Sends what the handlers wrote to _buf as one message of type 0x04 (tabular result).</summary>
        void Send()
        {
            byte[] all = _buf.ToArray();
            int room = _packetSize - 8, id = 1, at = 0;
            do
            {
                int n = Math.Min(room, all.Length - at);
                bool last = at + n == all.Length;
                var packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Bytes 4 and 5 of each header stay zero, where SQL Server puts the session's
                // SPID.
                packet[6] = (byte)id++;
                Array.Copy(all, at, packet, 8, n);
                _net.Write(packet, 0, packet.Length);
                at += n;
            } while (at < all.Length);
            _buf.SetLength(0);
        }

        bool Handle(byte type, TdsReader r)
        {
            switch (type)
            {
                case 0x12: PreLogin(); return true;
                case 0x10: return Login(r);
                // An attention only gets its DONE acknowledgement. Each request runs to its end
                // before the next message is read, so there is nothing to cancel, unlike SQL
                // Server, which stops the request in progress.
                case 0x06: WriteDone(Done, DoneAttn, 0, 0); break;
                default:
                    try
                    {
                        if (type == 0x01) Batch(r);
                        else if (type == 0x03) Rpc(r);
                        else if (type == 0x0E) TransactionRequest(r);
                        else throw new TdsError(0, $"TDS message type 0x{type:X2} is not handled by the stand-in");
                    }
                    catch (Exception ex)
                    {
                        int number = ex is MySqlException my ? my.Number : ex is TdsError te ? te.Number : 0;
                        Console.WriteLine("error {0}: {1}", number, ex.Message);
                        _buf.SetLength(0);                          // no half-written token goes out
                        WriteError(number, ex.Message, 16);
                        WriteDone(type == 0x03 ? DoneProc : Done, DoneError, 0, 0);
                    }
                    break;
            }
            Send();
            return true;
        }

        void PreLogin()
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID (empty), MARS (off), then their data.
            byte[] options = { 0x00, 6, 0x01, 1, 0x02, 1, 0x03, 0, 0x04, 1 };
            int at = options.Length / 2 * 5 + 1;
            foreach (int i in new[] { 0, 2, 4, 6, 8 })
            {
                _w.Write(options[i]);
                _w.Write((byte)(at >> 8)); _w.Write((byte)at);
                _w.Write((byte)0); _w.Write(options[i + 1]);
                at += options[i + 1];
            }
            _w.Write((byte)0xFF);
            _w.Write(new byte[] { 11, 0, 0x0C, 0x38, 0, 0, 0x02, 0x00, 0x00 });
            Send();
        }

        bool Login(TdsReader r)
        {
            _packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(Fixed(r, 8, 4), 0)));
            // Only the user name, password and database of LOGIN7 are read. Integrated (SSPI)
            // sign-in, language and the other login fields that SQL Server honours are ignored, so
            // an SSPI login reaches MariaDB with no user name.
            string user = LoginString(r, 40), password = LoginString(r, 44, true), database = _loginDatabase = LoginString(r, 68);
            try
            {
                var csb = new MySqlConnectionStringBuilder
                {
                    Server = Program.Setting("MariaDbHost", "127.0.0.1"),
                    Port = uint.Parse(Program.Setting("MariaDbPort", "3306")),
                    UserID = user, Password = password, Database = database,
                    AllowUserVariables = true, ConvertZeroDateTime = true, Pooling = false, DefaultCommandTimeout = 0,
                };
                _db = new MySqlConnection(csb.ConnectionString);
                _db.Open();
            }
            catch (MySqlException ex)
            {
                WriteError(18456, $"Login failed for user '{user}'. {ex.Message}", 14);
                WriteDone(Done, DoneError, 0, 0);
                Send();
                return false;
            }
            EnvChange(1, database.Length > 0 ? database : "master", "master");
            Token(0xE3, w => { w.Write((byte)7); w.Write((byte)5); w.Write(TypeInfo.DefaultCollation); w.Write((byte)0); });
            EnvChange(4, _packetSize.ToString(), "4096");
            Token(0xAD, w =>
            {
                w.Write((byte)1);                                   // T-SQL
                w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });     // TDS 7.4, as the client asks
                WriteBVarChar(w, "Microsoft SQL Server");
                w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            });
            WriteDone(Done, 0, 0, 0);
            Send();
            return true;
        }

        /// <summary>As SQL Server does for a pooled connection taken again: no open transaction, the login's database.</summary>
        void ResetSession()
        {
            // Only the open transaction and the database are reset. SQL Server's reset also drops
            // temporary tables and restores SET options, while MariaDB session variables, such as
            // the _standin_out ones, survive here.
            if ((_reset & 0x08) != 0) Execute("ROLLBACK", new List<MySqlParameter>());
            _reset = 0;
            if (_loginDatabase.Length > 0 && _db.Database != _loginDatabase) _db.ChangeDatabase(_loginDatabase);
        }

        static byte[] Fixed(TdsReader r, int offset, int n) { r.Pos = offset; return r.Bytes(n); }

        /// <summary>A string of LOGIN7 whose offset and length stand at the given place; the password is unscrambled.</summary>
        static string LoginString(TdsReader r, int at, bool scrambled = false)
        {
            r.Pos = at;
            int offset = r.U16(), length = r.U16();
            r.Pos = offset;
            byte[] b = r.Bytes(2 * length);
            if (scrambled)
                for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)((x << 4 | x >> 4) & 0xFF); }
            return Encoding.Unicode.GetString(b);
        }

        void Batch(TdsReader r)
        {
            r.SkipAllHeaders();
            string sql = r.Chars((r.Remaining()) / 2);
            Console.WriteLine("batch: " + sql.Split('\n')[0]);
            string database = _db.Database;
            long count = Tsql.IsEmpty(sql) ? -1 : Query(Tsql.Translate(sql), new List<MySqlParameter>(), Done);
            if (_db.Database != database) EnvChange(1, _db.Database, database);     // after USE
            WriteDone(Done, count >= 0 ? DoneCount : (ushort)0, 0, Math.Max(count, 0));
        }

        class RpcParam { public string Name; public bool Output; public TypeInfo Type; public object Value; public int Ordinal; }

        void Rpc(TdsReader r)
        {
            r.SkipAllHeaders();
            int nameLength = r.U16();
            // Only procedure id 10 (sp_executesql) is known by id. Other ids, such as those of
            // sp_prepare or sp_execute, become "?", which Call reports as a procedure not found.
            string proc = nameLength == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.Chars(nameLength);
            r.U16();                                                // option flags
            var args = new List<RpcParam>();
            while (!r.AtEnd && r.Peek() < 0x80)
            {
                var p = new RpcParam { Name = r.BVarChar(), Output = (r.U8() & 0x01) != 0, Ordinal = args.Count };
                p.Type = TypeInfo.Read(r);
                p.Value = p.Type.ReadValue(r);
                args.Add(p);
            }
            Console.WriteLine("rpc: {0} ({1})", proc, string.Join(", ", args.Select(a => a.Name)));
            int status = 0;
            var outputs = new List<RpcParam>();
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var values = args.Skip(2).Select(a => new MySqlParameter(a.Name, a.Value)).ToList();
                long count = Tsql.IsEmpty((string)args[0].Value) ? -1 : Query(Tsql.Translate((string)args[0].Value), values, DoneInProc);
                if (count >= 0) WriteDone(DoneInProc, DoneMore | DoneCount, 0, count);
            }
            else
                status = Call(proc, args, outputs);
            _w.Write((byte)0x79);                                   // RETURNSTATUS
            _w.Write(status);
            foreach (RpcParam p in outputs)
            {
                _w.Write((byte)0xAC);                               // RETURNVALUE
                _w.Write((ushort)p.Ordinal);
                WriteBVarChar(_w, p.Name);
                _w.Write((byte)0x01);
                _w.Write(0u);
                _w.Write((ushort)0x0001);
                p.Type.Write(_w);
                p.Type.WriteValue(_w, p.Value);
            }
            WriteDone(DoneProc, 0, CmdExecute, 0);
        }

        /// <summary>Calls a MariaDB procedure; fills outputs with the OUT values the caller asked for; returns the status.</summary>
        int Call(string proc, List<RpcParam> args, List<RpcParam> outputs)
        {
            // The schema and database parts of the name are dropped, and the procedure is looked
            // up in the current MariaDB database only, whereas SQL Server resolves the schema.
            string name = Regex.Replace(proc, @"[\[\]`]", "").Split('.').Last();
            var declared = new List<(string Name, string Mode)>();
            using (var cmd = new MySqlCommand(
                "SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r LEFT JOIN information_schema.PARAMETERS p " +
                "ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME AND p.ROUTINE_TYPE = 'PROCEDURE' " +
                "WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_NAME = @name AND r.ROUTINE_TYPE = 'PROCEDURE' ORDER BY p.ORDINAL_POSITION", _db))
            {
                cmd.Parameters.AddWithValue("@name", name);
                using (var reader = cmd.ExecuteReader())
                {
                    bool found = false;
                    while (reader.Read())
                    {
                        found = true;
                        if (!reader.IsDBNull(0)) declared.Add((reader.GetString(0), reader.GetString(1)));
                    }
                    if (!found) throw new TdsError(2812, $"Could not find stored procedure '{proc}'.");
                }
            }

            var values = new List<MySqlParameter>();
            var callArgs = new List<string>();
            var presets = new List<string>();
            var reads = new List<(string Variable, RpcParam Param)>();
            string statusVariable = null;
            for (int i = 0; i < declared.Count; i++)
            {
                string bare = Regex.Replace(declared[i].Name, "^p_", "", RegexOptions.IgnoreCase);
                RpcParam given = args.FirstOrDefault(a => a.Name.TrimStart('@').Equals(declared[i].Name, StringComparison.OrdinalIgnoreCase))
                              ?? args.FirstOrDefault(a => a.Name.TrimStart('@').Equals(bare, StringComparison.OrdinalIgnoreCase));
                values.Add(new MySqlParameter("@a" + i, given?.Value ?? DBNull.Value));
                if (declared[i].Mode == "IN") { callArgs.Add("@a" + i); continue; }
                string variable = "@_standin_out" + i;
                callArgs.Add(variable);
                presets.Add($"{variable} = @a{i}");
                if (given != null && given.Output) reads.Add((variable, given));
                else if (given == null && bare.Equals("ReturnValue", StringComparison.OrdinalIgnoreCase)) statusVariable = variable;
            }
            if (presets.Count > 0) Execute("SET " + string.Join(", ", presets), values);
            long count = Query($"CALL `{name}`({string.Join(", ", callArgs)})", values, DoneInProc);
            if (count >= 0) WriteDone(DoneInProc, DoneMore | DoneCount, 0, count);

            int status = 0;
            if (reads.Count > 0 || statusVariable != null)
                using (var cmd = new MySqlCommand("SELECT " + string.Join(", ", reads.Select(x => x.Variable).Concat(new[] { statusVariable ?? "0" })), _db))
                using (var reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    for (int i = 0; i < reads.Count; i++) { reads[i].Param.Value = reader.GetValue(i); outputs.Add(reads[i].Param); }
                    if (!reader.IsDBNull(reads.Count)) status = Convert.ToInt32(reader.GetValue(reads.Count));
                }
            return status;
        }

        /// <summary>Runs SQL on MariaDB and writes each result set (COLMETADATA, ROWs, DONE with its row count);
        /// returns the rows affected (-1 when none were).</summary>
        long Query(string sql, List<MySqlParameter> values, byte doneToken)
        {
            using (var cmd = new MySqlCommand(sql, _db))
            {
                cmd.Parameters.AddRange(values.Select(v => v.Clone()).ToArray());
                using (var reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount == 0) continue;
                        var types = WriteColumns(reader);
                        long rows = 0;
                        while (reader.Read())
                        {
                            _w.Write((byte)0xD1);
                            for (int i = 0; i < types.Length; i++) types[i].WriteValue(_w, reader.IsDBNull(i) ? null : reader.GetValue(i));
                            rows++;
                        }
                        WriteDone(doneToken, DoneMore | DoneCount, CmdSelect, rows);
                    } while (reader.NextResult());
                    reader.Close();
                    return reader.RecordsAffected;
                }
            }
        }

        TypeInfo[] WriteColumns(MySqlDataReader reader)
        {
            DataTable schema = reader.GetSchemaTable();
            var types = new TypeInfo[reader.FieldCount];
            _w.Write((byte)0x81);
            _w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                DataRow c = schema.Rows[i];
                types[i] = TypeInfo.ForColumn((MySqlDbType)c["ProviderType"], Convert.ToInt64(c["ColumnSize"]),
                    c["NumericPrecision"] is DBNull ? 0 : Convert.ToInt32(c["NumericPrecision"]), c["NumericScale"] is DBNull ? 0 : Convert.ToInt32(c["NumericScale"]));
                _w.Write(0u);                                       // user type
                // Every column is marked nullable with user type 0, whatever MariaDB reports. SQL
                // Server sends each column's real nullability and flags such as identity.
                _w.Write((ushort)0x0001);                           // nullable
                types[i].Write(_w);
                WriteBVarChar(_w, reader.GetName(i));
            }
            return types;
        }

        void Execute(string sql, List<MySqlParameter> values)
        {
            using (var cmd = new MySqlCommand(sql, _db))
            {
                cmd.Parameters.AddRange(values.Select(v => v.Clone()).ToArray());
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>Begin, commit, roll back (to a save point) and save, as SqlTransaction asks for them.</summary>
        void TransactionRequest(TdsReader r)
        {
            r.SkipAllHeaders();
            int request = r.U16();
            byte[] descriptor = BitConverter.GetBytes(_transaction);
            switch (request)
            {
                case 5:
                    int isolation = r.U8();
                    if (isolation > 0 && isolation < IsolationLevels.Length) Execute("SET TRANSACTION ISOLATION LEVEL " + IsolationLevels[isolation], new List<MySqlParameter>());
                    Execute("START TRANSACTION", new List<MySqlParameter>());
                    descriptor = BitConverter.GetBytes(++_transaction);
                    Token(0xE3, w => { w.Write((byte)8); w.Write((byte)8); w.Write(descriptor); w.Write((byte)0); });
                    break;
                case 7:
                case 8:
                    // Commit and rollback read the transaction name but not the flag that asks SQL
                    // Server to begin a new transaction at once, so such a request starts none
                    // here.
                    string savePoint = r.Chars(r.U8() / 2);         // names here are counted in bytes
                    if (request == 8 && savePoint.Length > 0) { Execute($"ROLLBACK TO SAVEPOINT `{savePoint}`", new List<MySqlParameter>()); break; }
                    Execute(request == 7 ? "COMMIT" : "ROLLBACK", new List<MySqlParameter>());
                    Token(0xE3, w => { w.Write((byte)(request == 7 ? 9 : 10)); w.Write((byte)0); w.Write((byte)8); w.Write(descriptor); });
                    break;
                case 9:
                    Execute($"SAVEPOINT `{r.Chars(r.U8() / 2)}`", new List<MySqlParameter>());
                    break;
                default:
                    // Distributed-transaction requests (DTC address, propagate, promote) end here
                    // as errors.
                    throw new TdsError(0, $"transaction request {request} is not handled by the stand-in");
            }
            WriteDone(Done, 0, 0, 0);
        }

        void WriteDone(byte token, ushort status, ushort command, long count)
        {
            _w.Write(token);
            _w.Write(status);
            _w.Write(command);
            _w.Write(count);
        }

        void WriteError(int number, string message, byte severity) => Token(0xAA, w =>
        {
            w.Write(number);
            w.Write((byte)1);                                       // state
            w.Write(severity);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            WriteBVarChar(w, "SqlServerStandIn");
            WriteBVarChar(w, "");
            w.Write(1);                                             // line
        });

        void EnvChange(byte type, string value, string old) => Token(0xE3, w => { w.Write(type); WriteBVarChar(w, value); WriteBVarChar(w, old); });

        /// <summary>A token with a USHORT length before its data.</summary>
        void Token(byte token, Action<BinaryWriter> data)
        {
            var part = new MemoryStream();
            data(new BinaryWriter(part));
            _w.Write(token);
            _w.Write((ushort)part.Length);
            _w.Write(part.ToArray());
        }

        static void WriteBVarChar(BinaryWriter w, string s)
        {
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }
    }
}
