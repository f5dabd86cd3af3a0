// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// This file: runs T-SQL batches on ONE shared PostgreSQL connection (so every TDS session sees
// the others' work, also inside an open transaction), statement by statement, each inside a
// savepoint so that a failing statement fails alone as in SQL Server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Npgsql;

namespace SqlServerStandIn
{
    /// <summary>
    /// Runs each T-SQL statement by rewriting it for PostgreSQL and turns the PostgreSQL result
    /// columns into TDS column descriptions. Engine.Lock serializes every request, and cur and vars
    /// hold the session and variables of the batch in progress. Unlike SQL Server, it refuses IF
    /// and WHILE blocks, sp_executesql and OUTPUT without INTO. It also refuses every procedure
    /// call other than sp_stored_procedures.
    /// </summary>
    class Var
    {
        public string PgType;      // declared type (null for parameters)
        public string Literal;     // SQL text of the current value
        public string TableName;   // table variables
    }

    class StmtResult
    {
        public List<ColInfo> Cols;
        public List<object[]> Rows;
        public long Count = -1;
        public ushort CurCmd;
        public string KeyTable;    // base table for KeyInfo (NO_BROWSETABLE)
        public string Error; public int ErrorNumber;
        public byte[] EnvTranBegin, EnvTranEnd; public byte EnvTranType;
    }

    class Engine : IRewriteContext
    {
        readonly string connStr;
        NpgsqlConnection pg;
        public readonly object Lock = new object();
        bool pgTx;                       // a PostgreSQL transaction is open
        Session txOwner;
        readonly Dictionary<string, string> spelling = new Dictionary<string, string>();
        Dictionary<string, string[]> userFuncs;
        long txCounter = 0;
        public static bool Verbose = Environment.GetEnvironmentVariable("MM_STANDIN_LOG") == "1";

        // per-request context
        Session cur;
        Dictionary<string, Var> vars;

        public Engine(string connStr) { this.connStr = connStr; }

        public void Start()
        {
            pg = new NpgsqlConnection(connStr);
            pg.Open();
            Exec(Setup.Sql);
            pg.ReloadTypes();
            using (var cmd = new NpgsqlCommand("select col, orig_col from mm_sys.colmeta", pg))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) spelling[r.GetString(0)] = r.GetString(1);
        }

        void EnsureOpen()
        {
            if (pg.State != System.Data.ConnectionState.Open)
            {
                try { pg.Dispose(); } catch { }
                pg = new NpgsqlConnection(connStr); pg.Open(); pgTx = false; txOwner = null;
            }
        }

        int Exec(string sql)
        {
            if (Verbose) Log("PG: " + sql);
            using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
            return cmd.ExecuteNonQuery();
        }

        object Scalar(string sql)
        {
            if (Verbose) Log("PG: " + sql);
            using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
            var v = cmd.ExecuteScalar();
            return v is DBNull ? null : v;
        }

