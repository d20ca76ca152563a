// Stand-in for SQL Server: splits a T-SQL batch into statements and IF/ELSE, BEGIN..END control flow.
// SQL Server runs statements of one batch that are not separated by ';' (the upgrade packages and
// several services send such batches); SQLite needs each statement on its own, and has no IF.
// A statement ends at ';' or where the next statement keyword starts at parenthesis depth 0; after
// WITH name AS (...), the first statement keyword is the statement the common table expressions belong to.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    /// <summary>
    /// SET, WHILE and any other word not in this set never end a statement, so a statement that has
    /// no ';' before one of them is read as part of the statement before it, where SQL Server would
    /// start a new one.
    /// </summary>
    internal abstract class BatchNode { }

    internal sealed class StatementNode : BatchNode
    {
        public List<Token> Tokens;
        public StatementNode(List<Token> tokens) { Tokens = tokens; }
    }

    internal sealed class IfNode : BatchNode
    {
        public List<Token> Condition;
        public List<BatchNode> Then;
        public List<BatchNode> Else;
    }

    internal sealed class TSqlBatch
    {
        static readonly HashSet<string> StatementWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "IF", "BEGIN", "TRUNCATE",
            "DECLARE", "EXEC", "EXECUTE", "PRINT", "RETURN"
        };

        readonly List<Token> _t;
        int _pos;

        TSqlBatch(List<Token> tokens) { _t = tokens; }

        /// <summary>The statements and IF blocks of a batch, in order.</summary>
        public static List<BatchNode> Parse(string sql)
        {
            var p = new TSqlBatch(TSqlLexer.Lex(sql));
            return p.ParseSequence(false);
        }

        /// <summary>True when the batch holds control flow that the stand-in has to run itself.</summary>
        public static bool HasControlFlow(List<BatchNode> nodes) => nodes.Any(n => !(n is StatementNode));

        List<BatchNode> ParseSequence(bool untilEnd)
        {
            var nodes = new List<BatchNode>();
            while (true)
            {
                SkipTriviaAndSemicolons();
                if (_pos >= _t.Count)
                {
                    // SQL Server rejects an unclosed BEGIN as a syntax error with its own error
                    // number; here it is a plain InvalidOperationException, not a SqlError.
                    if (untilEnd) throw new InvalidOperationException("BEGIN without END in the batch.");
                    break;
                }
                if (untilEnd && _t[_pos].Is("END")) { _pos++; break; }
                var one = ParseOne();
                if (one is BlockNode b) nodes.AddRange(b.Nodes);
                else nodes.Add(one);
            }
            return nodes;
        }

        BatchNode ParseOne()
        {
            var tok = _t[_pos];
            if (tok.Is("IF"))
            {
                _pos++;
                var node = new IfNode { Condition = ReadCondition() };
                node.Then = ParseBody();
                int save = _pos;
                SkipTriviaAndSemicolons();
                if (_pos < _t.Count && _t[_pos].Is("ELSE"))
                {
                    _pos++;
                    node.Else = ParseBody();
                }
                else _pos = save;
                return node;
            }
            if (tok.Is("BEGIN"))
            {
                _pos++;
                return new BlockNode(ParseSequence(true));
            }
            return new StatementNode(ReadStatement());
        }

        List<BatchNode> ParseBody()
        {
            SkipTriviaAndSemicolons();
            if (_pos >= _t.Count) throw new InvalidOperationException("IF or ELSE without a statement in the batch.");
            var one = ParseOne();
            return one is BlockNode b ? b.Nodes : new List<BatchNode> { one };
        }

        List<Token> ReadCondition()
        {
            var cond = new List<Token>();
            int depth = 0;
            while (_pos < _t.Count)
            {
                var tok = _t[_pos];
                if (tok.IsPunct("(")) depth++;
                else if (tok.IsPunct(")")) depth--;
                else if (depth == 0 && tok.Kind == TokenKind.Word && StatementWords.Contains(tok.Text) && cond.Any(x => !x.Trivia))
                    break;
                cond.Add(tok);
                _pos++;
            }
            return cond;
        }

        List<Token> ReadStatement()
        {
            var stmt = new List<Token>();
            int depth = 0, caseDepth = 0;
            string verb = null;
            bool sawValues = false, withBody = false;
            Token prevSig = null;
            while (_pos < _t.Count)
            {
                var tok = _t[_pos];
                if (depth == 0 && tok.IsPunct(";")) { _pos++; break; }
                if (tok.IsPunct("(")) depth++;
                else if (tok.IsPunct(")")) depth--;
                else if (tok.Kind == TokenKind.Word && depth == 0)
                {
                    if (tok.Is("CASE")) caseDepth++;
                    else if (tok.Is("END") && caseDepth > 0) caseDepth--;
                    else if (verb != null)
                    {
                        if (caseDepth == 0 && (tok.Is("END") || tok.Is("ELSE"))) break;
                        if (StatementWords.Contains(tok.Text))
                        {
                            if (verb == "WITH" && !withBody) withBody = true;
                            else if (StartsNewStatement(tok, verb, sawValues, prevSig)) break;
                        }
                    }
                    if (tok.Is("VALUES")) sawValues = true;
                }
                if (!tok.Trivia)
                {
                    if (verb == null) verb = tok.Text.ToUpperInvariant();
                    prevSig = tok;
                }
                stmt.Add(tok);
                _pos++;
            }
            return stmt;
        }

        static bool StartsNewStatement(Token tok, string verb, bool sawValues, Token prevSig)
        {
            if (!tok.Is("SELECT")) return true;
            bool afterSetOperator = prevSig != null && (prevSig.Is("UNION") || prevSig.Is("ALL") || prevSig.Is("EXCEPT") || prevSig.Is("INTERSECT"));
            return !afterSetOperator
                && !(verb == "INSERT" && !sawValues);    // INSERT ... SELECT
        }

        void SkipTriviaAndSemicolons()
        {
            while (_pos < _t.Count && (_t[_pos].Trivia || _t[_pos].IsPunct(";"))) _pos++;
        }

        internal static int NextSig(List<Token> t, int i)
        {
            for (int j = i + 1; j < t.Count; j++) if (!t[j].Trivia) return j;
            return -1;
        }

        internal static int PrevSig(List<Token> t, int i)
        {
            for (int j = i - 1; j >= 0; j--) if (!t[j].Trivia) return j;
            return -1;
        }

        sealed class BlockNode : BatchNode
        {
            public List<BatchNode> Nodes;
            public BlockNode(List<BatchNode> nodes) { Nodes = nodes; }
        }
    }
}
