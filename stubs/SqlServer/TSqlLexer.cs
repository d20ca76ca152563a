// Stand-in for SQL Server: a small T-SQL lexer. Tokens keep their exact text, so a batch that
// needs no rewrite reaches SQLite character for character.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TokenKind { Space, Comment, String, Word, Quoted, Number, Punct }

    internal sealed class Token
    {
        public TokenKind Kind;
        public string Text;
        public Token(TokenKind kind, string text) { Kind = kind; Text = text; }

        public bool Trivia => Kind == TokenKind.Space || Kind == TokenKind.Comment;
        public bool Is(string word) => Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        public bool IsPunct(string p) => Kind == TokenKind.Punct && Text == p;
        public override string ToString() => Text;
    }

    internal static class TSqlLexer
    {
        public static List<Token> Lex(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length;
            while (i < n)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < n && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Token(TokenKind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    list.Add(new Token(TokenKind.Comment, sql.Substring(start, i - start)));
                }
                else if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? n : end + 2;
                    list.Add(new Token(TokenKind.Comment, sql.Substring(start, i - start)));
                }
                else if (c == '\'')
                {
                    // An unclosed quote makes the token run to the end of the text here, while SQL
                    // Server rejects the batch with an unclosed quotation mark error.
                    i = ScanQuoted(sql, i, '\'');
                    list.Add(new Token(TokenKind.String, sql.Substring(start, i - start)));
                }
                else if (c == '[')
                {
                    i = ScanQuoted(sql, i, ']');
                    list.Add(new Token(TokenKind.Quoted, sql.Substring(start, i - start)));
                }
                else if (c == '"')
                {
                    i = ScanQuoted(sql, i, '"');
                    list.Add(new Token(TokenKind.Quoted, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Token(TokenKind.Number, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$')) i++;
                    list.Add(new Token(TokenKind.Word, sql.Substring(start, i - start)));
                }
                else
                {
                    // two-character operators first
                    if (i + 1 < n)
                    {
                        var two = sql.Substring(i, 2);
                        if (two == "<>" || two == "<=" || two == ">=" || two == "!=" || two == "||" || two == "!<" || two == "!>")
                        {
                            list.Add(new Token(TokenKind.Punct, two));
                            i += 2;
                            continue;
                        }
                    }
                    list.Add(new Token(TokenKind.Punct, c.ToString()));
                    i++;
                }
            }
            return list;
        }

        static int ScanQuoted(string sql, int i, char close)
        {
            int n = sql.Length;
            i++;
            while (i < n)
            {
                if (sql[i] == close)
                {
                    if (i + 1 < n && sql[i + 1] == close) { i += 2; continue; }
                    return i + 1;
                }
                i++;
            }
            return n;
        }

        public static string Join(IEnumerable<Token> tokens)
        {
            var sb = new StringBuilder();
            foreach (var t in tokens) sb.Append(t.Text);
            return sb.ToString();
        }
    }
}
