using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Logging.LogLayer;

namespace Welririx.Billing
{
	/// <summary>
	/// Tabbed bill-type information page; the fields are bound from the markup and no handlers are
	/// wired here.
	/// </summary>
	public class UpdateBillTypeInformation : Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.GroupArea gaHeader;
		protected Welririx.UI.Web.Controls.EditBox ebBillType;
		protected Welririx.UI.Web.Controls.TabPane tbBillInfo;
		protected Welririx.UI.Web.Controls.TabPage tbBill;
		protected Welririx.UI.Web.Controls.TabPage tbLineItems;
		protected Welririx.UI.Web.Controls.TabPage tbComments;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.TabPage tbExceptions;
		protected Welririx.UI.Web.Controls.DropDownBox ddFamily;
		protected Welririx.UI.Web.Controls.Label lblFamily;
		protected Welririx.UI.Web.Controls.EditBox ebDesc;
		protected Welririx.UI.Web.Controls.CheckBox cbInterimBillRun;
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is hooked up before base.OnInit runs so that Page_Load fires on the
			// first request.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);		
		}
	}
}
