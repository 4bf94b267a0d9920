// Stand-in for the Welririx framework (not the maker's code): component creation by moniker, string resources, monikers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Hosting;
using System.Xml;
using Welririx.Core;

namespace Welririx.UI.Web
{
    /// <summary>Creates components by moniker (the class's full name, searched in every loaded assembly).</summary>
    public static class ServerApplication
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        private static readonly StringResources s_strings = new StringResources();

        public static StringResources Strings { get { return s_strings; } }

        public static object NewComponent(string moniker) { return NewComponent(moniker, null, null); }
        public static object NewComponent(string moniker, IUser user) { return NewComponent(moniker, null, user); }

        /// <summary>A new instance of the class named by the moniker, or null when no such class is loaded.</summary>
        public static object NewComponent(string moniker, object parent, IUser user)
        {
            Type t = FindType(moniker);
            if (t == null) return null;
            return Prepare(Activator.CreateInstance(t), parent, user);
        }

        /// <summary>A new instance of the one loaded class that implements T (or T itself when it is a class).</summary>
        public static T NewComponent<T>()
        {
            Type t = FindImplementation(typeof(T));
            return t == null ? default(T) : (T)Prepare(Activator.CreateInstance(t), null, null);
        }

        /// <summary>The type named by a moniker, or null.</summary>
        public static Type FindType(string moniker)
        {
            if (string.IsNullOrEmpty(moniker)) return null;
            lock (s_types)
            {
                Type cached;
                if (s_types.TryGetValue(moniker, out cached)) return cached;
            }
            Type found = null;
            foreach (Assembly a in Assemblies())
            {
                try { found = a.GetType(moniker, false); } catch { found = null; }
                if (found != null && !found.IsAbstract && found.GetConstructor(Type.EmptyTypes) != null) break;
                found = null;
            }
            if (found != null) lock (s_types) s_types[moniker] = found;
            return found;
        }

        private static Type FindImplementation(Type iface)
        {
            string key = "<impl>" + iface.AssemblyQualifiedName;
            lock (s_types)
            {
                Type cached;
                if (s_types.TryGetValue(key, out cached)) return cached;
            }
            List<Type> candidates = new List<Type>();
            string ifaceAsm = iface.Assembly.GetName().Name;
            foreach (Assembly a in Assemblies())
            {
                if (a != iface.Assembly && !a.GetReferencedAssemblies().Any(n => n.Name == ifaceAsm)) continue;
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(x => x != null).ToArray(); }
                catch { continue; }
                foreach (Type t in types)
                    if (t.IsClass && !t.IsAbstract && iface.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null && !candidates.Contains(t))
                        candidates.Add(t);
            }
            Type found = null;
            if (candidates.Count == 1) found = candidates[0];
            else if (candidates.Count > 1)
            {
                // Several: prefer the class named like the interface without its "I" (IBillType → BillType).
                string want = iface.IsInterface && iface.Name.StartsWith("I") ? iface.Name.Substring(1) : iface.Name;
                found = candidates.FirstOrDefault(t => t.Name == want) ?? candidates.FirstOrDefault(t => !candidates.Any(o => o != t && t.IsAssignableFrom(o)));
            }
            if (found != null) lock (s_types) s_types[key] = found;
            return found;
        }

        private static object Prepare(object o, object parent, IUser user)
        {
            IComponent c = o as IComponent;
            if (c != null) { c.User = user ?? new CurrentUserInfo(); if (parent != null) c.Parent = parent; }
            IComponentCollection cc = o as IComponentCollection;
            if (cc != null) cc.User = user ?? new CurrentUserInfo();
            return o;
        }

        private static IEnumerable<Assembly> Assemblies()
        {
            List<Assembly> list = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            if (HostingEnvironment.IsHosted)
            {
                try
                {
                    foreach (Assembly a in System.Web.Compilation.BuildManager.GetReferencedAssemblies())
                        if (!list.Contains(a)) list.Add(a);
                }
                catch { }
            }
            return list;
        }
    }
}

