/*
 * Handles the exceptions, inserts and messages tabs of the bill-type screen, plus the write-off
 * adjustment type and closing the window. Each tab follows one pattern: a swap_ method fills the
 * tab from its user control and loads a collection held in CompList, using the key of the
 * "BillType" component. Add and change handlers open a child applet whose close callback reloads
 * the collection and refreshes the grid. Delete handlers act on the first deleted key in the grid
 * state. Every step adds its Result to a running total, and later steps check IsSuccess on that
 * total.
 */
using System;
using System.Web.UI.WebControls;
using Welririx.Core;
using H=Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Lookup;
using Welririx.Core.Data;
using Welririx.Core.Server;
using Welririx.Core.BatchProcessing;

namespace Welririx.Billing
{
	public partial class ManageBillTypeApplet : Welririx.UI.Web.VisualApplet
	{
		/// <summary>
		/// Clears the write-off component first and closes the window only if the total result is
		/// still a success. When the write-off component is missing, an error is added and the
		/// window stays open.
		/// </summary>
		public Result OnCloseBillType()
		{
			Result objResult = Result.Success;

			// The `as` cast gives null when the entry is missing or is another type, and both
			// cases take the error branch below.
			IBillTypeWriteOff billTypeWriteOff = this.CompList.GetByID(m_BILL_TYPE_WRITEOFF) as IBillTypeWriteOff;

			/* Code Begin : To cancel all transactions to the WriteOff Component */

			if( billTypeWriteOff != null )
				objResult = objResult + billTypeWriteOff.Clear();
			else
				objResult = objResult + new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillTypeWriteOff component is NULL in OnCloseBillType()." );
			/* Code End : To cancel all transactions to the WriteOff Component */

			if( objResult.IsSuccess )
				objResult = objResult + this.CloseWindow();

			return(objResult);			
		}

		/// <summary>
		/// Numeric codes passed to new Result(...) to classify failures in this applet. The values
		/// 0 through 10 are distinct. This file uses NULLComponent, FAILEDOperation, FAILEDLoad,
		/// NULLGridState and LOSTSessionState.
		/// </summary>
		public struct ResultCodesApplet
		{
			public const long NULLComponent  = 0;
			public const long FAILEDOperation = 1;
			public const long FAILEDLoad   = 2;
			public const long NOTFOUNDControl  = 3;
			public const long NULLTreeState = 4;
			public const long LOSTSessionState = 5;
			public const long INVALIDDate = 6;
			public const long NULLGridState = 7;
			public const long EXISTDependancy = 8;
			public const long INVALIDDueDate = 9;
			public const long INVALIDDeliquencyDate = 10;
		}

		/// <summary>
		/// The values are set explicitly, so their order in the source does not decide them:
		/// CREATE_BILL_TYPE is 1 even though MODIFY_BILL_TYPE, which is 2, is listed first.
		/// </summary>
		private enum enumFORM_MODE
		{
			MODIFY_BILL_TYPE = 2,
			CREATE_BILL_TYPE = 1,
			REMOVE_BILL_TYPE = 3,
			NO_ACTION = 4
		}
		/// <summary>
		/// Numbering starts at 1, so the enum's default value 0 matches no named member.
		/// </summary>
		private enum enumSHOW_MODE
		{
			FUTURE_Only = 1,
			Expired_Only = 2,
			Current_Only = 3
		}

		/// <summary>
		/// Expects at least one argument. p_BillDetails[0] names the tab for FillTab, and an empty
		/// array throws. The exception collection is loaded only after the tab has filled without
		/// error.
		/// </summary>
		public Result swap_ExceptionSection(params object[] p_BillDetails)
		{
			Result objResult = Result.Success;
			objResult = objResult + FillTab( VContext.SourceID, H.Converter.CastToString(p_BillDetails[0]),
				this.PagePath + m_BILL_EXCEPTIONS_ASCX );
			if(objResult.IsSuccess)
			{
				objResult = objResult + LoadBatchProcessExceptionCollection();
			}
			// Equals(object, object) compares the boxed state value, so a missing (null) or false
			// "ViewOnly" value skips FindChildControl. Only a stored true runs it.
			if (Equals(GetStateValue("ViewOnly"), true)) objResult += FindChildControl(Page);
			return (objResult);
		}

