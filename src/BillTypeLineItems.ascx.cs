/*
 * Code-behind for a user control that declares a line item grid with its columns, two labels, a
 * text template, a group area and a button container as protected fields. Its only behavior is
 * wiring an empty Load handler during Init.
 */
namespace Welririx.Billing
{
    using System;
    public class BillTypeLineItems : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.Grid gdBillLineItems;
        protected Welririx.UI.Web.Controls.TextTemplate ttExpiredLineItems;
        protected Welririx.UI.Web.Controls.GroupArea gaBillLineItems;
        protected Welririx.UI.Web.Controls.GridColumn gcLineItem;
        protected Welririx.UI.Web.Controls.GridColumn gcDescription;
        protected Welririx.UI.Web.Controls.GridColumn gcEffectiveDate;
        protected Welririx.UI.Web.Controls.GridColumn gcExpireDate;
        protected Welririx.UI.Web.Controls.GridColumn gcPrintOrder;
        protected Welririx.UI.Web.Controls.GridColumn gcOneoffCharge;
        protected Welririx.UI.Web.Controls.GridColumn gcAdjustment;
        protected Welririx.UI.Web.Controls.Label lblNonExpiredLineItems;
        protected Welririx.UI.Web.Controls.GridColumn gcBillTypeLineItemSetup;
        protected Welririx.UI.Web.Controls.GridColumn gcLineItems;
        protected Welririx.UI.Web.Controls.UserControlContainer uccButtons;
        protected Welririx.UI.Web.Controls.Label lblExpiredLineItems;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the Load subscription exists before the
        /// control reaches its Load stage.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
