/*
 * Code-behind for the page named by BillTypeLineItemsAssociationApplet's _PAGEURL, which the
 * applet opens as a modal window. It only declares the page's controls. Two edit boxes and a grid
 * have the names ebCode, ebDescription and grdLIneItemSetup that the applet reads, and there are
 * also a navigation bar, buttons, grid columns and a search layout.
 */
namespace Welririx.Billing
{
    using System;
    using Welririx.Core;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web;

    public class BillTypeLineItemsAssociation : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.EditBox ebCode;
        protected Welririx.UI.Web.Controls.EditBox ebDescription;
        protected Welririx.UI.Web.Controls.Grid grdLIneItemSetup;
        protected Welririx.UI.Web.Controls.NavigationBar nbrBillTypeLineItemsAssociation;
        protected Welririx.UI.Web.Controls.Button btnSave;
        protected Welririx.UI.Web.Controls.Button btnSpacer;
        protected Welririx.UI.Web.Controls.Button btnClose;
        protected Welririx.UI.Web.Controls.Button btnSearch;
        protected Welririx.UI.Web.Controls.Button btnClear;
        protected Welririx.UI.Web.Controls.GridColumn gcEffectiveDate;
        protected Welririx.UI.Web.Controls.GridColumn gcExpireDate;
        protected Welririx.UI.Web.Controls.GridColumn gcLineItemType;
        protected Welririx.UI.Web.Controls.GridColumn gcBillingFamily;
        protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Attaches Page_Load during Init, before the base init runs, so the handler is registered
        /// before the Load event fires; the handler itself does nothing.
        /// </summary>
        protected override void OnInit(EventArgs e)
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
