// Stand-in for Microsoft SQL Server for the Multimarker plug-in, handing the work to PostgreSQL.
// This file: CREATE FUNCTION with a T-SQL body (DECLARE / SET / RETURN) rewritten as PL/pgSQL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    static class Routine
    {
        public static string Translate(List<Token> input, IRewriteContext ctx)
        {
            var st = Rewriter.Preprocess(input);
            int k = 1;
            if (!st[k].Is("function")) throw new TsqlException("The stand-in runs CREATE FUNCTION only (no procedures).");
            k++;
            string name = Rewriter.Quote(st[k].T);
            k++;
            if (st[k].K != TK.LParen) throw new TsqlException("Incorrect syntax near '" + st[k].T + "'.", 102);
            int close = Rewriter.Match(st, k);
            var ps = new List<string>();
            foreach (var (a, b) in Rewriter.Args(st, k + 1, close))
            {
                if (a >= b) continue;
                int e = b;
                for (int j = a + 1; j < b; j++) if (st[j].K == TK.Op && st[j].T == "=") { e = j; break; }
                int ts = a + 1; if (ts < e && st[ts].Is("as")) ts++;
                string p = Rewriter.Quote(st[a].T.ToLowerInvariant()) + " " + Rewriter.RenderType(st, ts, e);
                if (e < b) p += " default " + Rewriter.Render(st, e + 1, b, ctx, null, true);
                ps.Add(p);
            }
            k = close + 1;
            if (!st[k].Is("returns")) throw new TsqlException("Incorrect syntax near '" + st[k].T + "'.", 102);
            k++;
            int tEnd = k; while (tEnd < st.Count && !st[tEnd].Is("as") && !st[tEnd].Is("begin") && !st[tEnd].Is("with")) tEnd++;
            string rtype = Rewriter.RenderType(st, k, tEnd);
            k = tEnd;
            while (k < st.Count && !st[k].Is("begin")) k++;
            int last = st.Count - 1;
            while (last > k && st[last].K == TK.Semi) last--;
            // A body without BEGIN ... END is refused here, while SQL Server also accepts inline
            // table-valued functions written as RETURNS TABLE AS RETURN.
            if (k >= st.Count || !st[last].Is("end")) throw new TsqlException("The stand-in needs BEGIN ... END around a function body.");
            var body = st.GetRange(k + 1, last - k - 1);
            var decl = new StringBuilder();
            var code = new StringBuilder();
            // Only DECLARE, SET of a variable and RETURN are rewritten. SQL Server also allows IF,
            // WHILE and other statements in a function body, which raise an error here.
            foreach (var s in Splitter.Split(body))
            {
                if (s.Count == 0) continue;
                if (s[0].Is("declare"))
                {
                    foreach (var (a, b) in Rewriter.Args(s, 1, s.Count))
                    {
                        int e = b;
                        for (int j = a + 1; j < b; j++) if (s[j].K == TK.Op && s[j].T == "=") { e = j; break; }
                        int ts = a + 1; if (ts < e && s[ts].Is("as")) ts++;
                        decl.Append(Rewriter.Quote(s[a].T.ToLowerInvariant())).Append(' ').Append(Rewriter.RenderType(s, ts, e));
                        if (e < b) decl.Append(" := ").Append(Rewriter.Render(s, e + 1, b, ctx, null, true));
                        decl.Append(";\n");
                    }
                }
                else if (s[0].Is("set") && s.Count > 2 && s[1].K == TK.Var)
                {
                    code.Append(Rewriter.Quote(s[1].T.ToLowerInvariant())).Append(" := ").Append(Rewriter.Render(s, 3, s.Count, ctx, null, true)).Append(";\n");
                }
                else if (s[0].Is("return"))
                {
                    code.Append("return ").Append(Rewriter.Render(s, 1, s.Count, ctx, null, true)).Append(";\n");
                }
                else throw new TsqlException("The stand-in does not translate '" + s[0].T + "' in a function body.");
            }
            return "create function " + name + "(" + string.Join(", ", ps) + ") returns " + rtype +
                   " language plpgsql as $mmfn$\ndeclare\n" + decl + "begin\n" + code + "end\n$mmfn$";
        }
    }
}
