using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Welririx.Billing
{
	/// <summary>
	/// Code-behind for the print/pay order control; the two buttons are bound from the markup and
	/// have no handlers wired here.
	/// </summary>
	public class PrintPayOrder : UserControl
	{
		protected Welririx.UI.Web.Controls.Button btnDefinePrintOrder;
		protected Welririx.UI.Web.Controls.GroupArea grpButtons;
		protected Welririx.UI.Web.Controls.Button btnDefinePayOrder;
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is attached before
			// the control's own init work.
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
