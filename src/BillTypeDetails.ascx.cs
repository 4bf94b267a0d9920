/*
 * Code-behind for a bill type details user control. It holds labels, date and pay-order boxes, a
 * bill-period check box, drop-downs for billed readings and the payment application rule, and
 * group areas for criteria, delinquency, penalty setup and bill options. OnInit attaches Page_Load
 * to the Load event, but Page_Load is empty. No code here reads or writes the fields, which are
 * matched by ID to the markup.
 */
namespace Welririx.Billing
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Web.UI;
	
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.Common;
	using Welririx.UI.Web.Controls;
	using Welririx.Common.BusinessComponents;
	using Welririx.BillingAlert;
	using Welririx.BillingDue;
	
	public class BillTypeDetails : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.Label lblAttributes;
		protected Welririx.UI.Web.Controls.Label lblBillingOptions;
		protected Welririx.UI.Web.Controls.Label lblTrackBillReadings;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.EditBox ebPayOrder;
		protected Welririx.UI.Web.Controls.CheckBox chkBillPeriod;
		protected Welririx.UI.Web.Controls.DropDownBox ddBilledReadings;
		protected Welririx.UI.Web.Controls.GroupArea gaCriteria;
		protected Welririx.UI.Web.Controls.EditBox ebCondition;
		protected Welririx.UI.Web.Controls.EditBox ebDelinquentDateDays;
		protected Welririx.UI.Web.Controls.EditBox ebDueDateDays;
		protected Welririx.UI.Web.Controls.EditBox ebDelinquentDate;
		protected Welririx.UI.Web.Controls.EditBox ebDueDate;
		protected Welririx.UI.Web.Controls.GroupArea gaDelinquency;
		protected Welririx.UI.Web.Controls.EditBox ebMinCharge;
		protected Welririx.UI.Web.Controls.EditBox ebMinAmount;
		protected Welririx.UI.Web.Controls.EditBox ebMaxAmount;
		protected Welririx.UI.Web.Controls.EditBox ebPenaltyCode;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenalizedAll;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenaltyAged;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenaltyPenalized;
		protected Welririx.UI.Web.Controls.GroupArea gaPenaltySetup;
		protected Welririx.UI.Web.Controls.CheckBox chkPayDepositFirst;
		protected Welririx.UI.Web.Controls.DropDownBox ddPaymentApplicationRule;
		protected Welririx.UI.Web.Controls.Label lblPayAppRule;
		protected Welririx.UI.Web.Controls.GroupArea gaBillOptions;
		/// <summary>
		/// Several names here, such as ebDueDate, ebPenaltyCode and cbIsDelinquencyExempt, also
		/// appear in BillTypeDelinquency; each class binds only to the controls in its own markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox cbIsDelinquencyExempt;

		#region "Component Event Handlers"

		/// <summary>
		/// Attached to Load by InitializeComponent, but its body is empty.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Wiring is done during Init, so Page_Load is attached before the Load event, which fires
		/// after Init; base.OnInit then raises Init for other listeners.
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
