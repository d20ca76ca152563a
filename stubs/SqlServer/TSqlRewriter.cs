// Stand-in for SQL Server: rewrites one T-SQL statement into SQLite only where SQLite cannot parse it.
// No rule changes what a statement means; everything else reaches SQLite unchanged.
//
// Rules (applied in this order, on tokens, never inside string literals or comments):
//  1. dbo.x, [dbo].x            -> x                      (SQLite has no schema dbo)
//     t WITH (UPDLOCK, HOLDLOCK) -> t                     (locking table hints; SQLite locks the whole database)
//  2. isnull( / left( / right(  -> ifnull( / tsql_left( / tsql_right(
//                                                         (ISNULL, LEFT, RIGHT are SQLite keywords)
//     @@IDENTITY                -> last_insert_rowid()
//  3. dateadd(day, ...) / datediff / datepart            -> first argument quoted: dateadd('day', ...)
//     convert(varchar(20), x, 120)                        -> convert('varchar(20)', x, 120)
//  4. SELECT TOP n ...          -> SELECT ... LIMIT n   (at the end of that query)
//  5. SELECT alias = expr, ...  -> SELECT expr AS alias, ...
//  6. DELETE t WHERE ...        -> DELETE FROM t WHERE ...;  INSERT t (...) -> INSERT INTO t (...)
//  7. a + b                   -> tsql_add(a, b)   (binary +; SQL Server joins two texts and adds otherwise, SQLite's +
//     only adds. Operands as T-SQL binds them: * / % tighter, + - left to right; a CASE ... END, a call or a
//     parenthesised group is one operand.)
//     a / b                     -> a / CAST(b AS REAL)   unless both are integer literals (SQLite's / of two
//     integers truncates, and NUMERIC columns hold 10.0 as 10; the project divides numeric(16,4) columns only).
//     Not in CREATE/ALTER.
//  8. DDL: varchar(max)         -> varchar;
//     DEFAULT getdate()         -> DEFAULT (strftime('%Y-%m-%d %H:%M:%f','now','localtime'));
//     col type IDENTITY with PRIMARY KEY (col) -> col INTEGER PRIMARY KEY AUTOINCREMENT;
//     a table CONSTRAINT ... PRIMARY KEY (...) written without the comma before it gets the comma.
//  9. sysobjects / syscolumns   -> a derived table over sqlite_master (id = lower-case object name,
//     type 'U' table, 'V' view); object_id('t') -> that id, or NULL if t does not exist.
//     tempdb..sysobjects, object_id('tempdb..#t') -> the same over the session's temp tables.
// 10. #t, ##t                   -> "#t", "##t"   (temp tables: SQLite TEMP tables of the session, so ## tables are
//     not shared between sessions); CREATE TABLE #t -> CREATE TEMP TABLE "#t".
// SELECT ... INTO is run by Session (Session.SelectInto.cs).
// Control flow (IF [NOT] EXISTS(...) ... [ELSE ...], BEGIN ... END) is run by Session (TSqlBatch).
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    internal static class TSqlRewriter
    {
        const string NowText = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";

        /// <summary>
        /// Object types other than table and view, such as triggers, keep SQLite's own word
        /// ('trigger'), while SQL Server's sysobjects gives short codes such as 'TR'. The id is
        /// text, not SQL Server's integer object id.
        /// </summary>
        const string SysObjects =
            "(select lower(name) as id, name collate nocase as name, " +
            "case type when 'table' then 'U' when 'view' then 'V' else type end as type " +
            "from {0} where type <> 'index')";

        /// <summary>
        /// Only the id and name columns are given, while SQL Server's syscolumns also has columns
        /// such as colid, xtype and length, so a query that names those columns fails here.
        /// </summary>
        const string SysColumns =
            "(select lower(m.name) as id, c.name collate nocase as name " +
            "from sqlite_master m join pragma_table_info(m.name) c where m.type in ('table','view'))";

        static readonly HashSet<string> NotAnAlias = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "WHERE", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "ON", "GROUP", "ORDER", "HAVING",
            "UNION", "EXCEPT", "INTERSECT", "LIMIT", "WITH", "SET", "VALUES", "SELECT"
        };

        static readonly HashSet<string> LockHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "UPDLOCK", "HOLDLOCK"
        };

        static readonly HashSet<string> SelectListEnd = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FROM", "WHERE", "GROUP", "ORDER", "HAVING", "UNION", "EXCEPT", "INTERSECT", "INTO", "LIMIT", "WINDOW"
        };

        public static string Rewrite(List<Token> statement)
        {
            var t = new List<Token>(statement);
            DropDbo(t);
            RenameFunctions(t);
            QuoteFirstArgument(t);
            TopToLimit(t);
            SelectAliasAssignments(t);
            AddFromAndInto(t);
            Operators(t);
            Ddl(t);
            SystemCatalog(t);
            TempTables(t);
            return TSqlLexer.Join(t);
        }

        static int Next(List<Token> t, int i) => TSqlBatch.NextSig(t, i);
        static int Prev(List<Token> t, int i) => TSqlBatch.PrevSig(t, i);
        static Token W(string text) => new Token(TokenKind.Word, text);

        static int MatchParen(List<Token> t, int open)
        {
            int depth = 0;
            for (int j = open; j < t.Count; j++)
            {
                if (t[j].IsPunct("(")) depth++;
                else if (t[j].IsPunct(")") && --depth == 0) return j;
            }
            return -1;
        }

        static bool IsCall(List<Token> t, int i, out int open)
        {
            open = Next(t, i);
            if (open < 0 || !t[open].IsPunct("(")) return false;
            int p = Prev(t, i);
            return p < 0 || !t[p].IsPunct(".");
        }

        // Rule 1
        static void DropDbo(List<Token> t)
        {
            for (int i = 0; i + 1 < t.Count; i++)
            {
                int open = t[i].Is("WITH") ? Next(t, i) : -1;
                if (open >= 0 && t[open].IsPunct("(") && Next(t, open) is int hint && hint >= 0 && LockHints.Contains(t[hint].Text))
                {
                    t.RemoveRange(i, MatchParen(t, open) - i + 1);
                    i--;
                    continue;
                }
                bool dbo = t[i].Is("dbo") || (t[i].Kind == TokenKind.Quoted && t[i].Text.Equals("[dbo]", StringComparison.OrdinalIgnoreCase));
                if (dbo && t[i + 1].IsPunct(".") && (i == 0 || !t[i - 1].IsPunct(".")))
                    t.RemoveRange(i, 2);
            }
        }

        // Rule 2
        static void RenameFunctions(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Word) continue;
                // SQLite's last_insert_rowid() gives 0 before any insert and counts an insert into
                // any rowid table. SQL Server's @@IDENTITY gives NULL when the session has made no
                // identity value.
                if (t[i].Is("@@IDENTITY")) { t[i] = W("last_insert_rowid()"); continue; }
                if (!IsCall(t, i, out int open)) continue;
                // ifnull keeps the replacement's own type and length. SQL Server's ISNULL converts
                // the replacement to the type of the first argument, so ISNULL of a null
                // varchar(2) column and 'abcd' gives 'ab' there but 'abcd' here.
                if (t[i].Is("isnull")) t[i] = W("ifnull");
                else if (t[i].Is("left")) t[i] = W("tsql_left");
                else if (t[i].Is("right")) t[i] = W("tsql_right");
            }
        }

        // Rule 3
        static void QuoteFirstArgument(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Word) continue;
                bool datePart = t[i].Is("dateadd") || t[i].Is("datediff") || t[i].Is("datepart");
                bool convert = t[i].Is("convert");
                if (!(datePart || convert) || !IsCall(t, i, out int open)) continue;
                int close = MatchParen(t, open);
                if (close < 0) continue;
                int end = open + 1, depth = 0;
                for (; end < close; end++)
                {
                    if (t[end].IsPunct("(")) depth++;
                    else if (t[end].IsPunct(")")) depth--;
                    else if (depth == 0 && t[end].IsPunct(",")) break;
                }
                var arg = t.GetRange(open + 1, end - open - 1).Where(x => !x.Trivia).ToList();
                if (arg.Count == 0 || arg[0].Kind == TokenKind.String) continue;
                if (datePart && (arg.Count != 1 || arg[0].Kind != TokenKind.Word)) continue;
                var text = string.Concat(arg.Select(x => x.Text));
                t.RemoveRange(open + 1, end - open - 1);
                t.Insert(open + 1, new Token(TokenKind.String, "'" + text + "'"));
            }
        }

        // Rule 4
        static void TopToLimit(List<Token> t)
        {
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (!t[i].Is("SELECT")) continue;
                int top = Next(t, i);
                if (top < 0 || !t[top].Is("TOP")) continue;
                int count = Next(t, top);
                if (count < 0) continue;
                int countEnd = t[count].IsPunct("(") ? MatchParen(t, count) : count;
                if (countEnd < 0) continue;
                // the end of this query: the parenthesis that closes it, or the end of the statement
                int end = countEnd + 1, depth = 0;
                bool compound = false;
                for (; end < t.Count; end++)
                {
                    if (t[end].IsPunct("(")) depth++;
                    else if (t[end].IsPunct(")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && (t[end].Is("UNION") || t[end].Is("EXCEPT") || t[end].Is("INTERSECT"))) compound = true;
                }
                // A SELECT TOP in a query that has UNION, EXCEPT or INTERSECT at its own level
                // keeps its TOP as written, which SQLite does not parse. SQL Server applies that
                // TOP to its own SELECT.
                if (compound) continue;
                int last = Prev(t, end);
                var limit = " LIMIT " + TSqlLexer.Join(t.GetRange(count, countEnd - count + 1));
                t.Insert(last + 1, W(limit));
                t.RemoveRange(top, countEnd - top + 1);
            }
        }

        // Rule 5
        static void SelectAliasAssignments(List<Token> t)
        {
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (!t[i].Is("SELECT")) continue;
                int start = i + 1;
                int first = Next(t, i);
                if (first >= 0 && (t[first].Is("DISTINCT") || t[first].Is("ALL"))) start = first + 1;
                // item boundaries at the select list's own depth
                var items = new List<int[]>();
                int itemStart = start, depth = 0, j = start;
                for (; j < t.Count; j++)
                {
                    var x = t[j];
                    if (x.IsPunct("(")) depth++;
                    else if (x.IsPunct(")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && x.IsPunct(",")) { items.Add(new[] { itemStart, j }); itemStart = j + 1; }
                    else if (depth == 0 && (x.IsPunct(";") || x.Kind == TokenKind.Word && SelectListEnd.Contains(x.Text))) break;
                }
                items.Add(new[] { itemStart, j });
                for (int k = items.Count - 1; k >= 0; k--)
                {
                    int s = items[k][0], e = items[k][1];
                    int name = NextIn(t, s - 1, e);
                    if (name < 0) continue;
                    var n = t[name];
                    bool nameLike = n.Kind == TokenKind.Quoted || n.Kind == TokenKind.String || n.Kind == TokenKind.Word && !n.Text.StartsWith("@");
                    int eq = NextIn(t, name, e);
                    if (!nameLike || eq < 0 || !t[eq].IsPunct("=")) continue;
                    int exprStart = NextIn(t, eq, e);
                    int exprEnd = e - 1;
                    while (exprEnd > exprStart && t[exprEnd].Trivia) exprEnd--;
                    if (exprStart < 0) continue;
                    var expr = t.GetRange(exprStart, exprEnd - exprStart + 1);
                    var rebuilt = new List<Token>(expr) { W(" AS "), n, W(" ") };
                    t.RemoveRange(name, exprEnd - name + 1);
                    t.InsertRange(name, rebuilt);
                }
            }
        }

        static int NextIn(List<Token> t, int i, int end)
        {
            int j = Next(t, i);
            return j >= 0 && j < end ? j : -1;
        }

        // Rule 6
        static void AddFromAndInto(List<Token> t)
        {
            int verb = t.FindIndex(x => !x.Trivia);
            if (verb < 0) return;
            int next = Next(t, verb);
            if (next < 0) return;
            if (t[verb].Is("DELETE") && !t[next].Is("FROM")) t.Insert(next, W("FROM "));
            else if (t[verb].Is("INSERT") && !t[next].Is("INTO")) t.Insert(next, W("INTO "));
        }

        // Rule 7
        static readonly HashSet<string> NotAnOperand = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "CASE", "WHEN", "THEN", "ELSE", "AS", "ON", "BY", "IN", "IS",
            "LIKE", "BETWEEN", "SET", "VALUES", "RETURN", "DISTINCT", "TOP", "ALL", "UNION", "JOIN", "HAVING", "EXISTS",
            "INTO", "PRINT", "OVER", "ORDER", "GROUP", "ESCAPE"
        };

        static void Operators(List<Token> t)
        {
            int verb = t.FindIndex(x => !x.Trivia);
            if (verb < 0 || t[verb].Is("CREATE") || t[verb].Is("ALTER")) return;
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsPunct("/") || !IsBinary(t, i, false)) continue;
                int left = LeftOperand(t, i, false), right = RightOperand(t, i);
                // Any division with a column operand is made real, so dividing two int columns
                // holding 7 and 2 gives 3.5 here, where SQL Server gives 3.
                if (left < 0 || right < 0 || IntegerLiterals(t, left, i) && IntegerLiterals(t, i, right + 1)) continue;
                t.Insert(right + 1, new Token(TokenKind.Punct, ")"));
                t.Insert(right + 1, W(" AS REAL"));
                t.Insert(i + 1, new Token(TokenKind.Punct, "("));
                t.Insert(i + 1, W("CAST"));
            }
            for (int i = 0; i < t.Count; i++)
            {
                if (!t[i].IsPunct("+") || !IsBinary(t, i, true)) continue;
                int left = LeftOperand(t, i, true), right = RightOperand(t, i);
                if (left < 0 || right < 0) continue;
                t.Insert(right + 1, new Token(TokenKind.Punct, ")"));
                t[i] = new Token(TokenKind.Punct, ",");
                t.Insert(left, new Token(TokenKind.Punct, "("));
                t.Insert(left, W("tsql_add"));
            }
        }

        static bool EndsOperand(Token x) =>
            x.IsPunct(")") || x.Kind == TokenKind.Number || x.Kind == TokenKind.String || x.Kind == TokenKind.Quoted
            || x.Kind == TokenKind.Word && !NotAnOperand.Contains(x.Text);

        static bool IsName(Token x) => x.Kind == TokenKind.Quoted || x.Kind == TokenKind.Word && !NotAnOperand.Contains(x.Text);

        /// <summary>True when t[i] is an operator between two operands (+ - only when additive).</summary>
        static bool IsBinary(List<Token> t, int i, bool additive)
        {
            var x = t[i];
            if (!(x.IsPunct("*") || x.IsPunct("/") || x.IsPunct("%") || additive && (x.IsPunct("+") || x.IsPunct("-")))) return false;
            int p = Prev(t, i);
            return p >= 0 && EndsOperand(t[p]);
        }

        static bool IsSign(List<Token> t, int i) => (t[i].IsPunct("-") || t[i].IsPunct("+") || t[i].IsPunct("~")) && !IsBinary(t, i, true);

        /// <summary>Start of the left operand of the operator at op: the chain of terms before it at its precedence.</summary>
        static int LeftOperand(List<Token> t, int op, bool additive)
        {
            int e = Prev(t, op);
            while (true)
            {
                int s = PrimaryStart(t, e);
                if (s < 0) return -1;
                int p = Prev(t, s);
                while (p >= 0 && IsSign(t, p)) { s = p; p = Prev(t, p); }
                if (p < 0 || !IsBinary(t, p, additive)) return s;
                e = Prev(t, p);
            }
        }

        /// <summary>End of the right operand of the operator at op: a term and the * / % terms bound to it.</summary>
        static int RightOperand(List<Token> t, int op)
        {
            int at = op;
            while (true)
            {
                int s = Next(t, at);
                while (s >= 0 && (t[s].IsPunct("-") || t[s].IsPunct("+") || t[s].IsPunct("~"))) s = Next(t, s);
                int e = s < 0 ? -1 : PrimaryEnd(t, s);
                if (e < 0) return -1;
                int n = Next(t, e);
                if (n < 0 || !(t[n].IsPunct("*") || t[n].IsPunct("/") || t[n].IsPunct("%"))) return e;
                at = n;
            }
        }

        static int PrimaryEnd(List<Token> t, int s)
        {
            var x = t[s];
            if (x.IsPunct("(")) return MatchParen(t, s);
            if (x.Is("CASE")) return CaseEnd(t, s);
            if (x.Kind == TokenKind.Number || x.Kind == TokenKind.String) return s;
            if (!IsName(x)) return -1;
            if (x.Is("N") && s + 1 < t.Count && t[s + 1].Kind == TokenKind.String) return s + 1;
            int e = s, n;
            while ((n = Next(t, e)) >= 0 && t[n].IsPunct(".") && Next(t, n) >= 0 && IsName(t[Next(t, n)])) e = Next(t, n);
            n = Next(t, e);
            if (n < 0 || !t[n].IsPunct("(")) return e;
            e = MatchParen(t, n);
            int over = e < 0 ? -1 : Next(t, e);
            if (over >= 0 && t[over].Is("OVER") && Next(t, over) >= 0 && t[Next(t, over)].IsPunct("(")) e = MatchParen(t, Next(t, over));
            return e;
        }

        static int PrimaryStart(List<Token> t, int e)
        {
            var x = t[e];
            if (x.IsPunct(")"))
            {
                int s = MatchBack(t, e), p = s < 0 ? -1 : Prev(t, s);
                if (p >= 0 && t[p].Is("OVER") && Prev(t, p) >= 0 && t[Prev(t, p)].IsPunct(")"))
                {
                    s = MatchBack(t, Prev(t, p));
                    p = s < 0 ? -1 : Prev(t, s);
                }
                return p >= 0 && IsName(t[p]) ? QualifiedStart(t, p) : s;
            }
            if (x.Is("END")) return CaseStart(t, e);
            if (x.Kind == TokenKind.String) return e > 0 && t[e - 1].Is("N") ? e - 1 : e;
            if (x.Kind == TokenKind.Number) return e;
            return IsName(x) ? QualifiedStart(t, e) : -1;
        }

        static int QualifiedStart(List<Token> t, int e)
        {
            int p;
            while ((p = Prev(t, e)) >= 0 && t[p].IsPunct(".") && Prev(t, p) >= 0 && IsName(t[Prev(t, p)])) e = Prev(t, p);
            return e;
        }

        static int MatchBack(List<Token> t, int close)
        {
            int depth = 0;
            for (int j = close; j >= 0; j--)
            {
                if (t[j].IsPunct(")")) depth++;
                else if (t[j].IsPunct("(") && --depth == 0) return j;
            }
            return -1;
        }

        static int CaseEnd(List<Token> t, int s)
        {
            int depth = 0;
            for (int j = s; j < t.Count; j++)
            {
                if (t[j].Is("CASE")) depth++;
                else if (t[j].Is("END") && --depth == 0) return j;
            }
            return -1;
        }

        static int CaseStart(List<Token> t, int e)
        {
            int depth = 0;
            for (int j = e; j >= 0; j--)
            {
                if (t[j].Is("END")) depth++;
                else if (t[j].Is("CASE") && --depth == 0) return j;
            }
            return -1;
        }

        /// <summary>True when tokens from..to (exclusive) hold only integer literals, parentheses and operators.</summary>
        static bool IntegerLiterals(List<Token> t, int from, int to)
        {
            for (int j = from; j < to; j++)
            {
                var x = t[j];
                if (x.Trivia || x.Kind == TokenKind.Punct && "()+-*/%".Contains(x.Text)) continue;
                if (x.Kind != TokenKind.Number || x.Text.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) return false;
            }
            return true;
        }

        // Rule 8
        static void Ddl(List<Token> t)
        {
            int verb = t.FindIndex(x => !x.Trivia);
            if (verb < 0 || !(t[verb].Is("CREATE") || t[verb].Is("ALTER"))) return;
            for (int i = 0; i < t.Count; i++)
            {
                // varchar(max)
                if (t[i].Is("varchar") && IsCall(t, i, out int open))
                {
                    int m = Next(t, open), close = m >= 0 ? Next(t, m) : -1;
                    if (m >= 0 && t[m].Is("max") && close >= 0 && t[close].IsPunct(")"))
                        t.RemoveRange(i + 1, close - i);
                }
                // default getdate()
                if (t[i].Is("getdate") && IsCall(t, i, out int gOpen))
                {
                    int p = Prev(t, i);
                    if (p >= 0 && t[p].IsPunct("(")) p = Prev(t, p);
                    int gClose = Next(t, gOpen);
                    if (p >= 0 && t[p].Is("DEFAULT") && gClose >= 0 && t[gClose].IsPunct(")"))
                    {
                        t.RemoveRange(i, gClose - i + 1);
                        // The default stores local time as text with three fractional digits of
                        // seconds, rather than SQL Server's datetime value.
                        t.Insert(i, W("(" + NowText + ")"));
                    }
                }
            }
            if (t[verb].Is("CREATE")) CreateTable(t, verb);
        }

        static void CreateTable(List<Token> t, int verb)
        {
            int table = Next(t, verb);
            if (table < 0 || !t[table].Is("TABLE")) return;
            int open = t.FindIndex(table, x => x.IsPunct("("));
            if (open < 0) return;
            int close = MatchParen(t, open);
            if (close < 0) return;

            // missing comma before a table constraint
            for (int i = open + 1; i < close; i++)
            {
                if (!t[i].Is("CONSTRAINT") || Depth(t, open, i) != 1) continue;
                int name = Next(t, i), kind = name >= 0 ? Next(t, name) : -1;
                if (kind < 0) continue;
                int paren = Next(t, Next(t, kind));
                bool tableLevel = t[kind].Is("PRIMARY") && paren >= 0 && t[paren].IsPunct("(");
                int p = Prev(t, i);
                if (tableLevel && !t[p].IsPunct(",") && !t[p].IsPunct("("))
                {
                    t.Insert(p + 1, new Token(TokenKind.Punct, ","));
                    close++;
                }
            }

            // IDENTITY column
            int identity = -1;
            for (int i = open + 1; i < close; i++)
                if (t[i].Is("IDENTITY") && Depth(t, open, i) == 1) { identity = i; break; }
            if (identity < 0) return;
            int colStart = open + 1;
            for (int i = identity; i > open; i--)
                if (t[i].IsPunct(",") && Depth(t, open, i) == 1) { colStart = i + 1; break; }
            int col = Next(t, colStart - 1);
            string column = Unquote(t[col].Text);

            // the table-level PRIMARY KEY on that column alone
            int pkStart = -1, pkEnd = -1;
            for (int i = open + 1; i < close; i++)
            {
                if (!t[i].Is("PRIMARY") || Depth(t, open, i) != 1) continue;
                int key = Next(t, i), paren = key >= 0 ? Next(t, key) : -1;
                if (paren < 0 || !t[paren].IsPunct("(")) continue;
                int parenClose = MatchParen(t, paren);
                var cols = t.GetRange(paren + 1, parenClose - paren - 1).Where(x => !x.Trivia).ToList();
                if (cols.Count != 1 || !string.Equals(Unquote(cols[0].Text), column, StringComparison.OrdinalIgnoreCase)) return;
                pkStart = i;
                int c = Prev(t, i);
                if (c >= 0 && Prev(t, c) >= 0 && t[Prev(t, c)].Is("CONSTRAINT")) pkStart = Prev(t, c);
                int comma = Prev(t, pkStart);
                pkStart = t[comma].IsPunct(",") ? comma : pkStart;
                pkEnd = parenClose;
                break;
            }
            if (pkStart > identity)
                t.RemoveRange(pkStart, pkEnd - pkStart + 1);
            // col <type> IDENTITY  ->  col INTEGER PRIMARY KEY AUTOINCREMENT
            t.RemoveRange(col + 1, identity - col);
            t.Insert(col + 1, W(" INTEGER PRIMARY KEY AUTOINCREMENT"));
        }

        static int Depth(List<Token> t, int open, int i)
        {
            int depth = 0;
            for (int j = open; j < i; j++)
            {
                if (t[j].IsPunct("(")) depth++;
                else if (t[j].IsPunct(")")) depth--;
            }
            return depth;
        }

        static string Unquote(string name) =>
            name.Length > 1 && (name[0] == '[' || name[0] == '"') ? name.Substring(1, name.Length - 2) : name;

        // Rule 9
        static void SystemCatalog(List<Token> t)
        {
            for (int i = t.Count - 1; i >= 0; i--)
            {
                if (t[i].Kind != TokenKind.Word) continue;
                int p = Prev(t, i);
                int tempdb = p;   // tempdb..sysobjects, tempdb.dbo.sysobjects
                while (tempdb >= 0 && (t[tempdb].IsPunct(".") || t[tempdb].Is("dbo"))) tempdb = Prev(t, tempdb);
                bool temp = tempdb >= 0 && tempdb < p && t[tempdb].Is("tempdb");
                if (p >= 0 && t[p].IsPunct(".") && !temp) continue;
                if (t[i].Is("sysobjects") || t[i].Is("syscolumns") && !temp)
                {
                    int n = Next(t, i);
                    bool alias = n >= 0 && t[n].Kind == TokenKind.Word && !NotAnAlias.Contains(t[n].Text) || n >= 0 && t[n].Kind == TokenKind.Quoted;
                    var table = t[i].Is("sysobjects") ? string.Format(SysObjects, temp ? "sqlite_temp_master" : "sqlite_master") : SysColumns;
                    t[i] = W(alias ? table : table + " " + t[i].Text.ToLowerInvariant());
                    if (temp) t.RemoveRange(tempdb, i - tempdb);
                }
                else if (t[i].Is("object_id") && IsCall(t, i, out int open))
                {
                    int close = MatchParen(t, open);
                    if (close < 0) continue;
                    var arg = TSqlLexer.Join(t.GetRange(open + 1, close - open - 1)).Trim();
                    // The argument is compared as written, apart from a stripped tempdb prefix,
                    // and rule 1 never touches string literals. So object_id('dbo.t') compares
                    // 'dbo.t' with the bare names and gives NULL even when t exists, while SQL
                    // Server resolves the schema. The result is the lower-case name as text, not
                    // SQL Server's integer.
                    var master = "sqlite_master";
                    if (arg.StartsWith("'tempdb.", StringComparison.OrdinalIgnoreCase))
                    {
                        master = "sqlite_temp_master";
                        arg = "'" + arg.Substring(arg.LastIndexOf('.') + 1);
                    }
                    t.RemoveRange(i, close - i + 1);
                    t.Insert(i, W("(select lower(name) from " + master + " where type <> 'index' and lower(name) = lower(" + arg + "))"));
                }
            }
        }

        // Rule 10
        static void TempTables(List<Token> t)
        {
            for (int i = 0; i < t.Count; i++)
            {
                if (t[i].Kind != TokenKind.Word || !t[i].Text.StartsWith("#")) continue;
                t[i] = new Token(TokenKind.Quoted, "\"" + t[i].Text + "\"");
                int table = Prev(t, i), create = table < 0 ? -1 : Prev(t, table);
                if (create >= 0 && t[table].Is("TABLE") && t[create].Is("CREATE")) t.Insert(table, W("TEMP "));
            }
        }
    }
}
