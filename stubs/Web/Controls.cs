// Stand-in for the Welririx framework (not the maker's code): web controls rendering plain HTML, with server-kept state.
//
// Markup: <%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>, controls inside
// <form runat="server">, e.g. <w:EditBox id="ebDesc" runat="server" Bind="BillType.Description" OnChangeRule="OnX"/>.
// Attributes for rules (value = name of a public applet method):
//   Button/CheckBox/TabPage/Label: OnClickRule · EditBox: OnChangeRule, OnPopupRule (+ HasPopupButton="true") · DropDownBox: OnChangeRule
//   Tree: RootNodeId (default "Root"), RootText
//   Grid: OnRowAddRuleId, OnRowChangeRuleId, OnRowDeleteRuleId, OnDoubleClickRuleId, KeyColumn, SortColumn, OrderIndexColumn, CanAdd, CanEdit,
//         CanDelete, InlineEdit; columns as child <w:GridColumn id="gcX" runat="server" DataField="COLUMN" DisplayName="Title"/>
//         (DataField defaults to the id); Bind="CompId" of a collection in CompList fills the rows (DataField = property path).
//   Bind="CompId.Property[.Property]" on EditBox, CheckBox, DropDownBox, Label, HTMLComments (CompId = id in the applet's CompList).
//   EditBox: Required="true", DataType="Date|Integer|Decimal", TextMode="MultiLine". DropDownBox items: child
//   <w:DropDownItem runat="server" Text="…" Value="…"/>. GroupArea/GroupBox: Title. Label/TextTemplate/HTMLComments: Text.
//   Button: Text, PredefinedType="Save|New|Close|…" (a Close button without OnClickRule closes its window). EditBoxes inside a SearchGridLayout are named "SearchEdit_<id>".
// Posting (plain HTML form): field __rule = rule name, __ruleArg = argument, __source = decorated name of the raising control;
// inputs are named by the decorated name (prefix of loaded user controls + id, e.g. "tbBill_c_ebDesc"); check boxes post
// "<name>=1" plus the hidden "<name>$present"; a tree posts "<tree>$action" = node id for a context-menu rule.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
    /// <summary>Base of the stand-in controls: properties kept in a bag that the page keeps per window between requests.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public abstract class WxControl : WebControl
    {
        internal Dictionary<string, object> Bag = new Dictionary<string, object>();
        internal bool WasPosted;

        protected T Get<T>(string key, T def) { object v; return Bag.TryGetValue(key, out v) && v is T ? (T)v : def; }
        protected void Set(string key, object value) { Bag[key] = value; }

        public string Bind { get { return Get("Bind", ""); } set { Set("Bind", value); } }
        public override bool Visible { get { return base.Visible; } set { base.Visible = value; Bag["__vis"] = value; } }
        public override bool Enabled { get { return base.Enabled; } set { base.Enabled = value; Bag["__en"] = value; } }
        public override Unit Width { get { return base.Width; } set { base.Width = value; Bag["__w"] = value.ToString(); } }
        public override string ToolTip { get { return base.ToolTip; } set { base.ToolTip = value; Bag["__tt"] = value; } }
        internal string ValidationMessage { get { return Get<string>("__validation", null); } set { Set("__validation", value); } }

        /// <summary>Client name: ids of the enclosing user controls + "_" + (SearchEdit_ for search boxes) + id.</summary>
        public string DecoratedName
        {
            get
            {
                string prefix = "";
                for (Control p = Parent; p != null && !(p is System.Web.UI.Page); p = p.Parent)
                    if (p is UserControl || (p is INamingContainer && !(p is WxControl))) prefix = (p.ID ?? "") + "_" + prefix;
                string own = ID ?? ("ctl" + (Parent == null ? 0 : Parent.Controls.IndexOf(this)));
                if (this is EditBox && Ancestor<SearchGridLayout>() != null) own = "SearchEdit_" + own;
                return prefix + own;
            }
        }

        internal T Ancestor<T>() where T : class { for (Control p = Parent; p != null; p = p.Parent) if (p is T) return p as T; return null; }
        internal IEnumerable<Control> Descendants() { return Welririx.UI.Web.Controls.Page.Walk(this); }

        internal bool EffectivelyEnabled { get { for (Control c = this; c != null; c = c.Parent) { var w = c as WebControl; if (w != null && !w.Enabled) return false; } return true; } }
        internal bool IsLive { get { return Visible && EffectivelyEnabled; } }
        /// <summary>Visible and on the selected page of each tab pane around it.</summary>
        internal bool Shown
        {
            get
            {
                for (Control c = this; c != null; c = c.Parent) { var pane = c.Parent as TabPane; if (pane != null && pane.Selected != c) return false; }
                return Visible;
            }
        }

        // ---- value seen by GetControlValue / SetControlValue / Bind
        internal virtual object Value { get { return null; } set { } }
        internal virtual string ValueProperty { get { return null; } }
        internal virtual void SetBoundValue(object v) { Value = ValueBinder.Format(v); }
        internal virtual void LoadPosted(NameValueCollection form) { }
        /// <summary>Handles a rule raised by this control; true = handled (framework-internal "__" rules).</summary>
        internal virtual bool HandleRule(Page page, string rule, string[] args) { return false; }
        internal virtual object[] DefaultRuleArgs(string rule) { return new object[0]; }

        internal virtual void SetAttribute(string property, string attribute, object value)
        {
            string p = (property ?? attribute ?? "").ToLowerInvariant();
            if (p == "visible" || p == "isvisible") Visible = Convert.ToBoolean(value);
            else if (p == "enabled" || p == "isenabled") Enabled = Convert.ToBoolean(value);
            else if (p == "text" || p == "value") Value = value;
            else
            {
                var pi = GetType().GetProperty(property ?? "", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                if (pi != null && pi.CanWrite) pi.SetValue(this, ValueBinder.ConvertTo(value, pi.PropertyType), null);
                else Attributes[attribute ?? property] = Convert.ToString(value);
            }
        }

        // ---- kept state
        internal Dictionary<string, object> SaveBag()
        {
            var b = new Dictionary<string, object>(Bag);
            b["__id"] = ID; b["__value"] = Value; b["__valueProp"] = ValueProperty;
            foreach (string k in Attributes.Keys) b["__attr_" + k] = Attributes[k];
            return b;
        }

        internal void LoadBag(Dictionary<string, object> saved)
        {
            foreach (var kv in saved)
            {
                if (kv.Key == "__vis") Visible = (bool)kv.Value;
                else if (kv.Key == "__en") Enabled = (bool)kv.Value;
                else if (kv.Key == "__w") Width = Unit.Parse((string)kv.Value);
                else if (kv.Key == "__tt") ToolTip = (string)kv.Value;
                else if (kv.Key.StartsWith("__attr_")) Attributes[kv.Key.Substring(7)] = (string)kv.Value;
                else if (kv.Key == "__id" || kv.Key == "__value" || kv.Key == "__valueProp") continue;
                else Bag[kv.Key] = kv.Value;
            }
        }

        internal static object BagValue(Dictionary<string, object> bag) { object v; return bag.TryGetValue("__value", out v) ? v : null; }

        internal static void SetBagValue(Dictionary<string, object> bag, object value)
        {
            bag["__value"] = value;
            object prop;
            if (bag.TryGetValue("__valueProp", out prop) && prop != null)
                bag[(string)prop] = (string)prop == "Checked" ? (object)Convert.ToBoolean(value) : ValueBinder.Format(value);
        }

        internal static void SetBagAttribute(Dictionary<string, object> bag, string property, string attribute, object value)
        {
            string p = (property ?? attribute ?? "").ToLowerInvariant();
            if (p == "visible" || p == "isvisible") bag["__vis"] = Convert.ToBoolean(value);
            else if (p == "enabled") bag["__en"] = Convert.ToBoolean(value);
            else if (p == "text" || p == "value") SetBagValue(bag, value);
            else bag["__attr_" + (attribute ?? property)] = Convert.ToString(value);
        }

        // ---- rendering helpers
        protected override void Render(HtmlTextWriter w)
        {
            RenderWx(w, DecoratedName, !EffectivelyEnabled);
            string v = ValidationMessage;
            if (!string.IsNullOrEmpty(v)) w.Write("<span class=\"validation\" data-for=\"" + Enc(DecoratedName) + "\">" + HttpUtility.HtmlEncode(v) + "</span>");
        }

        protected abstract void RenderWx(HtmlTextWriter w, string name, bool disabled);

        protected void RenderKids(HtmlTextWriter w) { foreach (Control c in Controls) c.RenderControl(w); }
        internal static string Enc(string s) { return HttpUtility.HtmlAttributeEncode(s ?? ""); }
        internal static string Js(string s) { return HttpUtility.JavaScriptStringEncode(s ?? ""); }

        /// <summary>onclick/onchange attribute posting a rule, plus data-* attributes naming it for plain-HTTP clients.</summary>
        internal static string Post(string evt, string rule, string source, string arg, string extraJson = null)
        {
            return " data-rule=\"" + Enc(rule) + "\" data-source=\"" + Enc(source) + "\"" + (arg != null ? " data-arg=\"" + Enc(arg) + "\"" : "")
                   + " " + evt + "=\"" + Enc("wx('" + Js(rule) + "','" + Js(source) + "','" + Js(arg ?? "") + "'" + (extraJson != null ? "," + extraJson : "") + ")") + "\"";
        }

        protected string Dis(bool disabled) { return disabled ? " disabled" : ""; }
        protected string Css(string cls) { return " class=\"" + cls + (string.IsNullOrEmpty(CssClass) ? "" : " " + CssClass) + "\""; }
    }

    /// <summary>Text box; optional popup button (OnPopupRule) and change rule (OnChangeRule).</summary>
    public class EditBox : WxControl
    {
        public string Text { get { return Get("Text", ""); } set { Set("Text", value ?? ""); } }
        public bool HasPopupButton { get { return Get("HasPopupButton", false); } set { Set("HasPopupButton", value); } }
        public string Moniker { get { return Get("Moniker", ""); } set { Set("Moniker", value); } }
        public string OnChangeRule { get { return Get("OnChangeRule", ""); } set { Set("OnChangeRule", value); } }
        public string OnPopupRule { get { return Get("OnPopupRule", ""); } set { Set("OnPopupRule", value); } }
        public bool Required { get { return Get("Required", false); } set { Set("Required", value); } }
        public string DataType { get { return Get("DataType", ""); } set { Set("DataType", value); } }
        public string TextMode { get { return Get("TextMode", ""); } set { Set("TextMode", value); } }
        public int MaxLength { get { return Get("MaxLength", 0); } set { Set("MaxLength", value); } }
        public bool ReadOnly { get { return Get("ReadOnly", false); } set { Set("ReadOnly", value); } }

        internal override object Value { get { return Text; } set { Text = ValueBinder.Format(value); } }
        internal override string ValueProperty { get { return "Text"; } }
        internal override void LoadPosted(NameValueCollection form)
        {
            string v = form[DecoratedName];
            if (v != null && !ReadOnly) { Text = v; WasPosted = true; }
        }

        internal string Validate()
        {
            string t = Text.Trim();
            if (t == "") return Required ? "A value is required." : null;
            DateTime d; decimal m; long n;
            switch ((DataType ?? "").ToLowerInvariant())
            {
                case "date": case "datetime": return DateTime.TryParse(t, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d) || DateTime.TryParse(t, out d) ? null : "Not a valid date.";
                case "integer": case "int": return long.TryParse(t, out n) ? null : "Not a whole number.";
                case "decimal": case "number": case "currency": return decimal.TryParse(t, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out m) ? null : "Not a number.";
            }
            if (MaxLength > 0 && t.Length > MaxLength) return "At most " + MaxLength + " characters.";
            return null;
        }

        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            string common = " name=\"" + Enc(name) + "\" id=\"" + Enc(name) + "\"" + Dis(disabled) + (ReadOnly ? " readonly" : "")
                + (Width.IsEmpty ? "" : " style=\"width:" + Width + "\"") + (string.IsNullOrEmpty(ToolTip) ? "" : " title=\"" + Enc(ToolTip) + "\"")
                + (MaxLength > 0 ? " maxlength=\"" + MaxLength + "\"" : "")
                + (!string.IsNullOrEmpty(OnChangeRule) && !disabled ? Post("onchange", OnChangeRule, name, null) : "");
            if (string.Equals(TextMode, "MultiLine", StringComparison.OrdinalIgnoreCase))
                w.Write("<textarea" + Css("wx-edit") + common + ">" + HttpUtility.HtmlEncode(Text) + "</textarea>");
            else
                w.Write("<input type=\"text\"" + Css("wx-edit") + common + " value=\"" + Enc(Text) + "\"/>");
            if (HasPopupButton && !disabled)
                w.Write("<button type=\"button\" class=\"wx-popup\"" + Post("onclick", string.IsNullOrEmpty(OnPopupRule) ? OnChangeRule : OnPopupRule, name, null) + ">...</button>");
        }
    }

    /// <summary>Multi-line comments box.</summary>
    public class HTMLComments : EditBox
    {
        public HTMLComments() { TextMode = "MultiLine"; }
    }

    public class Label : WxControl
    {
        public string Text { get { return Get("Text", ""); } set { Set("Text", value ?? ""); } }
        /// <summary>A click on the label's text posts this rule (a link-like label).</summary>
        public string OnClickRule { get { return Get("OnClickRule", ""); } set { Set("OnClickRule", value); } }
        internal override object Value { get { return Text; } set { Text = ValueBinder.Format(value); } }
        internal override string ValueProperty { get { return "Text"; } }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<span" + Css("wx-label") + " id=\"" + Enc(name) + "\"" + (!string.IsNullOrEmpty(OnClickRule) && !disabled ? Post("onclick", OnClickRule, name, null) : "")
                    + ">" + HttpUtility.HtmlEncode(Text) + "</span>");
        }
    }

    public class CheckBox : WxControl
    {
        public bool Checked { get { return Get("Checked", false); } set { Set("Checked", value); } }
        public string Text { get { return Get("Text", ""); } set { Set("Text", value); } }
        public string OnClickRule { get { return Get("OnClickRule", ""); } set { Set("OnClickRule", value); } }
        internal override object Value { get { return Checked; } set { Checked = value is bool ? (bool)value : (bool)ValueBinder.ConvertTo(value, typeof(bool)); } }
        internal override string ValueProperty { get { return "Checked"; } }
        internal override void SetBoundValue(object v) { Value = v is bool ? v : (object)(ValueBinder.Format(v) == "1" || string.Equals(ValueBinder.Format(v), "true", StringComparison.OrdinalIgnoreCase)); }
        internal override void LoadPosted(NameValueCollection form)
        {
            if (form[DecoratedName + "$present"] == null && form[DecoratedName] == null) return;
            var vals = form.GetValues(DecoratedName) ?? new string[0];
            Checked = vals.Any(v => (bool)ValueBinder.ConvertTo(v, typeof(bool)));
            WasPosted = true;
        }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<input type=\"hidden\" name=\"" + Enc(name) + "$present\" value=\"1\"/>");
            w.Write("<label" + Css("wx-check") + "><input type=\"checkbox\" name=\"" + Enc(name) + "\" id=\"" + Enc(name) + "\" value=\"1\"" + (Checked ? " checked" : "") + Dis(disabled)
                    + (!string.IsNullOrEmpty(OnClickRule) && !disabled ? Post("onclick", OnClickRule, name, null) : "") + "/>" + HttpUtility.HtmlEncode(Text) + "</label>");
        }
    }

    /// <summary>Item of a DropDownBox (also usable as a child tag in markup).</summary>
    public class DropDownItem : Control
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public DropDownItem() { }
        public DropDownItem(string text, string value, string tag) { Text = text; Value = value; }
        protected override void Render(HtmlTextWriter writer) { }
    }

    public class DropDownBox : WxControl
    {
        public List<DropDownItem> Items
        {
            get
            {
                var l = Get<List<DropDownItem>>("Items", null);
                if (l == null) Set("Items", l = new List<DropDownItem>());
                return l;
            }
        }
        public string SelectedValue { get { return Get("SelectedValue", ""); } set { Set("SelectedValue", value ?? ""); } }
        public int SelectedIndex
        {
            get { var v = SelectedValue; return Items.FindIndex(i => i.Value == v); }
            set { SelectedValue = value >= 0 && value < Items.Count ? Items[value].Value : ""; }
        }
        public string OnChangeRule { get { return Get("OnChangeRule", ""); } set { Set("OnChangeRule", value); } }

        protected override void AddParsedSubObject(object obj)
        {
            var item = obj as DropDownItem;
            if (item != null) Items.Add(new DropDownItem(item.Text ?? item.Value, item.Value ?? item.Text, null));
        }

        internal override object Value { get { return SelectedValue; } set { SelectedValue = ValueBinder.Format(value); } }
        internal override string ValueProperty { get { return "SelectedValue"; } }
        internal override void SetBoundValue(object v)
        {
            var candidates = new List<string>();
            if (v is Enum) { candidates.Add(Convert.ToInt64(v).ToString()); candidates.Add(v.ToString()); }
            else if (v is bool) { candidates.Add((bool)v ? "1" : "0"); candidates.Add(v.ToString()); }
            else candidates.Add(ValueBinder.Format(v));
            var match = candidates.FirstOrDefault(c => Items.Any(i => string.Equals(i.Value, c, StringComparison.OrdinalIgnoreCase)));
            SelectedValue = match != null ? Items.First(i => string.Equals(i.Value, match, StringComparison.OrdinalIgnoreCase)).Value : candidates[0];
        }
        internal override void LoadPosted(NameValueCollection form)
        {
            string v = form[DecoratedName];
            if (v != null) { SelectedValue = v; WasPosted = true; }
        }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<select" + Css("wx-dropdown") + " name=\"" + Enc(name) + "\" id=\"" + Enc(name) + "\"" + Dis(disabled)
                    + (Width.IsEmpty ? "" : " style=\"width:" + Width + "\"")
                    + (!string.IsNullOrEmpty(OnChangeRule) && !disabled ? Post("onchange", OnChangeRule, name, null) : "") + ">");
            string sel = SelectedValue;
            foreach (var i in Items)
                w.Write("<option value=\"" + Enc(i.Value) + "\"" + (i.Value == sel ? " selected" : "") + ">" + HttpUtility.HtmlEncode(i.Text ?? "") + "</option>");
            w.Write("</select>");
        }
    }

    public class Button : WxControl
    {
        public enum PredefinedButtons { None, Save, New, Close, Cancel, Delete, Search, Clear, OK, Edit, Add, Help, Print }
        public PredefinedButtons PredefinedType { get { return Get("PredefinedType", PredefinedButtons.None); } set { Set("PredefinedType", value); } }
        public string Text { get { return Get("Text", ""); } set { Set("Text", value); } }
        public string OnClickRule { get { return Get("OnClickRule", ""); } set { Set("OnClickRule", value); } }
        internal override object Value { get { return Text; } set { Text = ValueBinder.Format(value); } }
        internal override string ValueProperty { get { return "Text"; } }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            string text = Text != "" ? Text : PredefinedType != PredefinedButtons.None ? PredefinedType.ToString() : ID;
            w.Write("<button type=\"button\"" + Css("wx-button") + " id=\"" + Enc(name) + "\"" + Dis(disabled)
                    + (!string.IsNullOrEmpty(ToolTip) ? " title=\"" + Enc(ToolTip) + "\"" : "")
                    + (!string.IsNullOrEmpty(OnClickRule) && !disabled ? Post("onclick", OnClickRule, name, null)
                       : PredefinedType == PredefinedButtons.Close && !disabled ? Post("onclick", "__close", name, null) : "") + ">" + HttpUtility.HtmlEncode(text) + "</button>");
        }
    }

    /// <summary>Bar of buttons (child Button controls).</summary>
    public class NavigationBar : WxControl
    {
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-navbar") + " id=\"" + Enc(name) + "\">"); RenderKids(w); w.Write("</div>");
        }
    }

    /// <summary>Titled area holding other controls.</summary>
    public class GroupArea : WxControl
    {
        public string Title { get { return Get("Title", ""); } set { Set("Title", value); } }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<fieldset" + Css("wx-group") + " id=\"" + Enc(name) + "\">" + (Title != "" ? "<legend>" + HttpUtility.HtmlEncode(Title) + "</legend>" : ""));
            RenderKids(w); w.Write("</fieldset>");
        }
    }

    public class GroupBox : GroupArea { }

    /// <summary>Container that receives a user control through SwapView.</summary>
    public class UserControlContainer : WxControl
    {
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-container") + " id=\"" + Enc(name) + "\">"); RenderKids(w); w.Write("</div>");
        }
    }

    /// <summary>Raw HTML pieces (Labels[i].Text); the first one comes from the Text attribute.</summary>
    public class TextTemplate : WxControl
    {
        public class TemplateLabel { public string Text { get; set; } }
        public string Text { get { return Labels[0].Text; } set { Labels[0].Text = value; } }
        public List<TemplateLabel> Labels
        {
            get
            {
                var l = Get<List<TemplateLabel>>("Labels", null);
                if (l == null) Set("Labels", l = new List<TemplateLabel> { new TemplateLabel { Text = "" }, new TemplateLabel { Text = "" } });
                return l;
            }
        }
        internal override object Value { get { return Text; } set { Text = ValueBinder.Format(value); } }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-text") + " id=\"" + Enc(name) + "\">");
            foreach (var l in Labels) w.Write(l.Text ?? "");
            RenderKids(w); w.Write("</div>");
        }
    }

    /// <summary>Tab pages; a click posts the page's OnClickRule with __ruleArg = tab page id.</summary>
    public class TabPane : WxControl
    {
        public string SelectedTab { get { return Get("SelectedTab", ""); } set { Set("SelectedTab", value); } }
        internal IEnumerable<TabPage> Pages { get { return Controls.OfType<TabPage>(); } }
        internal TabPage Selected { get { return Pages.FirstOrDefault(p => p.ID == SelectedTab) ?? Pages.FirstOrDefault(p => p.Visible); } }
        internal override object Value { get { return Selected == null ? null : Selected.ID; } set { SelectedTab = Convert.ToString(value); } }

        internal override void LoadPosted(NameValueCollection form)
        {
            string t = form[DecoratedName + "$tab"];
            if (t != null && Pages.Any(p => p.ID == t)) SelectedTab = t;
        }

        internal override bool HandleRule(Page page, string rule, string[] args)
        {
            if (rule == "__tab") return true;
            return false;
        }

        internal override object[] DefaultRuleArgs(string rule) { return new object[] { SelectedTab }; }

        /// <summary>First render: the selected tab's rule runs when its page has no content yet (tab activation).</summary>
        internal void Activate(Page page, bool always)
        {
            var sel = Selected;
            if (sel == null || sel.OnClickRule == "") return;
            if (!always && sel.Controls.OfType<Control>().Any(c => !(c is LiteralControl))) return;
            SelectedTab = sel.ID;
            page.Applet.VContext.SourceID = DecoratedName;
            page.RunRule(sel.OnClickRule, new object[] { sel.ID });
        }

        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            var sel = Selected;
            w.Write("<div" + Css("wx-tabs") + " id=\"" + Enc(name) + "\"><div class=\"wx-tabbar\">");
            foreach (var p in Pages.Where(p => p.Visible))
            {
                string rule = p.OnClickRule == "" ? "__tab" : p.OnClickRule;
                w.Write("<button type=\"button\" class=\"wx-tab" + (p == sel ? " selected" : "") + "\"" + Dis(disabled && p != sel)
                        + Post("onclick", rule, name, p.ID, "{'" + Js(name) + "$tab':'" + Js(p.ID) + "'}") + ">" + HttpUtility.HtmlEncode(p.Title != "" ? p.Title : p.ID) + "</button>");
            }
            w.Write("</div>");
            if (sel != null) sel.RenderControl(w);
            w.Write("</div>");
        }
    }

    public class TabPage : WxControl
    {
        public string Title { get { return Get("Title", ""); } set { Set("Title", value); } }
        public string Text { get { return Title; } set { Title = value; } }
        public string OnClickRule { get { return Get("OnClickRule", ""); } set { Set("OnClickRule", value); } }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-tabpage") + " id=\"" + Enc(name) + "\">"); RenderKids(w); w.Write("</div>");
        }
    }

    /// <summary>Search area: its EditBoxes are named SearchEdit_&lt;id&gt;; a bar with Search / Select / Cancel rules of the SearchApplet.</summary>
    public class SearchGridLayout : WxControl
    {
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-search") + " id=\"" + Enc(name) + "\">");
            RenderKids(w);
            w.Write("<div class=\"wx-searchbar\">");
            foreach (var r in new[] { "PerformSearch:Search", "SelectRecord:Select", "CancelSearch:Cancel" })
            {
                var p = r.Split(':');
                w.Write("<button type=\"button\" class=\"wx-button\"" + Post("onclick", p[0], name, null) + ">" + p[1] + "</button>");
            }
            w.Write("</div></div>");
        }
    }

    // ---------------- tree

    /// <summary>Context-menu item of a tree node; posts its rule with ServerRuleParameter as the argument.</summary>
    public class MenuCommand
    {
        public string MenuText { get; set; }
        public string ServerRuleId { get; set; }
        public string ServerRuleParameter { get; set; }
        public MenuCommand(string menuText, string serverRuleId) { MenuText = menuText; ServerRuleId = serverRuleId; ServerRuleParameter = menuText; }
    }

    public class TreeNodeWeb
    {
        public string NodeId { get; set; }
        public string Text { get; set; }
        public bool MightHaveChildren { get; set; }
        public string IconUrl { get; set; }
        public List<MenuCommand> ContextMenu { get; private set; }
        public List<TreeNodeWeb> Children { get; private set; }
        public TreeNodeWeb(string nodeId, string text) { NodeId = nodeId; Text = text; ContextMenu = new List<MenuCommand>(); Children = new List<TreeNodeWeb>(); }
        public TreeNodeWeb Find(string id)
        {
            if (NodeId == id) return this;
            foreach (var c in Children) { var f = c.Find(id); if (f != null) return f; }
            return null;
        }
    }

    /// <summary>Value of a Tree: the node whose context menu fired (ActionNodeId).</summary>
    public class TreeSelectionState
    {
        public object ActionNodeId { get; internal set; }
    }

    /// <summary>Tree rendered as nested lists; nodes kept on the server (CmdAddTreeNode / CmdResetNode).</summary>
    public class Tree : WxControl
    {
        public string RootNodeId { get { return Get("RootNodeId", "Root"); } set { Set("RootNodeId", value); } }
        public string RootText { get { return Get("RootText", ""); } set { Set("RootText", value); } }
        public TreeNodeWeb Root
        {
            get
            {
                var r = Get<TreeNodeWeb>("Root", null);
                if (r == null) Set("Root", r = new TreeNodeWeb(RootNodeId, RootText != "" ? RootText : RootNodeId));
                return r;
            }
        }
        TreeSelectionState State { get { var s = Get<TreeSelectionState>("Sel", null); if (s == null) Set("Sel", s = new TreeSelectionState()); return s; } }
        internal override object Value { get { return State; } set { } }
        internal override void LoadPosted(NameValueCollection form)
        {
            Set("Sel", new TreeSelectionState { ActionNodeId = form[DecoratedName + "$action"] });
        }
        protected override void RenderWx(HtmlTextWriter w, string name, bool disabled)
        {
            w.Write("<div" + Css("wx-tree") + " id=\"" + Enc(name) + "\"><ul>");
            RenderNode(w, Root, name, disabled);
            w.Write("</ul></div>");
        }
        void RenderNode(HtmlTextWriter w, TreeNodeWeb n, string name, bool disabled)
        {
            w.Write("<li data-node=\"" + Enc(n.NodeId) + "\"><span class=\"wx-node\">" + HttpUtility.HtmlEncode(n.Text) + "</span>");
            if (!disabled && n.ContextMenu.Count > 0)
            {
                w.Write("<span class=\"wx-menu\">");
                foreach (var m in n.ContextMenu)
                    w.Write("<button type=\"button\"" + Post("onclick", m.ServerRuleId, name, m.ServerRuleParameter, "{'" + Js(name) + "$action':'" + Js(n.NodeId) + "'}")
                            + " data-node=\"" + Enc(n.NodeId) + "\">" + HttpUtility.HtmlEncode(m.MenuText) + "</button>");
                w.Write("</span>");
            }
            if (n.Children.Count > 0)
            {
                w.Write("<ul>");
                foreach (var c in n.Children) RenderNode(w, c, name, disabled);
                w.Write("</ul>");
            }
            w.Write("</li>");
        }
    }
}
