// Stand-in for the Welririx framework (not the maker's code): search applets and the framework's own search page (rendered from code).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
    /// <summary>
    /// Applet with a search page: the applet's own .ascx (pageUrl) or a default page with boxes SearchEdit_&lt;column&gt;
    /// and the grid "sGrid". PerformSearch queries the table into the grid with columns "Table.Column";
    /// the rule SelectRecord closes the applet with the grid's GridState.
    /// </summary>
    public abstract class SearchApplet : ChildVisualApplet
    {
        const string SearchOnOpenKey = "__SearchOnOpen", GridKey = "__SearchGrid";

        public override Result InitView(object arg) { return InitView(true, true); }
        public Result InitView(bool searchOnOpen, bool modal) { return InitView(searchOnOpen, modal, null); }

        public Result InitView(bool searchOnOpen, bool modal, string pageUrl)
        {
            SaveStateValue(SearchOnOpenKey, searchOnOpen);
            if (!string.IsNullOrEmpty(pageUrl) && pageUrl.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase))
                return OpenModalWindow(pageUrl, 700, 500, null);
            OpenFrameworkWindow(PagePath + "/" + SearchPage.FileName, string.IsNullOrEmpty(pageUrl) ? null : NormalizeUrl(pageUrl), GetType().Name);
            return Result.Success;
        }

        /// <summary>Table of the first component in CompList (the default search page's table).</summary>
        internal string DefaultTable
        {
            get
            {
                foreach (var c in CompList) { var comp = c as Welririx.Core.Business.Component; if (comp != null) return comp.TableName; }
                return null;
            }
        }

        Grid LiveSearchGrid()
        {
            var p = LivePage;
            if (p == null) return null;
            var grids = p.AllWx().OfType<Grid>().ToList();
            return grids.FirstOrDefault(g => g.ID == "sGrid") ?? grids.FirstOrDefault();
        }

        GridState SearchGridState()
        {
            var g = LiveSearchGrid();
            if (g != null) return (GridState)g.Value;
            var name = GetStateValue(GridKey) as string;
            return name == null ? null : GetControlValue(name) as GridState;
        }

        protected override Result InitialLoad()
        {
            Result r = base.InitialLoad();
            var g = LiveSearchGrid();
            if (g != null)
            {
                SaveStateValue(GridKey, g.DecoratedName);
                if (string.IsNullOrEmpty(g.OnDoubleClickRuleId)) g.OnDoubleClickRuleId = "SelectRecord";
            }
            if (GetStateValue(SearchOnOpenKey) is bool && (bool)GetStateValue(SearchOnOpenKey)) r += PerformSearch();
            return r;
        }

        /// <summary>Runs the search with the default page's boxes (SearchEdit_&lt;column&gt;, prefix match).</summary>
        public Result PerformSearch()
        {
            var wheres = new DBOperativeCollection();
            string table = DefaultTable;
            var p = LivePage;
            if (table != null && p != null)
                foreach (var box in p.AllWx().OfType<EditBox>().Where(b => b.Ancestor<SearchGridLayout>() != null && b.ID != null && b.Text.Trim() != ""))
                    if (Database.Columns(table).Any(c => string.Equals(c, box.ID, StringComparison.OrdinalIgnoreCase)))
                        wheres.Add(new IDOperativeByCommonID("", table + "." + box.ID, ComparisonOperator.ExactlyLike, box.Text.Trim() + "*"));
            return PerformSearch(wheres, true);
        }

        static string FirstTable(System.Collections.IEnumerable ops)
        {
            foreach (var o in ops)
            {
                var id = o as IDOperativeByCommonID;
                if (id != null && id.FieldPath != null && id.FieldPath.Contains(".")) return id.FieldPath.Split('.')[0];
                var nest = o as IDOpNestCollection;
                if (nest != null) { var t = FirstTable(nest.Operatives); if (t != null) return t; }
            }
            return null;
        }

        /// <summary>Parameterized SELECT over the table named by the field paths (or the first component's table) into the search grid.</summary>
        protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
        {
            try
            {
                string table = (wheres != null ? FirstTable(wheres) : null) ?? DefaultTable;
                if (table == null || !Regex.IsMatch(table, @"^\w+$")) return new Result(this, 1, "No table to search.");
                var args = new List<object>();
                string where = wheres == null ? "" : wheres.ToSql(args);
                DataTable dt = Database.Query("SELECT * FROM " + Database.QuoteName(table) + (string.IsNullOrEmpty(where) ? "" : " WHERE " + where), args.ToArray());
                foreach (DataColumn c in dt.Columns) c.ColumnName = table + "." + c.ColumnName;
                var gs = SearchGridState();
                if (gs == null) return new Result(this, 1, "The search page has no grid.");
                if (string.IsNullOrEmpty(gs.KeyColumn) && dt.Columns.Contains(table + "." + table + "Key")) gs.KeyColumn = table + "." + table + "Key";
                return gs.AddData(dt, false);
            }
            catch (Exception ex) { return new Result(this, 1, ResultSeverity.Error, "Search failed: " + ex.Message, ex); }
        }

        /// <summary>Rule of the grid's row pick: closes the applet with the grid's state.</summary>
        public Result SelectRecord()
        {
            var gs = SearchGridState();
            if (gs == null || gs.SelectedRows.Count == 0) return OpenMessageBox("Select a row first.", CmdShowMessageBox.MessageBoxType.OK);
            return CloseModalView(gs);
        }

        public Result CancelSearch() { return CloseModalView(); }
    }
}

namespace Welririx.UI.Web
{
    /// <summary>
    /// The framework's search page, built in code (register in web.config as the handler of "Welririx.Search.axd"):
    /// the applet's .ascx, or a SearchGridLayout with one box per column of the table plus the grid "sGrid".
    /// </summary>
    public class SearchPage : Controls.Page, IRequiresSessionState
    {
        public const string FileName = "Welririx.Search.axd";

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            string title = View != null && !string.IsNullOrEmpty(View.Title) ? View.Title : "Search";
            Controls.Add(new LiteralControl("<!DOCTYPE html><html><head><title>" + HttpUtility.HtmlEncode(title) + "</title></head><body><h1 class=\"wx-title\">"
                                            + HttpUtility.HtmlEncode(title) + "</h1>"));
            var form = new HtmlForm { ID = "form1" };
            Controls.Add(form);
            var search = Applet as Welririx.Search.SearchApplet;
            if (View != null && !string.IsNullOrEmpty(View.Ascx))
            {
                var uc = LoadControl(View.Ascx);
                uc.ID = "v";
                form.Controls.Add(uc);
            }
            else if (search != null)
            {
                var layout = new SearchGridLayout { ID = "SearchLayout" };
                string table = search.DefaultTable;
                if (table != null)
                    foreach (var col in Welririx.Core.Data.Database.Columns(table))
                    {
                        layout.Controls.Add(new LiteralControl("<label class=\"wx-searchlabel\">" + HttpUtility.HtmlEncode(col) + " "));
                        layout.Controls.Add(new EditBox { ID = col });
                        layout.Controls.Add(new LiteralControl("</label> "));
                    }
                form.Controls.Add(layout);
                form.Controls.Add(new Grid { ID = "sGrid" });
            }
            Controls.Add(new LiteralControl("</body></html>"));
        }
    }
}
