namespace Welririx.Billing
{
	using System;
	
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Events;	
	using Welririx.UI.Web.Controls;
	
	/// <summary>
	/// Code-behind for the page that adds a bill type's description, type code and family; it holds
	/// the control fields only and has no logic of its own.
	/// </summary>
	public class AddBillTypeInformation : Page
	{
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.TabPane tbBillInfo;
		protected Welririx.UI.Web.Controls.EditBox ebDesc;
		protected Welririx.UI.Web.Controls.EditBox ebBillType;
		protected Welririx.UI.Web.Controls.Label lblFamily;
		protected Welririx.UI.Web.Controls.DropDownBox ddFamily;
		protected Welririx.UI.Web.Controls.GroupArea gaHeader;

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
			// The base OnInit runs after InitializeComponent so the Load handler is already wired
			// when initialization continues.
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
