// Stand-in for the Welririx framework (not the maker's code): the applet-driven page (request cycle, rules, Bind, commands) and the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Controls
{
    /// <summary>
    /// Page driven by an applet. URL: page.aspx?applet=&lt;id&gt; (the applet lives in the ASP.NET session).
    /// Request cycle: restore the applet's server-kept control state and loaded user controls; run the close handlers of
    /// child applets that closed since (queued on the view); on a POST read the posted
    /// values, copy Bind="CompId.Property" controls into the components, run the rule named by the field __rule
    /// (a public applet method; __ruleArg = its argument(s), __source = decorated name of the raising control);
    /// on the first render of the view run InitialLoad(); if another window is then on top, redirect to it; else apply
    /// the queued commands, copy components into bound controls, keep the state and render.
    /// </summary>
    public class Page : System.Web.UI.Page
    {
        internal AppletBase Applet;
        internal AppletView View;
        readonly List<Command> localCommands = new List<Command>();
        internal readonly List<string> errors = new List<string>();
        bool redirecting;

        public Page()
        {
            EnableViewState = false;
            EnableEventValidation = false;
        }

        /// <summary>Queues a command; it takes effect on the response of the window on top.</summary>
        public Result AddCommand(Command command)
        {
            if (command == null) return Result.Success;
            var top = Applet != null ? Applet.Host.Top : AppletHost.Current.Top;
            if (top != null) top.Pending.Add(command); else localCommands.Add(command);
            return Result.Success;
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            int id;
            if (!int.TryParse(Request.QueryString["applet"], out id)) return;
            Applet = AppletHost.Current.Find(id);
            if (Applet == null) { errors.Add("The applet " + id + " is not open (session ended or window closed)."); return; }
            string path = Request.FilePath;
            View = Applet.Views.LastOrDefault(v => string.Equals(v.Url.Split('?')[0], path, StringComparison.OrdinalIgnoreCase));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (Applet == null) return;
            if (View == null) { RedirectToTop(); return; }
            RestoreContainers();
            foreach (var c in AllWx()) { Dictionary<string, object> bag; if (View.Store.TryGetValue(c.DecoratedName, out bag)) c.LoadBag(bag); }
            try
            {
                var deferred = View.Deferred.ToList();
                View.Deferred.Clear();
                foreach (var run in deferred) Report(run());
                if (Request.HttpMethod == "POST") Postback();
                if (!View.Loaded)
                {
                    View.Loaded = true;
                    Report(Applet.CallInitialLoad());
                    foreach (var pane in AllWx().OfType<TabPane>().ToList()) pane.Activate(this, false);
                }
            }
            catch (Exception ex) { errors.Add(ex.Message); Console.Error.WriteLine(ex); }
            if (Applet.Host.Top != View) RedirectToTop();
        }

        void Postback()
        {
            var form = Request.Form;
            string rule = form["__rule"], source = form["__source"] ?? "";
            string[] args = form.GetValues("__ruleArg") ?? new string[0];
            if (args.Length == 1 && args[0] == "") args = new string[0];
            var answered = rule == "__answer" ? View.MessageBoxes.FirstOrDefault(b => b.Id == source) : null;
            View.MessageBoxes.Clear();
            var controls = AllWx().ToList();
            foreach (var c in controls) { c.ValidationMessage = null; if (c.IsLive) c.LoadPosted(form); }
            foreach (var c in controls) if (c.WasPosted && !string.IsNullOrEmpty(c.Bind)) ValueBinder.ToComponent(Applet, c);
            Applet.VContext.SourceID = source;
            if (string.IsNullOrEmpty(rule)) return;
            if (rule == "__answer")
            {
                if (answered != null && answered.Callback != null) Report(answered.Callback(args.Length > 0 ? args[0] : "OK"));
                return;
            }
            var src = FindWx(source) as WxControl;
            if (src != null && src.HandleRule(this, rule, args)) return;
            if (rule == "__close") { Report(Applet.CloseModalView()); return; }
            if (rule.StartsWith("__")) return;
            object[] callArgs = args.Cast<object>().ToArray();
            if (callArgs.Length == 0 && src != null) callArgs = src.DefaultRuleArgs(rule);
            RunRule(rule, callArgs);
        }

        internal void RunRule(string rule, object[] args)
        {
            try { Report(RuleInvoker.Invoke(Applet, rule, args)); }
            catch (Exception ex) { errors.Add(ex.Message); Console.Error.WriteLine(ex); }
        }

        void Report(Result r) { if (r != null && !r.IsSuccess && !string.IsNullOrEmpty(r.Message)) errors.Add(r.Message); }

        void RedirectToTop()
        {
            SaveControls();
            redirecting = true;
            var top = (Applet != null ? Applet.Host : AppletHost.Current).Top;
            if (top == null)
            {
                Response.Clear();
                Response.Write("<html><body><div class=\"wx-closed\">The window is closed.</div></body></html>");
            }
            else
            {
                foreach (var err in errors) top.Pending.Add(new CmdShowError(err));
                Response.Redirect(top.Href, false);
            }
            Context.ApplicationInstance.CompleteRequest();
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            if (redirecting) return;
            if (View != null)
            {
                var cmds = View.Pending.ToList();
                View.Pending.Clear();
                foreach (var c in cmds.Concat(localCommands)) c.Apply(this);
                foreach (var c in AllWx().ToList()) if (!string.IsNullOrEmpty(c.Bind)) ValueBinder.ToControl(Applet, c);
                SaveControls();
                if (!string.IsNullOrEmpty(View.Title)) { try { if (Header != null) Title = View.Title; } catch { } }
            }
            var form = Form ?? Controls.OfType<HtmlForm>().FirstOrDefault();
            if (form != null) { form.Action = Request.RawUrl; form.Controls.AddAt(0, new LiteralControl(HeadHtml())); }
        }

        void SaveControls()
        {
            if (View == null) return;
            foreach (var c in AllWx()) View.Store[c.DecoratedName] = c.SaveBag();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (redirecting) return;
            if (Form != null || Controls.OfType<HtmlForm>().Any()) { base.Render(writer); return; }
            writer.Write("<form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(Request.RawUrl) + "\">" + HeadHtml());
            base.Render(writer);
            writer.Write("</form>");
        }

        /// <summary>Hidden rule fields, the tiny post script, errors, message boxes and stray validation messages.</summary>
        string HeadHtml()
        {
            var sb = new StringBuilder();
            sb.Append("<input type=\"hidden\" name=\"__rule\" value=\"\"/><input type=\"hidden\" name=\"__ruleArg\" value=\"\"/><input type=\"hidden\" name=\"__source\" value=\"\"/>");
            sb.Append("<script>function wx(r,s,a,x){var f=document.getElementsByName('__rule')[0].form;f.elements['__rule'].value=r;f.elements['__source'].value=s||'';" +
                      "f.elements['__ruleArg'].value=(a==null?'':a);if(x){for(var k in x){var i=document.createElement('input');i.type='hidden';i.name=k;i.value=x[k];f.appendChild(i);}}f.submit();return false;}</script>");
            foreach (var err in errors) sb.Append("<div class=\"wx-error\">").Append(HttpUtility.HtmlEncode(err)).Append("</div>");
            if (View != null)
                foreach (var b in View.MessageBoxes) sb.Append(b.Html());
            foreach (var v in strayValidation) sb.Append("<div class=\"validation\">").Append(HttpUtility.HtmlEncode(v)).Append("</div>");
            return sb.ToString();
        }

        readonly List<string> strayValidation = new List<string>();

        /// <summary>Shows a validation message beside the control, at the top of the page when it is not shown.</summary>
        internal void SetValidation(WxControl c, string message) { if (c != null && c.Shown) c.ValidationMessage = message; else strayValidation.Add(message); }

        // ---- control tree helpers
        internal IEnumerable<WxControl> AllWx() { return Walk(this).OfType<WxControl>(); }

        internal static IEnumerable<Control> Walk(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (var d in Walk(c)) yield return d;
            }
        }

        /// <summary>Live control by decorated name, by ID, or by decorated name ending with "_" + id.</summary>
        internal Control FindWx(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            var all = AllWx().ToList();
            return (Control)all.FirstOrDefault(c => c.DecoratedName == id) ?? all.FirstOrDefault(c => c.ID == id)
                ?? all.FirstOrDefault(c => c.DecoratedName.EndsWith("_" + id, StringComparison.Ordinal))
                ?? Walk(this).FirstOrDefault(c => c.ID == id);
        }

        internal Control FindWxContaining(string part)
        {
            if (string.IsNullOrEmpty(part)) return null;
            return FindWx(part) ?? AllWx().FirstOrDefault(c => c.DecoratedName.IndexOf(part, StringComparison.Ordinal) >= 0);
        }

        /// <summary>Loads a user control into a container (tab page, UserControlContainer), ID = container ID + "_c".</summary>
        internal void LoadInto(WxControl container, string ascx)
        {
            container.Controls.Clear();
            var uc = LoadControl(ascx);
            uc.ID = container.ID + "_c";
            container.Controls.Add(uc);
        }

        void RestoreContainers()
        {
            var pending = View.Containers.ToList();
            bool progress = true;
            while (pending.Count > 0 && progress)
            {
                progress = false;
                foreach (var kv in pending.ToList())
                {
                    var target = AllWx().FirstOrDefault(c => c.DecoratedName == kv.Key);
                    if (target == null) continue;
                    try { LoadInto(target, kv.Value); } catch (Exception ex) { errors.Add(kv.Value + ": " + ex.Message); }
                    pending.Remove(kv);
                    progress = true;
                }
            }
        }
    }

    /// <summary>Conversions and Bind="CompId.Property[.Property]" between components and controls.</summary>
    internal static class ValueBinder
    {
        internal static object ConvertTo(object value, Type t)
        {
            var under = Nullable.GetUnderlyingType(t);
            string s = value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            if (under != null) { if (s == "") return null; t = under; }
            if (t == typeof(string)) return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (t == typeof(object)) return value;
            if (t.IsInstanceOfType(value)) return value;
            if (t.IsEnum)
            {
                if (s == "") return Activator.CreateInstance(t);
                long n;
                if (long.TryParse(s, out n)) return Enum.ToObject(t, n);
                return Enum.Parse(t, s, true);
            }
            if (t == typeof(bool))
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("on", StringComparison.OrdinalIgnoreCase) || s.Equals("yes", StringComparison.OrdinalIgnoreCase);
            if (t == typeof(DateTime))
            {
                if (s == "") return DateTime.MinValue;
                DateTime d;
                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d) || DateTime.TryParse(s, out d)) return d;
                throw new FormatException("Not a date: " + s);
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                if (s == "") return Activator.CreateInstance(t);
                if (value is Enum) return Convert.ChangeType(Convert.ToInt64(value), t);
                return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        internal static string Format(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime)
            {
                var d = (DateTime)v;
                if (d == DateTime.MinValue) return "";
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (v is IFormattable && !(v is Enum)) return ((IFormattable)v).ToString(null, CultureInfo.InvariantCulture);
            return v.ToString();
        }

        internal static System.Reflection.PropertyInfo Prop(object target, string name)
        {
            var flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase;
            var p = target.GetType().GetProperty(name, flags);
            if (p != null) return p;
            foreach (var i in target.GetType().GetInterfaces()) { p = i.GetProperty(name, flags); if (p != null) return p; }
            return null;
        }

        /// <summary>Resolves "CompId.A.B" to (owner object, property B); null when a link is missing.</summary>
        static object Resolve(AppletBase applet, string bind, out System.Reflection.PropertyInfo prop)
        {
            prop = null;
            var parts = bind.Split('.');
            if (parts.Length < 2 || applet == null) return null;
            object target = applet.CompList.GetByID(parts[0]);
            for (int i = 1; i < parts.Length - 1 && target != null; i++)
            {
                var p = Prop(target, parts[i]);
                target = p == null ? null : p.GetValue(target, null);
            }
            if (target == null) return null;
            prop = Prop(target, parts[parts.Length - 1]);
            return prop == null ? null : target;
        }

        internal static void ToComponent(AppletBase applet, WxControl c)
        {
            if (!ToComponent(applet, c.Bind, c.Value)) c.ValidationMessage = "Invalid value.";
        }

        /// <summary>Writes a control's value into the bound property; false (property left as it is) when it does not convert.</summary>
        internal static bool ToComponent(AppletBase applet, string bind, object value)
        {
            System.Reflection.PropertyInfo p;
            var target = Resolve(applet, bind, out p);
            if (target == null || !p.CanWrite) return true;
            try { p.SetValue(target, ConvertTo(value, p.PropertyType), null); return true; } catch (Exception) { return false; }
        }

        internal static void ToControl(AppletBase applet, WxControl c)
        {
            if (c is Grid && c.Bind.IndexOf('.') < 0) { c.SetBoundValue(applet.CompList.GetByID(c.Bind)); return; }
            System.Reflection.PropertyInfo p;
            var target = Resolve(applet, c.Bind, out p);
            if (target == null || !p.CanRead) return;
            try { c.SetBoundValue(p.GetValue(target, null)); } catch (Exception) { }
        }
    }

    /// <summary>Base of the commands queued with Page.AddCommand.</summary>
    public abstract class Command
    {
        internal abstract void Apply(Page page);
        internal static T Find<T>(Page page, string id) where T : class
        {
            return (page.FindWx(id) ?? page.FindWxContaining(id)) as T;
        }
    }

    /// <summary>Message box shown on the window on top; its buttons post the answer ("Yes", "No", "OK", "Cancel") to the delegate.</summary>
    public class CmdShowMessageBox : Command
    {
        public enum MessageBoxType { OK, YesNo, YesNoCancel, OKCancel, Plain }
        public enum MessageBoxButton { OK, Yes, No, Cancel, YesNo }
        static int counter;
        internal readonly string Id = "mb" + System.Threading.Interlocked.Increment(ref counter);
        internal readonly string Title, Message;
        internal readonly MessageBoxType Type;
        internal readonly EventDelegate Callback;
        internal readonly MessageBoxButton[] Buttons;

        public CmdShowMessageBox(string title, string message, MessageBoxType type, EventDelegate callback, params MessageBoxButton[] defaultButtons)
        {
            Title = title; Message = message; Type = type; Callback = callback; Buttons = defaultButtons ?? new MessageBoxButton[0];
        }

        internal override void Apply(Page page) { if (page.View != null) page.View.MessageBoxes.Add(this); }

        internal string Html()
        {
            string[] answers = Type == MessageBoxType.YesNo ? new[] { "Yes", "No" } : Type == MessageBoxType.YesNoCancel ? new[] { "Yes", "No", "Cancel" }
                : Type == MessageBoxType.OKCancel ? new[] { "OK", "Cancel" } : new[] { "OK" };
            string def = Buttons.Length > 0 && Buttons[0] != MessageBoxButton.YesNo ? Buttons[0].ToString() : null;
            var sb = new StringBuilder("<div class=\"msgbox\" id=\"" + Id + "\">");
            if (!string.IsNullOrEmpty(Title)) sb.Append("<div class=\"msgbox-title\">").Append(HttpUtility.HtmlEncode(Title)).Append("</div>");
            sb.Append("<div class=\"msgbox-text\">").Append(HttpUtility.HtmlEncode(Message ?? "")).Append("</div>");
            foreach (var a in answers)
                sb.Append("<button type=\"button\" data-rule=\"__answer\" data-source=\"" + Id + "\" data-arg=\"" + a + "\"" + (a == def ? " autofocus" : "")
                          + " onclick=\"wx('__answer','" + Id + "','" + a + "')\">" + a + "</button>");
            return sb.Append("</div>").ToString();
        }
    }

    /// <summary>Error text of a failed rule, carried to the window shown next.</summary>
    internal class CmdShowError : Command
    {
        readonly string text;
        internal CmdShowError(string text) { this.text = text; }
        internal override void Apply(Page page) { page.errors.Add(text); }
    }

    /// <summary>Validation message shown beside a control (id raw or decorated); at the top of the page when the control is not shown.</summary>
    public class CmdSetValidationMsg : Command
    {
        readonly string id, message;
        public CmdSetValidationMsg(string controlId, string message) { id = controlId; this.message = message; }
        internal override void Apply(Page page)
        {
            page.SetValidation(Find<WxControl>(page, id), message);
        }
    }

    /// <summary>Disables or enables a button (inside a navigation bar, or anywhere).</summary>
    public class CmdSetInternalButtonDisabled : Command
    {
        readonly string bar, button; readonly bool disabled;
        public CmdSetInternalButtonDisabled(string navBarId, string buttonId, bool disabled) { bar = navBarId; button = buttonId; this.disabled = disabled; }
        public CmdSetInternalButtonDisabled(string buttonId, bool disabled) : this(null, buttonId, disabled) { }
        internal override void Apply(Page page)
        {
            Control scope = bar == null ? (Control)page : Find<Control>(page, bar);
            if (scope == null) return;
            foreach (var b in Page.Walk(scope).OfType<Button>().Where(b => b.ID == button || b.DecoratedName == button)) b.Enabled = !disabled;
        }
    }

    /// <summary>Removes the children of a tree node.</summary>
    public class CmdResetNode : Command
    {
        readonly string tree, node;
        public CmdResetNode(string treeId, string nodeId) { tree = treeId; node = nodeId; }
        internal override void Apply(Page page)
        {
            var t = Find<Tree>(page, tree);
            var n = t == null ? null : t.Root.Find(node);
            if (n != null) n.Children.Clear();
        }
    }

    /// <summary>Adds (or replaces) a node under a parent node of a tree.</summary>
    public class CmdAddTreeNode : Command
    {
        readonly string tree, parent; readonly TreeNodeWeb node;
        public CmdAddTreeNode(string treeId, string parentNodeId, TreeNodeWeb node) { tree = treeId; parent = parentNodeId; this.node = node; }
        internal override void Apply(Page page)
        {
            var t = Find<Tree>(page, tree);
            var p = t == null ? null : t.Root.Find(parent);
            if (p == null || node == null) return;
            p.Children.RemoveAll(n => n.NodeId == node.NodeId);
            p.Children.Add(node);
        }
    }

    public class CmdClearDropDownBox : Command
    {
        readonly string id;
        public CmdClearDropDownBox(string dropDownId) { id = dropDownId; }
        internal override void Apply(Page page) { var d = Find<DropDownBox>(page, id); if (d != null) { d.Items.Clear(); d.SelectedValue = ""; } }
    }

    public class CmdAddDropDownSelection : Command
    {
        readonly string id, text, value;
        public CmdAddDropDownSelection(string dropDownId, string text, string value) { id = dropDownId; this.text = text; this.value = value; }
        internal override void Apply(Page page) { var d = Find<DropDownBox>(page, id); if (d != null) d.Items.Add(new DropDownItem(text, value, "")); }
    }

    public class CmdSetDropDownBoxSelectedValue : Command
    {
        readonly string id, value;
        public CmdSetDropDownBoxSelectedValue(string dropDownId, string value) { id = dropDownId; this.value = value; }
        internal override void Apply(Page page) { var d = Find<DropDownBox>(page, id); if (d != null) d.SelectedValue = value; }
    }
}
