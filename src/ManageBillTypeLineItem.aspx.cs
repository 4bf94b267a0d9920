using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Applet;
using Welririx.Core.Business;
using Welririx.Core;
using Welririx.UI.Web.EventsOld;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for ManageBillTypeLineItem.
	/// </summary>
	public class ManageBillTypeLineItem : Page
	{
		protected Welririx.UI.Web.Controls.Grid grdNonDiscountedLineItem;
		protected Welririx.UI.Web.Controls.Grid grdDiscounted;
		protected Welririx.UI.Web.Controls.TextTemplate ttLineItem;
		protected Welririx.UI.Web.Controls.GroupArea gaLineItemApplication;
		protected Welririx.UI.Web.Controls.NavigationBar nbBillType;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the Load handler is already attached
			// when the base page raises its init-time events.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
