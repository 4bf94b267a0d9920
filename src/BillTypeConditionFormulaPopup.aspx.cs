namespace Welririx.Billing
{
	using System;

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	
	/// <summary>
	/// Page behind the condition formula popup; its grid and navigation bar are driven by
	/// BillTypeFormulaPopupApplet, which opens this page by its URL.
	/// </summary>
	public class BillTypeConditionFormulaPopup : Page
	{
		protected Welririx.UI.Web.Controls.Grid grdFormula;
		protected Welririx.UI.Web.Controls.NavigationBar PageNavBar;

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
