// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// It answers the SQL Browser (UDP 1434) for instance MULTIMARKER2010, speaks TDS 7.4 to
// System.Data.SqlClient on TCP (MM_TDS_PORT, default 14330) and runs every statement, rewritten
// by rule from T-SQL, on PostgreSQL (MM_PGHOST/MM_PGPORT/MM_PGDB, default 127.0.0.1:55432/multimarker).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    static class Program
    {
        public const string Instance = "MULTIMARKER2010";

        static string Env(string n, string d) { var v = Environment.GetEnvironmentVariable(n); return string.IsNullOrEmpty(v) ? d : v; }

        static int Main(string[] args)
        {
            int tdsPort = int.Parse(Env("MM_TDS_PORT", "14330"));
            int browserPort = int.Parse(Env("MM_BROWSER_PORT", "1434"));
            string cs = "Host=" + Env("MM_PGHOST", "127.0.0.1") + ";Port=" + Env("MM_PGPORT", "55432") + ";Database=" + Env("MM_PGDB", "multimarker") +
                        ";Username=" + Env("MM_PGUSER", "postgres") + ";Search Path=public,mm_sys;Pooling=false;SSL Mode=Disable;Include Error Detail=true;Timeout=30;Command Timeout=0";
            var engine = new Engine(cs);
            try { engine.Start(); }
            catch (Exception e) { Engine.Log("cannot prepare PostgreSQL: " + e.Message); return 1; }

            var browser = new Thread(() => Browser(browserPort, tdsPort)) { IsBackground = true };
            browser.Start();

            var listener = new TcpListener(IPAddress.Loopback, tdsPort);
            listener.Start();
            Engine.Log("SQL Server stand-in for " + Instance + " listening on 127.0.0.1:" + tdsPort + " (browser UDP " + browserPort + "), PostgreSQL " + Env("MM_PGHOST", "127.0.0.1") + ":" + Env("MM_PGPORT", "55432"));
            int ids = 0;
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                var s = new Session(client, engine, Interlocked.Increment(ref ids));
                new Thread(s.Run) { IsBackground = true }.Start();
            }
        }

        static void Browser(int port, int tdsPort)
        {
            try
            {
                using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
                while (true)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    var data = udp.Receive(ref remote);
                    if (data.Length == 0) continue;
                    // 0x02 CLNT_BCAST_EX, 0x03 CLNT_UCAST_EX, 0x04 CLNT_UCAST_INST (+ instance name)
                    if (data[0] != 0x02 && data[0] != 0x03 && data[0] != 0x04) continue;
                    if (data[0] == 0x04)
                    {
                        string inst = Encoding.ASCII.GetString(data, 1, data.Length - 1).TrimEnd('\0');
                        if (!inst.Equals(Instance, StringComparison.OrdinalIgnoreCase) && !inst.Equals("MSSQLSERVER", StringComparison.OrdinalIgnoreCase)) continue;
                    }
                    // The reply carries a fixed version string, whereas the real SQL Server
                    // Browser reports the version of the installed instance.
                    string resp = "ServerName;" + Environment.MachineName + ";InstanceName;" + Instance + ";IsClustered;No;Version;11.0.3128.0;tcp;" + tdsPort + ";;";
                    var b = Encoding.ASCII.GetBytes(resp);
                    var p = new byte[3 + b.Length];
                    p[0] = 0x05; p[1] = (byte)b.Length; p[2] = (byte)(b.Length >> 8);
                    Array.Copy(b, 0, p, 3, b.Length);
                    udp.Send(p, p.Length, remote);
                }
            }
            catch (Exception e) { Engine.Log("SQL Browser stand-in on UDP " + port + " stopped: " + e.Message); }
        }
    }

    class Session
    {
        public readonly int Id;
        public long TxId; public string TxSavepoint;
        public bool FmtOnly, NoBrowseTable;
        readonly TcpClient client; readonly Engine engine; NetworkStream ns;
        readonly TdsWriter w = new TdsWriter();

        public Session(TcpClient c, Engine e, int id) { client = c; engine = e; Id = id; }

        public void Run()
        {
            try
            {
                ns = client.GetStream();
                var rd = new TdsPacketReader(ns);
                while (true)
                {
                    int type = rd.ReadMessage(out var payload, out byte status);
                    if (type < 0) break;
                    if ((status & 0x18) != 0) Reset();
                    try
                    {
                        switch (type)
                        {
                            case 0x12: PreLogin(payload); break;
                            case 0x10: Login(payload); break;
                            case 0x01: Batch(payload); break;
                            case 0x03: Rpc(payload); break;
                            case 0x0E: Tm(payload); break;
                            case 0x06: w.Done(0xFD, TdsWriter.DoneAttn, 0, 0); w.Send(ns); break;
                            default:
                                w.Error(50000, 16, "The stand-in does not handle TDS message type 0x" + type.ToString("X2"));
                                w.Done(0xFD, TdsWriter.DoneError, 0, 0); w.Send(ns); break;
                        }
                    }
                    catch (IOException) { throw; }
                    catch (Exception e) when (!(e is IOException))
                    {
                        Engine.Log("session " + Id + ": " + e);
                        w.Error(50000, 16, "Stand-in failure: " + e.Message);
                        w.Done(0xFD, TdsWriter.DoneError, 0, 0); w.Send(ns);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Engine.Log("session " + Id + " ended: " + e); }
            finally
            {
                try { engine.SessionEnded(this); } catch (Exception e) { Engine.Log("session end: " + e.Message); }
                try { client.Close(); } catch { }
            }
        }

        void Reset()
        {
            if (TxId != 0) engine.EndTran(this, false);
            FmtOnly = false; NoBrowseTable = false;
        }

        /// <summary>
        /// The PRELOGIN reply always declares encryption not supported and MARS off, whereas real
        /// SQL Server can negotiate TLS and multiple active result sets when the client asks for
        /// them.
        /// </summary>
        void PreLogin(byte[] payload)
        {
            // VERSION, ENCRYPTION (NOT_SUP), INSTOPT, THREADID, MARS
            var opts = new List<(byte tok, byte[] data)>
            {
                (0x00, new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }),
                (0x01, new byte[] { 0x02 }),
                (0x02, new byte[] { 0x00 }),
                (0x03, BitConverter.GetBytes(Id)),
                (0x04, new byte[] { 0x00 }),
            };
            int off = opts.Count * 5 + 1;
            foreach (var o in opts)
            {
                w.Byte(o.tok); w.Byte((byte)(off >> 8)); w.Byte((byte)off); w.Byte((byte)(o.data.Length >> 8)); w.Byte((byte)o.data.Length);
                off += o.data.Length;
            }
            w.Byte(0xFF);
            foreach (var o in opts) w.Bytes(o.data);
            w.Send(ns);
        }

        /// <summary>
        /// Any user name and password are accepted and a LOGINACK is always sent. The requested
        /// database is only echoed back. Real SQL Server authenticates the login and fails it for
        /// bad credentials or a database it does not have.
        /// </summary>
        void Login(byte[] p)
        {
            int packetSize = BitConverter.ToInt32(p, 8);
            if (packetSize < 512 || packetSize > 32767) packetSize = 4096;
            int dbOff = p[68] | (p[69] << 8), dbLen = p[70] | (p[71] << 8);
            string db = dbLen > 0 ? Encoding.Unicode.GetString(p, dbOff, dbLen * 2) : "multimarker";
            int uOff = p[40] | (p[41] << 8), uLen = p[42] | (p[43] << 8);
            string user = uLen > 0 ? Encoding.Unicode.GetString(p, uOff, uLen * 2) : "";
            w.EnvChange(1, db, "master");
            w.EnvChangeBytes(7, TdsWriter.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            w.EnvChange(4, packetSize.ToString(), "4096");
            w.Done(0xFD, 0, 0, 0);
            w.Send(ns);
            w.PacketSize = packetSize;
            if (Engine.Verbose) Engine.Log("session " + Id + ": login " + user + " database " + db);
        }

        void Batch(byte[] payload)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            string text = Encoding.Unicode.GetString(payload, r.P, payload.Length - r.P);
            var results = engine.Run(this, text, null);
            Write(results, false);
            w.Send(ns);
        }

        void Rpc(byte[] payload)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            int nameLen = r.UShort();
            string procName; int procId = 0;
            if (nameLen == 0xFFFF) { procId = r.UShort(); procName = procId == 10 ? "sp_executesql" : "#" + procId; }
            else procName = r.Unicode(nameLen);
            r.UShort(); // option flags
            var ps = new List<RpcParam>();
            while (!r.End)
            {
                byte b = r.B[r.P];
                // Only the first RPC of a request is run, whereas SQL Server runs every RPC that
                // the batch carries after the separator.
                if (b == 0x80 || b == 0xFF) break; // further RPCs in the batch are not used
                ps.Add(r.Param());
            }
            List<StmtResult> results;
            if (procName.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                string stmt = ps.Count > 0 ? ps[0].Value as string ?? "" : "";
                var vars = new Dictionary<string, Var>();
                for (int i = 2; i < ps.Count; i++)
                    vars[ps[i].Name.ToLowerInvariant()] = new Var { Literal = ParamLiteral(ps[i]) };
                if (Engine.Verbose) Engine.Log("RPC sp_executesql: " + stmt + " | " + string.Join(", ", ps.GetRange(Math.Min(2, ps.Count), Math.Max(0, ps.Count - 2)).ConvertAll(x => x.Name + "=" + ParamLiteral(x))));
                results = engine.Run(this, stmt, vars);
            }
            else
            {
                var vars = new Dictionary<string, Var>();
                var sb = new StringBuilder("exec " + procName);
                for (int i = 0; i < ps.Count; i++)
                {
                    string n = string.IsNullOrEmpty(ps[i].Name) ? "@p__" + i : ps[i].Name;
                    vars[n.ToLowerInvariant()] = new Var { Literal = ParamLiteral(ps[i]) };
                    sb.Append(i == 0 ? " " : ", ");
                    if (!string.IsNullOrEmpty(ps[i].Name)) sb.Append(n).Append(" = ");
                    sb.Append(n);
                }
                results = engine.Run(this, sb.ToString(), vars);
            }
            Write(results, true);
            w.Send(ns);
        }

        static string ParamLiteral(RpcParam p)
        {
            var v = p.Value;
            if (v == null)
            {
                switch (p.Type)
                {
                    case TdsType.IntN: case TdsType.Int4: case TdsType.Int2: case TdsType.Int1: return "cast(NULL as int)";
                    case TdsType.Int8: return "cast(NULL as bigint)";
                    case TdsType.DecimalN: case TdsType.NumericN: case TdsType.MoneyN: return "cast(NULL as numeric)";
                    case TdsType.FltN: return "cast(NULL as float8)";
                    case TdsType.DateTimN: case TdsType.DateTime2N: case TdsType.DateN: return "cast(NULL as timestamp)";
                    default: return "NULL";
                }
            }
            switch (v)
            {
                case string s: return Rewriter.Lit(s);
                case int i: return i.ToString();
                case long l: return l.ToString();
                case decimal d: return d.ToString(System.Globalization.CultureInfo.InvariantCulture);
                case double f: return double.IsFinite(f) ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : "NULL";
                case bool bo: return bo ? "'1'" : "'0'";
                case DateTime dt: return "cast('" + dt.ToString("yyyy-MM-dd HH:mm:ss.fff") + "' as timestamp)";
                case byte[] bytes: return "'\\x" + Convert.ToHexString(bytes) + "'::bytea";
                default: return Rewriter.Lit(v.ToString());
            }
        }

        void Tm(byte[] payload)
        {
            var r = new PayloadReader(payload);
            r.SkipAllHeaders();
            int req = r.UShort();
            switch (req)
            {
                case 5: // begin
                    {
                        var d = engine.BeginTran(this);
                        w.EnvChangeBytes(8, d, new byte[0]);
                        break;
                    }
                case 7: // commit
                case 8: // rollback
                    {
                        r.BVarChar();
                        byte flags = r.End ? (byte)0 : r.Byte();
                        var d = engine.EndTran(this, req == 7);
                        if (d != null) w.EnvChangeBytes((byte)(req == 7 ? 9 : 10), new byte[0], d);
                        if ((flags & 1) != 0)
                        {
                            var nd = engine.BeginTran(this);
                            w.EnvChangeBytes(8, nd, new byte[0]);
                        }
                        break;
                    }
                // A savepoint request gets only a DONE here, and no savepoint is made. SQL Server
                // sets a savepoint that a later rollback can return to.
                case 9: break; // save point: accepted
                default:
                    // SQL Server can enlist in and promote distributed transactions, but here
                    // every other transaction manager request fails with an error.
                    w.Error(50000, 16, "The stand-in does not support distributed transactions.");
                    w.Done(0xFD, TdsWriter.DoneError, 0, 0); w.Send(ns); return;
            }
            w.Done(0xFD, 0, 0, 0);
            w.Send(ns);
        }

        void Write(List<StmtResult> results, bool inProc)
        {
            byte tok = inProc ? (byte)0xFF : (byte)0xFD;
            bool anyError = false;
            for (int i = 0; i < results.Count; i++)
            {
                var r = results[i];
                bool more = inProc || i < results.Count - 1;
                ushort mo = more ? TdsWriter.DoneMore : (ushort)0;
                if (r.EnvTranType == 8 && r.EnvTranBegin != null) w.EnvChangeBytes(8, r.EnvTranBegin, new byte[0]);
                if ((r.EnvTranType == 9 || r.EnvTranType == 10) && r.EnvTranEnd != null) w.EnvChangeBytes(r.EnvTranType, new byte[0], r.EnvTranEnd);
                if (r.Error != null)
                {
                    anyError = true;
                    Engine.Log("session " + Id + " error " + r.ErrorNumber + ": " + r.Error);
                    w.Error(r.ErrorNumber, 16, r.Error);
                    w.Done(tok, (ushort)(mo | TdsWriter.DoneError), r.CurCmd, 0);
                    continue;
                }
                if (r.Cols != null)
                {
                    w.ColMetadata(r.Cols);
                    if (r.KeyTable != null) KeyTokens(r);
                    foreach (var row in r.Rows) w.Row(r.Cols, row);
                    w.Done(tok, (ushort)(mo | TdsWriter.DoneCount), 0xC1, r.Rows.Count);
                }
                else if (r.Count >= 0 && r.CurCmd != 0)
                    w.Done(tok, (ushort)(mo | TdsWriter.DoneCount), r.CurCmd, r.Count);
                else
                    w.Done(tok, mo, r.CurCmd, 0);
            }
            if (!inProc && results.Count == 0) w.Done(0xFD, 0, 0, 0);
            if (inProc)
            {
                w.Byte(0x79); w.Int(anyError ? -6 : 0);
                w.Done(0xFE, anyError ? TdsWriter.DoneError : (ushort)0, 0xE0, 0);
            }
        }

        void KeyTokens(StmtResult r)
        {
            // TABNAME: one table, one part
            var t = new TdsWriter();
            t.Byte(1); t.USVarChar(r.KeyTable);
            var tb = TabBytes(t);
            w.Byte(0xA4); w.UShort(tb.Length); w.Bytes(tb);
            // COLINFO
            var c = new TdsWriter();
            for (int i = 0; i < r.Cols.Count; i++)
            {
                c.Byte((byte)(i + 1)); c.Byte(1); c.Byte((byte)(r.Cols[i].IsKey ? 0x08 : 0x00));
            }
            var cb = TabBytes(c);
            w.Byte(0xA5); w.UShort(cb.Length); w.Bytes(cb);
        }

        static byte[] TabBytes(TdsWriter t)
        {
            var ms = new MemoryStream();
            t.Send(ms, 0);
            // strip the packet header(s) that Send adds
            var all = ms.ToArray();
            var outp = new MemoryStream();
            int pos = 0;
            while (pos < all.Length)
            {
                int len = (all[pos + 2] << 8) | all[pos + 3];
                outp.Write(all, pos + 8, len - 8);
                pos += len;
            }
            return outp.ToArray();
        }
    }
}
