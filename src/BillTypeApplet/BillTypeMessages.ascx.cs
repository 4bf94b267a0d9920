/*
 * Code-behind for a user control that only holds a grid and six grid columns as protected fields
 * for the control's markup; its load handler is empty, so it adds no behavior.
 */
namespace BillTypeApplet
{
    using System;
    public class BillTypeMessages : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.Grid grdBillTypeMessages;
        protected Welririx.UI.Web.Controls.GridColumn gcBillTypeMessagesSetupKey;
        protected Welririx.UI.Web.Controls.GridColumn gcMessage;
        protected Welririx.UI.Web.Controls.GridColumn gcEffectiveDate;
        protected Welririx.UI.Web.Controls.GridColumn gcExpireDate;
        protected Welririx.UI.Web.Controls.GridColumn gcPrintOrder;
        protected Welririx.UI.Web.Controls.GridColumn gcFormula;

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
