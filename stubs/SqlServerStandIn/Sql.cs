// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// This file: T-SQL tokens, splitting a batch into statements, and rewriting a statement into
// PostgreSQL by rule (names, types, functions, variables). No table of expected statements.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Rewrites T-SQL text into PostgreSQL text instead of running it as SQL Server does. Lexer.Lex
    /// turns the text into tokens, and Splitter.Split cuts a batch into statements from punctuation
    /// and keyword rules rather than a full parse. Rewriter.Rewrite then runs Preprocess and Render
    /// on each statement, asking an IRewriteContext for variable literals, table variables and user
    /// function parameter types. Syntax and variable errors are raised as TsqlException carrying a
    /// SQL Server style number.
    /// </summary>
    enum TK { Word, QIdent, Str, Num, Var, Op, Comma, LParen, RParen, Semi, Dot, Raw }

    class Token
    {
        public TK K; public string T;
        public Token(TK k, string t) { K = k; T = t; }
        public bool Is(string w) => (K == TK.Word) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public bool IsName => K == TK.Word || K == TK.QIdent;
        public string Low => T.ToLowerInvariant();
        public override string ToString() => K + ":" + T;
    }

    static class Lexer
    {
        static bool IdStart(char c) => char.IsLetter(c) || c == '_' || c == '#' || (c > 0x7F && !char.IsWhiteSpace(c) && !IsWidePunct(c));
        static bool IdPart(char c) => IdStart(c) || char.IsDigit(c) || c == '$' || c == '@';
        static bool IsWidePunct(char c) => c == '\u3000' || c == '\uFEFF';

        public static List<Token> Lex(string s)
        {
            var r = new List<Token>();
            int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c) || c == '\uFEFF') { i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else i++;
                    }
                    continue;
                }
                // The N prefix is discarded, so N'...' and '...' give the same string token,
                // unlike SQL Server, where a literal without N is varchar and can lose characters
                // outside its code page.
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    var sb = new StringBuilder(); i++;
                    while (i < n)
                    {
                        if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Token(TK.Str, sb.ToString())); continue;
                }
                if (c == '[')
                {
                    var sb = new StringBuilder(); i++;
                    while (i < n)
                    {
                        if (s[i] == ']') { if (i + 1 < n && s[i + 1] == ']') { sb.Append(']'); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Token(TK.QIdent, sb.ToString())); continue;
                }
                if (c == '"')
                {
                    var sb = new StringBuilder(); i++;
                    while (i < n)
                    {
                        if (s[i] == '"') { if (i + 1 < n && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Token(TK.QIdent, sb.ToString())); continue;
                }
                if (c == '@')
                {
                    int j = i + 1; while (j < n && (IdPart(s[j]) || s[j] == '@')) j++;
                    r.Add(new Token(TK.Var, s.Substring(i, j - i))); i = j; continue;
                }
                if (char.IsDigit(c) && c < 0x80 || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1]) && s[i + 1] < 0x80))
                {
                    int j = i;
                    while (j < n && ((s[j] >= '0' && s[j] <= '9') || s[j] == '.')) j++;
                    if (j < n && (s[j] == 'e' || s[j] == 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] == '-' || s[j + 1] == '+'))
                    { j += 2; while (j < n && char.IsDigit(s[j])) j++; }
                    if (j < n && IdStart(s[j]) && s[j] < 0x80)
                    {   // identifiers may start with a digit in T-SQL only when bracketed; treat as word
                        while (j < n && IdPart(s[j])) j++;
                        r.Add(new Token(TK.Word, s.Substring(i, j - i))); i = j; continue;
                    }
                    r.Add(new Token(TK.Num, s.Substring(i, j - i))); i = j; continue;
                }
                if (IdStart(c))
                {
                    int j = i; while (j < n && IdPart(s[j])) j++;
                    r.Add(new Token(TK.Word, s.Substring(i, j - i))); i = j; continue;
                }
                switch (c)
                {
                    case ',': r.Add(new Token(TK.Comma, ",")); i++; continue;
                    case '(': r.Add(new Token(TK.LParen, "(")); i++; continue;
                    case ')': r.Add(new Token(TK.RParen, ")")); i++; continue;
                    case ';': r.Add(new Token(TK.Semi, ";")); i++; continue;
                    case '.': r.Add(new Token(TK.Dot, ".")); i++; continue;
                    case '\uFF08': r.Add(new Token(TK.LParen, "(")); i++; continue;
                }
                string two = i + 1 < n ? s.Substring(i, 2) : "";
                if (two == "<>" || two == "!=" || two == "<=" || two == ">=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "::")
                {
                    r.Add(new Token(TK.Op, two == "!=" ? "<>" : two == "!<" ? ">=" : two == "!>" ? "<=" : two)); i += 2; continue;
                }
                r.Add(new Token(TK.Op, c.ToString())); i++;
            }
            return r;
        }
    }

    static class Splitter
    {
        static readonly HashSet<string> Starts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "insert", "update", "delete", "create", "drop", "truncate", "declare", "alter", "exec", "execute",
          "if", "print", "use", "grant", "commit", "rollback", "save", "while", "return", "merge" };

        /// <summary>Splits a batch into statements: at ';' and where a new statement keyword starts at depth 0.</summary>
        public static List<List<Token>> Split(List<Token> toks)
        {
            var res = new List<List<Token>>();
            var cur = new List<Token>();
            int depth = 0;
            for (int i = 0; i < toks.Count; i++)
            {
                var t = toks[i];
                if (cur.Count > 0 && IsCreateRoutine(cur)) { cur.Add(t); continue; }
                if (t.K == TK.LParen) depth++;
                else if (t.K == TK.RParen) depth--;
                if (t.K == TK.Semi && depth <= 0) { Flush(res, ref cur); depth = 0; continue; }
                // SQL Server parses a whole batch and needs no separators; here a new statement is
                // assumed wherever StartsHere accepts a keyword at parenthesis depth 0, so
                // boundaries follow those keyword rules rather than the grammar.
                if (depth == 0 && cur.Count > 0 && t.K == TK.Word && StartsHere(cur, toks, i)) Flush(res, ref cur);
                cur.Add(t);
            }
            Flush(res, ref cur);
            return res;
        }

        static bool IsCreateRoutine(List<Token> cur)
        {
            if (cur.Count < 2 || !cur[0].Is("create")) return false;
            int k = 1;
            if (cur[k].Is("or") && cur.Count > 3) k += 2;
            return cur[k].Is("function") || cur[k].Is("procedure") || cur[k].Is("proc") || cur[k].Is("trigger");
        }

        static void Flush(List<List<Token>> res, ref List<Token> cur)
        {
            if (cur.Count > 0) res.Add(cur);
            cur = new List<Token>();
        }

        static bool StartsHere(List<Token> cur, List<Token> toks, int i)
        {
            var t = toks[i];
            var prev = toks[i - 1];
            var first = cur[0];
            if (t.Is("begin"))
            {
                // BEGIN TRAN / BEGIN TRANSACTION
                return i + 1 < toks.Count && (toks[i + 1].Is("tran") || toks[i + 1].Is("transaction"));
            }
            if (t.Is("set"))
            {
                if (first.Is("update")) return false;
                if (first.Is("alter")) return false;
                return true;
            }
            if (t.Is("select"))
            {
                if (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect") || prev.Is("as") || prev.K == TK.LParen) return false;
                if (first.Is("insert") || first.Is("create") || first.Is("with")) return false;
                return true;
            }
            if (t.Is("with"))
            {
                // statement-level CTE only when followed by name AS (
                return i + 2 < toks.Count && toks[i + 1].IsName && toks[i + 2].Is("as");
            }
            if (t.Is("delete") || t.Is("insert") || t.Is("update"))
            {
                // merge/trigger syntax not used; 'for update' etc.
                if (prev.Is("for") || prev.Is("on") || prev.Is("instead") || prev.Is("after")) return false;
                return true;
            }
            if (t.Is("drop") && (prev.Is("on") || prev.Is("=") )) return false;
            return Starts.Contains(t.T);
        }
    }

    /// <summary>Context the rewriter needs from the engine.</summary>
    interface IRewriteContext
    {
        /// <summary>Literal text for a scalar variable / parameter (null when unknown).</summary>
        string VariableLiteral(string lowName);
        /// <summary>PostgreSQL relation for a table variable (null when not one).</summary>
        string TableVariable(string lowName);
        /// <summary>Declared parameter types of a user function (null when not a user function).</summary>
        string[] UserFunction(string pgName);
    }

    static class Rewriter
    {
        /// <summary>
        /// Only A to Z are lowercased, and the result is cut at 63 UTF-8 bytes. SQL Server keeps
        /// names of up to 128 characters, so two long names that share their first 63 bytes become
        /// one PostgreSQL name here.
        /// </summary>
        public static string Fold(string name)
        {
            var sb = new StringBuilder(name.Length);
            foreach (char c in name) sb.Append(c >= 'A' && c <= 'Z' ? (char)(c + 32) : c);
            var s = sb.ToString();
            // PostgreSQL truncates names to 63 bytes
            if (Encoding.UTF8.GetByteCount(s) > 63)
            {
                var b = new StringBuilder();
                int bytes = 0;
                foreach (var r in s.EnumerateRunes())
                {
                    int l = r.Utf8SequenceLength;
                    if (bytes + l > 63) break;
                    bytes += l; b.Append(r.ToString());
                }
                s = b.ToString();
            }
            return s;
        }

        public static string Quote(string name) => "\"" + Fold(name).Replace("\"", "\"\"") + "\"";
        public static string Lit(string s) => "'" + s.Replace("\0", "").Replace("'", "''") + "'";

        static readonly Dictionary<string, string> TypeMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {"nvarchar","varchar"}, {"nchar","char"}, {"datetime","timestamp"}, {"datetime2","timestamp"}, {"smalldatetime","timestamp"},
            {"ntext","text"}, {"tinyint","smallint"}, {"float","float8"}, {"real","float4"}, {"money","numeric(19,4)"},
            {"smallmoney","numeric(10,4)"}, {"bit","boolean"}, {"uniqueidentifier","uuid"}, {"image","bytea"}, {"varbinary","bytea"},
            {"binary","bytea"}, {"sysname","varchar(128)"}, {"datetimeoffset","timestamptz"}, {"xml","text"}
        };

        public static string MapTypeWord(string w) => TypeMap.TryGetValue(w, out var m) ? m : w.ToLowerInvariant();
        public static bool IsTypeWord(string w) => TypeMap.ContainsKey(w) || PlainTypes.Contains(w);
        static readonly HashSet<string> PlainTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "int", "integer", "bigint", "smallint", "numeric", "decimal", "varchar", "char", "text", "date", "time", "timestamp", "boolean", "character" };

        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select","from","where","and","or","not","in","is","null","like","as","on","join","inner","left","right","outer","full","cross",
            "group","by","order","having","union","all","distinct","case","when","then","else","end","between","exists","insert","into",
            "values","update","set","delete","create","table","view","index","unique","primary","key","constraint","foreign","references",
            "default","check","function","returns","return","begin","declare","drop","truncate","if","asc","desc","cast","escape","any",
            "some","except","intersect","with","over","partition","rows","limit","offset","fetch","next","only","first","true","false",
            "collate","varying","precision","double","identity","generated","always","procedure","trigger","exec","execute","tran",
            "transaction","commit","rollback","go","nulls","last","top","percent","for","using","cascade","restrict","column","add","alter",
            "language","plpgsql","sql","immutable","stable","volatile","returning","lateral","current_timestamp","current_date","localtimestamp",
            "interval","at","zone","filter","within","similar","ilike","natural","temp","temporary","exists","replace","apply"
        };

        public static bool IsKeyword(string w) => Keywords.Contains(w) || IsTypeWord(w);

        // =====================================================================================
        public class Result
        {
            public string Sql;
            public List<(string pg, string orig)> Spellings = new List<(string, string)>();
        }

        /// <summary>Rewrites one T-SQL statement into PostgreSQL text.</summary>
        public static string Rewrite(List<Token> input, IRewriteContext ctx, List<(string, string)> spellings = null, bool varsAsNames = false)
        {
            var t = Preprocess(input);
            string limit = null;
            // SELECT [DISTINCT] TOP n -> LIMIT n (top-level only)
            if (t.Count > 2 && t[0].Is("select"))
            {
                int k = 1; if (t[k].Is("distinct") || t[k].Is("all")) k++;
                if (k < t.Count && t[k].Is("top"))
                {
                    int e = k + 1;
                    if (t[e].K == TK.LParen) { int m = Match(t, e); limit = Render(t, e, m + 1, ctx, spellings, varsAsNames); t.RemoveRange(k, m + 1 - k); }
                    else { limit = t[e].T; t.RemoveRange(k, 2); }
                    // PERCENT is dropped and the number is kept, so TOP (10) PERCENT returns at
                    // most 10 rows, unlike SQL Server, which returns that percentage of the rows.
                    if (k < t.Count && t[k].Is("percent")) t.RemoveAt(k);
                }
            }
            var sql = Render(t, 0, t.Count, ctx, spellings, varsAsNames);
            if (limit != null) sql += " limit " + limit;
            return sql;
        }

        /// <summary>Token-level rewrites that need no rendering context.</summary>
        public static List<Token> Preprocess(List<Token> input)
        {
            var t = new List<Token>(input);
            for (int i = 0; i < t.Count; i++)
            {
                var x = t[i];
                // catalog.schema. / schema. prefixes
                if (x.IsName && i + 1 < t.Count && t[i + 1].K == TK.Dot)
                {
                    string l = x.T.ToLowerInvariant();
                    bool nextIsDot2 = i + 2 < t.Count && (t[i + 2].K == TK.Dot || (t[i + 2].IsName && t[i + 2].T.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 3 < t.Count && t[i + 3].K == TK.Dot));
                    if (l == "dbo" || (l == "multimarker" && nextIsDot2))
                    {
                        t.RemoveRange(i, 2); i--; continue;
                    }
                    if (x.K == TK.Word && i > 0 && t[i - 1].K == TK.Dot && false) { }
                }
                if (x.Is("clustered") || x.Is("nonclustered")) { t.RemoveAt(i); i--; continue; }
                // ON [PRIMARY] / TEXTIMAGE_ON [PRIMARY]
                if ((x.Is("on") || x.Is("textimage_on")) && i + 1 < t.Count && t[i + 1].IsName && t[i + 1].T.Equals("primary", StringComparison.OrdinalIgnoreCase)
                    && (i + 2 >= t.Count || !(t[i + 2].Is("key"))) && (t[i + 1].K == TK.QIdent || i + 2 >= t.Count || t[i + 2].K != TK.Dot))
                {
                    t.RemoveRange(i, 2); i--; continue;
                }
                // WITH ( options )  (table/index options and table hints)
                if (x.Is("with") && i + 1 < t.Count && t[i + 1].K == TK.LParen)
                {
                    // Table hints such as NOLOCK and table or index options are removed without
                    // being applied, so none of them takes effect here, unlike SQL Server.
                    int m = Match(t, i + 1);
                    t.RemoveRange(i, m + 1 - i); i--; continue;
                }
                // identity[(seed, inc)]
                if (x.Is("identity") && !(i > 0 && t[i - 1].Is("as")))
                {
                    // The seed and increment are discarded, so the column counts from PostgreSQL's
                    // default start of 1 with step 1, whatever was declared, unlike SQL Server,
                    // which honours IDENTITY(seed, increment). BY DEFAULT also lets an INSERT give
                    // explicit values without IDENTITY_INSERT.
                    int end = i;
                    if (i + 1 < t.Count && t[i + 1].K == TK.LParen) end = Match(t, i + 1);
                    t.RemoveRange(i, end + 1 - i);
                    t.Insert(i, new Token(TK.Raw, "generated by default as identity"));
                    continue;
                }
            }
            // CREATE TABLE: a table constraint written after a column without a comma
            if (t.Count > 3 && t[0].Is("create") && t[1].Is("table"))
            {
                int open = t.FindIndex(z => z.K == TK.LParen);
                if (open > 0)
                {
                    int close = Match(t, open);
                    int depth = 0;
                    for (int i = open + 1; i < close; i++)
                    {
                        if (t[i].K == TK.LParen) depth++;
                        else if (t[i].K == TK.RParen) depth--;
                        else if (depth == 0 && (t[i].Is("constraint") || ((t[i].Is("primary") || t[i].Is("unique")) && i + 1 < close && (t[i + 1].Is("key") || t[i + 1].K == TK.LParen) && !IsColumnConstraint(t, i, open)))
                                 && t[i - 1].K != TK.Comma && t[i - 1].K != TK.LParen && !(i >= 2 && t[i - 2].Is("constraint")))
                        {
                            // only when it is a table constraint (has a column list)
                            int j = i; while (j < close && t[j].K != TK.LParen && t[j].K != TK.Comma) j++;
                            if (j < close && t[j].K == TK.LParen)
                            {
                                t.Insert(i, new Token(TK.Comma, ",")); i++; close++;
                            }
                        }
                    }
                }
            }
            return t;
        }

        static bool IsColumnConstraint(List<Token> t, int i, int open)
        {
            // PRIMARY KEY directly after a column type without a column list is a column constraint
            int j = i; while (j < t.Count && t[j].K != TK.LParen && t[j].K != TK.Comma && t[j].K != TK.RParen) j++;
            return !(j < t.Count && t[j].K == TK.LParen);
        }

        public static int Match(List<Token> t, int open)
        {
            int d = 0;
            for (int i = open; i < t.Count; i++)
            {
                if (t[i].K == TK.LParen) d++;
                else if (t[i].K == TK.RParen) { d--; if (d == 0) return i; }
            }
            // Unbalanced parentheses raise error number 50000 here, not SQL Server's usual syntax
            // error number 102.
            throw new TsqlException("Incorrect syntax: missing ')'.");
        }

        public static List<(int s, int e)> Args(List<Token> t, int from, int to)
        {
            var r = new List<(int, int)>();
            if (from >= to) return r;
            int d = 0, s = from;
            for (int i = from; i < to; i++)
            {
                if (t[i].K == TK.LParen) d++;
                else if (t[i].K == TK.RParen) d--;
                else if (t[i].K == TK.Comma && d == 0) { r.Add((s, i)); s = i + 1; }
            }
            r.Add((s, to));
            return r;
        }

        static readonly HashSet<string> DateParts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "year","yy","yyyy","quarter","qq","q","month","mm","m","dayofyear","dy","y","day","dd","d","week","wk","ww","weekday","dw","hour","hh","minute","mi","n","second","ss","s","millisecond","ms" };

        /// <summary>Renders tokens [a,b) into PostgreSQL text.</summary>
        public static string Render(List<Token> t, int a, int b, IRewriteContext ctx, List<(string, string)> spell, bool varsAsNames)
        {
            var sb = new StringBuilder();
            int i = a;
            void Emit(string s)
            {
                if (sb.Length > 0)
                {
                    char last = sb[sb.Length - 1];
                    char f = s.Length > 0 ? s[0] : ' ';
                    if (!(last == '.' || last == '(' || f == '.' || f == ')' || f == ',' || last == ' ')) sb.Append(' ');
                }
                sb.Append(s);
            }
            while (i < b)
            {
                var x = t[i];
                bool call = i + 1 < b && t[i + 1].K == TK.LParen && x.K == TK.Word && !(i > 0 && (t[i - 1].Is("into") || t[i - 1].Is("table") || t[i - 1].Is("view") || t[i - 1].Is("update") || t[i - 1].Is("on") && false));
                if (call && !IsKeyword(x.T) || (call && (x.Is("left") || x.Is("right") || x.Is("replace"))))
                {
                    int close = Match(t, i + 1);
                    var args = Args(t, i + 2, close);
                    string fn = x.T.ToLowerInvariant();
                    string R(int k) => Render(t, args[k].s, args[k].e, ctx, spell, varsAsNames);
                    string All() => Render(t, i + 2, close, ctx, spell, varsAsNames);
                    string outS;
                    switch (fn)
                    {
                        case "isnull": outS = "coalesce(" + All() + ")"; break;
                        case "count": outS = "cast(count(" + All() + ") as int)"; break;
                        case "count_big": outS = "count(" + All() + ")"; break;
                        case "sum": outS = "tsql_sum(" + All() + ")"; break;
                        case "avg": outS = "tsql_avg(" + All() + ")"; break;
                        case "replicate": outS = "repeat(" + All() + ")"; break;
                        case "getdate": case "sysdatetime": case "current_timestamp": outS = "getdate()"; break;
                        case "charindex": outS = args.Count >= 2 ? "strpos(cast(" + R(1) + " as text), cast(" + R(0) + " as text))" : "strpos(" + All() + ")"; break;
                        case "convert":
                            {
                                string type = RenderType(t, args[0].s, args[0].e);
                                string expr = R(1);
                                if (args.Count > 2)
                                {
                                    string style = Render(t, args[2].s, args[2].e, ctx, spell, varsAsNames);
                                    outS = "tsql_convert_style(" + Lit(type) + ", " + expr + ", " + style + ")";
                                    if (type.StartsWith("varchar") || type.StartsWith("char") || type == "text") outS = "cast(" + outS + " as " + type + ")";
                                    else outS = "cast(" + outS + " as " + type + ")";
                                }
                                else outS = "cast(" + expr + " as " + type + ")";
                                break;
                            }
                        case "dateadd": case "datediff": case "datepart": case "datename":
                            {
                                var parts = new List<string>();
                                for (int k = 0; k < args.Count; k++)
                                {
                                    if (k == 0 && args[0].e - args[0].s == 1 && t[args[0].s].IsName && DateParts.Contains(t[args[0].s].T)) parts.Add(Lit(t[args[0].s].T.ToLowerInvariant()));
                                    else parts.Add(R(k));
                                }
                                outS = "tsql_" + fn + "(" + string.Join(", ", parts) + ")";
                                break;
                            }
                        default:
                            {
                                string pgName = Fold(x.T);
                                var types = ctx?.UserFunction(pgName);
                                if (types != null)
                                {
                                    var parts = new List<string>();
                                    for (int k = 0; k < args.Count; k++)
                                        parts.Add(k < types.Length ? "cast(" + R(k) + " as " + types[k] + ")" : R(k));
                                    outS = Quote(x.T) + "(" + string.Join(", ", parts) + ")";
                                }
                                else
                                {
                                    string name = x.T.Any(ch => ch > 0x7F) ? Quote(x.T) : fn;
                                    outS = name + "(" + All() + ")";
                                }
                                break;
                            }
                    }
                    Emit(outS);
                    i = close + 1;
                    continue;
                }
                if (x.K == TK.QIdent && i + 1 < b && t[i + 1].K == TK.LParen && ctx?.UserFunction(Fold(x.T)) != null)
                {
                    // [dbo].[fn](...)
                    var tmp = new List<Token>(t); tmp[i] = new Token(TK.Word, x.T);
                    int close = Match(t, i + 1);
                    Emit(Render(tmp, i, close + 1, ctx, spell, varsAsNames));
                    i = close + 1; continue;
                }
                switch (x.K)
                {
                    case TK.Word:
                        {
                            // CAST(x AS type) type words, (n)varchar(max)
                            if (IsTypeWord(x.T) && (i + 3 < b && t[i + 1].K == TK.LParen && t[i + 2].Is("max")))
                            { Emit(x.Is("varbinary") ? "bytea" : "text"); i += 4; continue; }
                            if (IsTypeWord(x.T)) { Emit(MapTypeWord(x.T)); break; }
                            if (x.Is("identity")) { Emit("identity"); break; }
                            if (IsKeyword(x.T)) { Emit(x.T.ToLowerInvariant()); break; }
                            if (x.Is("sysobjects") && !(i > 0 && t[i - 1].K == TK.Dot)) { Emit("mm_sys.sysobjects"); break; }
                            if (x.Is("information_schema") && i + 2 < b && t[i + 1].K == TK.Dot)
                            {
                                Emit("mm_sys.information_schema_" + t[i + 2].T.ToLowerInvariant()); i += 3; continue;
                            }
                            if (x.T.StartsWith("#")) { Emit("pg_temp." + Quote(x.T.Substring(1))); break; }
                            spell?.Add((Fold(x.T), x.T));
                            Emit(Quote(x.T));
                            break;
                        }
                    case TK.QIdent:
                        if (x.T.Equals("sysobjects", StringComparison.OrdinalIgnoreCase)) { Emit("mm_sys.sysobjects"); break; }
                        spell?.Add((Fold(x.T), x.T));
                        Emit(Quote(x.T)); break;
                    case TK.Str: Emit(Lit(x.T)); break;
                    case TK.Num: Emit(x.T); break;
                    case TK.Var:
                        {
                            string low = x.T.ToLowerInvariant();
                            if (varsAsNames) { Emit(Quote(low)); break; }
                            var tv = ctx?.TableVariable(low);
                            if (tv != null) { Emit(tv); break; }
                            var lit = ctx?.VariableLiteral(low);
                            if (lit == null)
                            {
                                if (low.StartsWith("@@")) { Emit(SystemVariable(low)); break; }
                                throw new TsqlException("Must declare the scalar variable \"" + x.T + "\".", 137);
                            }
                            Emit(lit); break;
                        }
                    case TK.Op:
                        Emit(x.T == "==" ? "=" : x.T); break;
                    case TK.Comma: sb.Append(','); break;
                    case TK.LParen: Emit("("); break;
                    case TK.RParen: sb.Append(')'); break;
                    case TK.Dot:
                        if (sb.Length > 0 && sb[sb.Length - 1] == ' ') sb.Length--;
                        sb.Append('.'); break;
                    case TK.Semi: break;
                    case TK.Raw: Emit(x.T); break;
                }
                i++;
            }
            return sb.ToString();
        }

        static string SystemVariable(string low)
        {
            switch (low)
            {
                case "@@version": return "'Microsoft SQL Server 2012 (stand-in on PostgreSQL)'";
                case "@@servername": return "'MULTIMARKER2010'";
                case "@@spid": return "pg_backend_pid()";
                case "@@trancount": return "0";
                default: throw new TsqlException("Unsupported system variable " + low);
            }
        }

        /// <summary>Renders a type (tokens) as a PostgreSQL type.</summary>
        public static string RenderType(List<Token> t, int a, int b)
        {
            if (a >= b) return "text";
            string w = t[a].T;
            if (a + 3 < b + 1 && a + 1 < b && t[a + 1].K == TK.LParen)
            {
                int close = Match(t, a + 1);
                var inner = string.Join("", t.Skip(a + 2).Take(close - a - 2).Select(z => z.T));
                if (inner.Equals("max", StringComparison.OrdinalIgnoreCase)) return t[a].Is("varbinary") ? "bytea" : "text";
                string m = MapTypeWord(w);
                // Any precision is dropped for these types, so float(24) or less becomes float8,
                // unlike SQL Server, where float(1) to float(24) is the 4-byte real; datetime2(n)
                // likewise loses its declared scale.
                if (m.Contains("(") || m == "bytea" || m == "timestamp" || m == "float8" || m == "boolean") return m;
                return m + "(" + inner + ")";
            }
            return MapTypeWord(w);
        }
    }

    class TsqlException : Exception
    {
        public int Number;
        public TsqlException(string m, int number = 50000) : base(m) { Number = number; }
    }
}
