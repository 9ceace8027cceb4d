// Part of the SQL Server stand-in: splits a T-SQL batch into its statements and the control flow around them
// (IF [NOT] EXISTS (...) ... ELSE ..., BEGIN ... END), and rewrites each statement for SQLite. Only what this project's
// own SQL uses and SQLite lacks is rewritten: N'..' literals, [db].[dbo]. and dbo. prefixes, TOP n, OUTPUT INSERTED.x,
// SCOPE_IDENTITY(), OBJECT_ID(..), sys.objects / sys.views / sysobjects / INFORMATION_SCHEMA lookups, and the
// IDENTITY / CLUSTERED / WITH (...) / ON [PRIMARY] parts of CREATE TABLE. Square-bracket identifiers SQLite reads itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStub
{
    /// <summary>
    /// Tokenize splits the batch into tokens whose Text, joined, gives back the source except that
    /// comments become one space and N'..' loses its N. Parse calls ParseOne in a loop. ParseOne
    /// builds Stmt, IfNode and Block nodes by recursion and returns null at END or ELSE, handing
    /// them back to the enclosing level. Rewrite takes one Stmt's tokens and the database name,
    /// returns the SQLite text, and carries TOP and OUTPUT to the end of the statement.
    /// </summary>
    enum K { Ws, Word, Str, Ident, Num, Sym }

    class Tok
    {
        public K Kind;
        public string Text;

        public Tok(K kind, string text) { Kind = kind; Text = text; }

        public bool Is(string word) { return Kind == K.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase); }

        public bool IsSym(string s) { return Kind == K.Sym && Text == s; }

        /// <summary>An identifier without its brackets or quotes, upper case.</summary>
        public string Name
        {
            get { return (Kind == K.Ident ? Text.Substring(1, Text.Length - 2) : Text).ToUpperInvariant(); }
        }
    }

    abstract class Node { }

    class Stmt : Node { public List<Tok> Toks = new List<Tok>(); }

    class IfNode : Node { public bool Not; public List<Tok> Cond; public Node Then, Else; }

    class Block : Node { public List<Node> Body = new List<Node>(); }

    static class TSql
    {
        public static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                int j = i + 1;
                if (char.IsWhiteSpace(c))
                {
                    while (j < s.Length && char.IsWhiteSpace(s[j])) j++;
                    list.Add(new Tok(K.Ws, s.Substring(i, j - i)));
                }
                else if (c == '-' && j < s.Length && s[j] == '-')
                {
                    while (j < s.Length && s[j] != '\n') j++;
                    list.Add(new Tok(K.Ws, " "));
                }
                else if (c == '/' && j < s.Length && s[j] == '*')
                {
                    j = s.IndexOf("*/", j + 1, StringComparison.Ordinal);
                    j = j < 0 ? s.Length : j + 2;
                    list.Add(new Tok(K.Ws, " "));
                }
                else if (c == '\'' || ((c == 'N' || c == 'n') && j < s.Length && s[j] == '\''))
                {
                    // N'..' is read as '..': SQLite's strings are Unicode already.
                    int start = c == '\'' ? i : j;
                    j = Close(s, start + 1, '\'');
                    list.Add(new Tok(K.Str, s.Substring(start, j - start)));
                }
                else if (c == '[' || c == '"')
                {
                    j = Close(s, j, c == '[' ? ']' : '"');
                    list.Add(new Tok(K.Ident, s.Substring(i, j - i)));
                }
                else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || "_@#$".IndexOf(s[j]) >= 0)) j++;
                    list.Add(new Tok(K.Word, s.Substring(i, j - i)));
                }
                else if (char.IsDigit(c) || (c == '.' && j < s.Length && char.IsDigit(s[j])))
                {
                    while (j < s.Length && (char.IsLetterOrDigit(s[j]) || s[j] == '.')) j++;
                    list.Add(new Tok(K.Num, s.Substring(i, j - i)));
                }
                else
                    list.Add(new Tok(K.Sym, c.ToString()));
                i = j;
            }
            return list;
        }

        /// <summary>The index after the closing quote or bracket that ends a quoted part starting at j (doubled ones are kept).</summary>
        private static int Close(string s, int j, char close)
        {
            while (j < s.Length)
            {
                if (s[j] != close) j++;
                else if (j + 1 < s.Length && s[j + 1] == close) j += 2;
                else return j + 1;
            }
            return s.Length;
        }

        public static string Unquote(string str)
        {
            return str.Length < 2 ? str : str.Substring(1, str.Length - 2).Replace("''", "'");
        }

        private static string Quote(string s) { return "'" + s.Replace("'", "''") + "'"; }

        /// <summary>The index of the next token after i that is not white space (Count when there is none).</summary>
        public static int Next(List<Tok> t, int i)
        {
            do i++; while (i < t.Count && t[i].Kind == K.Ws);
            return i;
        }

        private static bool NextIs(List<Tok> t, int i, string sym)
        {
            int n = Next(t, i);
            return n < t.Count && t[n].IsSym(sym);
        }

        /// <summary>The index of the ")" that closes the "(" at i.</summary>
        private static int Closing(List<Tok> t, int i)
        {
            for (int depth = 0; i < t.Count; i++)
            {
                if (t[i].IsSym("(")) depth++;
                else if (t[i].IsSym(")") && --depth == 0) break;
            }
            return i;
        }

        public static string FirstWord(List<Tok> t)
        {
            int i = Next(t, -1);
            return i < t.Count ? t[i].Text.ToUpperInvariant() : "";
        }

        public static List<Node> Parse(string batch)
        {
            var t = Tokenize(batch);
            var list = new List<Node>();
            int p = 0;
            Node n;
            while ((n = ParseOne(t, ref p)) != null) list.Add(n);
            return list;
        }

        private static Node ParseOne(List<Tok> t, ref int p)
        {
            while (p < t.Count && (t[p].Kind == K.Ws || t[p].IsSym(";"))) p++;
            if (p >= t.Count || t[p].Is("END") || t[p].Is("ELSE"))
                return null;
            if (t[p].Is("IF"))
            {
                // IF [NOT] EXISTS (subquery) statement [ELSE statement]
                var n = new IfNode();
                p = Next(t, p);
                if (t[p].Is("NOT"))
                {
                    n.Not = true;
                    p = Next(t, p);
                }
                int open = Next(t, p), close = Closing(t, open);
                n.Cond = t.GetRange(open + 1, close - open - 1);
                p = close + 1;
                n.Then = ParseOne(t, ref p);
                int q = p;
                while (q < t.Count && (t[q].Kind == K.Ws || t[q].IsSym(";"))) q++;
                if (q < t.Count && t[q].Is("ELSE"))
                {
                    p = q + 1;
                    n.Else = ParseOne(t, ref p);
                }
                return n;
            }
            if (t[p].Is("BEGIN"))
            {
                var b = new Block();
                p++;
                Node n;
                while ((n = ParseOne(t, ref p)) != null) b.Body.Add(n);
                if (p < t.Count && t[p].Is("END")) p++;
                return b;
            }
            // A statement ends at ";", at the control words, and at a SET that is not the SET of an UPDATE (clients
            // write "SET FMTONLY ON;SELECT ... SET FMTONLY OFF;").
            var s = new Stmt();
            bool update = t[p].Is("UPDATE");
            for (int depth = 0, cases = 0; p < t.Count; p++)
            {
                Tok k = t[p];
                if (k.IsSym("(")) depth++;
                else if (k.IsSym(")")) depth--;
                else if (k.Is("CASE")) cases++;
                else if (k.Is("END") && cases > 0) cases--;
                else if (depth == 0 && cases == 0 && (k.IsSym(";") || k.Is("ELSE") || k.Is("END") || k.Is("IF") || k.Is("BEGIN") || (k.Is("SET") && s.Toks.Count > 0 && !update)))
                    break;
                else if (k.Is("SET"))
                    update = false;
                s.Toks.Add(k);
            }
            return s;
        }

        /// <summary>SQLite stand-ins for the catalog views the code reads; {0} is the database name.</summary>
        private static readonly Dictionary<string, string> Catalogs = new Dictionary<string, string>
        {
            ["SYS.OBJECTS"] = "(SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS object_id, CASE type WHEN 'view' THEN 'V' ELSE 'U' END COLLATE NOCASE AS type FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%')",
            ["SYS.VIEWS"] = "(SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS object_id, 'V' COLLATE NOCASE AS type FROM sqlite_master WHERE type = 'view')",
            ["SYSOBJECTS"] = "(SELECT name COLLATE NOCASE AS name, name COLLATE NOCASE AS id, CASE type WHEN 'view' THEN 'V' ELSE 'U' END COLLATE NOCASE AS xtype FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%')",
            ["INFORMATION_SCHEMA.TABLES"] = "(SELECT {0} COLLATE NOCASE AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%')",
            ["INFORMATION_SCHEMA.COLUMNS"] = "(SELECT {0} COLLATE NOCASE AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME, c.cid + 1 AS ORDINAL_POSITION, c.type AS DATA_TYPE FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type IN ('table', 'view'))",
        };

        /// <summary>One statement rewritten for SQLite.</summary>
        public static string Rewrite(List<Tok> src, string database)
        {
            // ALTER TABLE t ADD CONSTRAINT c PRIMARY KEY (a, b): SQLite adds no constraint to a table; a unique index keeps the key.
            var alter = src.Where(x => x.Kind != K.Ws).ToList();
            // A SQL Server primary key forbids NULL in its columns, but the unique index made here
            // lets them hold NULL, in more than one row.
            if (alter.Count > 8 && alter[0].Is("ALTER") && alter[3].Is("ADD") && alter[4].Is("CONSTRAINT") && alter[6].Is("PRIMARY") && alter[7].Is("KEY"))
                return "CREATE UNIQUE INDEX " + alter[5].Text + " ON " + alter[2].Text + " " + string.Concat(alter.Skip(8).Select(x => x.Text));
            var o = new List<Tok>();
            var tops = new Stack<KeyValuePair<int, string>>();
            bool create = FirstWord(src) == "CREATE", identity = false;
            string returning = null;
            int depth = 0;
            for (int i = 0; i < src.Count; i++)
            {
                Tok k = src[i];
                string w = k.Kind == K.Word || k.Kind == K.Ident ? k.Name : null;
                int n = Next(src, i);
                string nw = n < src.Count && (src[n].Kind == K.Word || src[n].Kind == K.Ident) ? src[n].Name : null;
                if (k.IsSym("("))
                    depth++;
                else if (k.IsSym(")"))
                {
                    if (tops.Count > 0 && tops.Peek().Key == depth)
                        o.Add(new Tok(K.Word, " LIMIT " + tops.Pop().Value));
                    depth--;
                }
                else if (w == "DBO" && NextIs(src, i, "."))
                {
                    // [db].[dbo].[t] and dbo.t name the table t of the connection's database.
                    int b = Last(o);
                    if (b >= 0 && o[b].IsSym("."))
                    {
                        o.RemoveRange(b, o.Count - b);
                        b = Last(o);
                        if (b >= 0 && (o[b].Kind == K.Word || o[b].Kind == K.Ident))
                            o.RemoveRange(b, o.Count - b);
                    }
                    i = n;
                    continue;
                }
                else if (k.Is("TOP"))
                {
                    // TOP n / TOP (n): LIMIT n at the end of this SELECT.
                    int j = n;
                    if (src[j].IsSym("("))
                    {
                        j = Next(src, j);
                        tops.Push(new KeyValuePair<int, string>(depth, src[j].Text));
                        j = Next(src, j);
                    }
                    else
                        tops.Push(new KeyValuePair<int, string>(depth, src[j].Text));
                    i = j;
                    continue;
                }
                else if (k.Is("OUTPUT"))
                {
                    // UPDATE ... OUTPUT INSERTED.a, INSERTED.b WHERE ...: RETURNING a, b at the end.
                    var cols = new StringBuilder();
                    int j = n;
                    for (; j < src.Count; j++)
                    {
                        if (src[j].Is("WHERE") || src[j].Is("FROM") || src[j].Is("VALUES") || src[j].Is("SELECT") || src[j].Is("DEFAULT"))
                            break;
                        if ((src[j].Is("INSERTED") || src[j].Is("DELETED")) && NextIs(src, j, "."))
                            j = Next(src, j);
                        else
                            cols.Append(src[j].Text);
                    }
                    // SQLite's RETURNING gives each row as it is after the change, so DELETED.a in
                    // an UPDATE yields the new value here, where SQL Server's OUTPUT gives the old
                    // one.
                    returning = cols.ToString().Trim();
                    i = j - 1;
                    continue;
                }
                else if (k.Is("OBJECT_ID") && NextIs(src, i, "("))
                {
                    // OBJECT_ID(N'[dbo].[name]') is the name, which the catalogs below give as object_id.
                    int a = Next(src, n);
                    // The call becomes the bare quoted name. SQL Server gives NULL for an object
                    // that does not exist, but this gives the name even then.
                    o.Add(new Tok(K.Str, Quote(Unquote(src[a].Text).Split('.').Last().Trim('[', ']'))));
                    i = Next(src, a);
                    continue;
                }
                else if (k.Is("SCOPE_IDENTITY") || k.Is("@@IDENTITY"))
                {
                    o.Add(new Tok(K.Word, k.Is("@@IDENTITY") ? "last_insert_rowid()" : "last_insert_rowid"));
                    continue;
                }
                else if ((w == "SYS" || w == "INFORMATION_SCHEMA") && NextIs(src, i, ".") && Catalogs.ContainsKey(w + "." + src[Next(src, n)].Name))
                {
                    o.Add(new Tok(K.Word, string.Format(Catalogs[w + "." + src[Next(src, n)].Name], Quote(database))));
                    i = Next(src, n);
                    continue;
                }
                else if (w == "SYSOBJECTS")
                {
                    o.Add(new Tok(K.Word, Catalogs[w]));
                    continue;
                }
                else if (k.Is("WITH") && NextIs(src, i, "("))
                {
                    // Index options and table hints: WITH (PAD_INDEX = OFF, ...), WITH (NOLOCK).
                    i = Closing(src, n);
                    continue;
                }
                else if (create && k.Is("ON") && nw == "PRIMARY")
                {
                    i = n;
                    continue;
                }
                else if (create && (k.Is("CLUSTERED") || k.Is("NONCLUSTERED")))
                    continue;
                else if (create && k.Is("IDENTITY") && NextIs(src, i, "("))
                {
                    // [ID] int IDENTITY(1,1): SQLite numbers a row only through INTEGER PRIMARY KEY, so the
                    // table's own primary key becomes UNIQUE.
                    o[Last(o)] = new Tok(K.Word, "INTEGER PRIMARY KEY AUTOINCREMENT");
                    identity = true;
                    i = Closing(src, n);
                    continue;
                }
                else if (create && identity && k.Is("PRIMARY") && nw == "KEY")
                {
                    o.Add(new Tok(K.Word, "UNIQUE"));
                    i = n;
                    continue;
                }
                o.Add(k);
            }
            var sql = new StringBuilder(string.Concat(o.Select(x => x.Text)));
            while (tops.Count > 0) sql.Append(" LIMIT " + tops.Pop().Value);
            if (returning != null) sql.Append(" RETURNING " + returning);
            return sql.ToString();
        }

        private static int Last(List<Tok> o)
        {
            int i = o.Count - 1;
            while (i >= 0 && o[i].Kind == K.Ws) i--;
            return i;
        }
    }
}
