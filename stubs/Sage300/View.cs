// Stand-in for the Sage 300 COM API, written from this project's callers: views over SQLite tables.
// Sage300Data/views.txt maps each view id to its table, keys, composite views and generated numbers;
// a view that has no line there fails to open (OpenView adds the error to the session's Errors).
// The fields of a view are the table's columns in their order (field id = ordinal + 1). Column types:
// CHAR/VARCHAR give strings, SMALLINT short, INT int, DECIMAL decimal; a DECIMAL(9,0) column whose name
// has DATE in it holds a date as yyyymmdd and gives a DateTime (null for 0).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using AccpacCOMAPI;
using Mono.Data.Sqlite;

namespace Sage300Stub
{
    /// <summary>A line of views.txt: VIEWID TABLE keys=A,B|C compose=V1,V2 parent=VIEWID gen=FIELD gen=FIELD:PREFIX:WIDTH set=FIELD:VALUE</summary>
    internal class ViewMap
    {
        public string ID, Table, Parent;
        public List<string[]> Keys = new List<string[]>();
        public string[] Compose = new string[0];
        public List<string[]> Generated = new List<string[]>();
        public List<string[]> Defaults = new List<string[]>();

        private static Dictionary<string, ViewMap> maps;
        private static string system = "SAMSYS";

        public static string SystemDatabase { get { Load(); return system; } }

        public static ViewMap Find(string id)
        {
            Load();
            ViewMap map;
            return maps.TryGetValue((id ?? "").Trim().ToUpperInvariant(), out map) ? map : null;
        }

