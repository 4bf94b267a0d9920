/*
 * Code-behind for a user control holding delinquency settings in five group areas named for
 * delinquency, penalty setup, write-off setup, collections and liens, with edit boxes for dates,
 * day counts, amounts, codes and statuses and check boxes for exemption and penalty options. Each
 * protected field is matched by ID to a control in the markup. Nothing in this class reads,
 * validates or sets them.
 */
namespace Welririx.Billing
{
	using System;
	
	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.Common;
	using Welririx.UI.Web.Controls;
	using Welririx.Common.BusinessComponents;
	using Welririx.BillingDue;
	
	public class BillTypeDelinquency : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.GroupArea gaDelinquency;
		protected Welririx.UI.Web.Controls.EditBox ebDueDate;
		protected Welririx.UI.Web.Controls.EditBox ebDelinquentDate;
		protected Welririx.UI.Web.Controls.EditBox ebDueDateDays;
		protected Welririx.UI.Web.Controls.EditBox ebDelinquentDateDays;
		/// <summary>
		/// Each field name must equal the ID of its control in the markup, or the field stays null.
		/// BillTypeDetails declares many of these same names for its own markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.CheckBox cbIsDelinquencyExempt;
		protected Welririx.UI.Web.Controls.GroupArea gaPenaltySetup;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenaltyPenalized;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenaltyAged;
		protected Welririx.UI.Web.Controls.CheckBox cbIsPenalizedAll;
		protected Welririx.UI.Web.Controls.EditBox ebPenaltyCode;
		protected Welririx.UI.Web.Controls.EditBox ebMaxAmount;
		protected Welririx.UI.Web.Controls.EditBox ebMinAmount;
		protected Welririx.UI.Web.Controls.EditBox ebMinCharge;
		protected Welririx.UI.Web.Controls.GroupArea gaWriteOffSetup;
		protected Welririx.UI.Web.Controls.EditBox ebAdjustmentType;
		protected Welririx.UI.Web.Controls.EditBox ebDropBalanceFrom;
		protected Welririx.UI.Web.Controls.EditBox ebDropBalanceTo;
		protected Welririx.UI.Web.Controls.EditBox ebAdjustmentReason;
		protected Welririx.UI.Web.Controls.GroupArea gaCollections;
		protected Welririx.UI.Web.Controls.EditBox ebCollResolution;
		protected Welririx.UI.Web.Controls.EditBox ebCollAlertResolution;
		protected Welririx.UI.Web.Controls.EditBox ebCollStatus;
		protected Welririx.UI.Web.Controls.GroupArea gaLiens;
		protected Welririx.UI.Web.Controls.EditBox ebLiensResolution;
		protected Welririx.UI.Web.Controls.EditBox ebLiensAlertResolution;
		protected Welririx.UI.Web.Controls.EditBox ebLiensStatus;

		/// <summary>
		/// Empty, and nothing in this class subscribes it to Load, so the control does no work of
		/// its own at load.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
