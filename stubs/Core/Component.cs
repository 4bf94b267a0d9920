// Stand-in for the Welririx framework (not the maker's code): the component model (IComponent, Component, collections) on SQLite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Welririx.Core.Data;

namespace Welririx.Core
{
    public interface IComponent
    {
        Result Load();
        Result Load(DBOperativeCollection wheres);
        Result LoadByKey();
        Result Add();
        Result Update();
        Result Delete();
        Result Clear();
        Result BeginTransaction();
        Result CommitTransaction();
        Result RollBackTransaction();
        object GetDataValue(string column);
        void SetDataValue(string column, object value);
        IUser User { get; set; }
        object Parent { get; set; }
    }

    public interface IComponentCollection : IEnumerable
    {
        int Count { get; }
        object this[int index] { get; }
        Result Add(object component);
        Result Load();
        Result Load<T>(Func<T, bool> filter);
        void Clear();
        IUser User { get; set; }
    }

    /// <summary>A list of components of one table (T's), loaded from the database.</summary>
    [Serializable]
    public abstract class ComponentCollection<T> : IComponentCollection where T : Welririx.Core.Business.Component, new()
    {
        private readonly List<T> m_items = new List<T>();

        public List<T> Items { get { return m_items; } }
        public int Count { get { return m_items.Count; } }
        public object this[int index] { get { return m_items[index]; } }
        public IUser User { get; set; }

        public virtual Result Add(object component)
        {
            T item = component as T;
            if (item == null)
                return new Result(this, 6020, ResultSeverity.Error, "Cannot add " + (component == null ? "null" : component.GetType().Name) + " to " + GetType().Name + ".");
            if (item.User == null) item.User = User;
            m_items.Add(item);
            return Result.Success;
        }

        /// <summary>Every row of T's table, in key order.</summary>
        public virtual Result Load()
        {
            T probe = new T();
            return LoadFromSql("SELECT * FROM " + Database.QuoteName(probe.TableName) + " ORDER BY " + Database.QuoteName(probe.KeyColumn));
        }

        /// <summary>Load(), then keep the items for which filter((TI)item) is true.</summary>
        public virtual Result Load<TI>(Func<TI, bool> filter)
        {
            Result res = Load();
            if (res.IsSuccess && filter != null)
                m_items.RemoveAll(x => !(x is TI) || !filter((TI)(object)x));
            return res;
        }

        public virtual void Clear() { m_items.Clear(); }

        /// <summary>Replaces Items with one T per row of the query (args bind to @p0, @p1, …).</summary>
        protected Result LoadFromSql(string sql, params object[] args)
        {
            try
            {
                DataTable table = Database.Query(sql, args);
                m_items.Clear();
                foreach (DataRow row in table.Rows)
                {
                    T item = new T();
                    item.User = User;
                    item.Parent = this;
                    item.LoadFrom(row);
                    m_items.Add(item);
                }
                return Result.Success;
            }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }

        public IEnumerator GetEnumerator() { return m_items.GetEnumerator(); }
    }
}

namespace Welririx.Core.Business
{
    /// <summary>
    /// One row of one table; values are kept by column name (case-insensitive). Table = class name and
    /// key = &lt;Class&gt;Key unless the constructor names them. Values whose names are not columns of the
    /// table are kept in memory only.
    /// </summary>
    [Serializable]
    public abstract class Component : IComponent
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        protected Component() { TableName = GetType().Name; KeyColumn = TableName + "Key"; }
        protected Component(string tableName, string keyColumn) { TableName = tableName; KeyColumn = keyColumn; }

        public string TableName { get; protected set; }
        public string KeyColumn { get; protected set; }
        public IUser User { get; set; }
        public object Parent { get; set; }

        public int Key { get { return GetInt(KeyColumn); } set { Set(KeyColumn, value); } }

        protected object this[string column] { get { return GetDataValue(column); } set { SetDataValue(column, value); } }

        public virtual object GetDataValue(string column)
        {
            object v;
            return column != null && m_values.TryGetValue(column, out v) ? v : null;
        }

        public virtual void SetDataValue(string column, object value) { m_values[column] = value is DBNull ? null : value; }

        protected int GetInt(string col) { return Converter.CastToInt(GetDataValue(col)); }
        protected string GetString(string col) { return Converter.CastToString(GetDataValue(col)); }
        protected decimal GetDecimal(string col) { return Converter.CastToDecimal(GetDataValue(col)); }
        protected DateTime GetDateTime(string col) { return Converter.CastToDateTime(GetDataValue(col)); }
        protected bool GetBool(string col) { return Converter.CastToBool(GetDataValue(col)); }
        protected void Set(string col, object value) { SetDataValue(col, value); }

