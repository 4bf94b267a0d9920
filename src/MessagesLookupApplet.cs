/*
 * Backs a searchable grid of messages that the user can add to, edit and delete inline.
 * SetDefaultValues creates the Messages component and registers it in CompList under "Messages",
 * and each row handler fetches it back by that ID. InitialLoad sets the grid "sGrid" so its add,
 * change and delete rule IDs name this class's handler methods. Each handler reads the GridState
 * posted by that grid and copies its cells into the component: cell 0 is the key, cell 1 the code
 * and cell 2 the text. After a successful add, and when the lookup closes, the search runs again.
 */
using System;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core;
using Welririx.Collections;
using Welririx.Core.Security.Common;
using Welririx.Common;
using Welririx.Core.CoreComponentsInterfaces;
using Welririx.Core.Logging.LogLayer;

namespace Welririx.Billing
{
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Welririx.Search;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;

	public class MessagesLookupApplet: SearchApplet
	{
		/// <summary>
		/// Codes passed as the second argument of the error results this class builds.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const long NULLGridState			= 0;
			public const long FAILEDCreation		= 1;
			public const long NULLGrid				= 2;
			public const long FAILEDOperation		= 3;
			public const long NULLComponent			= 4;
		}
		private const string _messagesMoniker = "Welririx.Billing.Messages";
		private const string _MESSAGES	= "Messages";
		private const string _DEFAULTGridName = "sGrid";

		
		
		public MessagesLookupApplet()
		{
         
		}
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			res += base.SetDefaultValues();
			if (res.IsSuccess)
			{
				// The component is registered only if it is created and casts to IMessages;
				// otherwise every handler later reports NULLComponent.
				IMessages objMessages = ServerApplication.NewComponent(_messagesMoniker, null, this.CurrentUser) as IMessages;
				if (objMessages != null)
					CompList.Add(objMessages , _MESSAGES);
			}
			return res;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
		}
		public override Result InitView(object p_sInitialText)
		{
			Result res = Result.Success;
			// The initial text argument is not used; both base flags are passed as true.
			res += base.InitView(true, true);

			return res;
		}
		
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			res += base.InitialLoad();
			if (res.IsSuccess)
			{
				// A missing control gives null and leads to the NULLGrid error below; a control
				// that is not a Grid makes the cast throw.
				Grid sGrid = (Grid) FindControl(_DEFAULTGridName);
				if (sGrid!=null)
				{
					sGrid.CanAdd = true;
					sGrid.CanDelete = true;
					sGrid.CanEdit = true;
					sGrid.InlineEdit = true;
					sGrid.OnDoubleClickRuleId = "SelectRecord";
					sGrid.SendSelectedRow = true;
					// These rule IDs match the names of the public handler methods below.
					sGrid.OnRowAddRuleId = "OnAddMessage";
					sGrid.OnRowChangeRuleId= "OnEditMessage";
					sGrid.OnRowDeleteRuleId = "OnDeleteMessage";
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NULLGrid, ResultSeverity.Error, "Could not able To find Grid in InitialLoad().");
				}
			}
			return res;
		}

		public Result OnAddMessage()
		{
			Result res = Result.Success;
			IMessages objMessages = CompList.GetByID(_MESSAGES) as IMessages;

			if (objMessages != null)
			{
				GridState loGridState = (GridState) GetControlValueContaining(_DEFAULTGridName);
				if (loGridState != null)
				{
					// Only the first added row is read: cell 1 becomes Code and cell 2 becomes
					// Text.
					objMessages.Code = loGridState.AddedRows[0].Cells[1].Value.ToString();
					objMessages.Text = loGridState.AddedRows[0].Cells[2].Value.ToString();
					res += objMessages.Add();
					if(res.IsSuccess)
					 {
						 // The search runs again only after a successful Add.
						 res += PerformSearch();
					 }
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, "NULL grid state in OnAddMessage().");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Cannot load Messages object in OnAddMessage().");
			}
			return res;
		}

		public Result OnEditMessage()
		{
			Result res = Result.Success;
			IMessages objMessages = CompList.GetByID(_MESSAGES) as IMessages;

			if (objMessages != null)
			{
				GridState loGridState = (GridState) GetControlValueContaining(_DEFAULTGridName);
				if (loGridState != null)
				{
					// The key in cell 0 of the first updated row selects the record to load, and
					// then cells 1 and 2 set Code and Text before Update. Both results are folded
					// into res.
					objMessages.MessagesKey = Converter.CastToInt(loGridState.UpdatedRows[0].Cells[0].Value.ToString());
					res += objMessages.LoadByKey();
					objMessages.Code = loGridState.UpdatedRows[0].Cells[1].Value.ToString();
					objMessages.Text = loGridState.UpdatedRows[0].Cells[2].Value.ToString();
					res += objMessages.Update();
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, "NULL grid state in OnEditMessage().");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Cannot load Messages object in OnEditMessage().");
			}
			return res;
		}

		/// <summary>
		/// The arguments are ignored; closing the lookup only re-runs the search.
		/// </summary>
		public Result OnMessageLookupClosed(params object[] objval)
		{
			Result res = Result.Success;
			res += PerformSearch();
			
			return res;
		}

		public Result OnDeleteMessage()
		{
			Result res = Result.Success;

			IMessages objMessages = CompList.GetByID(_MESSAGES) as IMessages;

			if (objMessages != null)
			{
				GridState loGridState = (GridState) GetControlValueContaining(_DEFAULTGridName);
				if (loGridState != null)
				{
					// Only the first deleted key is used.
					objMessages.MessagesKey = Converter.CastToInt(loGridState.DeletedKeys[0]);
					res += objMessages.Delete();
					// When Delete reports success with code 2018, an extra error-severity result
					// with code 6747999 is added to res.
					if (res.IsSuccess && res.Code == 2018)
					{
						res += new Result(this, 6747999, ResultSeverity.Error, "Delete Fails in OnDeleteBillTypeMessage().");
					}
				}
				else
				{
					res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, "NULL grid state in OnDeleteMessage().");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Cannot load Messages object in OnDeleteMessage().");
			}
			return res;
		}
