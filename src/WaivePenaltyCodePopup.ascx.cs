using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Billing
{
	/// <summary>
	/// Code-behind for the penalty code search popup; its applet reads the search edit boxes and
	/// fills the grid.
	/// </summary>
	public class WaivePenaltyCodePopup : UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebPenaltyCode;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.Grid gdPenaltyCode;
		protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;

		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Designer wiring must come before base.OnInit so the Load event is subscribed in
			// time.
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
