// Stand-in for the maker's event maintenance module (not the maker's code): the formula editor CodeEventApplet, which adds or
// edits a formula (an EventHandler row: display name and text) of one business object event, on a small page rendered from code.
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.EventMaintenance
{
    /// <summary>
    /// InitView(owner, eventName, kind) adds a formula to the owner's event; InitView(owner, eventName, kind, "", key) edits
    /// formula key. Save stores it and closes back to the caller; Cancel closes without saving.
    /// </summary>
    public class CodeEventApplet : ChildVisualApplet
    {
        internal const string HandlerId = "EventHandler";

        public Result InitView(string owner, string eventName, string kind)
        {
            WelririxEvent evt;
            Result res = WelririxEvent.LoadFor(CurrentUser, owner, eventName, out evt);
            if (!res.IsSuccess) return res;
            return Open(new Welririx.Core.EventHandler { User = CurrentUser, WelririxEventKey = evt.Key }, "New formula: " + eventName);
        }

        public Result InitView(string owner, string eventName, string kind, string unused, string handlerKey)
        {
            var handler = new Welririx.Core.EventHandler { User = CurrentUser, HandlerKey = Converter.CastToInt(handlerKey) };
            Result res = handler.LoadByKey();
            if (!res.IsSuccess) return res;
            if (res.IsNoDataFound) return new Result(this, 6041, "Select the formula to edit.");
            return Open(handler, "Edit formula: " + eventName);
        }

        Result Open(Welririx.Core.EventHandler handler, string title)
        {
            CompList.Add(handler, HandlerId);
            return OpenModalWindow(PagePath + "/" + CodeEventPage.FileName, 600, 400, title);
        }

        public Result OnClickSave()
        {
            if (!ValidatePageControls()) return Result.Success;
            var handler = (Welririx.Core.EventHandler)CompList.GetByID(HandlerId);
            handler.HandlerDisplayName = handler.HandlerDisplayName.Trim();
            Result res = handler.HandlerKey > 0 ? handler.Update() : handler.Add();
            return res.IsSuccess ? CloseModalView() : res;
        }

        public Result OnClickCancel() { return CloseModalView(); }
    }

    /// <summary>The editor's page, built in code (registered in web.config as the handler of "Welririx.CodeEvent.axd").</summary>
    public class CodeEventPage : Welririx.UI.Web.Controls.Page, IRequiresSessionState
    {
        public const string FileName = "Welririx.CodeEvent.axd";

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            string title = HttpUtility.HtmlEncode(View != null && !string.IsNullOrEmpty(View.Title) ? View.Title : "Formula");
            Controls.Add(new LiteralControl("<!DOCTYPE html><html><head><title>" + title + "</title></head><body><h1 class=\"wx-title\">" + title + "</h1>"));
            var form = new HtmlForm { ID = "form1" };
            Controls.Add(form);
            form.Controls.Add(new LiteralControl("<p><label>Name<br/>"));
            form.Controls.Add(new EditBox { ID = "ebName", Bind = CodeEventApplet.HandlerId + ".HandlerDisplayName", Required = true });
            form.Controls.Add(new LiteralControl("</label></p><p><label>Formula<br/>"));
            form.Controls.Add(new EditBox { ID = "ebText", Bind = CodeEventApplet.HandlerId + ".HandlerText", TextMode = "MultiLine" });
            form.Controls.Add(new LiteralControl("</label></p>"));
            var bar = new NavigationBar { ID = "nbFormula" };
            bar.Controls.Add(new Button { ID = "btnSave", PredefinedType = Button.PredefinedButtons.Save, OnClickRule = "OnClickSave" });
            bar.Controls.Add(new Button { ID = "btnCancel", PredefinedType = Button.PredefinedButtons.Cancel, OnClickRule = "OnClickCancel" });
            form.Controls.Add(bar);
            Controls.Add(new LiteralControl("</body></html>"));
        }
    }
}
