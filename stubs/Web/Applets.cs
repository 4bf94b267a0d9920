// Stand-in for the Welririx framework (not the maker's code): applet base classes, applet host (session, views/windows, launch).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web.Events
{
    /// <summary>Close / answer callback: child applets pass their CloseModalView args, message boxes the answer.</summary>
    public delegate Result EventDelegate(params object[] args);
}

namespace Welririx.UI.Web
{
    /// <summary>One window of an applet: the page URL plus the server-kept state of its controls.</summary>
    public sealed class AppletView
    {
        public AppletBase Applet { get; internal set; }
        public string Url { get; internal set; }
        public string Title { get; internal set; }
        public string Ascx { get; internal set; }   // content of the framework's search page
        internal bool Loaded;
        internal readonly Dictionary<string, Dictionary<string, object>> Store = new Dictionary<string, Dictionary<string, object>>();
        internal readonly List<KeyValuePair<string, string>> Containers = new List<KeyValuePair<string, string>>();
        internal readonly List<Command> Pending = new List<Command>();
        internal readonly List<CmdShowMessageBox> MessageBoxes = new List<CmdShowMessageBox>();
        /// <summary>Close handlers of child applets, run at this window's next request (when its controls are live).</summary>
        internal readonly List<Func<Result>> Deferred = new List<Func<Result>>();
        public string Href { get { return Url + (Url.Contains("?") ? "&" : "?") + "applet=" + Applet.Id; } }

        internal void SetContainer(string containerName, string ascx)
        {
            Containers.RemoveAll(k => k.Key == containerName);
            // fresh content: drop the kept state of whatever was inside the container before
            foreach (var key in Store.Keys.Where(k => k.StartsWith(containerName + "_c_", StringComparison.Ordinal)).ToList()) Store.Remove(key);
            Containers.RemoveAll(k => k.Key.StartsWith(containerName + "_c_", StringComparison.Ordinal));
            Containers.Add(new KeyValuePair<string, string>(containerName, ascx));
        }
    }

    /// <summary>The applets of one browser session and their window stack (top = the page the browser shows).</summary>
    public sealed class AppletHost
    {
        const string SessionKey = "Welririx.AppletHost";
        static readonly AppletHost detached = new AppletHost();
        int nextId;
        readonly Dictionary<int, AppletBase> applets = new Dictionary<int, AppletBase>();
        internal readonly List<AppletView> Stack = new List<AppletView>();

        public static AppletHost Current
        {
            get
            {
                var ctx = HttpContext.Current;
                if (ctx == null || ctx.Session == null) return detached;
                var host = ctx.Session[SessionKey] as AppletHost;
                if (host == null) ctx.Session[SessionKey] = host = new AppletHost();
                return host;
            }
        }

        public AppletView Top { get { return Stack.Count == 0 ? null : Stack[Stack.Count - 1]; } }
        public AppletBase Find(int id) { AppletBase a; return applets.TryGetValue(id, out a) ? a : null; }

        internal void Register(AppletBase applet) { applet.Id = ++nextId; applet.Host = this; applets[applet.Id] = applet; }
        internal void Unregister(AppletBase applet)
        {
            applets.Remove(applet.Id);
            Stack.RemoveAll(v => v.Applet == applet);
        }

        /// <summary>Creates an applet by moniker (full class name) through ServerApplication, or by searching the loaded assemblies.</summary>
        internal static AppletBase CreateApplet(string moniker)
        {
            AppletBase a = null;
            try { a = ServerApplication.NewComponent(moniker) as AppletBase; } catch { }
            if (a != null) return a;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = null;
                try { t = asm.GetType(moniker, false); } catch { }
                if (t != null && typeof(AppletBase).IsAssignableFrom(t) && !t.IsAbstract) return (AppletBase)Activator.CreateInstance(t);
            }
            return null;
        }