        /// <summary>Loads the first row matching every column set so far (non-null values).</summary>
        public virtual Result Load()
        {
            List<object> args = new List<object>();
            StringBuilder where = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in ColumnValues())
            {
                if (kv.Value == null) continue;
                if (where.Length > 0) where.Append(" AND ");
                where.Append(Database.QuoteName(kv.Key)).Append(" = @p").Append(args.Count);
                args.Add(kv.Value);
            }
            return LoadWhere(where.ToString(), args);
        }

        public virtual Result Load(DBOperativeCollection wheres)
        {
            List<object> args = new List<object>();
            return LoadWhere(wheres == null ? "" : wheres.ToSql(args), args);
        }

        public virtual Result LoadByKey()
        {
            List<object> args = new List<object> { Key };
            return LoadWhere(Database.QuoteName(KeyColumn) + " = @p0", args);
        }

        /// <summary>INSERT of the set columns of the table under a new key, which is then set.</summary>
        public virtual Result Add()
        {
            try
            {
                List<string> cols = new List<string>();
                List<object> args = new List<object>();
                foreach (KeyValuePair<string, object> kv in ColumnValues())
                {
                    if (string.Equals(kv.Key, KeyColumn, StringComparison.OrdinalIgnoreCase)) continue;
                    cols.Add(Database.QuoteName(kv.Key));
                    args.Add(kv.Value);
                }
                string sql = cols.Count == 0
                    ? "INSERT INTO " + Database.QuoteName(TableName) + " DEFAULT VALUES"
                    : "INSERT INTO " + Database.QuoteName(TableName) + " (" + string.Join(", ", cols) + ") VALUES ("
                      + string.Join(", ", Enumerable.Range(0, cols.Count).Select(i => "@p" + i)) + ")";
                Database.Execute(sql, args.ToArray());
                Key = Convert.ToInt32(Database.Scalar("SELECT last_insert_rowid()"));
                return Result.Success;
            }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }

        /// <summary>UPDATE of every set column by key; no row updated gives success with code 2018.</summary>
        public virtual Result Update()
        {
            try
            {
                List<string> sets = new List<string>();
                List<object> args = new List<object>();
                foreach (KeyValuePair<string, object> kv in ColumnValues())
                {
                    if (string.Equals(kv.Key, KeyColumn, StringComparison.OrdinalIgnoreCase)) continue;
                    sets.Add(Database.QuoteName(kv.Key) + " = @p" + args.Count);
                    args.Add(kv.Value);
                }
                if (sets.Count == 0) return Result.Success;
                args.Add(Key);
                int n = Database.Execute("UPDATE " + Database.QuoteName(TableName) + " SET " + string.Join(", ", sets)
                    + " WHERE " + Database.QuoteName(KeyColumn) + " = @p" + (args.Count - 1), args.ToArray());
                return n == 0 ? new Result(this, 2018, ResultSeverity.Warning, "No " + TableName + " row with key " + Key + " was updated.") : Result.Success;
            }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }

        /// <summary>DELETE by key; no row gives success with code 2018; a referenced row gives 6011.</summary>
        public virtual Result Delete()
        {
            try
            {
                int n = Database.Execute("DELETE FROM " + Database.QuoteName(TableName) + " WHERE " + Database.QuoteName(KeyColumn) + " = @p0", Key);
                return n == 0 ? new Result(this, 2018, ResultSeverity.Warning, "No " + TableName + " row with key " + Key + " was deleted.") : Result.Success;
            }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }

        public virtual Result Clear() { m_values.Clear(); return Result.Success; }

        public virtual Result BeginTransaction() { return Tx(Database.BeginTransaction); }
        public virtual Result CommitTransaction() { return Tx(Database.CommitTransaction); }
        public virtual Result RollBackTransaction() { return Tx(Database.RollbackTransaction); }

        /// <summary>Fills the values from a row (column name → value).</summary>
        protected internal virtual void LoadFrom(DataRow row)
        {
            foreach (DataColumn c in row.Table.Columns) SetDataValue(c.ColumnName, row[c]);
        }

        /// <summary>The set values whose names are columns of the table.</summary>
        protected IEnumerable<KeyValuePair<string, object>> ColumnValues()
        {
            ICollection<string> cols = Database.Columns(TableName);
            return m_values.Where(kv => cols.Contains(kv.Key)).ToList();
        }

        private Result LoadWhere(string where, List<object> args)
        {
            try
            {
                DataTable t = Database.Query("SELECT * FROM " + Database.QuoteName(TableName)
                    + (where.Length > 0 ? " WHERE " + where : "") + " ORDER BY " + Database.QuoteName(KeyColumn) + " LIMIT 1", args.ToArray());
                if (t.Rows.Count == 0) return Result.NoDataFound(this);
                LoadFrom(t.Rows[0]);
                return Result.Success;
            }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }

        private Result Tx(Action a)
        {
            try { a(); return Result.Success; }
            catch (Exception ex) { return Database.ErrorResult(this, ex); }
        }
    }
}
