/*
 * Runs a popup search for penalty codes. InitView stores the requested code in state, and
 * InitialLoad writes it into the search edit box before the base load. PerformSearch reads that
 * box back and builds its own filter: an exact code match when a code is given, TypeIndicator
 * equal to 3, and Designation either "CR" or null. CleanUpStateSettings removes the stored code.
 */
using System;
using Welririx.Core.Data;
using Welririx.Core;
using Welririx.Core.Security.Common;
using Welririx.Common;
using Welririx.Core.CoreComponentsInterfaces;
using Welririx.Core.Business;

namespace Welririx.Billing
{
	using Core;
	using Core.Logging.LogLayer;
	using UI.Web;
	using UI.Web.Controls;
	using Search;

	public class WaivePenaltyCodePopupApplet : SearchApplet
	{
		/// <summary>
		/// Each applet must intialize this page path in their derive applet class.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				// Gives PagePath followed by "/WaivePenaltyCodePopup.ascx".
				return PagePath + "/" + m_PenaltyCodeSearchPage;
			}
		}
		public WaivePenaltyCodePopupApplet()
		{
		}

		protected override void CleanUpStateSettings()
		{
			// Clearing the stored code stops a later open from prefilling the previous code.
			ClearStateValue(m_SVPenaltyCode);
			base.CleanUpStateSettings ();
		}
		private const string m_BILLING_ProductFamily = "Billing";
		private const string m_PenaltyCodeMoniker = "Welririx.Billing.PenaltyCode";
		private const string m_PenaltyCodeSMoniker = "Welririx.Billing.PenaltyCodeCollection";
		private const string m_SVPenaltyCode = "PenaltyCode";
		private const string m_PenaltyCodeSearchPage = "WaivePenaltyCodePopup.ascx";
		private const string m_PenaltyCodeGridControl = "gdPenaltyCode";

		/// <summary>
		/// Declared with new, so it hides the base InitView and runs only when called through this
		/// type. The code is saved before the base call so that InitialLoad can read it.
		/// </summary>
		public new Result InitView(string p_sPenaltyCode)
		{
			Result			res = Result.Success;

			SaveStateValue( m_SVPenaltyCode, p_sPenaltyCode );
			res += base.InitView(true, true, PageUrl);

			return res;
		}

		protected override Result InitialLoad()
		{
			Result			res			= Result.Success;
			object			objPenaltyCode		= GetStateValue( m_SVPenaltyCode );
			
			if ( objPenaltyCode != null )
			{
				// The box is filled before base.InitialLoad runs, so the control already holds the
				// code at that point.
				res += SetControlValue( "SearchEdit_ebPenaltyCode", Converter.CastToString( objPenaltyCode ) );
			}
			res += base.InitialLoad();

			return res;
		}

		private Result DisplayMessage(string p_strMsgID, string p_strControlID)
		{
			Result			res					= Result.Success;
			string		strMessage		= NullDefault.StringDefault;

			res += ServerApplication.Strings.LoadLocalString( ref strMessage, this, p_strMsgID );

			if (res.IsSuccess)
			{
				// An empty control ID opens a message box; any other ID attaches the text as a
				// validation message on that control.
				if (p_strControlID.Equals(NullDefault.StringDefault))
				{
					res += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.OK);
				}
				else
				{
					res += this.Page.AddCommand( new CmdSetValidationMsg( p_strControlID, strMessage ) );
				}

				if (!res.IsSuccess)
				{
					// The error text is itself loaded from the local strings.
					res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString( "DisplayMessageFailedDisplayMessage", this ));
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString( "DisplayMessageUnabletoReadFile", this ));
			}

			return res;
		}

		/// <summary>
		/// The wheres and substitute arguments are ignored; a new filter is built and passed with
		/// substitute false.
		/// </summary>
		protected override Result PerformSearch( DBOperativeCollection wheres, bool substitute )
		{
			Result			res				= Result.Success;

			string			strWaivePenaltyCode		= NullDefault.StringDefault;

			// The same box that InitialLoad fills.
			res += GetFormControlValue("SearchEdit_ebPenaltyCode", ref strWaivePenaltyCode);
			
			DBOperativeCollection ANDwheres = new DBOperativeCollection();
			DBOperativeCollection ORwheres = new DBOperativeCollection();

			// The code filter is added only when the box gave a non-empty value.
			if (strWaivePenaltyCode	!= NullDefault.StringDefault)
			{
				ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.Code",  ComparisonOperator.ExactlyLike, Converter.CastToString(strWaivePenaltyCode)));
			}
			ANDwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.TypeIndicator",  ComparisonOperator.Equal, 3));
			
			
			ORwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.Designation",  ComparisonOperator.Equal, "CR"));
			ORwheres.Add(new IDOperativeByCommonID(m_BILLING_ProductFamily, "LineItemSetup.Designation",  ComparisonOperator.IsNull, "null"));
			// The OR group is nested into the AND list, giving code AND TypeIndicator = 3 AND
			// (Designation = "CR" OR Designation is null).
			ANDwheres.Add(new IDOpNestCollection(ORwheres, Concatinator.AND, Concatinator.OR));

			
			
			res += base.PerformSearch(ANDwheres, false);

			return res;
		}

		private Result GetFormControlValue(string p_ControlName, ref string p_ControlValue)
		{
			Result			res				= Result.Success;

			// An empty control value leaves p_ControlValue unchanged. A null value falls back to
			// the EditBox found under the decorated name, and an error is added only when neither
			// yields a value.
			object			objFormControlValue			= GetControlValueContaining( p_ControlName );

			if (objFormControlValue!=null)
			{
				if (Converter.CastToString(objFormControlValue).Length > 0)
				{
					p_ControlValue = Converter.CastToString(objFormControlValue);
				}
			}
			else
			{
				EditBox ebTextBox = FindControl(GetDecoratedName( p_ControlName )) as EditBox;
				if (ebTextBox!=null)
				{
					p_ControlValue = ebTextBox.Text;
				}
				else
				{
					res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString( "GetFormControlValueUnabletoGetControlValue", this, new string[] {p_ControlName}));
				}
			}

			return res;
		}

		/// <summary>
		/// Codes passed as the second argument of this class's error results.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const long NULLComponent			= 0;
			public const long FAILEDLoad					= 1;
			public const long NOTFOUNDData				= 2;
			public const long FAILEDOperation			= 3;
		}
	}
}