        /// <summary>Start of a main window (used by Default.aspx): new applet, SetDefaultValues, InitView(), redirect to its page.</summary>
        public static void Launch(System.Web.UI.Page page, string moniker)
        {
            var host = Current;
            foreach (var a in host.applets.Values.ToList()) host.Unregister(a);
            var applet = CreateApplet(moniker);
            string problem = null;
            if (applet == null) problem = "Unknown applet: " + moniker;
            else
            {
                Result r = applet.CallSetDefaultValues();
                if (r.IsSuccess) r += applet.InvokeInitView(new object[0]);
                if (!r.IsSuccess) problem = r.Message;
                else if (host.Top == null) problem = "The applet opened no window (no access?).";
            }
            if (problem != null)
            {
                page.Response.Clear();
                page.Response.Write("<html><body><div class=\"wx-error\">" + HttpUtility.HtmlEncode(problem) + "</div></body></html>");
                page.Response.End();
                return;
            }
            page.Response.Redirect(host.Top.Href, true);
        }
    }

    /// <summary>Component list of an applet: components under string ids.</summary>
    public sealed class ComponentList : System.Collections.IEnumerable
    {
        readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();
        public int Count { get { return items.Count; } }
        public Result Add(object component, string id)
        {
            items.RemoveAll(k => k.Key == id);
            items.Add(new KeyValuePair<string, object>(id, component));
            return Result.Success;
        }
        public object GetByID(string id)
        {
            foreach (var k in items) if (string.Equals(k.Key, id, StringComparison.OrdinalIgnoreCase)) return k.Value;
            return null;
        }
        public System.Collections.IEnumerator GetEnumerator() { return items.Select(k => k.Value).GetEnumerator(); }
    }

    /// <summary>Context of the running rule.</summary>
    public sealed class ViewContext
    {
        /// <summary>Decorated name of the control that raised the rule.</summary>
        public string SourceID { get; internal set; }
    }

    /// <summary>Base of every applet: state, components, views, control access, child applets, message boxes.</summary>
    public abstract class AppletBase
    {
        internal int Id;
        internal AppletHost Host;
        internal AppletBase ParentApplet;
        internal EventDelegate CloseDelegate;
        internal readonly List<AppletView> Views = new List<AppletView>();
        readonly Dictionary<string, object> state = new Dictionary<string, object>();
        readonly ComponentList compList = new ComponentList();
        readonly ViewContext vcontext = new ViewContext();
        IUser user;
        Controls.Page detachedPage;

        protected AppletBase() { AppletHost.Current.Register(this); }

        // ---- life cycle (virtual members the applets override)
        protected virtual string PageUrl { get { return null; } }
        protected virtual Result SetDefaultValues() { return Result.Success; }
        protected virtual void CleanUpStateSettings() { state.Clear(); }
        protected virtual Result InitialLoad() { return Result.Success; }
        protected virtual Result InitialLoad(string id) { return InitialLoad(); }
        internal Result CallSetDefaultValues() { return SetDefaultValues(); }
        internal Result CallInitialLoad() { return InitialLoad(); }

        // ---- state per applet instance
        public void SaveStateValue(string key, object value) { state[key] = value; }
        public object GetStateValue(string key) { object v; return state.TryGetValue(key, out v) ? v : null; }
        public T GetStateValue<T>(string key) { object v = GetStateValue(key); return v is T ? (T)v : default(T); }
        public void ClearStateValue(string key) { state.Remove(key); }

        // ---- components, user, strings
        public ComponentList CompList { get { return compList; } }
        public IUser CurrentUser { get { return user ?? (user = new CurrentUserInfo()); } }
        public object NewComponent(string moniker) { return ServerApplication.NewComponent(moniker, CurrentUser); }
        public object NewComponent(string moniker, IUser user) { return ServerApplication.NewComponent(moniker, user); }
        public T NewComponent<T>() { return ServerApplication.NewComponent<T>(); }
        public StringResources Strings { get { return ServerApplication.Strings; } }
        public string LoadLocalString(string key, params string[] args) { return ServerApplication.Strings.LoadLocalString(key, this, args ?? new string[0]); }
        public Result LoadLocalString(ref string text, string key) { return ServerApplication.Strings.LoadLocalString(ref text, this, key); }

        /// <summary>Virtual root of the site ("" at the root), so PagePath + "/X.aspx" is a URL.</summary>
        public string PagePath
        {
            get
            {
                string root = HttpRuntime.AppDomainAppVirtualPath;
                return string.IsNullOrEmpty(root) ? "" : root.TrimEnd('/');
            }
        }

        public ViewContext VContext { get { return vcontext; } }

        /// <summary>The live Welririx page of this request (commands go to the window on top).</summary>
        public Controls.Page Page
        {
            get
            {
                var p = HttpContext.Current != null ? HttpContext.Current.Handler as Controls.Page : null;
                return p ?? (detachedPage ?? (detachedPage = new Controls.Page()));
            }
        }

        internal AppletView TopView { get { return Views.Count == 0 ? null : Views[Views.Count - 1]; } }

        /// <summary>The live page when it shows one of this applet's views.</summary>
        internal Controls.Page LivePage
        {
            get
            {
                var p = HttpContext.Current != null ? HttpContext.Current.Handler as Controls.Page : null;
                return p != null && p.View != null && p.View.Applet == this ? p : null;
            }
        }

        // ---- controls
        public System.Web.UI.Control FindControl(string id)
        {
            var p = LivePage;
            return p == null ? null : p.FindWx(id);
        }

        public object GetControlValue(string id) { return ControlValue(id, false); }
        public object GetControlValueContaining(string idPart) { return ControlValue(idPart, true); }
        public T GetControlValueContaining<T>(string idPart) { object v = ControlValue(idPart, true); return v is T ? (T)v : default(T); }

        object ControlValue(string id, bool containing)
        {
            if (string.IsNullOrEmpty(id)) return null;
            var p = LivePage;
            var c = p == null ? null : (containing ? p.FindWxContaining(id) : p.FindWx(id)) as WxControl;
            if (c != null) return c.Value;
            var bag = FindBag(id, containing);
            return bag == null ? null : WxControl.BagValue(bag);
        }

        internal Dictionary<string, object> FindBag(string id, bool containing)
        {
            for (int i = Views.Count - 1; i >= 0; i--)
            {
                var store = Views[i].Store;
                Dictionary<string, object> b;
                if (store.TryGetValue(id, out b)) return b;
                foreach (var kv in store)
                    if ((kv.Value.ContainsKey("__id") && Equals(kv.Value["__id"], id)) || kv.Key.EndsWith("_" + id, StringComparison.Ordinal)
                        || (containing && kv.Key.IndexOf(id, StringComparison.Ordinal) >= 0)) return kv.Value;
            }
            return null;
        }

        WxControl LiveWx(string id)
        {
            var p = LivePage;
            return p == null ? null : (p.FindWx(id) ?? p.FindWxContaining(id)) as WxControl;
        }

        public Result SetControlValue(string id, object value) { return SetValue(id, value, false); }
        public Result SetControlValueContaining(string idPart, object value) { return SetValue(idPart, value, true); }

        Result SetValue(string id, object value, bool containing)
        {
            var p = LivePage;
            var c = p == null ? null : (containing ? p.FindWxContaining(id) : p.FindWx(id)) as WxControl;
            // A value set on a bound control also goes into its component (as if posted back), so the
            // component -> control binding at render does not undo it.
            if (c != null) { c.Value = value; if (!string.IsNullOrEmpty(c.Bind)) ValueBinder.ToComponent(this, c.Bind, c.Value); return Result.Success; }
            var bag = FindBag(id, containing);
            if (bag == null) return new Result(this, 1, "Control not found: " + id);
            WxControl.SetBagValue(bag, value);
            object bind;
            if (bag.TryGetValue("Bind", out bind) && !string.IsNullOrEmpty(bind as string)) ValueBinder.ToComponent(this, (string)bind, WxControl.BagValue(bag));
            return Result.Success;
        }

        public Result SetControlAttribute(string id, string property, string attribute, object value)
        {
            var c = LiveWx(id);
            if (c != null) { c.SetAttribute(property, attribute, value); return Result.Success; }
            var bag = FindBag(id, false);
            if (bag == null) return new Result(this, 1, "Control not found: " + id);
            WxControl.SetBagAttribute(bag, property, attribute, value);
            return Result.Success;
        }

        public Result EnableControl(string id, bool enabled) { return SetControlAttribute(id, "Enabled", "enabled", enabled); }

        /// <summary>Full client name (prefix of the loaded user controls + id); null when the control is unknown.</summary>
        public string GetDecoratedName(string id)
        {
            var c = LiveWx(id);
            if (c != null) return c.DecoratedName;
            for (int i = Views.Count - 1; i >= 0; i--)
                foreach (var key in Views[i].Store.Keys)
                    if (key == id || key.EndsWith("_" + id, StringComparison.Ordinal)) return key;
            return null;
        }

        /// <summary>Checks the live edit boxes (Required, DataType); failures get a validation message beside the control, at the top of the page when it is not shown.</summary>
        public bool ValidatePageControls()
        {
            var p = LivePage;
            if (p == null) return true;
            bool ok = true;
            foreach (var c in p.AllWx().OfType<EditBox>())
            {
                string msg = c.Validate();
                if (msg != null) { ok = false; p.SetValidation(c, msg); }
            }
            return ok;
        }

        // ---- views / windows
        AppletView Push(string url, string title)
        {
            var v = new AppletView { Applet = this, Url = NormalizeUrl(url), Title = title };
            Views.Add(v);
            Host.Stack.Add(v);
            return v;
        }

        internal string NormalizeUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return PagePath + "/";
            if (url.StartsWith("~")) return PagePath + url.Substring(1);
            if (!url.StartsWith("/")) return PagePath + "/" + url;
            return url;
        }

        public Result SetViewPage(string url)
        {
            if (Views.Count == 0) { Push(url, null); return Result.Success; }
            var old = Views[0];
            if (string.Equals(old.Url, NormalizeUrl(url), StringComparison.OrdinalIgnoreCase)) return Result.Success;
            var v = new AppletView { Applet = this, Url = NormalizeUrl(url), Title = old.Title };
            Views[0] = v;
            int i = Host.Stack.IndexOf(old);
            if (i >= 0) Host.Stack[i] = v; else Host.Stack.Add(v);
            return Result.Success;
        }

        public Result OpenModalWindow(string url, int width, int height, string title)
        {
            Push(url, title);
            return Result.Success;
        }

        internal AppletView OpenFrameworkWindow(string url, string ascx, string title)
        {
            var v = Push(url, title);
            v.Ascx = ascx;
            return v;
        }

        public Result SetViewTabTitle(string title)
        {
            var v = TopView;
            if (v != null) v.Title = title;
            return Result.Success;
        }

        /// <summary>Closes this applet's top window. The last window closes the applet and calls the opener's delegate with args;
        /// a window of the same applet returns to the page below, where a string arg naming a public rule of the applet runs it.</summary>
        public Result CloseModalView(params object[] args)
        {
            args = args ?? new object[0];
            var v = TopView;
            if (v == null) return Result.Success;
            Views.Remove(v);
            Host.Stack.Remove(v);
            if (Views.Count == 0) return CloseApplet(args);
            if (args.Length == 1 && args[0] is string && RuleInvoker.Find(this, (string)args[0], 0) != null)
                return RuleInvoker.Invoke(this, (string)args[0], new object[0]);
            return Result.Success;
        }

        public Result CloseWindow() { return CloseModalView(); }

        Result CloseApplet(object[] args)
        {
            CleanUpStateSettings();
            foreach (var v in Views) Host.Stack.Remove(v);
            Views.Clear();
            Host.Unregister(this);
            if (CloseDelegate == null) return Result.Success;
            // The opener's handler runs where the opener's controls are live: now when its page is
            // this request's, else at the next request of its window (the page shown next).
            var opener = ParentApplet != null ? ParentApplet.TopView : null;
            if (opener == null || ParentApplet.LivePage != null) return CloseDelegate(args);
            var close = CloseDelegate;
            opener.Deferred.Add(() => close(args));
            return Result.Success;
        }

        Result FillContainer<T>(string containerId, string innerId, string ascx) where T : WxControl
        {
            var v = TopView;
            if (v == null) return new Result(this, 1, "No window to fill.");
            ascx = NormalizeUrl(ascx);
            var p = LivePage;
            WxControl target = null;
            if (p != null)
            {
                var outer = (p.FindWx(containerId) ?? p.FindWxContaining(containerId)) as WxControl;
                target = innerId == null ? outer as T
                    : (outer != null ? outer.Descendants().OfType<T>().FirstOrDefault(t => t.ID == innerId) : p.FindWx(innerId) as T);
            }
            if (target != null)
            {
                var tv = p.View;
                tv.SetContainer(target.DecoratedName, ascx);
                p.LoadInto(target, ascx);
                return Result.Success;
            }
            string key = GetDecoratedName(innerId ?? containerId);
            if (key == null) return new Result(this, 1, "Container not found: " + (innerId ?? containerId));
            foreach (var view in Views) if (view.Store.ContainsKey(key)) view.SetContainer(key, ascx);
            return Result.Success;
        }

        /// <summary>Loads a user control into a tab page of a tab pane.</summary>
        public Result FillTab(string tabPaneId, string tabPageId, string ascxPath) { return FillContainer<TabPage>(tabPaneId, tabPageId, ascxPath); }

        /// <summary>Loads a user control into a UserControlContainer (id raw or decorated).</summary>
        public Result SwapView(string containerId, string ascxPath) { return FillContainer<UserControlContainer>(containerId, null, ascxPath); }

        // ---- child applets
        public Result CallChildApplet(string appletMoniker, EventDelegate onClose, params object[] initViewArgs)
        {
            object[] args = initViewArgs ?? new object[0];
            if (args.Length == 1 && args[0] is object[]) args = (object[])args[0];
            var child = AppletHost.CreateApplet(appletMoniker);
            if (child == null) return new Result(this, 1, "Unknown applet: " + appletMoniker);
            if (child.Host != Host) { child.Host.Unregister(child); Host.Register(child); }
            child.ParentApplet = this;
            child.CloseDelegate = onClose;
            Result r = child.SetDefaultValues();
            if (r.IsSuccess) r += child.InvokeInitView(args);
            if (child.Views.Count == 0) Host.Unregister(child);
            return r;
        }

        /// <summary>Runs the public InitView overload whose parameters fit the run-time arguments best.</summary>
        internal Result InvokeInitView(object[] args)
        {
            MethodInfo best = null; int bestScore = -1; int bestDepth = -1;
            foreach (var m in GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "InitView"))
            {
                var ps = m.GetParameters();
                if (ps.Length != args.Length) continue;
                int score = 0; bool fits = true;
                for (int i = 0; i < ps.Length && fits; i++)
                {
                    int s = RuleInvoker.Fit(ps[i].ParameterType, args[i]);
                    if (s < 0) fits = false; else score += s;
                }
                if (!fits) continue;
                int depth = Depth(m.DeclaringType);
                if (score > bestScore || (score == bestScore && depth > bestDepth)) { best = m; bestScore = score; bestDepth = depth; }
            }
            if (best == null) return new Result(this, 1, GetType().FullName + " has no InitView for " + args.Length + " argument(s).");
            var ps2 = best.GetParameters();
            var conv = new object[args.Length];
            for (int i = 0; i < args.Length; i++) conv[i] = RuleInvoker.ConvertArg(args[i], ps2[i].ParameterType);
            try { return best.Invoke(this, conv) as Result ?? Result.Success; }
            catch (TargetInvocationException e) { throw new InvalidOperationException("InitView failed: " + e.InnerException.Message, e.InnerException); }
        }

        static int Depth(Type t) { int d = 0; while (t != null) { d++; t = t.BaseType; } return d; }

        // ---- message boxes
        public Result OpenMessageBox(string message) { return OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.OK); }
        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type) { return OpenMessageBox(message, type, null); }
        public Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate onAnswer, params CmdShowMessageBox.MessageBoxButton[] buttons)
        {
            return Page.AddCommand(new CmdShowMessageBox(null, message, type, onAnswer, buttons));
        }
    }

    /// <summary>Applet with its own window.</summary>
    public abstract class VisualApplet : AppletBase
    {
        public virtual Result InitView()
        {
            return PageUrl != null ? SetViewPage(PageUrl) : Result.Success;
        }

        /// <summary>Shows a title + text box with an OK button on the window on top.</summary>
        public static Result OpenMessageBox(string title, string message, Controls.Page page)
        {
            if (page == null) return new Result(null, 1, "No page for the message box.");
            return page.AddCommand(new CmdShowMessageBox(title, message, CmdShowMessageBox.MessageBoxType.OK, null));
        }
    }

    /// <summary>Applet opened by another applet (CallChildApplet); returns through CloseModalView.</summary>
    public abstract class ChildVisualApplet : VisualApplet
    {
        public virtual Result InitView(object arg)
        {
            return PageUrl != null ? OpenModalWindow(PageUrl, 0, 0, null) : Result.Success;
        }
    }

    /// <summary>Calls public applet methods by name ("rules") with loosely typed arguments.</summary>
    internal static class RuleInvoker
    {
        static bool IsFrameworkType(Type t)
        {
            return t == typeof(AppletBase) || t == typeof(VisualApplet) || t == typeof(ChildVisualApplet) || t == typeof(object);
        }

        internal static MethodInfo Find(AppletBase applet, string name, int argCount)
        {
            var ms = applet.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == name && !IsFrameworkType(m.DeclaringType) && !m.IsSpecialName && !m.IsGenericMethodDefinition).ToList();
            return ms.FirstOrDefault(m => m.GetParameters().Length == argCount && !IsParams(m))
                ?? ms.FirstOrDefault(IsParams)
                ?? ms.OrderBy(m => Math.Abs(m.GetParameters().Length - argCount)).FirstOrDefault();
        }

        static bool IsParams(MethodInfo m)
        {
            var ps = m.GetParameters();
            return ps.Length == 1 && ps[0].ParameterType == typeof(object[]);
        }

        internal static Result Invoke(AppletBase applet, string name, object[] args)
        {
            var m = Find(applet, name, args.Length);
            if (m == null) return new Result(applet, 1, "No rule " + name + " on " + applet.GetType().Name);
            var ps = m.GetParameters();
            object[] call;
            if (IsParams(m)) call = new object[] { args };
            else
            {
                call = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                    call[i] = i < args.Length ? ConvertArg(args[i], ps[i].ParameterType) : (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null);
            }
            try { return m.Invoke(applet, call) as Result ?? Result.Success; }
            catch (TargetInvocationException e) { throw new InvalidOperationException(name + ": " + e.InnerException.Message, e.InnerException); }
        }

        /// <summary>How well an argument fits a parameter type: -1 no, 0 convertible, 1 object, 2 assignable, 3 exact.</summary>
        internal static int Fit(Type p, object a)
        {
            if (a == null) return p.IsValueType && Nullable.GetUnderlyingType(p) == null ? -1 : 1;
            var t = a.GetType();
            if (t == p) return 3;
            if (p == typeof(object)) return 1;
            if (p.IsAssignableFrom(t)) return 2;
            if ((p.IsEnum || p.IsPrimitive || p == typeof(decimal)) && (t.IsEnum || t.IsPrimitive || t == typeof(decimal))) return 0;
            if (p == typeof(string) && (t.IsPrimitive || t.IsEnum)) return 0;
            return -1;
        }

        internal static object ConvertArg(object a, Type p)
        {
            if (a == null || p.IsInstanceOfType(a)) return a;
            return ValueBinder.ConvertTo(a, p);
        }
    }
}
