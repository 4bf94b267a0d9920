namespace Welririx.Billing
{
	using Welririx.Core;
	using Welririx.UI.Web;

	/// <summary>
	/// Edits one line item setup, opened from the line items of a bill type (ManageBillTypeApplet
	/// OnClickLineItemEditLink); Save stores it and closes with (true, "Save") so the list reloads.
	/// </summary>
	public class ManageLineItemApplet : ChildVisualApplet
	{
		private const string m_LINE_ITEM_SETUP = "LineItemSetup";
		private const string m_LINE_ITEM_SETUPMoniker = "Welririx.Billing.LineItemSetup";

		protected override string PageUrl
		{
			get { return PagePath + "/ManageLineItem.aspx"; }
		}

		protected override Result SetDefaultValues()
		{
			Result l_Result = base.SetDefaultValues();
			ILineItemSetup l_objLineItemSetup = NewComponent(m_LINE_ITEM_SETUPMoniker, CurrentUser) as ILineItemSetup;
			if (l_objLineItemSetup != null)
			{
				CompList.Add(l_objLineItemSetup, m_LINE_ITEM_SETUP);
			}
			return l_Result;
		}

		/// <summary>Loads the line item setup of that key and opens its page.</summary>
		public Result InitView(string p_sLineItemSetupKey)
		{
			Result l_Result = Result.Success;
			ILineItemSetup l_objLineItemSetup = CompList.GetByID(m_LINE_ITEM_SETUP) as ILineItemSetup;
			l_objLineItemSetup.LineItemSetupKey = Converter.CastToInt(p_sLineItemSetupKey);
			l_Result += l_objLineItemSetup.LoadByKey();
			if (l_Result.IsSuccess)
			{
				l_Result += OpenModalWindow(PageUrl, 600, 400, "Line Item Setup " + l_objLineItemSetup.Code);
			}
			return l_Result;
		}

		/// <summary>Stores the edited fields; the window stays open when a field is invalid or the update fails.</summary>
		public Result OnClickSave()
		{
			Result l_Result = Result.Success;
			if (!ValidatePageControls())
			{
				return l_Result;
			}
			ILineItemSetup l_objLineItemSetup = CompList.GetByID(m_LINE_ITEM_SETUP) as ILineItemSetup;
			l_Result += l_objLineItemSetup.Update();
			if (l_Result.IsSuccess)
			{
				l_Result += CloseModalView(true, "Save");
			}
			return l_Result;
		}
	}
}
