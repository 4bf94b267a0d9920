using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Drives the site started by tests/run (./start on 127.0.0.1:$TEST_PORT) the way a browser does:
	/// GETs a page, keeps the form's fields, fills inputs, posts a rule and reads the HTML that comes back.
	/// </summary>
	public class WebSession
	{
		static readonly string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("TEST_PORT") ?? "8097");
		readonly HttpClient m_client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
		public string Url { get; private set; }
		public string Html { get; private set; }
		/// <summary>The form fields of the last page, posted back with the next rule.</summary>
		public Dictionary<string, List<string>> Fields = new Dictionary<string, List<string>>();

		/// <summary>Opens Bill Type Setup through the start page.</summary>
		public static WebSession Start() { var s = new WebSession(); s.Get("/Default.aspx"); return s; }

		/// <summary>Points the billing components of this test process at the site's database (BILLING_DB of tests/run).</summary>
		public static void UseSiteDatabase()
		{
			Welririx.Core.Data.Database.ScriptFolder = ScriptFolder();
			Welririx.Core.Data.Database.Path = Environment.GetEnvironmentVariable("BILLING_DB");
		}

		/// <summary>src/Database of this checkout, so that a first use here creates the database as the site would.</summary>
		public static string ScriptFolder()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (dir != null && !System.IO.File.Exists(System.IO.Path.Combine(dir, "src", "Database", "schema.sql"))) dir = System.IO.Path.GetDirectoryName(dir);
			return System.IO.Path.Combine(dir, "src", "Database");
		}

		/// <summary>Runs act while the signed-in user is denied the access codes (web.config DeniedAccessCodes; the site restarts on each change).</summary>
		public static void Denying(string codes, Action act)
		{
			string config = System.IO.Path.Combine(ScriptFolder(), "..", "web.config");
			byte[] saved = System.IO.File.ReadAllBytes(config);
			System.IO.File.WriteAllText(config, System.IO.File.ReadAllText(config).Replace("\"DeniedAccessCodes\" value=\"\"", "\"DeniedAccessCodes\" value=\"" + codes + "\""));
			try { System.Threading.Thread.Sleep(1000); act(); }
			finally { System.IO.File.WriteAllBytes(config, saved); System.Threading.Thread.Sleep(1000); }
		}

		/// <summary>A name made unique, for the test's own rows.</summary>
		public static string NewName(string prefix) { return prefix + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(); }

		/// <summary>A Utility bill type of the test's own, stored in the site's database; returns its key.</summary>
		public static int NewBillType(string name, int effectiveDays = -10, int expireDays = 0)
		{
			UseSiteDatabase();
			var bt = new BillType { Name = name, Description = "Test", BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(effectiveDays) };
			if (expireDays != 0) bt.ExpireDate = DateTime.Today.AddDays(expireDays);
			bt.Add().Assert();
			return bt.BillTypeKey;
		}

		/// <summary>Opens Bill Type Setup and posts a tree menu rule for a node (family id or bill type key), behind the licence check.</summary>
		public static WebSession Menu(string menu, int node)
		{
			var s = Start();
			s.Add("trBillType$action", node.ToString()).Post("OnClickBillTypesContextMenu", menu, "trBillType");
			return s;
		}

		/// <summary>Opens a bill type for update through the tree's menu and clicks one of its tabs after the first.</summary>
		public static WebSession Update(int key, string tab = "tbBill")
		{
			var s = Menu("Update Bill Type Setup", key);
			Xunit.Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			return tab != "tbBill" ? s.Tab(tab) : s;
		}

		/// <summary>Clicks a tab page, posting the rule its button carries.</summary>
		public WebSession Tab(string tab)
		{
			var m = Regex.Match(Html, "data-rule=\"(\\w+)\" data-source=\"([^\"]*)\" data-arg=\"" + tab + "\"");
			Add(m.Groups[2].Value + "$tab", tab).Post(m.Groups[1].Value, tab, m.Groups[2].Value);
			return this;
		}

		/// <summary>Marks grid rows by key, as their check box (field "sel"), delete ("del") or pick ("pick") button does.</summary>
		public WebSession Mark(string grid, string field, params int[] keys)
		{
			string dn = Regex.Match(Html, "<table class=\"wx-grid\" id=\"([^\"]*" + grid + ")\"").Groups[1].Value;
			string table = Regex.Match(Html, "<table class=\"wx-grid\" id=\"" + dn + "\">.*?</table>", RegexOptions.Singleline).Value;
			foreach (int key in keys) Add(dn + "$" + field, Regex.Match(table, "data-row=\"(\\d+)\" data-key=\"" + key + "\"").Groups[1].Value);
			return this;
		}

		/// <summary>Index of the grid row with a cell holding exactly text, -1 when none does.</summary>
		public int Row(string text)
		{
			var m = Regex.Match(Html, "<tr data-row=\"(\\d+)\"[^>]*>(?:(?!</tr>).)*<td>" + Regex.Escape(text) + "</td>", RegexOptions.Singleline);
			return m.Success ? int.Parse(m.Groups[1].Value) : -1;
		}

		public string Get(string path) { return Read(m_client.GetAsync(Root + path).Result); }

		/// <summary>Sets an input whose name is, or ends with, the given id (e.g. "ebDesc" matches "tbBill_c_ebDesc").</summary>
		public WebSession Set(string id, string value) { Fields[Name(id)] = new List<string> { value }; return this; }
		public WebSession Check(string id, bool on)
		{
			string n = Name(id + "$present").Replace("$present", "");
			if (on) Fields[n] = new List<string> { "1" }; else Fields.Remove(n);
			return this;
		}
		/// <summary>Adds a field that the page's buttons add when clicked (e.g. "tree$action", "grid$sel").</summary>
		public WebSession Add(string name, string value)
		{
			List<string> l; if (!Fields.TryGetValue(name, out l)) Fields[name] = l = new List<string>();
			l.Add(value); return this;
		}

		/// <summary>Full input name that is, or ends with, id.</summary>
		public string Name(string id)
		{
			if (Fields.ContainsKey(id)) return id;
			var n = Fields.Keys.Where(k => k.EndsWith("_" + id) || k.EndsWith("$" + id)).OrderBy(k => k.Length).FirstOrDefault();
			if (n == null) throw new InvalidOperationException("No input " + id + " on " + Url + "\n" + Html);
			return n;
		}

		/// <summary>Posts a rule, as the page's controls do: __rule, __ruleArg, __source (a control id, decorated if found).</summary>
		public string Post(string rule, string arg = "", string source = "")
		{
			string src = source;
			if (source != "") { var m = Regex.Match(Html, "data-source=\"([^\"]*" + Regex.Escape(source) + ")\""); if (m.Success) src = m.Groups[1].Value; }
			var pairs = new List<KeyValuePair<string, string>>();
			foreach (var f in Fields) if (!f.Key.StartsWith("__rule") && f.Key != "__source") foreach (var v in f.Value) pairs.Add(new KeyValuePair<string, string>(f.Key, v));
			pairs.Add(new KeyValuePair<string, string>("__rule", rule));
			pairs.Add(new KeyValuePair<string, string>("__ruleArg", arg));
			pairs.Add(new KeyValuePair<string, string>("__source", src));
			return Read(m_client.PostAsync(Url, new FormUrlEncodedContent(pairs)).Result);
		}

		/// <summary>Answers the message box on the page ("Yes", "No", "OK" or "Cancel").</summary>
		public string Answer(string button)
		{
			var m = Regex.Match(Html, "<div class=\"msgbox\" id=\"([^\"]+)\"");
			if (!m.Success) throw new InvalidOperationException("No message box on " + Url + "\n" + Html);
			return Post("__answer", button, m.Groups[1].Value);
		}

		/// <summary>The visible text of the page, tags removed.</summary>
		public string Text { get { return HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<script.*?</script>", " ", RegexOptions.Singleline), "<[^>]+>", " ")); } }

		string Read(HttpResponseMessage r)
		{
			Url = r.RequestMessage.RequestUri.ToString();
			Html = r.Content.ReadAsStringAsync().Result;
			if (r.StatusCode != HttpStatusCode.OK) throw new InvalidOperationException((int)r.StatusCode + " from " + Url + "\n" + Html);
			Fields = new Dictionary<string, List<string>>();
			foreach (Match m in Regex.Matches(Html, "<(input|select|textarea)\\b([^>]*)>((?<=<(?:select|textarea)\\b[^>]*>).*?</(select|textarea)>)?", RegexOptions.Singleline | RegexOptions.IgnoreCase))
			{
				string attrs = m.Groups[2].Value, name = Attr(attrs, "name"), type = (Attr(attrs, "type") ?? "text").ToLower();
				if (name == null || type == "button" || type == "submit" || Regex.IsMatch(attrs, "\\sdisabled\\b")) continue;
				if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(attrs, "\\schecked\\b")) continue;
				string value;
				if (m.Groups[1].Value.ToLower() == "select")
				{
					var sel = Regex.Match(m.Groups[3].Value, "<option\\b([^>]*\\sselected\\b[^>]*)>", RegexOptions.IgnoreCase);
					if (!sel.Success) sel = Regex.Match(m.Groups[3].Value, "<option\\b([^>]*)>", RegexOptions.IgnoreCase);
					value = sel.Success ? Attr(sel.Groups[1].Value, "value") ?? "" : "";
				}
				else if (m.Groups[1].Value.ToLower() == "textarea")
					value = HttpUtility.HtmlDecode(Regex.Replace(m.Groups[3].Value, "</textarea>$", "", RegexOptions.IgnoreCase));
				else value = Attr(attrs, "value") ?? "";
				if (type == "checkbox" && Fields.ContainsKey(name) && name.EndsWith("$sel")) { Fields[name].Add(value); continue; }
				Fields[name] = new List<string> { value };
			}
			return Html;
		}

		static string Attr(string attrs, string name)
		{
			var m = Regex.Match(attrs, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
			return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
		}
	}
}