        public static void Log(string s) { Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff ") + s); }

        // ---------------------------------------------------------------- transactions
        public byte[] BeginTran(Session s)
        {
            lock (Lock)
            {
                EnsureOpen();
                // A second BEGIN TRAN in a session returns the same descriptor and counts nothing,
                // so the first COMMIT ends the transaction; in SQL Server each nested BEGIN TRAN
                // raises @@TRANCOUNT and only the outermost COMMIT commits.
                if (s.TxId != 0) return Desc(s.TxId); // already in one
                if (!pgTx) { Exec("BEGIN"); pgTx = true; txOwner = s; s.TxSavepoint = null; }
                else { s.TxSavepoint = "tx_" + s.Id; Exec("SAVEPOINT " + s.TxSavepoint); }
                s.TxId = ++txCounter;
                return Desc(s.TxId);
            }
        }

        public static byte[] Desc(long id) => BitConverter.GetBytes(id);

        public byte[] EndTran(Session s, bool commit)
        {
            lock (Lock)
            {
                // COMMIT or ROLLBACK with no open transaction quietly returns null here, where SQL
                // Server raises error 3902 or 3903.
                if (s.TxId == 0) return null;
                var d = Desc(s.TxId);
                s.TxId = 0;
                try
                {
                    if (s.TxSavepoint == null)
                    {
                        // When the owning session ends first, its COMMIT or ROLLBACK also settles
                        // the savepoint work of every other session, and their later COMMIT or
                        // ROLLBACK then does nothing; in SQL Server each session's transaction
                        // ends on its own.
                        if (pgTx && txOwner == s)
                        {
                            Exec(commit ? "COMMIT" : "ROLLBACK");
                            pgTx = false; txOwner = null;
                        }
                    }
                    else if (pgTx)
                    {
                        // Releasing the savepoint does not make this session's work durable: it
                        // commits only when the owning session commits and is lost if that one
                        // rolls back, unlike a SQL Server COMMIT.
                        Exec((commit ? "RELEASE SAVEPOINT " : "ROLLBACK TO SAVEPOINT ") + s.TxSavepoint);
                        if (!commit) Exec("RELEASE SAVEPOINT " + s.TxSavepoint);
                    }
                }
                catch (Exception e) { Log("end tran: " + e.Message); EnsureOpen(); }
                s.TxSavepoint = null;
                return d;
            }
        }

        // ---------------------------------------------------------------- IRewriteContext
        public string VariableLiteral(string low) => vars != null && vars.TryGetValue(low, out var v) && v.TableName == null ? v.Literal : null;
        public string TableVariable(string low) => vars != null && vars.TryGetValue(low, out var v) ? v.TableName : null;

        public string[] UserFunction(string pgName)
        {
            if (userFuncs == null)
            {
                userFuncs = new Dictionary<string, string[]>();
                using var cmd = new NpgsqlCommand(@"select p.proname, array(select format_type(x, null) from unnest(p.proargtypes) with ordinality u(x, o) order by o)
                    from pg_proc p join pg_namespace n on n.oid = p.pronamespace where n.nspname = 'public'", pg);
                using var r = cmd.ExecuteReader();
                while (r.Read()) userFuncs[r.GetString(0)] = (string[])r.GetValue(1);
            }
            return userFuncs.TryGetValue(pgName, out var t) ? t : null;
        }

        // ---------------------------------------------------------------- batches
        public List<StmtResult> Run(Session s, string text, Dictionary<string, Var> parameters)
        {
            lock (Lock)
            {
                EnsureOpen();
                cur = s; vars = parameters ?? new Dictionary<string, Var>();
                var results = new List<StmtResult>();
                var tempTables = new List<string>();
                try
                {
                    List<List<Token>> stmts;
                    try { stmts = Splitter.Split(Lexer.Lex(text)); }
                    catch (TsqlException e) { results.Add(new StmtResult { Error = e.Message, ErrorNumber = 102 }); return results; }
                    foreach (var st in stmts)
                    {
                        var r = new StmtResult();
                        try
                        {
                            RunStatement(st, r, tempTables);
                        }
                        catch (PostgresException e)
                        {
                            r.Error = e.MessageText + (e.Detail != null ? " (" + e.Detail + ")" : "");
                            r.ErrorNumber = MapError(e.SqlState);
                            if (Verbose) Log("ERROR " + e.SqlState + " " + e.MessageText);
                        }
                        catch (TsqlException e) { r.Error = e.Message; r.ErrorNumber = e.Number; }
                        catch (NpgsqlException e) { r.Error = e.Message; r.ErrorNumber = 50000; EnsureOpen(); }
                        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is NotSupportedException || e is ArgumentException)
                        { r.Error = e.Message; r.ErrorNumber = 50000; }
                        results.Add(r);
                        // SQL Server runs on after errors that end only their statement, such as a
                        // unique-key violation (2627) or a NOT NULL violation (515); here any
                        // error stops the batch.
                        if (r.Error != null) break; // the rest of the batch is not run
                    }
                }
                finally
                {
                    foreach (var t in tempTables) { try { Unit(() => Exec("drop table if exists " + t)); } catch { } }
                    vars = null; cur = null;
                }
                return results;
            }
        }

        static int MapError(string state)
        {
            switch (state)
            {
                case "42P01": return 208;   // invalid object name
                case "42703": return 207;   // invalid column name
                case "42P07": return 2714;  // already exists
                case "23505": return 2627;  // unique violation
                case "23502": return 515;   // not null
                case "22P02": case "22007": case "22008": return 245; // conversion failed
                case "22001": return 8152;  // string would be truncated
                case "42601": return 102;   // syntax
                case "42883": return 4121;  // function
                // Any PostgreSQL error state not listed comes back as 50000. In SQL Server, that
                // number belongs to errors raised by RAISERROR with a message string.
                default: return 50000;
            }
        }

        /// <summary>Runs work as one unit: inside a savepoint when a transaction is open, else its own transaction.</summary>
        T Unit<T>(Func<T> f)
        {
            if (pgTx)
            {
                Exec("SAVEPOINT mm_stmt");
                try { var r = f(); Exec("RELEASE SAVEPOINT mm_stmt"); return r; }
                catch (Exception)
                {
                    try { Exec("ROLLBACK TO SAVEPOINT mm_stmt"); Exec("RELEASE SAVEPOINT mm_stmt"); } catch (Exception e2) { Log("savepoint: " + e2.Message); }
                    throw;
                }
            }
            Exec("BEGIN");
            try { var r = f(); Exec("COMMIT"); return r; }
            catch (Exception)
            {
                try { Exec("ROLLBACK"); } catch { }
                throw;
            }
        }
        void Unit(Action a) => Unit<int>(() => { a(); return 0; });

        void RunStatement(List<Token> st, StmtResult r, List<string> tempTables)
        {
            var first = st[0];
            string f = first.K == TK.Word ? first.Low : "";
            if (Verbose) Log("T-SQL: " + string.Join(" ", st.Select(x => x.K == TK.Str ? "'" + x.T + "'" : x.K == TK.QIdent ? "[" + x.T + "]" : x.T)));

            if (f == "declare") { Declare(st, tempTables); return; }
            if (f == "set")
            {
                if (st.Count > 1 && st[1].K == TK.Var) { SetVar(st); return; }
                SetOption(st); return;
            }
            // USE is ignored here, while SQL Server switches the database. PRINT is ignored too,
            // where SQL Server sends its text to the client as an informational message.
            if (f == "use" || f == "print" || f == "go") return;
            if (f == "exec" || f == "execute" || f.StartsWith("sp_")) { Proc(st, r); return; }
            if ((f == "begin" && st.Count > 1 && (st[1].Is("tran") || st[1].Is("transaction"))) || f == "commit" || f == "rollback")
            {
                if (f == "begin") { r.EnvTranType = 8; r.EnvTranBegin = BeginTranInside(); }
                else { r.EnvTranType = (byte)(f == "commit" ? 9 : 10); r.EnvTranEnd = EndTranInside(f == "commit"); }
                return;
            }
            if (f == "create" && st.Count > 1 && (st[1].Is("function") || st[1].Is("procedure") || st[1].Is("proc")))
            {
                var sql = Routine.Translate(st, this);
                Unit(() => Exec(sql));
                userFuncs = null;
                return;
            }
            if (f == "if" || f == "while") throw new TsqlException("The stand-in does not run " + f.ToUpperInvariant() + " blocks.");

            Generic(st, r);
        }

        byte[] BeginTranInside()
        {
            var s = cur;
            if (s.TxId != 0) return Desc(s.TxId);
            if (!pgTx) { Exec("BEGIN"); pgTx = true; txOwner = s; s.TxSavepoint = null; }
            else { s.TxSavepoint = "tx_" + s.Id; Exec("SAVEPOINT " + s.TxSavepoint); }
            s.TxId = ++txCounter;
            return Desc(s.TxId);
        }
        byte[] EndTranInside(bool commit)
        {
            return EndTran(cur, commit); // the lock is re-entrant
        }

        // ---------------------------------------------------------------- DECLARE / SET
        void Declare(List<Token> st, List<string> tempTables)
        {
            var args = Rewriter.Args(st, 1, st.Count);
            foreach (var (a, b) in args)
            {
                if (st[a].K != TK.Var) throw new TsqlException("Incorrect syntax near DECLARE.", 102);
                string name = st[a].Low;
                int k = a + 1;
                if (k < b && st[k].Is("as")) k++;
                if (k < b && st[k].Is("table"))
                {
                    int open = k + 1;
                    int close = Rewriter.Match(st, open);
                    string cols = Rewriter.Render(st, open + 1, close, this, null, false);
                    string tname = "pg_temp." + Rewriter.Quote("mmtv_" + cur.Id + "_" + name.TrimStart('@'));
                    Unit(() => { Exec("drop table if exists " + tname); Exec("create temp table " + tname + " (" + cols + ")"); });
                    tempTables.Add(tname);
                    vars[name] = new Var { TableName = tname };
                    continue;
                }
                int eq = -1;
                for (int j = k; j < b; j++) if (st[j].K == TK.Op && st[j].T == "=") { eq = j; break; }
                int typeEnd = eq >= 0 ? eq : b;
                string type = Rewriter.RenderType(st, k, typeEnd);
                var v = new Var { PgType = type, Literal = "cast(NULL as " + type + ")" };
                vars[name] = v;
                if (eq >= 0) Assign(v, Rewriter.Render(st, eq + 1, b, this, null, false));
            }
        }

        void SetVar(List<Token> st)
        {
            string name = st[1].Low;
            if (!vars.TryGetValue(name, out var v) || v.TableName != null)
                throw new TsqlException("Must declare the scalar variable \"" + st[1].T + "\".", 137);
            int k = 2;
            if (k >= st.Count || st[k].K != TK.Op) throw new TsqlException("Incorrect syntax near '" + st[1].T + "'.", 102);
            string op = st[k].T;
            string expr = Rewriter.Render(st, k + 1, st.Count, this, null, false);
            if (op == "+=") expr = v.Literal + " + " + expr;
            else if (op == "-=") expr = v.Literal + " - " + expr;
            Assign(v, expr);
        }

        void Assign(Var v, string expr)
        {
            string sql = "select cast((" + expr + ") as " + (v.PgType ?? "text") + ")";
            object val = Unit(() => Scalar(sql));
            v.Literal = val == null ? "cast(NULL as " + v.PgType + ")" : "cast(" + Rewriter.Lit(TdsWriter.ToText(val)) + " as " + v.PgType + ")";
        }

        void SetOption(List<Token> st)
        {
            if (st.Count < 2) return;
            string opt = st[1].Low;
            bool on = st.Count > 2 && st[st.Count - 1].Is("on");
            if (opt == "fmtonly") cur.FmtOnly = on;
            else if (opt == "no_browsetable") cur.NoBrowseTable = on;
            // NOCOUNT, ANSI_*, TEXTSIZE, DATEFORMAT, TRANSACTION ISOLATION LEVEL, ...: accepted, no effect
        }

        // ---------------------------------------------------------------- procedures
        void Proc(List<Token> st, StmtResult r)
        {
            int k = 0;
            if (st[0].Is("exec") || st[0].Is("execute")) k = 1;
            string name = st[k].T.ToLowerInvariant();
            // named/positional arguments
            var named = new Dictionary<string, string>();
            var pos = new List<string>();
            foreach (var (a, b) in Rewriter.Args(st, k + 1, st.Count))
            {
                if (a >= b) continue;
                if (st[a].K == TK.Var && a + 1 < b && st[a + 1].K == TK.Op && st[a + 1].T == "=")
                    named[st[a].Low] = ArgText(st, a + 2, b);
                else pos.Add(ArgText(st, a, b));
            }
            string Arg(string n, int p) => named.TryGetValue(n, out var v) ? v : p < pos.Count ? pos[p] : null;
            switch (name)
            {
                case "sp_stored_procedures":
                    {
                        string pattern = Arg("@sp_name", 0) ?? "%";
                        string sql = @"select 'multimarker'::varchar(128) as ""PROCEDURE_QUALIFIER"", 'dbo'::varchar(128) as ""PROCEDURE_OWNER"",
                              (p.proname || ';0')::varchar(134) as ""PROCEDURE_NAME"", -1 as ""NUM_INPUT_PARAMS"", -1 as ""NUM_OUTPUT_PARAMS"",
                              -1 as ""NUM_RESULT_SETS"", null::varchar(254) as ""REMARKS"", 2::smallint as ""PROCEDURE_TYPE""
                              from pg_proc p join pg_namespace n on n.oid = p.pronamespace
                              where n.nspname = 'public' and lower(p.proname) like lower(" + Rewriter.Lit(pattern) + ") order by p.proname";
                        Query(sql, r, null);
                        return;
                    }
                case "sp_executesql":
                    {
                        throw new TsqlException("sp_executesql inside a batch is not supported by the stand-in.");
                    }
                default:
                    // Procedures made through CREATE PROCEDURE also end here with 2812, whereas
                    // SQL Server runs them with EXEC.
                    throw new TsqlException("Could not find stored procedure '" + st[k].T + "'.", 2812);
            }
        }

        string ArgText(List<Token> st, int a, int b)
        {
            if (b - a == 1 && st[a].K == TK.Str) return st[a].T;
            if (b - a == 1 && (st[a].K == TK.Word || st[a].K == TK.QIdent || st[a].K == TK.Num)) return st[a].T;
            var lit = Rewriter.Render(st, a, b, this, null, false);
            var v = Unit(() => Scalar("select (" + lit + ")::text"));
            return v as string;
        }

        // ---------------------------------------------------------------- generic statements
        void Generic(List<Token> st, StmtResult r)
        {
            string f = st[0].K == TK.Word ? st[0].Low : "";
            st = OutputClause(st, out string outputInto);
            var spell = new List<(string, string)>();
            string sql = Rewriter.Rewrite(st, this, spell);
            if (outputInto != null) sql = outputInto.Replace("{stmt}", sql);
            // SQL Server lets a table be dropped under the views that use it; PostgreSQL needs CASCADE
            // (the plug-in re-creates its views after re-creating mm60_登録_横並び)
            if (f == "drop" && st.Count > 2 && (st[1].Is("table") || st[1].Is("view"))) sql += " cascade";

            bool isSelect = f == "select" || f == "with" || (st.Count > 0 && st[0].K == TK.LParen);
            r.CurCmd = f == "select" ? (ushort)0xC1 : f == "insert" ? (ushort)0xC3 : f == "delete" ? (ushort)0xC4 : f == "update" ? (ushort)0xC5 : (ushort)0;

            if (cur.FmtOnly && !isSelect) return;

            // CREATE TABLE: remember how each column was declared
            List<(string col, string orig, string type, int? len, int ord)> created = null;
            string createdTable = null, droppedTable = null;
            if (f == "create" && st.Count > 2 && st[1].Is("table"))
            {
                createdTable = Rewriter.Fold(st[2].T);
                created = ColumnDecls(st);
            }
            if (f == "drop" && st.Count > 2 && (st[1].Is("table") || st[1].Is("view"))) droppedTable = Rewriter.Fold(st[st.Count - 1].T);

            Unit(() =>
            {
                Query(sql, r, spell);
                if (created != null)
                {
                    Exec("delete from mm_sys.colmeta where tbl = " + Rewriter.Lit(createdTable));
                    var sb = new StringBuilder();
                    foreach (var c in created)
                    {
                        Exec("insert into mm_sys.colmeta(tbl, col, orig_col, sqltype, maxlen, ord) values (" + Rewriter.Lit(createdTable) + ", " + Rewriter.Lit(c.col) + ", " +
                             Rewriter.Lit(c.orig) + ", " + Rewriter.Lit(c.type) + ", " + (c.len?.ToString() ?? "NULL") + ", " + c.ord + ") on conflict do nothing");
                    }
                }
                if (droppedTable != null) Exec("delete from mm_sys.colmeta where tbl = " + Rewriter.Lit(droppedTable));
            });
            if (created != null) foreach (var c in created) spelling[c.col] = c.orig;
            if (f == "drop" && st.Count > 1 && st[1].Is("function")) userFuncs = null;

            if (r.Cols != null)
            {
                // Under FMTONLY the SELECT still runs in full and only its rows are dropped,
                // whereas SQL Server returns the column metadata without running the query.
                if (cur.FmtOnly) r.Rows.Clear();
                if (cur.NoBrowseTable) KeyInfo(st, r);
            }
        }

        /// <summary>INSERT/UPDATE ... OUTPUT INSERTED.x INTO @t ... -> data-modifying CTE with RETURNING.</summary>
        List<Token> OutputClause(List<Token> st, out string wrapper)
        {
            wrapper = null;
            if (!(st[0].Is("insert") || st[0].Is("update") || st[0].Is("delete"))) return st;
            int depth = 0, o = -1;
            for (int i = 0; i < st.Count; i++)
            {
                if (st[i].K == TK.LParen) depth++; else if (st[i].K == TK.RParen) depth--;
                else if (depth == 0 && st[i].Is("output")) { o = i; break; }
            }
            if (o < 0) return st;
            int into = -1;
            for (int i = o + 1; i < st.Count; i++) if (st[i].Is("into")) { into = i; break; }
            if (into < 0) throw new TsqlException("OUTPUT without INTO is not supported by the stand-in.");
            var exprTokens = st.Skip(o + 1).Take(into - o - 1).Where(x => true).ToList();
            // INSERTED.col / DELETED.col -> col
            var cleaned = new List<Token>();
            for (int i = 0; i < exprTokens.Count; i++)
            {
                if ((exprTokens[i].Is("inserted") || exprTokens[i].Is("deleted")) && i + 1 < exprTokens.Count && exprTokens[i + 1].K == TK.Dot) { i++; continue; }
                cleaned.Add(exprTokens[i]);
            }
            int end = into + 2;
            string target = Rewriter.Render(st, into + 1, into + 2, this, null, false);
            string colList = "";
            if (end < st.Count && st[end].K == TK.LParen)
            {
                int m = Rewriter.Match(st, end);
                colList = "(" + Rewriter.Render(st, end + 1, m, this, null, false) + ")";
                end = m + 1;
            }
            string returning = Rewriter.Render(cleaned, 0, cleaned.Count, this, null, false);
            var rest = new List<Token>(st.Take(o));
            rest.AddRange(st.Skip(end));
            rest.Add(new Token(TK.Raw, "returning " + returning));
            wrapper = "with mm_out as ({stmt}) insert into " + target + colList + " select * from mm_out";
            return rest;
        }

        static List<(string, string, string, int?, int)> ColumnDecls(List<Token> st)
        {
            var res = new List<(string, string, string, int?, int)>();
            int open = st.FindIndex(x => x.K == TK.LParen);
            if (open < 0) return res;
            int close = Rewriter.Match(st, open);
            int ord = 0;
            foreach (var (a, b) in Rewriter.Args(st, open + 1, close))
            {
                if (a >= b || !st[a].IsName) continue;
                if (st[a].K == TK.Word && (st[a].Is("constraint") || st[a].Is("primary") || st[a].Is("unique") || st[a].Is("foreign") || st[a].Is("check") || st[a].Is("index"))) continue;
                string orig = st[a].T;
                string type = a + 1 < b ? st[a + 1].T.ToLowerInvariant() : "";
                int? len = null;
                if (a + 3 < b && st[a + 2].K == TK.LParen)
                {
                    if (st[a + 3].Is("max")) len = -1;
                    else if (st[a + 3].K == TK.Num && int.TryParse(st[a + 3].T, out int l) && (type.Contains("char") || type.Contains("binary"))) len = l;
                }
                if (type == "integer") type = "int";
                if (type == "dec") type = "decimal";
                res.Add((Rewriter.Fold(orig), orig, type, len, ++ord));
            }
            return res;
        }

        void KeyInfo(List<Token> st, StmtResult r)
        {
            // single table after the top-level FROM
            int depth = 0, from = -1;
            for (int i = 0; i < st.Count; i++)
            {
                if (st[i].K == TK.LParen) depth++; else if (st[i].K == TK.RParen) depth--;
                else if (depth == 0 && st[i].Is("from")) { from = i; break; }
            }
            if (from < 0 || from + 1 >= st.Count) return;
            var pre = Rewriter.Preprocess(st.Skip(from + 1).ToList());
            if (pre.Count == 0 || !pre[0].IsName) return;
            for (int i = 1; i < pre.Count; i++)
            {
                if (pre[i].K == TK.Comma || pre[i].Is("join")) return;
                if (pre[i].Is("where") || pre[i].Is("order") || pre[i].Is("group")) break;
            }
            string table = pre[0].T;
            string pgTable = Rewriter.Fold(table);
            var keys = new HashSet<string>();
            using (var cmd = new NpgsqlCommand(@"select a.attname from pg_index i join pg_class c on c.oid = i.indrelid join pg_namespace n on n.oid = c.relnamespace and n.nspname = 'public'
                         join pg_attribute a on a.attrelid = c.oid and a.attnum = any(i.indkey)
                         where c.relname = @t and i.indisprimary", pg))
            {
                cmd.Parameters.AddWithValue("t", pgTable);
                using var rd = cmd.ExecuteReader();
                while (rd.Read()) keys.Add(rd.GetString(0));
            }
            r.KeyTable = table;
            foreach (var c in r.Cols)
            {
                if (keys.Contains(Rewriter.Fold(c.Name))) { c.IsKey = true; c.Nullable = false; }
            }
        }

        // ---------------------------------------------------------------- running a query
        void Query(string sql, StmtResult r, List<(string, string)> spell)
        {
            if (Verbose) Log("PG: " + sql);
            using var cmd = new NpgsqlCommand(sql, pg) { CommandTimeout = 0 };
            using var rd = cmd.ExecuteReader();
            if (rd.FieldCount > 0)
            {
                var cols = new List<ColInfo>();
                var kinds = new string[rd.FieldCount];
                for (int i = 0; i < rd.FieldCount; i++)
                {
                    string tn = rd.GetDataTypeName(i);
                    kinds[i] = tn;
                    cols.Add(MapColumn(rd.GetName(i), tn, spell));
                }
                var rows = new List<object[]>();
                while (rd.Read())
                {
                    var vals = new object[rd.FieldCount];
                    for (int i = 0; i < vals.Length; i++)
                    {
                        if (rd.IsDBNull(i)) { vals[i] = null; continue; }
                        object v;
                        try { v = rd.GetValue(i); }
                        catch (InvalidCastException) { v = rd.GetFieldValue<string>(i); }
                        catch (OverflowException) { v = rd.GetFieldValue<string>(i); }
                        vals[i] = v;
                    }
                    rows.Add(vals);
                }
                FixColumns(cols, rows);
                r.Cols = cols; r.Rows = rows;
                r.Count = rows.Count;
            }
            while (rd.NextResult()) { }
            if (r.Cols == null) r.Count = rd.RecordsAffected;
        }

        ColInfo MapColumn(string pgName, string typeName, List<(string, string)> spell)
        {
            var c = new ColInfo { Name = ResultName(pgName, spell) };
            string t = typeName.ToLowerInvariant();
            int paren = t.IndexOf('(');
            string bare = paren >= 0 ? t.Substring(0, paren).Trim() : t;
            string args = paren >= 0 ? t.Substring(paren + 1, t.IndexOf(')') - paren - 1) : null;
            switch (bare)
            {
                case "integer": case "int4": c.Type = TdsType.IntN; c.Length = 4; break;
                case "bigint": case "int8": c.Type = TdsType.IntN; c.Length = 8; break;
                case "smallint": case "int2": c.Type = TdsType.IntN; c.Length = 2; break;
                case "oid": c.Type = TdsType.IntN; c.Length = 8; break;
                case "numeric":
                    c.Type = TdsType.DecimalN;
                    if (args != null)
                    {
                        var ps = args.Split(',');
                        c.Precision = byte.Parse(ps[0].Trim()); c.Scale = ps.Length > 1 ? byte.Parse(ps[1].Trim()) : (byte)0;
                    }
                    else { c.Precision = 0; c.Scale = 0; } // decided from the data
                    break;
                case "double precision": case "float8": c.Type = TdsType.FltN; c.Length = 8; break;
                case "real": case "float4": c.Type = TdsType.FltN; c.Length = 4; break;
                case "boolean": case "bool": c.Type = TdsType.BitN; c.Length = 1; break;
                case "timestamp without time zone": case "timestamp with time zone": case "timestamp": case "timestamptz": case "date":
                    // A PostgreSQL date column is described as datetime, where SQL Server reports
                    // its date type.
                    c.Type = TdsType.DateTimN; c.Length = 8; break;
                case "bytea": c.Type = TdsType.BigVarBinary; c.Length = 8000; break;
                default:
                    c.Type = TdsType.NVarChar;
                    c.Length = -1;
                    if (args != null && int.TryParse(args.Split(',')[0].Trim(), out int n) && n > 0 && n <= 4000) c.Length = n * 2;
                    break;
            }
            return c;
        }

        static void FixColumns(List<ColInfo> cols, List<object[]> rows)
        {
            for (int i = 0; i < cols.Count; i++)
            {
                var c = cols[i];
                if (c.Type == TdsType.DecimalN && c.Precision == 0)
                {
                    int scale = 0; int intDigits = 1;
                    foreach (var row in rows)
                    {
                        if (row[i] is decimal d)
                        {
                            int s = (d.Scale);
                            scale = Math.Max(scale, s);
                            var ip = decimal.Truncate(Math.Abs(d)).ToString(CultureInfo.InvariantCulture).Length;
                            intDigits = Math.Max(intDigits, ip);
                        }
                    }
                    scale = Math.Min(scale, 18);
                    c.Scale = (byte)scale;
                    c.Precision = 38;
                }
                if (c.Type == TdsType.BigVarBinary) continue;
                if (c.Type == TdsType.NVarChar && c.Length < 0)
                {
                    int max = 0;
                    foreach (var row in rows) if (row[i] != null) max = Math.Max(max, TdsWriter.ToText(row[i]).Length);
                    c.Length = max <= 4000 ? 8000 : 0xFFFF;
                }
                else if (c.Type == TdsType.NVarChar)
                {
                    int max = 0;
                    foreach (var row in rows) if (row[i] != null) max = Math.Max(max, TdsWriter.ToText(row[i]).Length * 2);
                    if (max > c.Length) c.Length = max <= 8000 ? 8000 : 0xFFFF;
                }
            }
        }

        string ResultName(string pgName, List<(string pg, string orig)> spell)
        {
            if (spelling.TryGetValue(pgName, out var o)) return o;
            if (spell != null)
                for (int i = spell.Count - 1; i >= 0; i--)
                    if (spell[i].pg == pgName) return spell[i].orig;
            if (pgName == "?column?") return "";
            return pgName;
        }

        public void SessionEnded(Session s)
        {
            if (s.TxId != 0) EndTran(s, false);
        }
    }
}
