using System;
using Welririx.Core.Data;
using Welririx.Core;

namespace Welririx.Billing
{
	using UI.Web.Controls;
	using Search;

	/// <summary>
	/// Search popup listing the bill types of one billing family; the picked row's first cell is
	/// the bill type name.
	/// </summary>
	public class TransactionLookupBillTypePopupApplet : SearchApplet
	{
		private const string m_BILLING_ProductFamily = "Billing";
		private const string m_SVBillType = "BillType";
		private const string m_SVBillingFamily = "BillingFamily";
		private const string m_SVShowActive = "ShowActive";
		private const string m_BillTypeSearchPage = "TransactionLookupBillTypePopup.ascx";
		private const string m_BillTypeGridControl = "gdBillType";

		protected override string PageUrl
		{
			get { return PagePath + "/" + m_BillTypeSearchPage; }
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue(m_SVBillType);
			ClearStateValue(m_SVBillingFamily);
			ClearStateValue(m_SVShowActive);
			base.CleanUpStateSettings();
		}

		/// <summary>Opens the search for the family's bill types, only those not expired when showActive.</summary>
		public Result InitView(string p_sBillType, int p_iBillingFamily, bool p_bShowActive)
		{
			SaveStateValue(m_SVBillType, p_sBillType);
			SaveStateValue(m_SVBillingFamily, p_iBillingFamily);
			SaveStateValue(m_SVShowActive, p_bShowActive);
			return base.InitView(true, true, PageUrl);
		}

		protected override Result InitialLoad()
		{
			Result res = SetControlValue("SearchEdit_ebBillType", GetStateValue(m_SVBillType));
			res += base.InitialLoad();
			return res;
		}

		/// <summary>Bill types of the family whose name starts with the typed name.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			DBOperativeCollection ANDwheres = new DBOperativeCollection();
			string strBillType = Converter.CastToString(GetControlValueContaining("SearchEdit_ebBillType")).Trim();

			if (strBillType.Length > 0)
			{
				ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "BillType.BillType", ComparisonOperator.ExactlyLike, strBillType + "*"));
			}
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "BillType.BillingFamily", ComparisonOperator.Equal, GetStateValue(m_SVBillingFamily)));

			if (Equals(GetStateValue(m_SVShowActive), true))
			{
				// Not expired: no expire date, or one today or later (a stored date-time is greater
				// than the bare date text of its own day).
				DBOperativeCollection ORwheres = new DBOperativeCollection();
				ORwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "BillType.ExpireDate", ComparisonOperator.IsNull, null));
				ORwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "BillType.ExpireDate", ComparisonOperator.GreaterThan, DateTime.Today.ToString("yyyy-MM-dd")));
				ANDwheres.Add(new IDOpNestCollection(ORwheres, Concatinator.AND, Concatinator.OR));
			}

			Result res = base.PerformSearch(ANDwheres, false);

			// The caller reads the name from the first cell of the picked row.
			GridState grid = GetControlValueContaining(m_BillTypeGridControl) as GridState;
			if (res.IsSuccess && grid != null && grid.Data.Table.Columns.Contains("BillType.BillType"))
			{
				grid.Data.Table.Columns["BillType.BillType"].SetOrdinal(0);
			}

			return res;
		}
	}
}
