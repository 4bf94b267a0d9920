// Stand-in for the Welririx framework (not the maker's code): SQLite data access (Mono.Data.Sqlite), one connection per thread.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web.Hosting;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
    /// <summary>
    /// The application database. The file is web.config appSetting DatabasePath (relative to the web root,
    /// default App_Data/billing.db) or Database.Path when set. A missing file is created from the framework's
    /// own Framework.sql (embedded), then ScriptFolder/schema.sql and ScriptFolder/seed.sql.
    /// Every value is bound as a parameter @p0, @p1, … in the order of args.
    /// </summary>
    public static class Database
    {
        private sealed class ThreadConnection
        {
            public SqliteConnection Connection;
            public string File;
            public int Generation;
            public SqliteTransaction Transaction;
            public int Depth;
            public bool RollbackOnly;
            public object TxOwner;
        }

        [ThreadStatic] private static ThreadConnection t_conn;
        private static readonly object s_createLock = new object();
        private static int s_generation;
        private static string s_path;
        private static string s_scriptFolder;

        /// <summary>The database file; set by tests, otherwise environment BILLING_DB (a test run's own file) or web.config.</summary>
        public static string Path
        {
            get { return s_path ?? ResolveWebPath(Environment.GetEnvironmentVariable("BILLING_DB") ?? Setting("DatabasePath"), "App_Data/billing.db"); }
            set { s_path = value; Reset(); }
        }

        /// <summary>Folder holding schema.sql and seed.sql; default the web root's Database folder.</summary>
        public static string ScriptFolder
        {
            get { return s_scriptFolder ?? ResolveWebPath(Setting("ScriptFolder"), "Database"); }
            set { s_scriptFolder = value; }
        }

        /// <summary>Drops the cached connections (this thread's now, other threads' on their next use).</summary>
        public static void Reset()
        {
            System.Threading.Interlocked.Increment(ref s_generation);
            lock (s_columns) s_columns.Clear();
            Close(t_conn);
            t_conn = null;
        }

        public static DataTable Query(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                // Filled by hand: DataTable.Load would add key constraints that joins can break.
                DataTable table = new DataTable("Result");
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    string unique = name;
                    for (int n = 2; table.Columns.Contains(unique); n++) unique = name + n;
                    Type t = typeof(object);
                    try { t = reader.GetFieldType(i) ?? typeof(object); } catch { }
                    table.Columns.Add(unique, t);
                }
                object[] values = new object[reader.FieldCount];
                while (reader.Read())
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        object v;
                        try { v = reader.GetValue(i); } catch { v = DBNull.Value; }
                        if (!(v is DBNull) && table.Columns[i].DataType != typeof(object) && !table.Columns[i].DataType.IsInstanceOfType(v))
                        {
                            try { v = Convert.ChangeType(v, table.Columns[i].DataType, System.Globalization.CultureInfo.InvariantCulture); }
                            catch { v = DBNull.Value; }
                        }
                        values[i] = v;
                    }
                    table.Rows.Add(values);
                }
                return table;
            }
        }

        public static int Execute(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            {
                object v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        /// <summary>Starts a transaction, or joins the one already open on this thread.</summary>
        public static void BeginTransaction()
        {
            ThreadConnection tc = Current();
            if (tc.Depth == 0) { tc.Transaction = tc.Connection.BeginTransaction(); tc.RollbackOnly = false; tc.TxOwner = System.Web.HttpContext.Current; }
            tc.Depth++;
        }

        /// <summary>Commits when the outermost transaction ends (rolls back if an inner one rolled back).</summary>
        public static void CommitTransaction()
        {
            ThreadConnection tc = Current();
            if (tc.Depth == 0) return;
            if (--tc.Depth == 0) Finish(tc, !tc.RollbackOnly);
        }

        public static void RollbackTransaction()
        {
            ThreadConnection tc = Current();
            if (tc.Depth == 0) return;
            tc.RollbackOnly = true;
            if (--tc.Depth == 0) Finish(tc, false);
        }

        public static bool InTransaction { get { return t_conn != null && t_conn.Depth > 0; } }

        /// <summary>The column names of a table (PRAGMA table_info), cached per database file.</summary>
        public static ICollection<string> Columns(string table)
        {
            string key = Path + "|" + table;
            lock (s_columns)
            {
                HashSet<string> cols;
                if (s_columns.TryGetValue(key, out cols)) return cols;
            }
            HashSet<string> found = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in Query("PRAGMA table_info(" + QuoteName(table) + ")").Rows) found.Add(Convert.ToString(r["name"]));
            if (found.Count > 0) lock (s_columns) s_columns[key] = found;
            return found;
        }
        private static readonly Dictionary<string, HashSet<string>> s_columns = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Quotes a table or column name; only letters, digits, '_' and '.' are allowed.</summary>
        public static string QuoteName(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Empty SQL name.");
            StringBuilder sb = new StringBuilder();
            foreach (string part in name.Split('.'))
            {
                foreach (char c in part)
                    if (!(char.IsLetterOrDigit(c) || c == '_')) throw new ArgumentException("Invalid SQL name: " + name);
                if (sb.Length > 0) sb.Append('.');
                sb.Append('"').Append(part).Append('"');
            }
            return sb.ToString();
        }

        /// <summary>The value as stored: enums as numbers, booleans as 0/1, null as NULL.</summary>
        public static object ToDbValue(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is Enum) return Convert.ToInt64(value);
            if (value is bool) return (bool)value ? 1 : 0;
            if (value is Welririx.Core.Business.Component) return ((Welririx.Core.Business.Component)value).Key;
            return value;
        }

        /// <summary>Maps a database exception to a result: FK violation 6011, other constraint 6010, else 6000.</summary>
        public static Welririx.Core.Result ErrorResult(object source, Exception ex)
        {
            string msg = ex.Message ?? "";
            if (msg.IndexOf("FOREIGN KEY", StringComparison.OrdinalIgnoreCase) >= 0)
                return new Welririx.Core.Result(source, 6011, Welririx.Core.ResultSeverity.Error, "The record is referenced by other records: " + msg, ex);
            if (msg.IndexOf("constraint", StringComparison.OrdinalIgnoreCase) >= 0)
                return new Welririx.Core.Result(source, 6010, Welririx.Core.ResultSeverity.Error, "Constraint violation: " + msg, ex);
            return new Welririx.Core.Result(source, 6000, Welririx.Core.ResultSeverity.Error, "Database error: " + msg, ex);
        }

        // ---- internals ----

        private static SqliteCommand Command(string sql, object[] args)
        {
            ThreadConnection tc = Current();
            SqliteCommand cmd = tc.Connection.CreateCommand();
            cmd.CommandText = sql;
            if (tc.Transaction != null) cmd.Transaction = tc.Transaction;
            if (args != null)
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.Add(new SqliteParameter("@p" + i, ToDbValue(args[i])));
            return cmd;
        }

        private static ThreadConnection Current()
        {
            string file = System.IO.Path.GetFullPath(Path);
            ThreadConnection tc = t_conn;
            if (tc != null && tc.Depth > 0 && tc.TxOwner != null && !ReferenceEquals(tc.TxOwner, System.Web.HttpContext.Current))
            {
                // A transaction left open by an earlier request on this thread: roll it back.
                tc.Depth = 0;
                try { Finish(tc, false); } catch { tc.Transaction = null; }
            }
            if (tc != null && (tc.File != file || tc.Generation != s_generation) && tc.Depth == 0)
            {
                Close(tc);
                tc = t_conn = null;
            }
            if (tc != null) return tc;
            lock (s_createLock)
            {
                bool create = !File.Exists(file);
                if (create)
                {
                    string dir = System.IO.Path.GetDirectoryName(file);
                    if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                }
                SqliteConnection conn = new SqliteConnection("Data Source=" + file + ";Version=3;");
                conn.Open();
                Run(conn, "PRAGMA foreign_keys=ON; PRAGMA busy_timeout=10000;");
                tc = new ThreadConnection { Connection = conn, File = file, Generation = s_generation };
                if (create)
                {
                    try { CreateDatabase(conn); }
                    catch
                    {
                        conn.Dispose();
                        SqliteConnection.ClearAllPools();
                        try { File.Delete(file); } catch { }
                        throw;
                    }
                }
            }
            t_conn = tc;
            return tc;
        }

        private static void CreateDatabase(SqliteConnection conn)
        {
            using (SqliteTransaction tx = conn.BeginTransaction())
            {
                Run(conn, FrameworkScript(), tx);
                string folder = ScriptFolder;
                foreach (string name in new[] { "schema.sql", "seed.sql" })
                {
                    string f = System.IO.Path.Combine(folder, name);
                    if (File.Exists(f)) Run(conn, File.ReadAllText(f), tx);
                }
                tx.Commit();
            }
        }

        private static string FrameworkScript()
        {
            Assembly asm = typeof(Database).Assembly;
            foreach (string res in asm.GetManifestResourceNames())
                if (res.EndsWith("Framework.sql", StringComparison.OrdinalIgnoreCase))
                    using (StreamReader r = new StreamReader(asm.GetManifestResourceStream(res))) return r.ReadToEnd();
            throw new InvalidOperationException("Framework.sql is not embedded in " + asm.FullName);
        }

        private static void Run(SqliteConnection conn, string sql, SqliteTransaction tx = null)
        {
            using (SqliteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                if (tx != null) cmd.Transaction = tx;
                cmd.ExecuteNonQuery();
            }
        }

        private static void Finish(ThreadConnection tc, bool commit)
        {
            SqliteTransaction tx = tc.Transaction;
            tc.Transaction = null;
            tc.RollbackOnly = false;
            tc.TxOwner = null;
            if (tx == null) return;
            if (commit) tx.Commit(); else tx.Rollback();
            tx.Dispose();
        }

        private static void Close(ThreadConnection tc)
        {
            if (tc == null) return;
            try { if (tc.Transaction != null) tc.Transaction.Rollback(); } catch { }
            try { tc.Connection.Dispose(); } catch { }
        }

        private static string Setting(string key)
        {
            try { return ConfigurationManager.AppSettings[key]; }
            catch (ConfigurationException) { return null; }
        }

        /// <summary>A path relative to the web root (or to the application folder when not hosted).</summary>
        internal static string ResolveWebPath(string configured, string fallback)
        {
            string p = string.IsNullOrEmpty(configured) ? fallback : configured;
            if (System.IO.Path.IsPathRooted(p)) return p;
            if (HostingEnvironment.IsHosted) return HostingEnvironment.MapPath("~/" + p.Replace('\\', '/').TrimStart('~', '/'));
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p);
        }
    }

    public enum ComparisonOperator { Equal, ExactlyLike, GreaterThan, IsNull }

    public enum Concatinator { AND, OR }

    /// <summary>One term of a DBOperativeCollection.</summary>
    public abstract class DBOperative
    {
        /// <summary>How this term joins the terms before it.</summary>
        public Concatinator Concat { get; set; }
        public abstract string ToSql(List<object> args);
    }

    /// <summary>A test of one field, "Table.Column" (or "Column"), against a value.</summary>
    public class IDOperativeByCommonID : DBOperative
    {
        public IDOperativeByCommonID(string productFamily, string fieldPath, ComparisonOperator op, object value)
        {
            ProductFamily = productFamily; FieldPath = fieldPath; Operator = op; Value = value; Concat = Concatinator.AND;
        }

        public string ProductFamily { get; private set; }
        public string FieldPath { get; private set; }
        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }

        public override string ToSql(List<object> args)
        {
            string field = Database.QuoteName(FieldPath);
            if (Operator == ComparisonOperator.IsNull) return field + " IS NULL";
            string p = "@p" + args.Count;
            object v = Value;
            switch (Operator)
            {
                case ComparisonOperator.Equal: args.Add(v); return field + " = " + p;
                case ComparisonOperator.GreaterThan: args.Add(v); return field + " > " + p;
                default: args.Add(Convert.ToString(v).Replace('*', '%')); return field + " LIKE " + p;
            }
        }
    }

    /// <summary>A nested group: its own terms joined by innerConcat, the group joined to the outer terms by outerConcat.</summary>
    public class IDOpNestCollection : DBOperative
    {
        public IDOpNestCollection(DBOperativeCollection operatives, Concatinator outerConcat, Concatinator innerConcat)
        {
            Operatives = operatives ?? new DBOperativeCollection(); Concat = outerConcat; InnerConcat = innerConcat;
        }

        public DBOperativeCollection Operatives { get; private set; }
        public Concatinator InnerConcat { get; private set; }

        public override string ToSql(List<object> args)
        {
            string inner = Operatives.ToSql(args, InnerConcat);
            return inner.Length == 0 ? "" : "(" + inner + ")";
        }
    }

    /// <summary>The where-terms of a search or load, turned into a parameterized WHERE fragment.</summary>
    public class DBOperativeCollection : System.Collections.IEnumerable
    {
        private readonly List<DBOperative> m_items = new List<DBOperative>();

        public void Add(object operative)
        {
            DBOperative op = operative as DBOperative;
            if (op == null) throw new ArgumentException("Not a DB operative: " + operative);
            m_items.Add(op);
        }

        public int Count { get { return m_items.Count; } }

        /// <summary>WHERE fragment (without "WHERE") with @pN parameters appended to args; "" when empty.</summary>
        public string ToSql(List<object> args) { return ToSql(args, null); }

        internal string ToSql(List<object> args, Concatinator? joinAll)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DBOperative op in m_items)
            {
                string term = op.ToSql(args);
                if (term.Length == 0) continue;
                if (sb.Length > 0) sb.Append(' ').Append((joinAll ?? op.Concat) == Concatinator.OR ? "OR" : "AND").Append(' ');
                sb.Append(term);
            }
            return sb.ToString();
        }

        public System.Collections.IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }
}

namespace Welririx.Core.Data.Paging
{
    /// <summary>A page of query results; a DataSet whose Tables[0] holds the rows.</summary>
    [Serializable]
    public class DataSetPager : System.Data.DataSet
    {
        public DataSetPager() { }
        public DataSetPager(System.Data.DataTable table) { if (table != null) Tables.Add(table); }
        protected DataSetPager(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