        private static void Load()
        {
            if (maps != null)
                return;
            var all = new Dictionary<string, ViewMap>();
            foreach (string line in File.ReadAllLines(StubData.SettingsFile("views.txt")))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && words[0] == "system")
                    system = words[1];
                if (words.Length < 2 || words[0].StartsWith("#") || words[0] == "system")
                    continue;
                var map = new ViewMap { ID = words[0], Table = words[1] };
                foreach (string w in words.Skip(2))
                {
                    string value = w.Substring(w.IndexOf('=') + 1);
                    if (w.StartsWith("keys="))
                        map.Keys = value.Split('|').Select(k => k.Split(',')).ToList();
                    else if (w.StartsWith("compose="))
                        map.Compose = value.Split(',');
                    else if (w.StartsWith("parent="))
                        map.Parent = value;
                    else if (w.StartsWith("gen="))
                        map.Generated.Add(value.Split(':'));
                    else if (w.StartsWith("set="))
                        map.Defaults.Add(value.Split(new[] { ':' }, 2));
                }
                all[map.ID] = map;
            }
            maps = all;
        }
    }

    internal class Column
    {
        public string Name;
        public Type Type;
        public bool IsDate;
        public string Sql { get { return "\"" + Name + "\""; } }
    }

    internal class View : AccpacView, AccpacViewFields, AccpacViewCompositeNames
    {
        private readonly DBLink link;
        private readonly ViewMap map;
        internal readonly List<Column> Columns = new List<Column>();
        private readonly object[] values;
        private long? rowid;
        private int order;
        private string filter = "";
        private bool ascending = true;
        private List<long> rows;
        private int position;
        private int version, parentVersionOfRows;
        private View parent;
        private readonly List<View> children = new List<View>();

        public View(DBLink link, ViewMap map)
        {
            this.link = link;
            this.map = map;
            using (var cmd = Command("PRAGMA table_info(" + map.Table + ")"))
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                {
                    string name = r.GetString(1).ToUpperInvariant(), type = r.GetString(2).ToUpperInvariant();
                    Columns.Add(new Column
                    {
                        Name = name,
                        IsDate = type == "DECIMAL(9,0)" && name.Contains("DATE"),
                        Type = type.Contains("CHAR") || type.Contains("TEXT") ? typeof(string) : type.StartsWith("SMALLINT") ? typeof(short)
                            : type.StartsWith("INT") ? typeof(int) : typeof(decimal)
                    });
                }
            if (Columns.Count == 0)
                throw new Exception("No table " + map.Table + ".");
            values = new object[Columns.Count];
            RecordClear();
        }

        public string ViewID { get { return map.ID; } }
        public AccpacSession Session { get { return link.Session; } }
        public AccpacViewFields Fields { get { return this; } }
        public AccpacViewCompositeNames CompositeNames { get { return this; } }
        public bool Exists { get { return rowid != null; } }

        public int Order
        {
            get { return order; }
            set
            {
                if (value < 0 || value >= map.Keys.Count)
                    throw link.Errors.Fail("View " + map.ID + " has no key " + value + ".");
                order = value;
                rows = null;
            }
        }

        // Fields
        int AccpacViewFields.Count { get { return Columns.Count; } }
        public AccpacViewField this[string name] { get { return get_FieldByName(name); } }

        public AccpacViewField get_FieldByName(string name)
        {
            int i = Index(name);
            if (i < 0)
                throw link.Errors.Fail("Invalid field name " + name + " in view " + map.ID + ".");
            return new Field(this, i);
        }

        public AccpacViewField get_FieldByIndex(int index)
        {
            if (index < 0 || index >= Columns.Count)
                throw link.Errors.Fail("Invalid field index " + index + " in view " + map.ID + ".");
            return new Field(this, index);
        }

        // CompositeNames
        int AccpacViewCompositeNames.Count { get { return map.Compose.Length; } }
        string AccpacViewCompositeNames.Item(int index) { return map.Compose[index]; }

        private int Index(string name) { return Columns.FindIndex(c => c.Name.Equals((name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)); }
        internal int[] KeyFields(int key) { return map.Keys.Count == 0 ? new[] { 0 } : map.Keys[key].Select(Index).ToArray(); }

        internal object GetValue(int i)
        {
            if (Columns[i].IsDate)
            {
                long d = System.Convert.ToInt64(values[i]);
                return d == 0 ? (object)null : new DateTime((int)(d / 10000), (int)(d / 100 % 100), (int)(d % 100));
            }
            return values[i];
        }

        internal object Raw(int i)
        {
            return Columns[i].IsDate ? System.Convert.ToInt32(values[i]) : values[i] is short ? (int)(short)values[i] : values[i];
        }

        internal void SetValue(int i, object value)
        {
            try
            {
                values[i] = Convert(Columns[i], value);
            }
            catch (Exception e)
            {
                throw link.Errors.Fail("Invalid value " + value + " for field " + Columns[i].Name + ". " + e.Message);
            }
        }

        internal static object Convert(Column c, object value)
        {
            if (value is DBNull || value == null)
                value = "";
            if (c.IsDate)
            {
                DateTime d;
                string s = value.ToString().Trim();
                if (value is DateTime)
                    d = (DateTime)value;
                else if (s.Length == 0 || s == "0")
                    return 0m;
                else if (!DateTime.TryParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d) && !DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                    d = DateTime.Parse(s);
                return (decimal)(d.Year * 10000 + d.Month * 100 + d.Day);
            }
            if (c.Type == typeof(string))
                return value.ToString().TrimEnd();
            if (value is string && ((string)value).Trim().Length == 0)
                value = 0;
            if (value is bool)
                value = (bool)value ? 1 : 0;
            return System.Convert.ChangeType(value is string ? decimal.Parse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture) : value, c.Type, CultureInfo.InvariantCulture);
        }

        internal tagFieldAttributeEnum Attributes(int i)
        {
            var a = tagFieldAttributeEnum.FLD_ENABLED;
            if (map.Keys.Count > 0 && map.Keys[0].Contains(Columns[i].Name))
                a |= tagFieldAttributeEnum.FLD_KEY;
            if (!map.Generated.Any(g => g[0] == Columns[i].Name))
                a |= tagFieldAttributeEnum.FLD_EDITABLE;
            return a;
        }

        // Composition: a view composed with its parent (views.txt parent=) reads only the rows under the
        // parent's current record, and takes the parent's key values when a record is created.
        public void Compose(ref object views)
        {
            foreach (View v in ((object[])views).OfType<View>())
            {
                if (v.map.ID == map.Parent)
                    Link(v, this);
                else if (v.map.Parent == map.ID)
                    Link(this, v);
            }
        }

        private static void Link(View parent, View child)
        {
            child.parent = parent;
            if (!parent.children.Contains(child))
                parent.children.Add(child);
            child.rows = null;
        }

        private IEnumerable<int> ParentKey() { return parent == null ? new int[0] : parent.KeyFields(0).Where(i => Index(parent.Columns[i].Name) >= 0); }

        private void TakeParentKey()
        {
            foreach (int i in ParentKey())
                values[Index(parent.Columns[i].Name)] = parent.values[i];
        }

        // Browsing
        public void Browse(string filter, bool ascending)
        {
            this.filter = filter ?? "";
            this.ascending = ascending;
            rows = null;
        }

        private void Query()
        {
            var cmd = Command("");
            var where = new List<string>();
            if (filter.Trim().Length > 0)
                where.Add("(" + new FilterParser(this, filter, cmd).Parse() + ")");
            foreach (int i in ParentKey())
            {
                where.Add(Columns[Index(parent.Columns[i].Name)].Sql + " = @k" + i);
                cmd.Parameters.AddWithValue("@k" + i, parent.values[i]);
            }
            cmd.CommandText = "SELECT rowid FROM " + map.Table + (where.Count > 0 ? " WHERE " + string.Join(" AND ", where) : "")
                + " ORDER BY " + string.Join(", ", KeyFields(order).Select(i => Columns[i].Sql + (ascending ? "" : " DESC")));
            rows = new List<long>();
            using (cmd)
            using (var r = cmd.ExecuteReader())
                while (r.Read())
                    rows.Add(r.GetInt64(0));
            position = -1;
            parentVersionOfRows = parent == null ? 0 : parent.version;
        }

        public bool Fetch()
        {
            if (rows == null || parent != null && parentVersionOfRows != parent.version)
                Query();
            while (++position < rows.Count)
                if (Load("rowid = @r", rows[position]))
                    return true;
            return Missed();
        }

        public bool GoTop()
        {
            Query();
            return Fetch();
        }

        public bool GoBottom()
        {
            Query();
            position = Math.Max(rows.Count - 2, -1);
            return Fetch();
        }

        private bool Missed()
        {
            rowid = null;
            return false;
        }

        /// <summary>Reads the record whose key (of the current Order) has the values now in the key fields.</summary>
        public bool Read()
        {
            TakeParentKey();
            int[] key = KeyFields(order);
            var cmd = Command("SELECT rowid FROM " + map.Table + " WHERE " + string.Join(" AND ", key.Select(i => Columns[i].Sql + " = @p" + i)));
            foreach (int i in key)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            object id;
            using (cmd)
                id = cmd.ExecuteScalar();
            return id != null && Load("rowid = @r", id) || Missed();
        }

        private bool Load(string where, object r)
        {
            using (var cmd = Command("SELECT rowid, * FROM " + map.Table + " WHERE " + where))
            {
                cmd.Parameters.AddWithValue("@r", r);
                using (var reader = cmd.ExecuteReader())
                {
                    if (!reader.Read())
                        return false;
                    rowid = reader.GetInt64(0);
                    version++;
                    for (int i = 0; i < Columns.Count; i++)
                        values[i] = Convert(Columns[i], reader.GetValue(i + 1));
                    return true;
                }
            }
        }

        // Records
        public void RecordClear()
        {
            for (int i = 0; i < Columns.Count; i++)
                values[i] = Convert(Columns[i], null);
            foreach (string[] d in map.Defaults)
                values[Index(d[0])] = Convert(Columns[Index(d[0])], d[1]);
            rowid = null;
            version++;
        }

        /// <summary>Clears the record, takes the parent's key and generates the new key at once (also for DELAYKEY).</summary>
        public void RecordCreate(tagViewRecordCreateEnum mode)
        {
            RecordClear();
            TakeParentKey();
            Generate(false);
            if (mode == tagViewRecordCreateEnum.VIEW_RECORD_CREATE_INSERT)
                Insert();
        }

        public void RecordGenerate(bool insert)
        {
            RecordCreate(insert ? tagViewRecordCreateEnum.VIEW_RECORD_CREATE_INSERT : tagViewRecordCreateEnum.VIEW_RECORD_CREATE_NOINSERT);
        }

        /// <summary>Gives each generated field (views.txt gen=) that is still blank the next number: for a numeric
        /// field the highest value under the same values of the key fields before it, plus one; for gen=FIELD:PREFIX:WIDTH
        /// the highest PREFIXnnn, plus one.</summary>
        private void Generate(bool onlyBlank)
        {
            foreach (string[] g in map.Generated)
            {
                int i = Index(g[0]);
                if (onlyBlank && !(values[i] is string ? ((string)values[i]).Trim() == "" : System.Convert.ToDecimal(values[i]) == 0))
                    continue;
                int[] before = KeyFields(0).TakeWhile(k => k != i).ToArray();
                if (!KeyFields(0).Contains(i))
                    before = new int[0];
                var cmd = Command("");
                string where = string.Join(" AND ", before.Select(k => Columns[k].Sql + " = @p" + k));
                foreach (int k in before)
                    cmd.Parameters.AddWithValue("@p" + k, values[k]);
                using (cmd)
                {
                    if (g.Length == 1)
                    {
                        cmd.CommandText = "SELECT IFNULL(MAX(" + Columns[i].Sql + "), 0) FROM " + map.Table + (where == "" ? "" : " WHERE " + where);
                        values[i] = Convert(Columns[i], System.Convert.ToDecimal(cmd.ExecuteScalar()) + 1);
                    }
                    else
                    {
                        cmd.CommandText = "SELECT IFNULL(MAX(CAST(SUBSTR(" + Columns[i].Sql + ", @n) AS INTEGER)), 0) FROM " + map.Table + " WHERE " + Columns[i].Sql + " LIKE @like";
                        cmd.Parameters.AddWithValue("@n", g[1].Length + 1);
                        cmd.Parameters.AddWithValue("@like", g[1] + "%");
                        long next = System.Convert.ToInt64(cmd.ExecuteScalar()) + 1;
                        values[i] = g[1] + next.ToString(new string('0', int.Parse(g[2])));
                    }
                }
            }
        }

        public void Insert()
        {
            Writable();
            TakeParentKey();
            Generate(true);
            int[] key = KeyFields(0);
            var cmd = Command("SELECT COUNT(*) FROM " + map.Table + " WHERE " + string.Join(" AND ", key.Select(i => Columns[i].Sql + " = @p" + i)));
            foreach (int i in key)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            using (cmd)
                if (System.Convert.ToInt64(cmd.ExecuteScalar()) > 0)
                    throw link.Errors.Fail(map.ID + " record already exists: " + string.Join(", ", key.Select(i => values[i])) + ".");
            cmd = Command("INSERT INTO " + map.Table + " (" + string.Join(", ", Columns.Select(c => c.Sql)) + ") VALUES ("
                + string.Join(", ", Columns.Select((c, i) => "@p" + i)) + "); SELECT last_insert_rowid()");
            for (int i = 0; i < Columns.Count; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            using (cmd)
                rowid = System.Convert.ToInt64(cmd.ExecuteScalar());
        }

        /// <summary>
        /// As with Insert, no view logic or validation runs here, unlike the real view. Every
        /// column is written back to the row read last, whatever changed.
        /// </summary>
        public void Update()
        {
            Writable();
            if (rowid == null)
                throw link.Errors.Fail(map.ID + " record does not exist.");
            var cmd = Command("UPDATE " + map.Table + " SET " + string.Join(", ", Columns.Select((c, i) => c.Sql + " = @p" + i)) + " WHERE rowid = @r");
            for (int i = 0; i < Columns.Count; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.Parameters.AddWithValue("@r", rowid);
            using (cmd)
                cmd.ExecuteNonQuery();
        }

        /// <summary>Deletes the current record and the rows of the views composed under it.</summary>
        public void Delete()
        {
            Writable();
            if (rowid == null)
                throw link.Errors.Fail(map.ID + " record does not exist.");
            foreach (View child in children)
            {
                var keys = child.ParentKey().ToArray();
                var cmd = Command("DELETE FROM " + child.map.Table + " WHERE " + string.Join(" AND ", keys.Select(i => Columns[i].Sql + " = @p" + i)));
                foreach (int i in keys)
                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                using (cmd)
                    cmd.ExecuteNonQuery();
            }
            using (var cmd = Command("DELETE FROM " + map.Table + " WHERE rowid = @r"))
            {
                cmd.Parameters.AddWithValue("@r", rowid);
                cmd.ExecuteNonQuery();
            }
            rowid = null;
        }

        /// <summary>The stand-in calculates nothing: Process leaves the record as it is.</summary>
        public void Process() { }

        private void Writable()
        {
            if (link.ReadOnly)
                throw link.Errors.Fail("View " + map.ID + " is opened read-only.");
        }

        internal SqliteCommand Command(string sql)
        {
            if (link.Connection == null)
                throw link.Errors.Fail("The database link is closed.");
            var cmd = link.Connection.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = link.Transaction;
            return cmd;
        }

        internal void Error(string message) { throw link.Errors.Fail(message); }
    }

    internal class Field : AccpacViewField
    {
        private readonly View view;
        private readonly int index;

        public Field(View view, int index) { this.view = view; this.index = index; }
        public string Name { get { return view.Columns[index].Name; } }
        public object Value { get { return view.GetValue(index); } set { view.SetValue(index, value); } }
        public tagFieldAttributeEnum Attributes { get { return view.Attributes(index); } }

        /// <summary>The raw value: dates as yyyymmdd numbers and small integers as int.</summary>
        public object get_Value(int raw) { return view.Raw(index); }
    }

    /// <summary>Turns a view filter (FIELD = "value" AND (F2 > 5 OR F3 != 'x')) into a SQL condition with parameters.</summary>
    internal class FilterParser
    {
        private static readonly Regex token = new Regex(@"\s*(""[^""]*""|'[^']*'|<=|>=|<>|!=|==|=|<|>|\(|\)|&&|\|\||[^\s=<>!()""']+)");
        private readonly View view;
        private readonly SqliteCommand cmd;
        private readonly List<string> tokens = new List<string>();
        private int at;

        public FilterParser(View view, string filter, SqliteCommand cmd)
        {
            this.view = view;
            this.cmd = cmd;
            for (Match m = token.Match(filter); m.Success && m.Length > 0; m = m.NextMatch())
                tokens.Add(m.Groups[1].Value);
        }

        public string Parse()
        {
            string sql = Or();
            if (at < tokens.Count)
                view.Error("Invalid filter near " + tokens[at] + ".");
            return sql;
        }

        private string Peek() { return at < tokens.Count ? tokens[at].ToUpperInvariant() : ""; }

        private string Or()
        {
            var sb = new StringBuilder(And());
            while (Peek() == "OR" || Peek() == "||")
            {
                at++;
                sb.Append(" OR ").Append(And());
            }
            return sb.ToString();
        }

        private string And()
        {
            var sb = new StringBuilder(Term());
            while (Peek() == "AND" || Peek() == "&&")
            {
                at++;
                sb.Append(" AND ").Append(Term());
            }
            return sb.ToString();
        }

        private string Term()
        {
            if (Peek() == "(")
            {
                at++;
                string inner = Or();
                if (Peek() != ")")
                    view.Error("Invalid filter: ) expected.");
                at++;
                return "(" + inner + ")";
            }
            if (at + 3 > tokens.Count)
                view.Error("Invalid filter: incomplete condition.");
            string name = tokens[at++], op = tokens[at++], text = tokens[at++];
            int i = view.Columns.FindIndex(c => c.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (i < 0)
                view.Error("Invalid filter: no field " + name + ".");
            if (op == "==")
                op = "=";
            if (op == "!=")
                op = "<>";
            if (!new[] { "=", "<>", "<", ">", "<=", ">=" }.Contains(op) && !op.Equals("LIKE", StringComparison.OrdinalIgnoreCase))
                view.Error("Invalid filter operator " + op + ".");
            if (text.Length > 1 && (text[0] == '"' || text[0] == '\''))
                text = text.Substring(1, text.Length - 2);
            string p = "@f" + cmd.Parameters.Count;
            Column c = view.Columns[i];
            try
            {
                cmd.Parameters.AddWithValue(p, View.Convert(c, text));
            }
            catch (Exception e)
            {
                view.Error("Invalid filter value " + text + " for " + c.Name + ". " + e.Message);
            }
            return (c.Type == typeof(string) ? "RTRIM(" + c.Sql + ")" : c.Sql) + " " + op + " " + p;
        }
    }
}
