using Welririx.Core.Data;
using Welririx.Core;

namespace Welririx.Billing
{
	using Search;

	/// <summary>
	/// Search popup listing the line item setups of one type, designation and billing family; the
	/// picked row's LineItemSetup.Code and LineItemSetup.LineItemSetupKey go back to the caller.
	/// </summary>
	public class LineItemSearchApplet : SearchApplet
	{
		private const string m_BILLING_ProductFamily = "Billing";
		private const string m_SVTypeIndicator = "TypeIndicator";
		private const string m_SVDesignation = "Designation";
		private const string m_SVBillingFamily = "BillingFamily";
		private const string m_LineItemSearchPage = "LineItemSearch.ascx";

		protected override string PageUrl
		{
			get { return PagePath + "/" + m_LineItemSearchPage; }
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue(m_SVTypeIndicator);
			ClearStateValue(m_SVDesignation);
			ClearStateValue(m_SVBillingFamily);
			base.CleanUpStateSettings();
		}

		/// <summary>Opens the search limited to line item setups of this type, designation and family.</summary>
		public Result InitView(LineItemSetupTypeIndicator p_TypeIndicator, string p_sDesignation, BillingFamily p_BillingFamily)
		{
			SaveStateValue(m_SVTypeIndicator, p_TypeIndicator);
			SaveStateValue(m_SVDesignation, p_sDesignation);
			SaveStateValue(m_SVBillingFamily, p_BillingFamily);
			return base.InitView(true, true, PageUrl);
		}

		/// <summary>Codes starting with the typed code, within the type, designation and family given to InitView.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			DBOperativeCollection ANDwheres = new DBOperativeCollection();
			string strCode = Converter.CastToString(GetControlValueContaining("SearchEdit_ebCode")).Trim();

			if (strCode.Length > 0)
			{
				ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.Code", ComparisonOperator.ExactlyLike, strCode + "*"));
			}
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.TypeIndicator", ComparisonOperator.Equal, GetStateValue(m_SVTypeIndicator)));
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.Designation", ComparisonOperator.Equal, GetStateValue(m_SVDesignation)));
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.BillingFamily", ComparisonOperator.Equal, GetStateValue(m_SVBillingFamily)));

			return base.PerformSearch(ANDwheres, false);
		}
	}
}
