// Stand-in for Microsoft SQL Server (outside software no registry serves): a small server on
// 127.0.0.1 that speaks SQL Server's wire protocol TDS 7.4 the way Mono's System.Data.SqlClient
// does (pre-login without encryption, login7, SQL batch, RPC sp_executesql, transaction manager
// requests, attention) and hands each statement on to SQLite (Mono.Data.Sqlite), rewriting only
// the T-SQL forms the project's SQL uses (see Sql.Rewrite).
// Usage: mono SqlServerStandIn.exe PORT DBFILE [SCHEMA.sql]   (the schema runs when DBFILE is new)
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        internal static string DbPath;

        static int Main(string[] a)
        {
            if (a.Length < 2) { Console.Error.WriteLine("usage: SqlServerStandIn PORT DBFILE [SCHEMA.sql]"); return 2; }
            DbPath = Path.GetFullPath(a[1]);
            bool isNew = !File.Exists(DbPath);
            using (var s = new Session(null))
            {
                s.Exec("PRAGMA journal_mode=WAL");
                if (isNew && a.Length > 2)
                    try
                    {
                        s.Exec("BEGIN");
                        foreach (var b in Regex.Split(File.ReadAllText(a[2]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                            s.RunBatch(b, null, false);
                        s.Exec("COMMIT");
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("schema script failed: " + Session.Msg(e));
                        s.Dispose();
                        foreach (var f in new[] { "", "-wal", "-shm", "-journal" }) File.Delete(DbPath + f);
                        return 1;
                    }
            }
            var l = new TcpListener(IPAddress.Loopback, int.Parse(a[0]));
            l.Start();
            Console.WriteLine("SqlServerStandIn listening on 127.0.0.1:" + a[0] + ", database " + DbPath);
            while (true)
            {
                var c = l.AcceptTcpClient();
                c.NoDelay = true;
                new Thread(() => { using (var s = new Session(c)) s.Serve(); }) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>One client connection: its TDS conversation and its own SQLite connection
    /// (so #temp tables, @@IDENTITY and transactions are per connection, as in SQL Server).</summary>
    sealed class Session : IDisposable
    {
        const int I1 = 1, I2 = 2, I4 = 3, I8 = 4, BIT = 5, F4 = 6, F8 = 7, DT = 8, GUID = 9, DEC = 10, STR = 11, BIN = 12;
        static readonly byte[] TypeByte = { 0, 0x26, 0x26, 0x26, 0x26, 0x68, 0x6D, 0x6D, 0x6F, 0x24, 0x6A, 0xE7, 0xA5 };
        static readonly byte[] Len = { 0, 1, 2, 4, 8, 1, 4, 8, 8, 16, 17, 0, 0 };
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Regex GuidRx = new Regex(@"^[0-9a-fA-F]{8}(-[0-9a-fA-F]{4}){3}-[0-9a-fA-F]{12}$");
        static readonly Regex DateRx = new Regex(@"^\d{4}-\d\d-\d\d[ T]\d\d:\d\d:\d\d(\.\d+)?$");
        internal const string DateFmt = "yyyy-MM-dd HH:mm:ss.fff";
        static long txSeq;

        readonly TcpClient client;
        Stream net;
        readonly SqliteConnection db;
        readonly MemoryStream buf = new MemoryStream();
        readonly BinaryWriter w;
        long tx;
        bool nocount;

        public Session(TcpClient c)
        {
            client = c;
            w = new BinaryWriter(buf);
            db = new SqliteConnection("Data Source=" + Program.DbPath + ";Version=3;Default Timeout=30");
            db.Open();
            Exec("PRAGMA busy_timeout=30000");
        }

        public void Dispose() { db.Dispose(); if (client != null) client.Close(); }

        public void Exec(string sql) { using (var c = new SqliteCommand(sql, db)) c.ExecuteNonQuery(); }

        internal static string Msg(Exception e) => e.Message.Replace("\r", "").Replace("\n", ": ");

        // ---------------------------------------------------------------- TDS conversation
        public void Serve()
        {
            net = client.GetStream();
            try
            {
                byte[] p;
                while ((p = Read(out byte type, out byte status)) != null)
                {
                    if ((status & 0x18) != 0) Reset();
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(p); break;
                        case 0x01: { int h = BitConverter.ToInt32(p, 0); RunBatch(Encoding.Unicode.GetString(p, h, p.Length - h), null, false); break; }
                        case 0x03: Rpc(p); break;
                        case 0x0E: Tm(p); break;
                        case 0x06: Done(0xFD, 0x20, 0, 0); break; // attention: acknowledge (requests run to completion)
                        default: Error("unsupported TDS request type " + type); Done(0xFD, 2, 0, 0); break;
                    }
                    Flush();
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
        }

        byte[] Read(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            var h = new byte[8];
            type = status = 0;
            for (bool first = true; ; first = false)
            {
                if (!Fill(h, 8)) return null;
                if (first) { type = h[0]; status = h[1]; }
                var d = new byte[(h[2] << 8 | h[3]) - 8];
                if (!Fill(d, d.Length)) return null;
                ms.Write(d, 0, d.Length);
                if ((h[1] & 1) != 0) return ms.ToArray();
            }
        }

        bool Fill(byte[] b, int n)
        {
            for (int o = 0, k; o < n; o += k)
                if ((k = net.Read(b, o, n - o)) <= 0) return false;
            return true;
        }

        void Flush()
        {
            var d = buf.ToArray();
            buf.SetLength(0);
            if (net == null) return;
            int o = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(4088, d.Length - o);
                var pk = new byte[n + 8];
                // Every packet carries the fixed server process id 53 in bytes 4 and 5, so all
                // connections report the same SPID, whereas SQL Server gives each connection its
                // own.
                pk[0] = 4; pk[1] = (byte)(o + n >= d.Length ? 1 : 0); pk[2] = (byte)((n + 8) >> 8); pk[3] = (byte)(n + 8); pk[5] = 53; pk[6] = id++;
                Buffer.BlockCopy(d, o, pk, 8, n);
                net.Write(pk, 0, pk.Length);
                o += n;
            } while (o < d.Length);
            net.Flush();
        }

        void PreLogin()
        {
            // VERSION 11.0, ENCRYPTION = NOT_SUP (no TLS at all), INSTOPT ok, MARS off
            byte[] opts = { 0, 1, 2, 4 };
            byte[][] vals = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            int off = opts.Length * 5 + 1;
            for (int i = 0; i < opts.Length; i++)
            {
                w.Write(opts[i]); w.Write((byte)(off >> 8)); w.Write((byte)off); w.Write((byte)0); w.Write((byte)vals[i].Length);
                off += vals[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (var v in vals) w.Write(v);
        }

        /// <summary>
        /// Any login is accepted because the user name and password are never read. The database
        /// named in the login is only echoed back in the database ENVCHANGE. Every session works on
        /// the one file given on the command line, while SQL Server checks the credentials and
        /// opens the named database.
        /// </summary>
        void Login(byte[] p)
        {
            string dbName = "master";
            int o = p[68] | p[69] << 8, n = p[70] | p[71] << 8;
            if (n > 0 && o + 2 * n <= p.Length) dbName = Encoding.Unicode.GetString(p, o, 2 * n);
            EnvStr(1, dbName, "master");
            Env(7, Collation, new byte[0]);
            const string prog = "Microsoft SQL Server";
            w.Write((byte)0xAD); w.Write((ushort)(1 + 4 + 1 + prog.Length * 2 + 4));
            w.Write((byte)1); w.Write(new byte[] { 0x74, 0, 0, 4 }); BVar(prog); w.Write(new byte[] { 11, 0, 0x0C, 0x38 });
            // The packet size is always reported as 4096, whatever size the client asked for; SQL
            // Server answers with the size it agreed to.
            EnvStr(4, "4096", "4096");
            Done(0xFD, 0, 0, 0);
        }

        void Reset() // sp_reset_connection from a pooled connection: drop #temp tables, SET options
        {
            // Of the SET options, only NOCOUNT is tracked here, so a reset clears NOCOUNT and the
            // temp tables and nothing else.
            nocount = false;
            var names = new List<string>();
            using (var c = new SqliteCommand("SELECT name FROM sqlite_temp_master WHERE type='table'", db))
            using (var r = c.ExecuteReader())
                while (r.Read()) names.Add(r.GetString(0));
            foreach (var n in names) Exec("DROP TABLE temp.\"" + n.Replace("\"", "\"\"") + "\"");
        }

        void Rpc(byte[] p)
        {
            try
            {
                var rd = new Rd { B = p, Pos = BitConverter.ToInt32(p, 0) };
                int nl = rd.U16();
                string proc = nl == 0xFFFF ? (rd.U16() == 10 ? "sp_executesql" : "proc id") : rd.Str(nl);
                rd.U16();
                var ps = new List<KeyValuePair<string, object>>();
                while (rd.Pos < p.Length)
                {
                    string name = rd.Str(rd.U8());
                    rd.U8();
                    ps.Add(new KeyValuePair<string, object>(name, rd.Value()));
                }
                if (!proc.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase) || ps.Count == 0 || !(ps[0].Value is string))
                    throw new NotSupportedException("unsupported procedure " + proc);
                var pars = new Dictionary<string, object>();
                // Parameters start at index 2 because the declaration string of sp_executesql
                // (index 1) is not parsed. Each value keeps the TDS type it arrived with, and
                // names are matched lower-cased.
                for (int i = 2; i < ps.Count; i++) pars[ps[i].Key.ToLowerInvariant()] = ps[i].Value;
                RunBatch((string)ps[0].Value, pars, true);
            }
            catch (Exception e) { Error(Msg(e)); Done(0xFE, 2, 0, 0); }
        }

        void Tm(byte[] p)
        {
            try
            {
                int o = BitConverter.ToInt32(p, 0), type = BitConverter.ToUInt16(p, o);
                // Only begin (5), commit (7) and rollback (8) requests are handled. The isolation
                // level and transaction name sent with a begin are ignored.
                if (type == 5) Begin();
                else if (type == 7 || type == 8)
                {
                    End(type == 7);
                    int f = o + 3 + 2 * p[o + 2];
                    if (f < p.Length && (p[f] & 1) != 0) Begin();
                }
                else throw new NotSupportedException("unsupported transaction request " + type);
                Done(0xFD, 0, 0, 0);
            }
            catch (Exception e) { Error(Msg(e)); Done(0xFD, 2, 0, 0); }
        }

        void Begin()
        {
            // Nesting is refused, whereas SQL Server counts nested BEGIN TRANSACTIONs in
            // @@TRANCOUNT.
            if (tx != 0) throw new InvalidOperationException("nested transactions are not supported");
            // BEGIN IMMEDIATE takes SQLite's write lock on the whole database, so only one session
            // at a time can hold a transaction. The others wait up to the 30-second busy timeout
            // instead of locking rows as SQL Server does.
            Exec("BEGIN IMMEDIATE");
            tx = Interlocked.Increment(ref txSeq);
            Env(8, BitConverter.GetBytes(tx), new byte[0]);
        }

        void End(bool commit)
        {
            string what = commit ? "COMMIT" : "ROLLBACK";
            if (tx == 0) throw new InvalidOperationException("The " + what + " TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            Exec(what);
            Env((byte)(commit ? 9 : 10), new byte[0], BitConverter.GetBytes(tx));
            tx = 0;
        }

        // ---------------------------------------------------------------- tokens
        void BVar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        void Env(byte type, byte[] nv, byte[] ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + nv.Length + ov.Length)); w.Write(type);
            w.Write((byte)nv.Length); w.Write(nv); w.Write((byte)ov.Length); w.Write(ov);
        }

        void EnvStr(byte type, string nv, string ov)
        {
            w.Write((byte)0xE3); w.Write((ushort)(3 + 2 * (nv.Length + ov.Length))); w.Write(type); BVar(nv); BVar(ov);
        }

        void Done(byte tok, int status, int cmd, long count) { w.Write(tok); w.Write((ushort)status); w.Write((ushort)cmd); w.Write(count); }

        void Error(string msg)
        {
            if (msg.Length > 4000) msg = msg.Substring(0, 4000);
            const string srv = "SqlServerStandIn";
            w.Write((byte)0xAA); w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + srv.Length * 2 + 1 + 4));
            // SQL Server's number for a broken unique or primary key, else that of a user error
            w.Write(msg.Contains("UNIQUE constraint failed") ? 2627 : 50000); w.Write((byte)1); w.Write((byte)16);
            // The error token always gives an empty procedure name and line number 1.
            w.Write((ushort)msg.Length); w.Write(Encoding.Unicode.GetBytes(msg)); BVar(srv); w.Write((byte)0); w.Write(1);
        }

        // ---------------------------------------------------------------- statements
        public void RunBatch(string text, Dictionary<string, object> pars, bool rpc)
        {
            byte dt = rpc ? (byte)0xFF : (byte)0xFD;
            bool err = false;
            string cur = text;
            try
            {
                foreach (var st in Sql.Split(Sql.Tokenize(text)))
                {
                    cur = string.Concat(st);
                    Statement(st, pars ?? new Dictionary<string, object>(), dt);
                }
            }
            catch (Exception e)
            {
                if (client == null) throw new Exception(Msg(e) + " in: " + cur.Trim(), e);
                Console.Error.WriteLine("SqlServerStandIn error: " + Msg(e) + " in: " + cur.Trim());
                Error(Msg(e));
                err = true;
            }
            Done(rpc ? (byte)0xFE : (byte)0xFD, err ? 2 : 0, 0, 0);
        }

        void Statement(List<string> t, Dictionary<string, object> pars, byte dt)
        {
            var sig = t.Where(x => !Sql.Ws(x)).Select(x => x.ToUpperInvariant()).ToList();
            if (sig.Count == 0) return;
            string f = sig[0], s1 = sig.Count > 1 ? sig[1] : "";
            // Apart from SET NOCOUNT, these statements do nothing: USE does not switch the
            // database and PRINT sends no message, unlike SQL Server.
            if (f == "SET" || f == "USE" || f == "PRINT")
            {
                if (s1 == "NOCOUNT") nocount = sig.Count > 2 && sig[2] == "ON";
                Done(dt, 1, 0, 0);
                return;
            }
            if (f == "BEGIN" && (s1 == "TRAN" || s1 == "TRANSACTION")) { Begin(); Done(dt, 1, 0, 0); return; }
            if (f == "COMMIT" || f == "ROLLBACK") { End(f == "COMMIT"); Done(dt, 1, 0, 0); return; }
            var used = new HashSet<string>();
            string sql = Sql.Rewrite(t, pars, used);
            foreach (var u in used)
                if (!pars.ContainsKey(u)) throw new Exception("The parameterized query expects the parameter '" + u + "', which was not supplied (given: " + string.Join(",", pars.Keys) + ").");
            using (var cmd = new SqliteCommand(sql, db))
            {
                foreach (var u in used)
                    if (pars.TryGetValue(u, out object v)) cmd.Parameters.Add(new SqliteParameter(u, Bind(v)));
                using (var r = cmd.ExecuteReader())
                {
                    int n = r.FieldCount;
                    if (n == 0)
                    {
                        int cc = f == "INSERT" ? 0xC3 : f == "UPDATE" ? 0xC5 : f == "DELETE" ? 0xC4 : 0;
                        if (cc != 0 && !nocount) Done(dt, 0x11, cc, Math.Max(0, r.RecordsAffected));
                        else Done(dt, 1, cc, 0);
                        return;
                    }
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[n];
                        for (int i = 0; i < n; i++)
                            try { row[i] = r.GetValue(i); }
                            catch { try { row[i] = r.GetString(i); } catch { row[i] = null; } }
                        rows.Add(row);
                    }
                    var kinds = new int[n];
                    var scales = new int[n];
                    w.Write((byte)0x81); w.Write((ushort)n);
                    for (int i = 0; i < n; i++)
                    {
                        int k = Decl(r.GetDataTypeName(i), out scales[i]);
                        bool guessed = k == 0;
                        if (guessed) k = Guess(rows, i);
                        if (k == I4 || (k == I8 && guessed)) k = rows.All(x => FitsInt(x[i])) ? I4 : I8;
                        kinds[i] = k;
                        w.Write(0); w.Write((ushort)1);
                        // Strings and binaries are always described as max-length types (length
                        // 0xFFFF), and decimals with precision 38, whatever length or precision
                        // the column was declared with.
                        if (k <= GUID) { w.Write(TypeByte[k]); w.Write(Len[k]); }
                        else if (k == DEC) { w.Write(TypeByte[k]); w.Write((byte)17); w.Write((byte)38); w.Write((byte)scales[i]); }
                        else { w.Write(TypeByte[k]); w.Write((ushort)0xFFFF); if (k == STR) w.Write(Collation); }
                        string name = r.GetName(i) ?? "";
                        BVar(name.Length > 128 ? name.Substring(0, 128) : name);
                    }
                    foreach (var row in rows)
                    {
                        w.Write((byte)0xD1);
                        for (int i = 0; i < n; i++) Value(kinds[i], scales[i], row[i]);
                    }
                    if (nocount) Done(dt, 1, 0xC1, 0); else Done(dt, 0x11, 0xC1, rows.Count);
                }
            }
        }

        static object Bind(object v)
        {
            if (v is Guid g) return g.ToString("D");
            if (v is DateTime d) return d.ToString(DateFmt, Inv);
            if (v is bool b) return b ? 1L : 0L;
            // Decimals are bound as double, so SQLite stores and compares them as binary floating
            // point rather than as exact SQL Server decimals.
            if (v is decimal m) return (double)m;
            if (v is byte || v is short || v is int) return Convert.ToInt64(v);
            return v;
        }

        static bool FitsInt(object v)
        {
            if (v == null || v is DBNull) return true;
            try { long l = Convert.ToInt64(v, Inv); return l >= int.MinValue && l <= int.MaxValue; } catch { return true; }
        }

        /// <summary>TDS column type from SQLite's declared column type (the schema's T-SQL type).</summary>
        static int Decl(string d, out int scale)
        {
            scale = 0;
            if (string.IsNullOrEmpty(d)) return 0;
            d = d.Replace("\"", "").ToLowerInvariant();
            if (d.Contains("uniqueidentifier") || d == "guid") return GUID;
            if (d.StartsWith("timestamp") || d.Contains("rowversion") || d.Contains("binary") || d.Contains("image") || d.Contains("blob")) return BIN;
            if (d.Contains("date") || d.Contains("time")) return DT;
            if (d.Contains("char") || d.Contains("text") || d.Contains("clob") || d == "xml" || d == "sysname") return STR;
            if (d.StartsWith("bigint")) return I8;
            if (d.StartsWith("smallint")) return I2;
            if (d.StartsWith("tinyint")) return I1;
            if (d.Contains("int")) return I4;
            if (d.StartsWith("bit")) return BIT;
            if (d.Contains("float") || d.Contains("double") || d.Contains("real")) return F8;
            if (d.Contains("money")) { scale = 4; return DEC; }
            if (d.StartsWith("decimal") || d.StartsWith("numeric"))
            {
                var m = Regex.Match(d, @",\s*(\d+)");
                if (m.Success) scale = int.Parse(m.Groups[1].Value);
                return DEC;
            }
            return 0;
        }

        /// <summary>TDS column type from the values, for expressions and untyped columns.</summary>
        static int Guess(List<object[]> rows, int c)
        {
            int k = 0;
            foreach (var row in rows)
            {
                var v = row[c];
                if (v == null || v is DBNull) continue;
                int vk = v is long || v is int || v is short || v is byte ? I8 : v is double || v is float ? F8 : v is byte[] ? BIN
                    : v is Guid ? GUID : v is DateTime ? DT : v is bool ? BIT : v is decimal ? DEC
                    : v is string s ? (GuidRx.IsMatch(s) ? GUID : DateRx.IsMatch(s) ? DT : STR) : STR;
                k = k == 0 || k == vk ? vk : (k == I8 || k == F8) && (vk == I8 || vk == F8) ? F8 : STR;
            }
            // A column in which every value is null is reported as int.
            return k == 0 ? I4 : k;
        }

        static object Conv(int k, object v)
        {
            if (v == null || v is DBNull) return null;
            try
            {
                switch (k)
                {
                    case GUID: return v is Guid ? v : v is byte[] b && b.Length == 16 ? new Guid(b) : (object)new Guid(Convert.ToString(v, Inv));
                    case DT:
                        var d = v is DateTime t ? t : DateTime.Parse(Convert.ToString(v, Inv), Inv);
                        // Dates before 1753 are sent as NULL, since SQL Server's datetime type
                        // cannot hold them.
                        return d < new DateTime(1753, 1, 1) ? null : (object)d;
                    case BIT: return v is string s ? s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToBoolean(v, Inv);
                    case STR: return v is DateTime dt ? dt.ToString(DateFmt, Inv) : v is byte[] bs ? Encoding.UTF8.GetString(bs) : Convert.ToString(v, Inv);
                    case BIN: return v as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(v, Inv));
                    case F4: case F8: return Convert.ToDouble(v, Inv);
                    case DEC: return Convert.ToDecimal(v, Inv);
                    default: return Convert.ToInt64(v, Inv);
                }
            }
            catch { return null; }
        }

        void Value(int k, int scale, object v)
        {
            object c = Conv(k, v);
            if (k >= STR) // PLP (nvarchar(max) / varbinary(max))
            {
                if (c == null) { w.Write(ulong.MaxValue); return; }
                var d = k == STR ? Encoding.Unicode.GetBytes((string)c) : (byte[])c;
                w.Write((ulong)d.Length);
                if (d.Length > 0) { w.Write(d.Length); w.Write(d); }
                w.Write(0);
                return;
            }
            if (c == null) { w.Write((byte)0); return; }
            w.Write(Len[k]);
            switch (k)
            {
                case I1: w.Write((byte)(long)c); break;
                case I2: w.Write((short)(long)c); break;
                case I4: w.Write((int)(long)c); break;
                case I8: w.Write((long)c); break;
                case BIT: w.Write((byte)((bool)c ? 1 : 0)); break;
                case F4: w.Write((float)(double)c); break;
                case F8: w.Write((double)c); break;
                case DT: { var s = new SqlDateTime((DateTime)c); w.Write(s.DayTicks); w.Write(s.TimeTicks); break; }
                case GUID: w.Write(((Guid)c).ToByteArray()); break;
                case DEC:
                    {
                        var s = SqlDecimal.ConvertToPrecScale(new SqlDecimal((decimal)c), 38, scale);
                        w.Write((byte)(s.IsPositive ? 1 : 0));
                        foreach (int x in s.Data) w.Write(x);
                        break;
                    }
            }
        }
    }

    /// <summary>Reads an RPC request's parameters (TDS TYPE_INFO + value).</summary>
    sealed class Rd
    {
        public byte[] B;
        public int Pos;
        static Encoding ansi;

        public int U8() => B[Pos++];
        public int U16() { Pos += 2; return B[Pos - 2] | B[Pos - 1] << 8; }
        public int I32() { Pos += 4; return BitConverter.ToInt32(B, Pos - 4); }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(B, Pos, r, 0, n); Pos += n; return r; }
        public string Str(int chars) => Encoding.Unicode.GetString(Bytes(2 * chars));

        static Encoding Ansi()
        {
            if (ansi == null) try { ansi = Encoding.GetEncoding(1252); } catch { ansi = Encoding.GetEncoding(28591); }
            return ansi;
        }

        public object Value()
        {
            int t = U8();
            switch (t)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x24: case 0x6E: // INTN BITN FLTN DATETIMN GUID MONEYN
                    {
                        U8();
                        int n = U8();
                        if (n == 0) return DBNull.Value;
                        var d = Bytes(n);
                        switch (t)
                        {
                            case 0x26: return n == 1 ? d[0] : n == 2 ? BitConverter.ToInt16(d, 0) : n == 4 ? BitConverter.ToInt32(d, 0) : (object)BitConverter.ToInt64(d, 0);
                            case 0x68: return d[0] != 0;
                            case 0x6D: return n == 4 ? BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
                            case 0x6F:
                                return n == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2))
                                    : new SqlDateTime(BitConverter.ToInt32(d, 0), BitConverter.ToInt32(d, 4)).Value;
                            case 0x24: return new Guid(d);
                            default: return (n == 4 ? BitConverter.ToInt32(d, 0) : (long)BitConverter.ToInt32(d, 0) << 32 | BitConverter.ToUInt32(d, 4)) / 10000m;
                        }
                    }
                case 0x6A: case 0x6C: // DECIMALN NUMERICN
                    {
                        U8(); U8();
                        int scale = U8(), n = U8();
                        if (n == 0) return DBNull.Value;
                        bool pos = U8() == 1;
                        var m = new int[4];
                        for (int i = 0; i < (n - 1) / 4; i++) m[i] = I32();
                        return new SqlDecimal(38, (byte)scale, pos, m).Value;
                    }
                case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD: // (n)varchar (n)char varbinary binary
                    {
                        int max = U16();
                        bool chr = t != 0xA5 && t != 0xAD;
                        // The five collation bytes are skipped, so varchar and char values are
                        // later decoded as code page 1252 (or ISO-8859-1 where 1252 is missing),
                        // whatever collation the client sent.
                        if (chr) Pos += 5;
                        byte[] d;
                        if (max == 0xFFFF)
                        {
                            Pos += 8;
                            if (BitConverter.ToUInt64(B, Pos - 8) == ulong.MaxValue) d = null;
                            else
                            {
                                var ms = new MemoryStream();
                                for (int n; (n = I32()) != 0;) ms.Write(Bytes(n), 0, n);
                                d = ms.ToArray();
                            }
                        }
                        else { int n = U16(); d = n == 0xFFFF ? null : Bytes(n); }
                        if (d == null) return DBNull.Value;
                        return !chr ? d : t == 0xE7 || t == 0xEF ? Encoding.Unicode.GetString(d) : (object)Ansi().GetString(d);
                    }
                case 0x22: case 0x23: case 0x63: // image text ntext
                    {
                        I32();
                        if (t != 0x22) Pos += 5;
                        int n = I32();
                        if (n == -1) return DBNull.Value;
                        var d = Bytes(n);
                        return t == 0x22 ? d : t == 0x63 ? Encoding.Unicode.GetString(d) : (object)Ansi().GetString(d);
                    }
                case 0x28: case 0x2A: // date datetime2
                    {
                        int sc = t == 0x2A ? U8() : 0, n = U8();
                        if (n == 0) return DBNull.Value;
                        var d = Bytes(n);
                        long tt = 0;
                        for (int i = n - 4; i >= 0; i--) tt = tt << 8 | d[i];
                        for (int i = sc; i < 7; i++) tt *= 10;
                        return new DateTime(1, 1, 1).AddDays(d[n - 3] | d[n - 2] << 8 | d[n - 1] << 16).AddTicks(t == 0x2A ? tt : 0);
                    }
                default: throw new NotSupportedException("unsupported parameter type 0x" + t.ToString("X2"));
            }
        }
    }

    /// <summary>T-SQL text to SQLite statements.</summary>
    static class Sql
    {
        static readonly HashSet<string> Starts = new HashSet<string> { "SELECT", "INSERT", "UPDATE", "DELETE", "DROP", "CREATE", "ALTER", "SET", "DECLARE", "BEGIN", "COMMIT", "ROLLBACK", "TRUNCATE", "EXEC", "EXECUTE", "PRINT", "USE" };
        static readonly HashSet<string> Hints = new HashSet<string> { "NOLOCK", "ROWLOCK", "UPDLOCK", "HOLDLOCK", "READPAST", "READUNCOMMITTED", "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "TABLOCK", "TABLOCKX", "PAGLOCK", "XLOCK", "NOWAIT" };
        static readonly HashSet<string> TextTypes = new HashSet<string> { "NVARCHAR", "VARCHAR", "NCHAR", "CHAR", "NTEXT", "TEXT", "UNIQUEIDENTIFIER", "SYSNAME" };
        const string Now = "strftime('%Y-%m-%d %H:%M:%f','now'";

        public static bool Ws(string t) => t.Length == 0 || char.IsWhiteSpace(t[0]);
        static bool W(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

        /// <summary>Tokens; comments become blanks, [x] and #x become "x" / "#x", N'..' becomes '..'.</summary>
        public static List<string> Tokenize(string s)
        {
            var r = new List<string>();
            int n = s.Length;
            for (int i = 0, j; i < n; i = j)
            {
                char c = s[i];
                j = i + 1;
                if (char.IsWhiteSpace(c)) { while (j < n && char.IsWhiteSpace(s[j])) j++; r.Add(s.Substring(i, j - i)); }
                else if (c == '-' && j < n && s[j] == '-') { while (j < n && s[j] != '\n') j++; r.Add(" "); }
                else if (c == '/' && j < n && s[j] == '*') { int e = s.IndexOf("*/", j + 1, StringComparison.Ordinal); j = e < 0 ? n : e + 2; r.Add(" "); }
                else if (c == '\'' || ((c == 'N' || c == 'n') && j < n && s[j] == '\''))
                {
                    if (c != '\'') { i = j; j++; }
                    while (j < n && (s[j] != '\'' || (j + 1 < n && s[j + 1] == '\''))) j += s[j] == '\'' ? 2 : 1;
                    j = Math.Min(j + 1, n);
                    r.Add(s.Substring(i, j - i));
                }
                else if (c == '[')
                {
                    var sb = new StringBuilder("\"");
                    for (; j < n && (s[j] != ']' || (j + 1 < n && s[j + 1] == ']')); j++)
                    {
                        if (s[j] == ']') j++;
                        if (s[j] == '"') sb.Append('"');
                        sb.Append(s[j]);
                    }
                    j = Math.Min(j + 1, n);
                    r.Add(sb.Append('"').ToString());
                }
                else if (c == '"') { while (j < n && s[j] != '"') j++; j = Math.Min(j + 1, n); r.Add(s.Substring(i, j - i)); }
                else if (W(c)) { while (j < n && W(s[j])) j++; var t = s.Substring(i, j - i); r.Add(t[0] == '#' ? "\"" + t + "\"" : t); }
                else r.Add(c.ToString());
            }
            return r;
        }

        /// <summary>Splits a batch into statements: at ';' and at a statement keyword on the top level
        /// (T-SQL batches need no separators: "SELECT .. INTO #a FROM .. SELECT .. DROP TABLE #a").</summary>
        public static List<List<string>> Split(List<string> toks)
        {
            var res = new List<List<string>>();
            var cur = new List<string>();
            int depth = 0;
            string first = null, prev = null;
            bool seenSel = false, seenSet = false;
            foreach (var t in toks)
            {
                if (Ws(t)) { cur.Add(t); continue; }
                string u = t.ToUpperInvariant();
                bool split = depth == 0 && (t == ";" || (first != null && Starts.Contains(u)
                    && !(prev == "UNION" || prev == "ALL" || prev == "EXCEPT" || prev == "INTERSECT" || (prev == "ON" && first != "SET") || prev == "AS")
                    && !(u == "SELECT" && first == "INSERT" && !seenSel)
                    && !(first == "WITH" && !seenSel)
                    && !(u == "SET" && first == "UPDATE" && !seenSet)
                    && !(u == "DROP" && first == "ALTER")));
                if (split)
                {
                    if (first != null) res.Add(cur);
                    cur = new List<string>();
                    first = prev = null;
                    seenSel = seenSet = false;
                    if (t == ";") continue;
                }
                if (first == null) first = u;
                if (t == "(") depth++;
                else if (t == ")") depth--;
                else if (depth == 0 && (u == "SELECT" || u == "VALUES")) seenSel = true;
                else if (depth == 0 && u == "SET") seenSet = true;
                cur.Add(t);
                prev = u;
            }
            if (first != null) res.Add(cur);
            return res;
        }

        static int Next(List<string> x, int i) { for (i++; i < x.Count; i++) if (!Ws(x[i])) return i; return -1; }
        static int Prev(List<string> x, int i) { for (i--; i >= 0; i--) if (!Ws(x[i])) return i; return -1; }
        static string U(List<string> x, int i) => i < 0 ? "" : x[i].ToUpperInvariant();
        static int Close(List<string> x, int open) { for (int d = 0, i = open; i < x.Count; i++) { if (x[i] == "(") d++; else if (x[i] == ")" && --d == 0) return i; } return x.Count - 1; }
        static void Blank(List<string> x, int from, int to) { for (int i = from; i <= to; i++) x[i] = ""; }

        /// <summary>Rewrites one statement's T-SQL forms to SQLite: [name], #temp, N'..', dbo., TOP n,
        /// SELECT .. INTO, GETDATE()/GETUTCDATE(), ISNULL, LEN, @@IDENTITY/SCOPE_IDENTITY(), @@ROWCOUNT,
        /// table hints (WITH (NOLOCK)), string '+', INSERT/DELETE without INTO/FROM, TRUNCATE TABLE, and
        /// in CREATE TABLE: (max), IDENTITY, [NON]CLUSTERED, ON [PRIMARY], COLLATE NOCASE on text columns.
        /// Parameter names are lower-cased (T-SQL names are case-insensitive); the ones used go to used.</summary>
        public static string Rewrite(List<string> t, Dictionary<string, object> pars, HashSet<string> used)
        {
            var x = new List<string>(t);
            int f = Next(x, -1);
            string first = U(x, f);
            for (int i = 0; i < x.Count; i++)
            {
                if (Ws(x[i])) continue;
                string u = x[i].ToUpperInvariant();
                int nx = Next(x, i), pv = Prev(x, i);
                string un = U(x, nx);
                if ((u == "DBO" || u == "\"DBO\"") && nx == i + 1 && x[nx] == ".") { x[i] = x[nx] = ""; continue; }
                if (u == "(" && Hints.Contains(un)) { Blank(x, i, Close(x, i)); if (U(x, pv) == "WITH") x[pv] = ""; continue; }
                if (u == "(" && un == "MAX" && U(x, Next(x, nx)) == ")") { Blank(x, i, Next(x, nx)); continue; }
                bool call = un == "(" && U(x, Next(x, nx)) == ")";
                if ((u == "GETDATE" || u == "GETUTCDATE" || u == "SYSDATETIME") && call)
                {
                    x[i] = Now + (u == "GETUTCDATE" ? ")" : ",'localtime')");
                    if (U(x, pv) == "DEFAULT") x[i] = "(" + x[i] + ")";
                    Blank(x, nx, Next(x, nx));
                }
                else if (u == "SCOPE_IDENTITY" && call) { x[i] = "last_insert_rowid()"; Blank(x, nx, Next(x, nx)); }
                else if (u == "@@IDENTITY") x[i] = "last_insert_rowid()";
                else if (u == "@@ROWCOUNT") x[i] = "changes()";
                else if (u == "ISNULL" && un == "(") x[i] = "IFNULL";
                else if (u == "LEN" && un == "(") x[i] = "LENGTH";
                else if (u[0] == '@') { x[i] = x[i].ToLowerInvariant(); used.Add(x[i]); }
                else if (u == "+" && (IsStr(x, pv, pars) || IsStr(x, nx, pars))) x[i] = "||";
                else if (u == "CLUSTERED" || u == "NONCLUSTERED") x[i] = "";
                else if ((u == "ON" || u == "TEXTIMAGE_ON") && un == "\"PRIMARY\"") x[i] = x[nx] = "";
                else if (u == "IDENTITY" && first == "CREATE")
                {
                    int c = pv;
                    while (c >= 0 && x[c] != "(" && x[c] != ",") c = Prev(x, c);
                    c = Next(x, Next(x, c));
                    if (c >= 0 && c < i) x[c] = "INTEGER";
                    x[i] = "PRIMARY KEY AUTOINCREMENT";
                    if (un == "(") Blank(x, nx, Close(x, nx));
                    for (int k = i + 1, d = 0; k < x.Count && d >= 0 && !(d == 0 && x[k] == ","); k++)
                    {
                        if (x[k] == "(") d++; else if (x[k] == ")") d--;
                        else if (U(x, k) == "PRIMARY" && U(x, Next(x, k)) == "KEY") { x[Next(x, k)] = ""; x[k] = ""; }
                    }
                }
            }
            if (first == "TRUNCATE") { x[f] = "DELETE"; int k = Next(x, f); if (U(x, k) == "TABLE") x[k] = "FROM"; }
            if (first == "INSERT" && U(x, Next(x, f)) != "INTO") x[f] = "INSERT INTO";
            if (first == "DELETE" && U(x, Next(x, f)) != "FROM") x[f] = "DELETE FROM";
            if (first == "SELECT")
                for (int i = f, d = 0; i < x.Count; i++)
                {
                    if (x[i] == "(") d++; else if (x[i] == ")") d--;
                    else if (d == 0 && U(x, i) == "INTO")
                    {
                        int k = Next(x, i);
                        x[f] = "CREATE " + (x[k].StartsWith("\"#") ? "TEMP " : "") + "TABLE " + x[k] + " AS SELECT";
                        x[i] = x[k] = "";
                        break;
                    }
                }
            for (int i = 0; i < x.Count; i++) // TOP n -> LIMIT n at the end of that SELECT
            {
                if (U(x, i) != "SELECT") continue;
                int j = Next(x, i);
                if (U(x, j) == "DISTINCT") j = Next(x, j);
                if (U(x, j) != "TOP") continue;
                int k = Next(x, j), e = k;
                string lim = x[k];
                if (x[k] == "(") { e = Close(x, k); lim = string.Concat(x.GetRange(k + 1, e - k - 1)); }
                Blank(x, j, e);
                int q = i + 1;
                for (int d = 0; q < x.Count; q++) { if (x[q] == "(") d++; else if (x[q] == ")" && d-- == 0) break; }
                x.InsertRange(q, new[] { " ", "LIMIT " + lim, " " });
            }
            if (first == "CREATE" && U(x, Next(x, f)) == "TABLE") // SQL Server's default collation is case-insensitive
                for (int i = 0, d = 0; i < x.Count; i++)
                {
                    if (x[i] == "(") d++; else if (x[i] == ")") d--;
                    else if (d == 1 && (U(x, Prev(x, Prev(x, i))) == "(" || U(x, Prev(x, Prev(x, i))) == ","))
                    {
                        if (Regex.IsMatch(x[i], "^\"[A-Za-z_]+\"$")) x[i] = x[i].Trim('"'); // [int] -> int: SQLite keeps (p,s) only unquoted
                        if (!TextTypes.Contains(U(x, i))) continue;
                        int k = Next(x, i);
                        if (U(x, k) == "(") i = Close(x, k);
                        x.Insert(i + 1, " COLLATE NOCASE");
                    }
                }
            return string.Concat(x);
        }

        static bool IsStr(List<string> x, int i, Dictionary<string, object> pars) =>
            i >= 0 && (x[i].StartsWith("'") || (x[i].StartsWith("@") && pars.TryGetValue(x[i].ToLowerInvariant(), out object v) && v is string));
    }
}
