/*
 * Code-behind for the pay order page: it declares the page's grid, navigation bar, group area and
 * column controls, and registers an empty Page_Load handler on the Load event during
 * initialization.
 */
using System;
using System.Web.UI;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Data.Paging;

namespace Welririx.Billing
{
	public class BillTypeLineItemPayOrder : Welririx.UI.Web.Controls.Page
	{
		
		protected Welririx.UI.Web.Controls.Grid grdPayOrder;
		protected Welririx.UI.Web.Controls.NavigationBar nbPayOrder;
		protected Welririx.UI.Web.Controls.GridColumn gcPrincipalOrder;
		protected Welririx.UI.Web.Controls.GridColumn gcDiscount;
		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		protected override void OnInit(EventArgs e)
		{
			// The Load handler is attached here, during Init, so it is already registered when the
			// later Load event fires.
			InitializeComponent();
			base.OnInit(e);
		}
		protected Welririx.UI.Web.Controls.GroupArea gaBillTypeLineItemPayOrder;
		protected Welririx.UI.Web.Controls.GridColumn gcPayOrderUnique;

		
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}

		
	}
}