namespace Welririx.Core.ServerApplication
{
    /// <summary>Static access to the string resources (Welririx.Core.ServerApplication.Strings.LoadLocalString).</summary>
    public static class Strings
    {
        public static string LoadLocalString(string key) { return Welririx.UI.Web.ServerApplication.Strings.LoadLocalString(key); }
        public static string LoadLocalString(string key, object context, params string[] args) { return Welririx.UI.Web.ServerApplication.Strings.LoadLocalString(key, context, args); }
        public static Result LoadLocalString(ref string text, object context, string key) { return Welririx.UI.Web.ServerApplication.Strings.LoadLocalString(ref text, context, key); }
    }
}

namespace Welririx.Core
{
    /// <summary>
    /// Strings by id from a resx file (&lt;data name="X"&gt;&lt;value&gt;text&lt;/value&gt;&lt;/data&gt;), by default
    /// &lt;web root&gt;/Resources/Strings.resx. Unknown ids give the id itself.
    /// </summary>
    [Serializable]
    public class StringResources
    {
        private static readonly object s_lock = new object();
        private static string s_loadedPath;
        private static DateTime s_loadedStamp;
        private static Dictionary<string, string> s_table = new Dictionary<string, string>(StringComparer.Ordinal);
        private static string s_resxPath;

        /// <summary>The resx file; default &lt;web root&gt;/Resources/Strings.resx.</summary>
        public static string ResxPath
        {
            get { return s_resxPath ?? Welririx.Core.Data.Database.ResolveWebPath(null, "Resources/Strings.resx"); }
            set { s_resxPath = value; }
        }

        public string LoadLocalString(string key)
        {
            string v;
            return TryGet(key, out v) ? v : key;
        }

        /// <summary>The string with {0}, {1}, … filled from args (a lone string context counts as the one arg).</summary>
        public string LoadLocalString(string key, object context, params string[] args)
        {
            string v;
            if (!TryGet(key, out v)) return key;
            if ((args == null || args.Length == 0) && context is string) args = new[] { (string)context };
            if (args == null || args.Length == 0) return v;
            try { return string.Format(v, args.Cast<object>().ToArray()); }
            catch (FormatException) { return v; }
        }

        /// <summary>Sets text to the string; an unknown id leaves text unchanged and fails.</summary>
        public Result LoadLocalString(ref string text, object context, string key)
        {
            string v;
            if (!TryGet(key, out v))
                return new Result(context ?? this, 6030, ResultSeverity.Error, "String resource '" + key + "' not found.");
            text = v;
            return Result.Success;
        }

        private static bool TryGet(string key, out string value)
        {
            value = null;
            if (key == null) return false;
            Dictionary<string, string> table = Table();
            return table.TryGetValue(key, out value);
        }

        private static Dictionary<string, string> Table()
        {
            string path = ResxPath;
            DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            lock (s_lock)
            {
                if (path == s_loadedPath && stamp == s_loadedStamp) return s_table;
                Dictionary<string, string> table = new Dictionary<string, string>(StringComparer.Ordinal);
                if (stamp != DateTime.MinValue)
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path);
                    foreach (XmlElement data in doc.SelectNodes("/*/data"))
                    {
                        string name = data.GetAttribute("name");
                        XmlNode value = data.SelectSingleNode("value");
                        if (name.Length > 0 && !data.HasAttribute("type")) table[name] = value == null ? "" : value.InnerText;
                    }
                }
                s_table = table; s_loadedPath = path; s_loadedStamp = stamp;
                return table;
            }
        }
    }

    /// <summary>Splits monikers: "Welririx.Billing.BillType" → family "Billing", component "BillType".</summary>
    public static class Moniker
    {
        public static string GetFamilyName(string fullMoniker)
        {
            string[] parts = Split(fullMoniker);
            return parts.Length >= 2 ? parts[parts.Length - 2] : "";
        }

        public static string GetCompName(string fullMoniker)
        {
            string[] parts = Split(fullMoniker);
            return parts.Length >= 1 ? parts[parts.Length - 1] : "";
        }

        private static string[] Split(string m) { return (m ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries); }
    }
}
