using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	///	Summary description for BillTypeSurchargeDiscountLineItemSetups.
	/// </summary>
	public class BillTypeSurchargeDiscountLineItemSetups : 
				System.Web.UI.UserControl
	{
		/// <summary>
		/// Fields bound by ID from the user control markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.DropDownBox dpSurDisc;
		protected Welririx.UI.Web.Controls.GroupArea gaSurDisc;
		protected Welririx.UI.Web.Controls.Button btnLineItemSetupLink;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so Page_Load is wired before the Load
		/// event fires.
		/// </summary>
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