private string GetSessionValue(object p_Value)
		{
			// Gives NullDefault.StringDefault for null and the string conversion of the value
			// otherwise.
			string sReturn = NullDefault.StringDefault;

			if (p_Value != null)
			{
				sReturn = Converter.CastToString(p_Value);
			}
			return sReturn;
		}	

		#region - General Non-Exposed Methods

		private Result DisplayMessage(string p_sMessageID)
		{
			Result			res					= Result.Success;
			// strMessage starts as the ID and is passed by ref so that the lookup can replace it
			// with the local text. The box opens only if the lookup succeeds.
			string		strMessage		= p_sMessageID;

			res += ServerApplication.Strings.LoadLocalString( ref strMessage, this, p_sMessageID);

			if (res.IsSuccess)
			{
				res += OpenMessageBox(strMessage, CmdShowMessageBox.MessageBoxType.OK);

				if (!res.IsSuccess)
				{
					res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Display Message failed in DisplayMessage().");
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to read resource file in DisplayMessage().");
			}

			return res;
		}
		#endregion

		#region - Delete Bill Type LUT Methods

		/// <summary>
		/// The out value stays NullDefault.StringDefault unless the grid state has at least one
		/// deleted key, and then it holds the first key. An error is added only when the grid state
		/// is null.
		/// </summary>
		private Result FindGridState(out string p_sDeletedCode)
		{
			Result res = Result.Success;
			p_sDeletedCode = NullDefault.StringDefault;

			GridState loGridState = (GridState) GetControlValueContaining(_DEFAULTGridName);
			if (loGridState != null)
			{
				if (loGridState.DeletedKeys.Count > 0)
				{
					p_sDeletedCode = Converter.CastToString(loGridState.DeletedKeys[0]);
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, "Could not able To Load Grid State FindGridState().");
			}
			return res;
		}

		#endregion
	}

}