		/// <summary>
		/// Handles a row deleted from the exceptions grid. If any user exceptions are linked to
		/// that batch-process exception, a LINKToUserException message is shown and the grid is
		/// refreshed without deleting anything. Otherwise the key is kept in state and the user is
		/// asked to confirm, with OnConfirmDisassociateUserExceptionCode as the callback.
		/// </summary>
		public Result OnDeleteBatchProcessException()
		{
			Result objResult = Result.Success;
			GridState objGridState = (GridState)GetControlValueContaining(m_BILLEXCEPTIONSGrid);
			if (objGridState != null)
			{
				// Assumes the grid reported at least one deleted key. Only the first key is
				// handled, even if several rows were deleted.
				String strKey = H.Converter.CastToString(objGridState.DeletedKeys[0]);
				IUserExceptionCollection objExceptionColl = NewComponent(m_USER_EXCEPTIONS_Moniker, CurrentUser) as IUserExceptionCollection;

				if( objExceptionColl != null )
				{
					// The deleted key selects which linked user exceptions Load returns. Count > 0
					// below means the link still exists.
					objExceptionColl.BatchProcessException = H.Converter.CastToInt(strKey);
					objResult = objResult + objExceptionColl.Load();
					if( objResult.IsSuccess )
					{
						if( objExceptionColl.Count > 0 )
						{
							objResult = objResult + DisplayMessage("LINKToUserException",m_SCREENTitle,NullDefault.StringDefault);
							if(objResult.IsSuccess)
							{
								objResult = objResult + RefreshExceptionGrid();
							}
						}
						else
						{
							// Must be saved before the prompt. The confirmation callback runs in a
							// later request and reads this key back from state.
							SaveStateValue(m_SESSION_BATCH_PROCESS_EXCEPTION_KEY, strKey);
							objResult = objResult + DisplayMessage("DISASSOCIATEUserExceptionCodeToBillType",m_SCREENTitle, "OnConfirmDisassociateUserExceptionCode");
						}
					}
					else
					{
						objResult = objResult + new Result( this, 
							ResultCodesApplet.FAILEDLoad  ,
							ResultSeverity.Error,
							H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnDeleteBatchProcessExceptionLoadFailonUserExceptionColletionObj") );
					}
				}
				else
				{
					objResult = objResult + new Result( this, 
						ResultCodesApplet.NULLComponent ,
						ResultSeverity.Error,
						H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnDeleteBatchProcessExceptionNullUserExceptionCollectionObj"));
				}
			} 
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLGridState  ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnDeleteBatchProcessExceptionNullGrid"));
			}
			return (objResult);
		}

		/// <summary>
		/// Runs when the disassociate prompt is answered. Only the exact string "Yes" deletes the
		/// record. Any other answer skips the delete but still refreshes the grid, and a null or
		/// empty argument array does nothing and returns success.
		/// </summary>
		public Result OnConfirmDisassociateUserExceptionCode(params object[] p_objInput)
		{
			Result objResult = Result.Success;
			if (p_objInput != null && p_objInput.Length > 0)
			{
				if (H.Converter.CastToString(p_objInput[0]).Equals("Yes"))
				{
					IBatchProcessException objBatchProcessException = NewComponent(m_BATCH_PROCESS_EXCEPTION_Moniker, CurrentUser) as IBatchProcessException;

					if( objBatchProcessException != null )
					{
						int iBatchProcessExceptionKey = GetCurrentIntStateValue(m_SESSION_BATCH_PROCESS_EXCEPTION_KEY);
						// A stored key no greater than NullDefault.IntDefault is treated as lost
						// session state, and a LOSTSessionState error is added instead of
						// deleting.
						if (iBatchProcessExceptionKey > NullDefault.IntDefault)
						{
							objBatchProcessException.BatchProcessExceptionKey = iBatchProcessExceptionKey;
							// The record is loaded by key before DeleteBatchProcessException, and
							// the delete runs only if that load succeeded.
							objResult = objResult + objBatchProcessException.LoadByKey();
							if(objResult.IsSuccess)
								objResult = objResult + objBatchProcessException.DeleteBatchProcessException();
						}
						else
						{
							objResult = objResult + new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error, H.ServerApplication.Strings.LoadLocalString("OnConfirmDisassociateLineItemSetupSessionStateLost"));
						}
					}
					else
					{
						objResult = objResult + new Result( this, 
							ResultCodesApplet.NULLComponent ,
							ResultSeverity.Error,
							H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnConfirmDisassociateUserExceptionCodeNullProcessExceptionObj"));
					}
				}
				// Runs for every answer and after any failure above, so the grid always shows what
				// is currently stored.
				objResult = objResult + RefreshExceptionGrid();
			}
			return (objResult);
		}

		/// <summary>
		/// Reloads the exception collection and then redraws the grid from it. A failed load skips
		/// the redraw and adds FAILEDLoad on top of the load's own error.
		/// </summary>
		private Result RefreshExceptionGrid()
		{
			Result objResult = Result.Success;
			objResult = objResult + LoadBatchProcessExceptionCollection();
			if( objResult.IsSuccess )
			{
				GridState objGridState = (GridState)GetControlValueContaining(m_BILLEXCEPTIONSGrid);
				if (objGridState != null)
				{
					objResult = objResult + objGridState.Refresh(true);
				}
				else
				{
					objResult = objResult + new Result( this, 
						ResultCodesApplet.NULLGridState  ,
						ResultSeverity.Error,
						H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridNullGrid"));
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.FAILEDLoad  ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridCollectionObjLoadFail") );
			}
			return (objResult);
		}

		/// <summary>
		/// Fills the shared collection stored in CompList under m_BATCH_PROCESS_EXCEPTIONS with the
		/// exceptions of the current bill type. The refresh and swap methods call this.
		/// </summary>
		private Result LoadBatchProcessExceptionCollection()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;
			IBatchProcessExceptionCollection objBatchExceptions = CompList.GetByID(m_BATCH_PROCESS_EXCEPTIONS) as IBatchProcessExceptionCollection;

			if( objBillType != null && objBatchExceptions != null )
			{
				// When the bill type has no key (it equals NullDefault.IntDefault), nothing is
				// loaded and the result stays a success, so the collection keeps its earlier
				// contents.
				if( objBillType.BillTypeKey != NullDefault.IntDefault )
				{
				 	objResult = objResult + objBatchExceptions.LoadBillTypeExceptions( objBillType.BillTypeKey );
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_LoadBatchProcessExceptionCollectionNullCollectionObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Applies a severity change made in the exceptions grid. Only the first updated row is
		/// read. None is rejected with a message. For exceptions whose process type is not
		/// Validation, Warning3 and FailPayment are refused with a message box and the record is
		/// left unchanged. Every other case loads the record by key, sets the severity and updates
		/// it.
		/// </summary>
		public Result OnChangeBatchProcessException()
		{
			Result objResult = Result.Success;
			GridState objGridState = (GridState)GetControlValueContaining(m_BILLEXCEPTIONSGrid);
			if (objGridState != null)
			{
				if (objGridState.UpdatedRows.Count > 0)
				{
					string strSeverityLevel = H.Converter.CastToString(objGridState.UpdatedRows[0].Cells["gcProceedTo"].Value);
					// Enum.Parse needs the cell text to be a member name or a numeric string,
					// matched case-sensitively. Any other text throws ArgumentException rather
					// than adding an error result.
					UserExceptionSeverityLevel userExceptionSeverity = (UserExceptionSeverityLevel) Enum.Parse(typeof(UserExceptionSeverityLevel), strSeverityLevel);
					if (userExceptionSeverity == UserExceptionSeverityLevel.None)
					{
						objResult = objResult + DisplayMessage("INVALIDSeverityLevel",m_SCREENTitle,NullDefault.StringDefault);
					}
					else
					{
						int iKey = H.Converter.CastToInt(objGridState.UpdatedRows[0].Cells["gcBatchProcessExceptionKey"].Value);
						IBatchProcessException objBatchprocessException = NewComponent(m_BATCH_PROCESS_EXCEPTION_Moniker, CurrentUser) as IBatchProcessException;

						if( objBatchprocessException != null )
						{
							objBatchprocessException.BatchProcessExceptionKey = iKey;
							objResult = objResult + objBatchprocessException.LoadByKey();
							if (objResult.IsSuccess)
							{
								// Starts as true so that Validation-type exceptions and allowed
								// levels fall through to the update. It is cleared only in the
								// refused case.
								bool procTypeFlag = true;
								if(objBatchprocessException.UserExceptionCode.ProcessType != UserExceptionProcessType.Validation)
								{
									if (userExceptionSeverity == UserExceptionSeverityLevel.Warning3 ||
										userExceptionSeverity == UserExceptionSeverityLevel.FailPayment)
									{
										procTypeFlag = false;
										string strErrorInfo = NullDefault.StringDefault;
										objResult = objResult + 
											H.ServerApplication.Strings.LoadLocalString (	ref strErrorInfo, this, 
											m_USEREXCEPTION_LEVELTHREEFOUR_NOTSUPPORTED ); 
										objResult = objResult + OpenMessageBox( strErrorInfo );
									}
								}
								if(procTypeFlag)
								{
									objBatchprocessException.SeverityLevel = userExceptionSeverity;
									objResult = objResult + objBatchprocessException.Update();
								}
							}
						}
						else
						{
							objResult = objResult + new Result( this, 
								ResultCodesApplet.NULLComponent ,
								ResultSeverity.Error,
								H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnChangeBatchProcessExceptionNullObj"));
						}
					}

				}
				// Runs whenever grid state exists, even when no rows were updated or the update
				// failed, so refused edits are reset on screen.
				objResult = objResult + RefreshExceptionGrid();
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLGridState  ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnChangeBatchProcessExceptionGridNotFound"));
			}
			return (objResult);
		}

		/// <summary>
		/// Opens the user-exception-code search popup, passing the bill type key. Rows picked there
		/// are saved by OnClosedUserExceptionCode when the popup closes.
		/// </summary>
		public Result OnAddUserExceptionCode()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet
				(
					"Welririx.Core.BatchProcessing.UserExceptionCodeSearchPopUpApplet",
					new EventDelegate( this.OnClosedUserExceptionCode ),
					new object[] { objBillType.BillTypeKey }
				);
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnAddUserExceptionCodeNullObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Opens the line-item search limited by the Adjustment indicator, "CR" and the bill type's
		/// billing family. OnCloseAdjustmentTypePopup receives the choice.
		/// </summary>
		public Result OnClickAdjustmentTypePopup()
		{
			Result objResult = Result.Success;

			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet("Welririx.Billing.LineItemSearchApplet",
					new EventDelegate( this.OnCloseAdjustmentTypePopup ),
					new object[] { LineItemSetupTypeIndicator.Adjustment, "CR", objBillType.BillingFamily });
			}
			else
				objResult = objResult + new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillType component is Null in OnClickAdjustmentTypePopup()." );

			return objResult;
		}

		/// <summary>
		/// Copies the code and key of the first selected row into the write-off's
		/// DefaultAdjustmentCode. If the popup returns no GridState or no selected row, nothing
		/// changes and the result is a success.
		/// </summary>
		public Result OnCloseAdjustmentTypePopup(params object[] p_objAdjustmentType)
		{
			Result objResult = Result.Success;

			if (p_objAdjustmentType != null && p_objAdjustmentType.Length > 0 && p_objAdjustmentType[0] is GridState)
			{
				GridState objGridState = p_objAdjustmentType[0] as GridState;
				if( objGridState != null && objGridState.SelectedRows.Count > 0 )
				{
					IBillTypeWriteOff objBillTypeWriteOff = this.CompList.GetByID( m_BILL_TYPE_WRITEOFF ) as IBillTypeWriteOff;

					if( objBillTypeWriteOff != null )
					{
						objBillTypeWriteOff.DefaultAdjustmentCode.Code = Converter.CastToString( objGridState.SelectedRows[0].Cells["LineItemSetup.Code"].Value );
						objBillTypeWriteOff.DefaultAdjustmentCode.LineItemSetupKey = Converter.CastToInt( objGridState.SelectedRows[0].Cells["LineItemSetup.LineItemSetupKey"].Value );
					}
					else
						objResult = objResult + new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null object BillTypeWriteOff in OnCloseAdjustmentTypePopup()." );

				}
			}
			return objResult;
		}

		/// <summary>
		/// Keeps the adjustment key in step with a typed adjustment code. An empty code (equal to
		/// NullDefault.StringDefault) sets the key to 1. Any other code is looked up among line
		/// item setups by exact code.
		/// </summary>
		public Result OnTextChangeAdjustmentType()
		{
			Result objResult = Result.Success;
			IBillTypeWriteOff objBillTypeWriteOff = this.CompList.GetByID( m_BILL_TYPE_WRITEOFF ) as IBillTypeWriteOff;

			if( objBillTypeWriteOff != null )
			{
				if( objBillTypeWriteOff.DefaultAdjustmentCode.Code == NullDefault.StringDefault )
					objBillTypeWriteOff.DefaultAdjustmentCode.LineItemSetupKey = 1;
				else
				{
					ILineItemSetup objLISU = NewComponent( m_LINE_ITEM_SETUPMoniker, CurrentUser ) as ILineItemSetup;
					DBOperativeCollection objCollection = new DBOperativeCollection();

					// Filters line item setups where LineItemSetup.Code equals the typed code. For
					// example, typing "ADJ1" loads the setup whose code is "ADJ1".
					objCollection.Add(new IDOperativeByCommonID("Billing", "LineItemSetup.Code", ComparisonOperator.Equal, objBillTypeWriteOff.DefaultAdjustmentCode.Code));

					objResult = objResult + objLISU.Load(objCollection);

					if( objResult.IsSuccess )
					{
						// A load can succeed and still report no matching row. In that case a
						// validation message is attached to the adjustment-type edit box and the
						// previous key stays unchanged.
						if( objResult.IsNoDataFound )
						{
							string strError = NullDefault.StringDefault;
							objResult = objResult + LoadLocalString( ref strError, "WriteOffAdjustmentTypeInvalid" );

							objResult = objResult + Page.AddCommand( new CmdSetValidationMsg( GetDecoratedName( m_WRITEOFFADJUSTMENTTYPEEditBox ), strError ) );
						}
						else
						{
							objBillTypeWriteOff.DefaultAdjustmentCode.LineItemSetupKey = objLISU.LineItemSetupKey;
						}
					}
				}
			}

			return objResult;
		}

		/// <summary>
		/// Saves the exception codes picked in the search popup. One exception is built per
		/// selected row, with the bill type key as Process and severity Notify. Adding stops at the
		/// first failure. The whole batch is saved in one AddBatchProcessExceptions call only if
		/// every add succeeded and at least one was added. For example, with three rows where the
		/// second add fails, the loop breaks, nothing is saved, FAILEDOperation is added and the
		/// grid is still refreshed.
		/// </summary>
		public Result OnClosedUserExceptionCode(params object[] p_objUserExceptions)
		{
			Result objResult = Result.Success;
			if  (p_objUserExceptions != null && p_objUserExceptions.Length > 0 && p_objUserExceptions[0] is GridState)
			{
				GridState objGridState = (GridState)p_objUserExceptions[0];				
				IBatchProcessExceptionCollection objUserExceptions = NewComponent(m_BATCH_PROCESS_EXCEPTIONS_Moniker, CurrentUser) as IBatchProcessExceptionCollection;
				IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;
				if( objUserExceptions != null && objBillType != null)
				{
					for( int count = 0; count < objGridState.SelectedRows.Count ; count++)
					{
						IBatchProcessException objException = NewComponent(m_BATCH_PROCESS_EXCEPTION_Moniker, CurrentUser) as IBatchProcessException;
						// A row whose component could not be created is skipped silently and does
						// not stop the loop.
						if( objException != null )
						{
							objException.UserExceptionCode.UserExceptionCodeKey = Converter.CastToInt(objGridState.SelectedRows[count].Cells["UserExceptionCode.UserExceptionCodeKey"].Value);
							objException.Process = objBillType.BillTypeKey;
							objException.SeverityLevel = UserExceptionSeverityLevel.Notify;
							objResult = objResult + objUserExceptions.Add(objException);
						}
						if(!objResult.IsSuccess)
							break;
					}
					if(objResult.IsSuccess && objUserExceptions.Count > 0)
					{
						objResult = objResult + objUserExceptions.AddBatchProcessExceptions();
					}
					if(!objResult.IsSuccess)
					{
						objResult = objResult + new Result( this, 
							ResultCodesApplet.FAILEDOperation  ,
							ResultSeverity.Error,
							H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnClosedUserExceptionCodeUnabletoSave"));
					}
					// Runs after both success and failure, so the grid shows what was actually
					// stored.
					objResult = objResult + RefreshExceptionGrid();
				}
				else
				{
					objResult = objResult + new Result( this, 
						ResultCodesApplet.NULLComponent ,
						ResultSeverity.Error,
						H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnClosedUserExceptionCodeNullObj"));
				}
			}
			return (objResult);
		}

		/// <summary>
		/// Same flow as swap_ExceptionSection, but for the inserts tab. It needs at least one
		/// argument, and the insert collection loads only after the tab fills.
		/// </summary>
		public Result swap_InsertsSetup(params object[] p_BillDetails)
		{
			Result objResult = Result.Success;
			objResult = objResult + FillTab( VContext.SourceID, H.Converter.CastToString(p_BillDetails[0]),
				this.PagePath + m_BILL_INSERTS_ASCX );
			if(objResult.IsSuccess)
			{
				objResult = objResult + LoadBillTypeInsertCollection();
			}
			if (Equals(GetStateValue("ViewOnly"), true)) objResult += FindChildControl(Page);
			return (objResult);
		}
		/// <summary>
		/// Opens the insert setup popup with only the bill type key. OnChangeBillTypeInsert opens
		/// the same popup but also passes the insert key.
		/// </summary>
		public Result OnAddBillTypeInsert()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet
				(
					"Welririx.Billing.BillTypeInsertSetupApplet",
					new EventDelegate( this.OnClosedInsertsPopup ),
					new object[] { objBillType.BillTypeKey }
				);
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnAddBillTypeInsertNullObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Deletes the insert whose key the grid reports first among its deleted keys, using the
		/// shared setup component in CompList. If there is no grid state, the method returns
		/// success without doing anything.
		/// </summary>
		public Result OnDeleteBillTypeInsert()
		{
			Result objResult = Result.Success;
			GridState objGridState = (GridState)GetControlValueContaining(m_BILLTYPEINSERTSGrid);
			if (objGridState != null)
			{
				String strKey = H.Converter.CastToString(objGridState.DeletedKeys[0]);
				// This is a direct cast, so a missing entry gives null and reaches the else
				// branch, but an entry of another type throws InvalidCastException.
				IBillTypeInsertSetup objInsertSetup = (IBillTypeInsertSetup)CompList.GetByID(m_BILL_TYPE_INSERT_SETUP);

				if( objInsertSetup != null )
				{
					objInsertSetup.BillTypeInsertSetupKey = Converter.CastToInt(strKey);
					objResult = objResult + objInsertSetup.Delete();
					// A delete that reports success with code 2018 is still treated as a failure,
					// and an error result with code 9127998 is added.
					if(objResult.IsSuccess&&objResult.Code == 2018 )
					{
						objResult = objResult + new Result( this, 9127998, ResultSeverity.Error, "Delete failed in OnDeleteBillTypeInsert()." );
					}
					// Runs whether or not the delete succeeded, so the grid shows what is
					// currently stored.
					objResult = objResult + RefreshBillTypeInsertsGrid();
				}
				else
				{
					objResult = objResult + new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL BillTypeInsertSetup component in CompList in OnDeleteBillTypeInsert()." );
				}
			}
			return (objResult);
		}

		/// <summary>
		/// p_iKey is passed as the second popup argument after the bill type key. When the popup
		/// closes, OnClosedInsertsPopup refreshes the grid.
		/// </summary>
		public Result OnChangeBillTypeInsert(int p_iKey)
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet
				(
					"Welririx.Billing.BillTypeInsertSetupApplet",
					new EventDelegate( this.OnClosedInsertsPopup ),
					new object[] { objBillType.BillTypeKey, p_iKey }
				);
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnAddUserExceptionCodeNullObj"));
			}
			return (objResult);
		}

		/// <summary>
		/// Ignores anything the popup returns and only reloads and redraws the inserts grid.
		/// </summary>
		public Result OnClosedInsertsPopup(params object[] p_objInserts)
		{
			Result objResult = Result.Success;
			objResult = objResult + RefreshBillTypeInsertsGrid();
			return (objResult);
		}

		/// <summary>
		/// Fills the insert collection in CompList for the current bill type. A bill type without a
		/// key loads nothing and stays a success.
		/// </summary>
		private Result LoadBillTypeInsertCollection()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;
			IBillTypeInsertSetupCollection objBillTypeInserts = CompList.GetByID(m_BILL_TYPE_INSERTS) as IBillTypeInsertSetupCollection;

			if( objBillType != null && objBillTypeInserts != null )
			{
				if( objBillType.BillTypeKey != NullDefault.IntDefault )
				{
					objResult = objResult + objBillTypeInserts.LoadBillTypeInsertSetupCollection( objBillType.BillTypeKey );
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_LoadBatchProcessExceptionCollectionNullCollectionObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Reloads the insert collection and then refreshes the inserts grid. A failed load skips
		/// the refresh and adds FAILEDLoad.
		/// </summary>
		private Result RefreshBillTypeInsertsGrid()
		{
			Result objResult = Result.Success;
			objResult = objResult + LoadBillTypeInsertCollection();
			if( objResult.IsSuccess )
			{
				GridState objGridState = (GridState)GetControlValueContaining(m_BILLTYPEINSERTSGrid);
				if (objGridState != null)
				{
					objResult = objResult + objGridState.Refresh(true);
				}
				else
				{
					objResult = objResult + new Result( this, 
						ResultCodesApplet.NULLGridState  ,
						ResultSeverity.Error,
						H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridNullGrid"));
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.FAILEDLoad  ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridCollectionObjLoadFail") );
			}
			return (objResult);
		}

		/// <summary>
		/// Same flow as the other swap_ methods, for the messages tab. It reads p_BillDetails[0]
		/// and loads the message collection only when the tab fills without error.
		/// </summary>
		public Result swap_MessagesSetup(params object[] p_BillDetails)
		{
			Result objResult = Result.Success;
			objResult = objResult + FillTab( VContext.SourceID, H.Converter.CastToString(p_BillDetails[0]),
				this.PagePath + m_BILL_MESSAGES_ASCX );
			if(objResult.IsSuccess)
			{
				objResult = objResult + LoadBillTypeMessageCollection();
			}
			if (Equals(GetStateValue("ViewOnly"), true)) objResult += FindChildControl(Page);
			return (objResult);
		}
		/// <summary>
		/// Opens the message setup popup with the bill type key. OnClosedMessagesPopup refreshes
		/// the grid when the popup closes.
		/// </summary>
		public Result OnAddBillTypeMessage()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet
				(
					"Welririx.Billing.BillTypeMessagesSetupApplet",
					new EventDelegate( this.OnClosedMessagesPopup ),
					new object[] { objBillType.BillTypeKey }
				);
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("BillTypeMessagesSetupApplet_OnAddBillTypeMessageNullObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Deletes the message whose key the grid reports first among its deleted keys, using the
		/// shared setup component in CompList. If there is no grid state, the method returns
		/// success without doing anything.
		/// </summary>
		public Result OnDeleteBillTypeMessage()
		{
			Result objResult = Result.Success;
			GridState objGridState = (GridState)GetControlValueContaining(m_BILLTYPEMESSAGESGrid);
			if (objGridState != null)
			{
				String strKey = H.Converter.CastToString(objGridState.DeletedKeys[0]);
				IBillTypeMessagesSetup objMessageSetup = (IBillTypeMessagesSetup)CompList.GetByID(m_BILL_TYPE_MESSAGE_SETUP);

				if( objMessageSetup != null )
				{
					objMessageSetup.BillTypeMessagesSetupKey = Converter.CastToInt(strKey);
					objResult = objResult + objMessageSetup.Delete();
					// As with inserts, a successful delete result with code 2018 is turned into an
					// error, here with code 9141997. The grid is refreshed afterwards either way.
					if(objResult.IsSuccess&& objResult.Code == 2018 )
					{
						objResult = objResult + new Result( this, 9141997, ResultSeverity.Error, "Delete Fails in OnDeleteBillTypeMessage()." );
					}
					objResult = objResult + RefreshBillTypeMessagesGrid();
				}
				else
				{
					objResult = objResult + new Result( this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "NULL BillTypeMessagesSetup component in CompList in OnDeleteBillTypeMessage()." );
				}
			}
			return (objResult);
		}

		/// <summary>
		/// p_iKey is passed as the second popup argument after the bill type key.
		/// </summary>
		public Result OnChangeBillTypeMessage(int p_iKey)
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;

			if( objBillType != null )
			{
				objResult = objResult + CallChildApplet
				(
					"Welririx.Billing.BillTypeMessagesSetupApplet",
					new EventDelegate( this.OnClosedMessagesPopup ),
					new object[] { objBillType.BillTypeKey, p_iKey }
				);
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_OnAddUserExceptionCodeNullObj"));
			}
			return (objResult);
		}

		/// <summary>
		/// Ignores the popup's return values and only reloads and redraws the messages grid.
		/// </summary>
		public Result OnClosedMessagesPopup(params object[] p_objMessages)
		{
			Result objResult = Result.Success;
			objResult = objResult + RefreshBillTypeMessagesGrid();
			return (objResult);
		}

		/// <summary>
		/// Fills the message collection in CompList for the current bill type. Nothing is loaded
		/// when the bill type key equals NullDefault.IntDefault.
		/// </summary>
		private Result LoadBillTypeMessageCollection()
		{
			Result objResult = Result.Success;
			IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;
			IBillTypeMessagesSetupCollection objBillTypeMessages = CompList.GetByID(m_BILL_TYPE_MESSAGES) as IBillTypeMessagesSetupCollection;

			if( objBillType != null && objBillTypeMessages != null )
			{
				if( objBillType.BillTypeKey != NullDefault.IntDefault )
				{
					 objResult = objResult + objBillTypeMessages.LoadBillTypeMessagesSetupCollection( objBillType.BillTypeKey );
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.NULLComponent ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_LoadBatchProcessExceptionCollectionNullCollectionObj"));
			}

			return (objResult);
		}

		/// <summary>
		/// Reloads the message collection and then refreshes the messages grid. A failed load skips
		/// the refresh and adds FAILEDLoad.
		/// </summary>
		private Result RefreshBillTypeMessagesGrid()
		{
			Result objResult = Result.Success;
			objResult = objResult + LoadBillTypeMessageCollection();
			if( objResult.IsSuccess )
			{
				GridState objGridState = (GridState)GetControlValueContaining(m_BILLTYPEMESSAGESGrid);
				if (objGridState != null)
				{
					objResult = objResult + objGridState.Refresh(true);
				}
				else
				{
					objResult = objResult + new Result( this, 
						ResultCodesApplet.NULLGridState  ,
						ResultSeverity.Error,
						H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridNullGrid"));
				}
			}
			else
			{
				objResult = objResult + new Result( this, 
					ResultCodesApplet.FAILEDLoad  ,
					ResultSeverity.Error,
					H.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_RefreshExceptionGridCollectionObjLoadFail") );
			}
			return (objResult);
		}
	}
}
