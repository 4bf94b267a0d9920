/*
 * Code-behind for a user control whose members are a grid and seven of its columns, matched by ID
 * to the markup; no code here reads, fills or configures them.
 */
namespace BillTypeApplet
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.Common;
	using Welririx.UI.Web.Controls;
	using Welririx.Common.BusinessComponents;
	
	public class BillTypeInserts : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Grid grdBillTypeInserts;
		protected Welririx.UI.Web.Controls.GridColumn gcBillTypeInsertSetupKey;
		protected Welririx.UI.Web.Controls.GridColumn gcInsertType;
		protected Welririx.UI.Web.Controls.GridColumn gcEffectiveDate;
		protected Welririx.UI.Web.Controls.GridColumn gcExpireDate;
		protected Welririx.UI.Web.Controls.GridColumn gcInsertOrder;
		protected Welririx.UI.Web.Controls.GridColumn gcFormula;
		protected Welririx.UI.Web.Controls.GridColumn gcComments;

		/// <summary>
		/// Empty, so loading the control runs no code of its own.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
