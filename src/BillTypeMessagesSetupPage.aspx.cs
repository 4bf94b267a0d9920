/*
 * Code-behind for the modal page that BillTypeMessagesSetupApplet opens. It only declares the
 * form, navigation bar, group area and edit boxes, whose IDs the applet addresses by name, such as
 * ebMessageText, ebMessageCode, ebFormula and nbBillTypeMessagesSetup, and its Page_Load is empty.
 */
using System;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for BillTypeMessagesSetupPage.
	/// </summary>
	public class BillTypeMessagesSetupPage : Welririx.UI.Web.Controls.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Welririx.UI.Web.Controls.NavigationBar nbBillTypeMessagesSetup;
		protected Welririx.UI.Web.Controls.GroupArea gaBillTypeMessagesSetup;
		protected Welririx.UI.Web.Controls.EditBox ebMessageCode;
		protected Welririx.UI.Web.Controls.EditBox ebMessageText;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.EditBox ebPrintOrder;
		protected Welririx.UI.Web.Controls.EditBox ebFormula;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
