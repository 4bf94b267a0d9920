/*
 * Code-behind for a page that edits a bill type insert setup. It has a navigation bar, edit boxes
 * for insert type, formula, insert order, and effective and expire dates, and a comments area.
 * Fields are matched by ID to the markup, and Page_Load is empty, so nothing here loads, validates
 * or saves them.
 */
namespace Welririx.Billing
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;	
	using Welririx.UI.Web.Controls;
	using Welririx.Common;
	using Welririx.Common.BusinessComponents;
		
	public class BillTypeInsertSetupPage : Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected Welririx.UI.Web.Controls.NavigationBar nbBillTypeInsertSetup;
		protected Welririx.UI.Web.Controls.GroupArea gaBillTypeInsertSetup;
		protected Welririx.UI.Web.Controls.EditBox ebInsertType;
		protected Welririx.UI.Web.Controls.EditBox ebFormula;
		protected Welririx.UI.Web.Controls.EditBox ebInsertOrder;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.GroupArea gpComments;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;

		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
