using System;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// This class will act as the page launch object for the PrintOrder page.
	/// </summary>
	public class BillTypeLineItemPrintOrder : Welririx.UI.Web.Controls.Page
	{
        protected Welririx.UI.Web.Controls.Button btnLeftShift;
        protected Welririx.UI.Web.Controls.Button btnClear;
        protected Welririx.UI.Web.Controls.Button btnRightShift;
        protected Welririx.UI.Web.Controls.GroupArea gaPrintOrder;
        protected Welririx.UI.Web.Controls.Grid grdPrintOrder;
        protected Grid grdLineItem;
        protected NavigationBar nbPrintOrder;

        /// <summary>
        /// Eventhandler for the pageload of the page launch object. All initial values required in the
        /// setup of the print order page should be done
        /// </summary>
        /// <param name="sender">Sender of the page load</param>
        /// <param name="e">Arguments</param>
		private void Page_Load(object sender, System.EventArgs e)
		{

		}

		protected override void OnInit(EventArgs e)
		{
			// The Load handler is attached before base.OnInit so it is in place for the page's
			// load stage.
			InitializeComponent();
			base.OnInit(e);
		}

        /// <summary>
        /// InitializeComponent of the page launch object needed for the creation of
        /// the page. Mainly sets up the eventhandlers for the page.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }

	}
}
