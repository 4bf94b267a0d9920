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
	
	
	/// <summary>
	/// Control for the bill type exceptions grid; unlike the other controls it sits in the
	/// BillTypeApplet namespace, which its markup must reference.
	/// </summary>
	public class BillTypeExceptions : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Grid grdBillExceptions;
		protected Welririx.UI.Web.Controls.GroupArea gaBillExceptions;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
		#endregion
	}
}
