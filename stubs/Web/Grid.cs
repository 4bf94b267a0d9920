// Stand-in for the Welririx framework (not the maker's code): data grid (HTML table) with its server-kept GridState.
//
// Grid posts (decorated name dn): "dn$sel" = indexes of checked rows; "dn$pick" = row index for the double-click rule;
// "dn$new$<field>" = inline add row (rule OnRowAddRuleId, __source=dn); "dn$editrow" = row index + "dn$edit$<field>" = new
// values (rule OnRowChangeRuleId); "dn$del" = row index(es) to delete (rule OnRowDeleteRuleId). Internal rules: __gridedit
// (arg = row index, opens the inline edit row), __gridmove (arg "index:up|down", reorders rows, renumbers OrderIndexColumn).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
    public class GridCell
    {
        public string ColumnId { get; private set; }
        public object Value { get; set; }
        internal GridCell(string id, object value) { ColumnId = id; Value = value; }
    }

    public class GridCellCollection : List<GridCell>
    {
        readonly Dictionary<string, string> fields;
        internal GridCellCollection(Dictionary<string, string> fields) { this.fields = fields; }
        /// <summary>Cell by data column name, by grid column id, or by the part after the last '.'.</summary>
        public GridCell this[string id]
        {
            get
            {
                string f;
                return this.FirstOrDefault(c => string.Equals(c.ColumnId, id, StringComparison.OrdinalIgnoreCase))
                    ?? (fields.TryGetValue(id, out f) ? this.FirstOrDefault(c => string.Equals(c.ColumnId, f, StringComparison.OrdinalIgnoreCase)) : null)
                    ?? GetByInternalColumnID(id);
            }
        }
        public GridCell GetByInternalColumnID(string id)
        {
            return this.FirstOrDefault(c => string.Equals(c.ColumnId.Substring(c.ColumnId.LastIndexOf('.') + 1), id, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>Rows and settings of a grid, kept with the applet; the value of a grid for GetControlValue.</summary>
    public class GridState
    {
        DataTable table;
        DataView view;
        internal readonly Dictionary<string, string> Fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal int EditIndex = -1;

        public class GridRow
        {
            public GridCellCollection Cells { get; internal set; }
            public object Key { get; internal set; }
            internal int Index;
            internal DataRow Row;
        }
        public class GridRowCollection : List<GridRow> { }

        public bool CanAdd { get; set; }
        public bool CanEdit { get; set; }
        public bool CanDelete { get; set; }
        public bool InlineEdit { get; set; }
        public bool SendSelectedRow { get; set; }
        public string KeyColumn { get; set; }
        string sort = "", order = "";
        public string SortColumn { get { return sort; } set { sort = value ?? ""; view = null; } }
        public string OrderIndexColumn { get { return order; } set { order = value ?? ""; view = null; } }
        public int AddAccessID { get; set; }
        public int EditAccessID { get; set; }
        public int DeleteAccessID { get; set; }
        public string OnDoubleClickRuleId { get; set; }
        public string OnRowAddRuleId { get; set; }
        public string OnRowChangeRuleId { get; set; }
        public string OnRowDeleteRuleId { get; set; }

        public GridRowCollection SelectedRows { get; private set; }
        public GridRowCollection AddedRows { get; private set; }
        public GridRowCollection UpdatedRows { get; private set; }
        public List<object> DeletedKeys { get; private set; }
        public object SelectedKey { get { return SelectedRows.Count == 0 ? null : SelectedRows[0].Key; } }

        public GridState()
        {
            SelectedRows = new GridRowCollection(); AddedRows = new GridRowCollection(); UpdatedRows = new GridRowCollection(); DeletedKeys = new List<object>();
            KeyColumn = ""; OnDoubleClickRuleId = ""; OnRowAddRuleId = ""; OnRowChangeRuleId = ""; OnRowDeleteRuleId = "";
        }

        internal string Field(string id) { string f; return !string.IsNullOrEmpty(id) && Fields.TryGetValue(id, out f) ? f : id; }
        internal DataTable Table { get { return table ?? (table = new DataTable("Grid")); } }

        /// <summary>The rows as a DataView (sorted by SortColumn unless rows are ordered by OrderIndexColumn).</summary>
        public DataView Data
        {
            get
            {
                if (view == null || view.Table != Table)
                {
                    view = new DataView(Table);
                    string s = Field(SortColumn);
                    if (OrderIndexColumn == "" && !string.IsNullOrEmpty(s) && Table.Columns.Contains(s)) view.Sort = "[" + s + "]";
                }
                return view;
            }
        }
        public object DataSource { get { return Data; } }

        public Result AddData(DataTable data, bool append)
        {
            if (data == null) { ClearData(); return Result.Success; }
            if (!append || table == null || table.Columns.Count == 0) table = data;
            else foreach (DataRow r in data.Rows) table.ImportRow(r);
            view = null; EditIndex = -1; SelectedRows.Clear();
            return Result.Success;
        }

        public Result Refresh(bool rebind) { view = null; return Result.Success; }
        public Result ClearSelections() { SelectedRows.Clear(); return Result.Success; }
        public void ClearData() { table = table == null ? null : table.Clone(); view = null; SelectedRows.Clear(); EditIndex = -1; }

        internal object KeyOf(DataRow r)
        {
            string k = Field(KeyColumn);
            if (!string.IsNullOrEmpty(k) && r.Table.Columns.Contains(k)) return r[k];
            return r.Table.Columns.Count > 0 ? r[0] : null;
        }

        internal GridRow MakeRow(DataRow r, int index)
        {
            var cells = new GridCellCollection(Fields);
            foreach (DataColumn c in r.Table.Columns) cells.Add(new GridCell(c.ColumnName, r.RowState == DataRowState.Deleted ? null : r[c]));
            return new GridRow { Cells = cells, Key = KeyOf(r), Index = index, Row = r };
        }

        internal GridRow RowAt(int i) { var v = Data; return i >= 0 && i < v.Count ? MakeRow(v[i].Row, i) : null; }

        internal void ResetEdits() { AddedRows.Clear(); UpdatedRows.Clear(); DeletedKeys.Clear(); }

        internal static void Put(DataRow row, DataColumn c, string s)
        {
            try { row[c] = s == "" && c.DataType != typeof(string) ? (object)DBNull.Value : ValueBinder.ConvertTo(s, c.DataType); } catch (Exception) { }
        }

        internal void Move(int i, bool up)
        {
            int j = up ? i - 1 : i + 1;
            var v = Data;
            if (i < 0 || j < 0 || i >= v.Count || j >= v.Count) return;
            DataRow a = v[i].Row, b = v[j].Row;
            var tmp = a.ItemArray; a.ItemArray = b.ItemArray; b.ItemArray = tmp;
            string o = Field(OrderIndexColumn);
            if (!string.IsNullOrEmpty(o) && Table.Columns.Contains(o))
            {
                int n = 0;
                foreach (DataRow r in Table.Rows) if (r.RowState != DataRowState.Deleted) Put(r, Table.Columns[o], (++n).ToString());
            }
            view = null; SelectedRows.Clear();
        }
    }

    /// <summary>Column of a grid (child tag of Grid); DataField = data column (default: the id).</summary>
    public class GridColumn : WxControl
    {
        public string DataField { get { return Get("DataField", ID ?? ""); } set { Set("DataField", value); } }
        public string DisplayName { get { return Get("DisplayName", ""); } set { Set("DisplayName", value); } }
        protected override void Render(HtmlTextWriter w) { }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled) { }
    }

    public class GridColumnCollection
    {
        readonly Grid grid;
        internal GridColumnCollection(Grid g) { grid = g; }
        IEnumerable<GridColumn> All { get { return grid.Controls.OfType<GridColumn>(); } }
        public GridColumn this[string id] { get { return All.FirstOrDefault(c => c.ID == id) ?? All.FirstOrDefault(c => c.DataField == id); } }
        public GridColumn this[int i] { get { return All.ElementAt(i); } }
        public int Count { get { return All.Count(); } }
    }

    /// <summary>Data grid rendered as an HTML table (check box per row, inline add/edit rows, delete, row order, row pick).</summary>
    public class Grid : WxControl
    {
        public Grid() { Set("State", new GridState()); }
        internal GridState State { get { return Get<GridState>("State", null); } }

        public bool CanAdd { get { return State.CanAdd; } set { State.CanAdd = value; } }
        public bool CanEdit { get { return State.CanEdit; } set { State.CanEdit = value; } }
        public bool CanDelete { get { return State.CanDelete; } set { State.CanDelete = value; } }
        public bool InlineEdit { get { return State.InlineEdit; } set { State.InlineEdit = value; } }
        public bool SendSelectedRow { get { return State.SendSelectedRow; } set { State.SendSelectedRow = value; } }
        public string KeyColumn { get { return State.KeyColumn; } set { State.KeyColumn = value ?? ""; } }
        public string SortColumn { get { return State.SortColumn; } set { State.SortColumn = value; } }
        public string OrderIndexColumn { get { return State.OrderIndexColumn; } set { State.OrderIndexColumn = value; } }
        public int AddAccessID { get { return State.AddAccessID; } set { State.AddAccessID = value; } }
        public int EditAccessID { get { return State.EditAccessID; } set { State.EditAccessID = value; } }
        public int DeleteAccessID { get { return State.DeleteAccessID; } set { State.DeleteAccessID = value; } }
        public string OnDoubleClickRuleId { get { return State.OnDoubleClickRuleId; } set { State.OnDoubleClickRuleId = value ?? ""; } }
        public string OnRowAddRuleId { get { return State.OnRowAddRuleId; } set { State.OnRowAddRuleId = value ?? ""; } }
        public string OnRowChangeRuleId { get { return State.OnRowChangeRuleId; } set { State.OnRowChangeRuleId = value ?? ""; } }
        public string OnRowDeleteRuleId { get { return State.OnRowDeleteRuleId; } set { State.OnRowDeleteRuleId = value ?? ""; } }
        public GridColumnCollection Columns { get { return new GridColumnCollection(this); } }

        /// <summary>Sets the rows (DataTable, DataView or DataSet).</summary>
        public Result AddData(object data, bool append)
        {
            var t = data as DataTable ?? (data is DataView ? ((DataView)data).Table : data is DataSet && ((DataSet)data).Tables.Count > 0 ? ((DataSet)data).Tables[0] : null);
            return State.AddData(t, append);
        }

        void SyncColumns() { foreach (var c in Columns_()) if (c.ID != null) State.Fields[c.ID] = c.DataField; }
        IEnumerable<GridColumn> Columns_() { return Controls.OfType<GridColumn>(); }

        internal override object Value { get { SyncColumns(); return State; } set { } }

        /// <summary>Bind="CompId" of a collection in CompList: one row per item, each DataField read as a property path
        /// (e.g. "UserExceptionCode.Code"), else as the component's data value; rebound on every render (an open edit row stays).</summary>
        internal override void SetBoundValue(object v)
        {
            var items = v as System.Collections.IEnumerable;
            if (items == null || v is string) return;
            var fields = Columns_().Select(c => c.DataField).Where(f => f != "").Distinct().ToList();
            var t = new DataTable("Grid");
            foreach (var f in fields) t.Columns.Add(f, typeof(object));
            foreach (var item in items) t.Rows.Add(fields.Select(f => PathValue(item, f) ?? DBNull.Value).ToArray());
            int edit = State.EditIndex;
            State.AddData(t, false);
            if (edit < t.Rows.Count) State.EditIndex = edit;
        }

        static object PathValue(object o, string path)
        {
            foreach (var part in path.Split('.'))
            {
                if (o == null) return null;
                var p = ValueBinder.Prop(o, part);
                o = p != null ? p.GetValue(o, null) : o is IComponent ? ((IComponent)o).GetDataValue(part) : null;
            }
            return o;
        }

        bool Allowed(int accessId)
        {
            if (accessId == 0) return true;
            var p = Page as Welririx.UI.Web.Controls.Page;
            return p == null || p.Applet == null || p.Applet.CurrentUser.HasAccess(accessId);
        }

        static int Int(string s) { int i; return int.TryParse(s, out i) ? i : -1; }

        internal override void LoadPosted(NameValueCollection form)
        {
            SyncColumns();
            var s = State; string dn = DecoratedName;
            if (form[dn + "$present"] == null) return;
            // a message-box answer keeps the pending edits: its Yes/No handler reads them (e.g. DeletedKeys of a confirmed delete)
            if (form["__rule"] != "__answer") s.ResetEdits();
            WasPosted = true;
            var sel = (form.GetValues(dn + "$sel") ?? new string[0]).Select(Int).Where(i => i >= 0).Distinct().ToList();
            var pick = form[dn + "$pick"];
            if (pick != null) sel = new List<int> { Int(pick) };
            s.SelectedRows.Clear();
            foreach (var i in sel) { var r = s.RowAt(i); if (r != null) s.SelectedRows.Add(r); }
            if (form["__source"] != dn) return;
            string rule = form["__rule"] ?? "";
            var t = s.Table;
            if (rule == s.OnRowAddRuleId && rule != "" || rule == "__gridadd")
            {
                string prefix = dn + "$new$";
                // an add row left blank adds no row (its rule still runs, e.g. to open an association window)
                if (form.AllKeys.Any(k => k != null && k.StartsWith(prefix) && form[k] != ""))
                {
                    var row = t.NewRow();
                    var cells = new GridCellCollection(s.Fields);
                    foreach (DataColumn c in t.Columns)
                    {
                        string v = form[prefix + c.ColumnName];
                        cells.Add(new GridCell(c.ColumnName, v ?? (object)DBNull.Value));
                        if (v != null) GridState.Put(row, c, v);
                    }
                    try { t.Rows.Add(row); } catch (Exception) { }
                    s.AddedRows.Add(new GridState.GridRow { Cells = cells, Key = s.KeyOf(row), Index = s.Data.Count - 1, Row = row });
                }
            }
            var editRow = form[dn + "$editrow"];
            if (editRow != null)
            {
                var r = s.RowAt(Int(editRow));
                if (r != null)
                {
                    foreach (DataColumn c in t.Columns) { string v = form[dn + "$edit$" + c.ColumnName]; if (v != null) GridState.Put(r.Row, c, v); }
                    var updated = s.MakeRow(r.Row, r.Index);
                    s.UpdatedRows.Add(updated);
                    if (s.SelectedRows.Count == 0) s.SelectedRows.Add(updated);
                }
                s.EditIndex = -1;
            }
            var del = (form.GetValues(dn + "$del") ?? new string[0]).Select(Int).Select(s.RowAt).Where(r => r != null).ToList();
            foreach (var r in del) s.DeletedKeys.Add(r.Key);
            foreach (var r in del) t.Rows.Remove(r.Row);
            if (del.Count > 0) { s.SelectedRows.Clear(); s.Refresh(true); }
        }

        internal override bool HandleRule(Page page, string rule, string[] args)
        {
            string a = args.Length > 0 ? args[0] : "";
            switch (rule)
            {
                case "__gridedit": State.EditIndex = Int(a); return true;
                case "__gridmove": var p = a.Split(':'); State.Move(Int(p[0]), p.Length > 1 && p[1] == "up"); return true;
                case "__gridadd": case "__griddelete": return true;
            }
            return false;
        }

        internal override object[] DefaultRuleArgs(string rule)
        {
            var s = State;
            object key = rule == s.OnRowChangeRuleId && s.UpdatedRows.Count > 0 ? s.UpdatedRows[0].Key
                : rule == s.OnRowDeleteRuleId && s.DeletedKeys.Count > 0 ? s.DeletedKeys[0] : s.SelectedKey;
            return key == null ? new object[0] : new[] { key };
        }

        protected override void RenderWx(HtmlTextWriter w, string dn, bool disabled)
        {
            SyncColumns();
            var s = State; var v = s.Data; var t = s.Table;
            var cols = Columns_().Where(c => c.Visible).Select(c => new { Field = c.DataField, Title = c.DisplayName != "" ? c.DisplayName : c.ID, Tip = c.ToolTip }).ToList();
            if (cols.Count == 0) cols = t.Columns.Cast<DataColumn>().Select(c => new { Field = c.ColumnName, Title = c.ColumnName, Tip = "" }).ToList();
            bool canAdd = !disabled && s.CanAdd && Allowed(s.AddAccessID), canEdit = !disabled && s.CanEdit && Allowed(s.EditAccessID),
                 canDel = !disabled && s.CanDelete && Allowed(s.DeleteAccessID), order = !disabled && s.OrderIndexColumn != "";
            string keyField = s.Field(s.KeyColumn);
            w.Write("<input type=\"hidden\" name=\"" + Enc(dn) + "$present\" value=\"1\"/>");
            w.Write("<table" + Css("wx-grid") + " id=\"" + Enc(dn) + "\"><tr><th></th>");
            foreach (var c in cols) w.Write("<th" + (string.IsNullOrEmpty(c.Tip) ? "" : " title=\"" + Enc(c.Tip) + "\"") + " data-field=\"" + Enc(c.Field) + "\">" + HttpUtility.HtmlEncode(c.Title) + "</th>");
            w.Write("<th></th></tr>");
            var selected = new HashSet<int>(s.SelectedRows.Select(r => r.Index));
            for (int i = 0; i < v.Count; i++)
            {
                DataRow row = v[i].Row;
                string key = ValueBinder.Format(s.KeyOf(row)), idx = i.ToString();
                if (i == s.EditIndex && canEdit && s.InlineEdit)
                {
                    w.Write("<tr class=\"wx-editrow\" data-row=\"" + i + "\"><td><input type=\"hidden\" name=\"" + Enc(dn) + "$editrow\" value=\"" + i + "\"/></td>");
                    foreach (var c in cols)
                        w.Write("<td>" + (t.Columns.Contains(c.Field) && c.Field != keyField
                            ? "<input type=\"text\" name=\"" + Enc(dn + "$edit$" + c.Field) + "\" value=\"" + Enc(ValueBinder.Format(row[c.Field])) + "\"/>"
                            : HttpUtility.HtmlEncode(t.Columns.Contains(c.Field) ? ValueBinder.Format(row[c.Field]) : "")) + "</td>");
                    w.Write("<td><button type=\"button\"" + Post("onclick", s.OnRowChangeRuleId != "" ? s.OnRowChangeRuleId : "__gridedit", dn, s.OnRowChangeRuleId != "" ? key : "-1") + ">Save</button>"
                            + "<button type=\"button\"" + Post("onclick", "__gridedit", dn, "-1") + ">Cancel</button></td></tr>");
                    continue;
                }
                string pick = s.OnDoubleClickRuleId != "" && !disabled ? Post("ondblclick", s.OnDoubleClickRuleId, dn, key, "{'" + Js(dn) + "$pick':'" + i + "'}") : "";
                w.Write("<tr data-row=\"" + i + "\" data-key=\"" + Enc(key) + "\"" + (selected.Contains(i) ? " class=\"selected\"" : "") + pick + ">");
                w.Write("<td><input type=\"checkbox\" name=\"" + Enc(dn) + "$sel\" value=\"" + i + "\"" + (selected.Contains(i) ? " checked" : "") + Dis(disabled) + "/></td>");
                foreach (var c in cols) w.Write("<td>" + HttpUtility.HtmlEncode(t.Columns.Contains(c.Field) ? ValueBinder.Format(row[c.Field]) : "") + "</td>");
                w.Write("<td class=\"wx-rowactions\">");
                if (pick != "") w.Write("<button type=\"button\"" + Post("onclick", s.OnDoubleClickRuleId, dn, key, "{'" + Js(dn) + "$pick':'" + i + "'}") + ">Select</button>");
                if (canEdit) w.Write(s.InlineEdit ? "<button type=\"button\"" + Post("onclick", "__gridedit", dn, idx) + ">Edit</button>"
                    : "<button type=\"button\"" + Post("onclick", s.OnRowChangeRuleId != "" ? s.OnRowChangeRuleId : "__gridedit", dn, key, "{'" + Js(dn) + "$editrow':'" + i + "'}") + ">Edit</button>");
                if (canDel) w.Write("<button type=\"button\"" + Post("onclick", s.OnRowDeleteRuleId != "" ? s.OnRowDeleteRuleId : "__griddelete", dn, key, "{'" + Js(dn) + "$del':'" + i + "'}") + ">Delete</button>");
                if (order) w.Write("<button type=\"button\"" + Post("onclick", "__gridmove", dn, i + ":up") + ">Up</button><button type=\"button\"" + Post("onclick", "__gridmove", dn, i + ":down") + ">Down</button>");
                w.Write("</td></tr>");
            }
            if (canAdd)
            {
                w.Write("<tr class=\"wx-addrow\"><td></td>");
                foreach (var c in cols)
                    w.Write("<td>" + (c.Field != keyField ? "<input type=\"text\" name=\"" + Enc(dn + "$new$" + c.Field) + "\" value=\"\"/>" : "") + "</td>");
                w.Write("<td><button type=\"button\"" + Post("onclick", s.OnRowAddRuleId != "" ? s.OnRowAddRuleId : "__gridadd", dn, null) + ">Add</button></td></tr>");
            }
            w.Write("</table>");
        }
    }
}
