using Welririx.Core.Data;
using Welririx.Core;

namespace Welririx.Billing
{
	using Search;

	/// <summary>
	/// Search popup listing the penalty codes; the picked row's PenaltyCode.Code and
	/// PenaltyCode.PenaltyCodeKey go back to the bill type.
	/// </summary>
	public class ManagePenaltyCodePopupApplet : SearchApplet
	{
		private const string m_BILLING_ProductFamily = "Billing";
		private const string m_SVPenaltyCode = "PenaltyCode";
		private const string m_PenaltyCodeSearchPage = "ManagePenaltyCodePopup.ascx";

		protected override string PageUrl
		{
			get { return PagePath + "/" + m_PenaltyCodeSearchPage; }
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue(m_SVPenaltyCode);
			base.CleanUpStateSettings();
		}

		/// <summary>Opens the search with the bill type's current penalty code in the code box.</summary>
		public override Result InitView(object p_PenaltyCode)
		{
			SaveStateValue(m_SVPenaltyCode, Converter.CastToString(p_PenaltyCode));
			return base.InitView(true, true, PageUrl);
		}

		protected override Result InitialLoad()
		{
			Result res = SetControlValue("SearchEdit_ebPenaltyCode", GetStateValue(m_SVPenaltyCode));
			res += base.InitialLoad();
			return res;
		}

		/// <summary>Codes starting with the typed code; the "none" row (key 1) is left out.</summary>
		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			DBOperativeCollection ANDwheres = new DBOperativeCollection();
			string strCode = Converter.CastToString(GetControlValueContaining("SearchEdit_ebPenaltyCode")).Trim();

			if (strCode.Length > 0)
			{
				ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "PenaltyCode.Code", ComparisonOperator.ExactlyLike, strCode + "*"));
			}
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "PenaltyCode.PenaltyCodeKey", ComparisonOperator.GreaterThan, 1));

			return base.PerformSearch(ANDwheres, false);
		}
	}
}
