/*
 * Runs the bill type setup screen. SetDefaultValues creates an empty business component for the
 * bill type, its collections, line items, inserts, messages, write-off and batch exceptions, and
 * registers each one in CompList under a string ID. Handlers later fetch these components by the
 * same IDs. InitView checks the user's access and seeds session state with the form mode, the bill
 * type key and the caller marker, and CleanUpStateSettings clears those keys. Lookups and related
 * screens open through CallChildApplet with a close callback, and each callback reads the returned
 * values and then updates the bill type component or reloads grids.
 */
namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Web;
	using System.Web.UI.HtmlControls;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.FormBuilder;
	using Welririx.Core.BatchProcessing;
	using Welririx.Core.Search;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.Core.Exceptions;
	using Welririx.Core.Fees;
	using Welririx.Core.Correspondence;
	using Welririx.Core.Security;

	/// <summary>
	/// Summary description for ManageBillTypeApplet.
	/// </summary>
	public partial class ManageBillTypeApplet : VisualApplet
	{

		#region "Define Moniker Constants"
		// define applet components
		private const string m_BILL_TYPE_SETUP = "BillType"; 
		private const string m_BILL_TYPE_SETUPS = "BillTypes"; 
		private const string m_LINE_ITEM_SETUP = "LineItemSetup"; 
		private const string m_LINE_ITEM_SETUPS = "LineItemSetups";
		private const string m_BILL_TYPE_LINE_ITEM_SETUP = "BillTypeLineItemSetup"; 
		private const string m_USEREXCEPTION_LEVELTHREEFOUR_NOTSUPPORTED = "LevelThreeFourNotSupported";

		// Batch Process Exceptions
		private const string m_BATCH_PROCESS_EXCEPTIONS = "BatchProcessExceptionCollection"; //collection of BatchProcessException objects
		
		// monikers for applet components
		private const string m_BILL_SETUPSMoniker = "Welririx.Billing.BillCollection";
		/// <summary>
		/// Type monikers passed to NewComponent, which creates each business component by name. The
		/// result is cast with "as", so a moniker that does not resolve to the expected interface
		/// gives null and the component is silently skipped.
		/// </summary>
		private const string m_BILL_TYPE_SETUPMoniker = "Welririx.Billing.BillType";
		private const string m_BILL_TYPE_SETUPSMoniker = "Welririx.Billing.BillTypeCollection";
		private const string m_BILL_TYPE_LINE_ITEM_SETUPMoniker = "Welririx.Billing.BillTypeLineItemSetup";
		private const string m_BILL_TYPE_LINE_ITEM_SETUPSMoniker = "Welririx.Billing.BillTypeLineItemSetupCollection";
		private const string m_LINE_ITEM_SETUPMoniker = "Welririx.Billing.LineItemSetup";
		private const string m_LINE_ITEM_SETUPSMoniker = "Welririx.Billing.LineItemSetupCollection";
        private const string m_BATCH_PROCESS_EXCEPTIONS_Moniker = "Welririx.Core.BatchProcessing.BatchProcessExceptionCollection";
        private const string m_BATCH_PROCESS_EXCEPTION_Moniker = "Welririx.Core.BatchProcessing.BatchProcessException";
        private const string m_USER_EXCEPTIONS_Moniker = "Welririx.Core.BatchProcessing.UserExceptionCollection";

		private const string m_HANSENEVENTMoniker = "Welririx.Core.WelririxEvent";
		private const string m_EVENTHANDLERSMoniker = "Welririx.Core.EventHandlerCollection";

		// FormulaPopup Applets
		private const string m_FORMULAPOPUPBILLTYPEApplet = "Welririx.Billing.BillTypeFormulaPopupApplet";

		// Search Applets
		private const string m_SEARCHLINEITEMApplet = "Welririx.Billing.BillTypeLineItemsAssociationApplet";
		/// <summary>
		/// Applet names passed to CallChildApplet, which opens the named applet and later invokes
		/// the given EventDelegate with its return values.
		/// </summary>
		private const string m_BILLTYPELINEITEMPAYORDERApplet = "Welririx.Billing.BillTypeLineItemPayOrderApplet";
		private const string m_BILLTYPELINEITEMPRINTORDERApplet = "Welririx.Billing.BillTypeLineItemPrintOrderApplet";
		private const string m_LINEITEMApplet = "Welririx.Billing.ManageLineItemApplet";
		private const string m_SEARCHBILLTYPEApplet = "Welririx.Billing.TransactionLookupBillTypePopupApplet";

		// Penalty Code POPUP Applet
		private const string m_PenaltyCode_POPUPApplet = "Welririx.Billing.ManagePenaltyCodePopupApplet";

		// Waive Penalty Code POUP Applet
		private const string m_WaivePenaltyCode_POPUPApplet = "Welririx.Billing.WaivePenaltyCodePopupApplet";

		#endregion

		#region "Define Control ID Constants"

		// Drop Down Boxes
		private const string m_TRACKBILLEDREADINGSDropDown = "ddBilledReadings";
		private const string m_PaymentApplicationRule = "ddPaymentApplicationRule";
		
		//line items grid
		private const string m_BILLLINEITEMSGrid = "gdBillLineItems";
		private const string m_EXPIREDATEEditBox = "ebExpireDate";
		private const string m_EFFECTIVEDATEEditBox = "ebEffectiveDate";

		//bill type tree and bill type editbox
		private const string m_BILLTYPEEditBox = "ebBillType";
		/// <summary>
		/// Control IDs in the page markup. The values must match the markup IDs exactly, or lookups
		/// such as SetControlValue and GetControlValueContaining will not find the control.
		/// </summary>
		private const string m_BILLTYPETREE_Id = "trBillType"; //tree in ManageBillType.aspx
		private const string m_ROOT = "Root";
		private const string m_DUEDATEDAYSEditBox = "ebDueDateDays";
		private const string m_DELIQUENCYDATEDAYSEditBox = "ebDelinquentDateDays";
		private const string m_PENALTYEditBox = "ebPenaltyCode";
		private const string m_WAIVEPENALTYEditBox = "ebWaivePenaltyCode";
		private const string m_BILLCORRESPONDENCESETUPEditBox = "ebBillCorrespondenceSetup";
		private const string m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY = "ddbDiscountPenalty";
		private const string m_EARLYPAYMENTDISCOUNTVARIANCEEditBox = "ebEarlyPaymentDiscountVariance";
		private const string m_EARLYPAYMENTDISCOUNTDATEEditBox = "ebEarlyPaymentDiscountDate";
		private const string m_EARLYPAYMENTDISCOUNTFORMULAEditBox = "ebEarlyPaymentDiscountFormula";
		private const string m_PENALTYMINAMTEditBox = "ebMinAmount";
		private const string m_PENALTYMAXAMTEditBox = "ebMaxAmount";
		private const string m_DUEDATEDAYSFORMULAEditBox = "ebDueDate";
		private const string m_DELIQUENCYDATEFORMULAEditBox = "ebDelinquentDate";
		private const string m_CONDITIONFORMULAEditBox = "ebCondition";
		private const string m_VIEWBILLFORMULAEditBox = "ebViewBillImage";
		private const string m_DROPBALANCEFROMEditBox = "ebDropBalanceFrom";
		private const string m_BILLEXCEPTIONSGrid = "grdBillExceptions";
		//applet label
		private const string m_EXPIREDLINEITEMSLabel = "lblExpiredLineItems";
		private const string m_WRITEOFFADJUSTMENTTYPEEditBox = "ebAdjustmentType";
		#endregion

		#region "Define Event Names"

		/// <summary>
		/// Names of the formula events raised for the bill type's condition, due date, delinquent
		/// date and view-bill formulas.
		/// </summary>
		private const string m_EVTNAMECondition = "BillTypeConditionFormula";
		private const string m_EVTNAMEDueDate = "DueDateFormula";
		private const string m_EVTNAMEDeliquencyDate = "DelinquentDateFormula";
		private const string m_EVTNAMEViewBill = "ViewBillImage";

		#endregion

		#region "Define Page Control Constants"

		// aspx page name -- default
		private const string m_BillType_PAGEURL = "ManageBillType.aspx"; 				// search page
		private const string m_BILLTYPESETUP_INFORMATION_PAGEName = "UpdateBillTypeInformation.aspx"; 	// find/view page
		private const string m_ADDBILLTYPESETUP_INFORMATION_PAGEName = "AddBillTypeInformation.aspx"; 	// add page

		// ascx file(s) -- must match extact name of the ascx and be in the same locale as the aspx 
		private const string m_BILL_LINEITEMS_ASCX = "/BillTypeLineItems.ascx";
		private const string m_PRINT_PAY_ORDER_ASCX = "/PrintPayOrder.ascx";
		private const string m_BILLTYPEINFO_ASCX = "/BillTypeDetails.ascx";
		private const string m_BILLTYPECOMMENTS_ASCX = "/BillTypeComments.ascx";
		private const string m_BILLTYPESURDISCLINEITEMSETUP_ASCX = "/BillTypeSurchargeDiscountLineItemSetups.ascx";
		private const string m_BILLTYPEDELINQUENCY_ASCX = "/BillTypeDelinquency.ascx";
		private const string m_BILL_EXCEPTIONS_ASCX = "/BillTypeExceptions.ascx";
 
		/// <summary>
		/// Window title, width and height passed to OpenModalWindow. InitView(object) uses
		/// m_PAGE_WIDTH and m_PAGE_HIGHT_UPDATE when it opens the update page.
		/// </summary>
		private const string m_SCREENTitle = "Bill Type Setup"; 		// title of the window
		private const int m_PAGE_WIDTH = 756;
		private const int m_PAGE_HIGHT_UPDATE = 880;
		private const int m_PAGE_HIGHT_ADD = 880;
		private const string m_STATIC_BILL_TYPE_desc = "Bill Type Family";

		// context menu names
		private const string m_CREATE_BILL_TYPE_ContextMenu = "Create Bill Type Setup";
		private const string m_MODIFY_BILL_TYPE_ContextMenu = "Update Bill Type Setup";
		private const string m_VIEW_BILL_TYPE_ContextMenu = "View Bill Type Setup";
		private const string m_REMOVE_BILL_TYPE_ContextMenu = "Delete Bill Type Setup";
		#endregion

		#region "Define Session Constants"

		/// <summary>
		/// Session state keys. Each one is cleared in CleanUpStateSettings, so a new key added here
		/// also needs a ClearStateValue call there.
		/// </summary>
		private const string m_SESSION_FORM_MODE = "FormMode";
		private const string m_SESSION_BILLTYPE_KEY = "BillTypeKey";
		private const string m_SESSION_BILLTYPE_ORIGINAL = "BillTypeOriginalValue";
		private const string m_SESSION_BILLTYPE_LINEITEM_GRID ="BillTypeLineItemGridState";
		private const string m_SESSION_EXP_NONEXP_LINEITEM = "ExpNonExpLineItemsState";
		/// <summary>
		/// InitView saves this value under its own name, so the key "CURRENT" holds the string
		/// "CURRENT".
		/// </summary>
		private const string m_SESSION_DISPALY_MODE ="CURRENT";

		// payment application description
		private const string m_SESSION_PAYMENT_APPLICATION ="PaymentApplication_Descriptions";

		// Bath process exceptions
		private const string m_SESSION_BATCH_PROCESS_EXCEPTION_KEY = "BatchProcessExceptionCodeKey";
		#endregion

		// SessionStates for Bill/BillTypes
		private const string m_SESSION_CALLEDFROMBill = "BillType";

		// BillInserts
		private const string m_BILL_INSERTS_ASCX = "/BillTypeInserts.ascx";
		private const string m_BILL_TYPE_INSERT_SETUP = "BillTypeInsertSetup";
		private const string m_BILL_TYPE_INSERT_SETUP_Moniker = "Welririx.Billing.BillTypeInsertSetup";
		private const string m_BILL_TYPE_INSERTS = "BillTypeInsertSetupCollection";
		private const string m_BILLTYPEINSERTSGrid = "grdBillTypeInserts";
		private const string m_BILL_TYPE_INSERTS_Moniker = "Welririx.Billing.BillTypeInsertSetupCollection";

		// BillMessages
		private const string m_BILL_MESSAGES_ASCX = "/BillTypeMessages.ascx";
		private const string m_BILL_TYPE_MESSAGE_SETUP = "BillTypeMessagesSetup";
		private const string m_BILL_TYPE_MESSAGE_SETUP_Moniker = "Welririx.Billing.BillTypeMessagesSetup";
		private const string m_BILL_TYPE_MESSAGES = "BillTypeMessagesSetupCollection";
		private const string m_BILL_TYPE_WRITEOFF = "BillTypeWriteOff";
		private const string m_BILLTYPEMESSAGESGrid = "grdBillTypeMessages";
		private const string m_BILL_TYPE_MESSAGES_Moniker = "Welririx.Billing.BillTypeMessagesSetupCollection";

		#region "Public Properties"
		
		/// <summary>
		/// Builds the manage page address from base.PagePath. The literal is the same as
		/// m_BillType_PAGEURL, so a rename must change both.
		/// </summary>
		protected override string PageUrl
		{
			get
			{	
				return base.PagePath + "/ManageBillType.aspx";
			}
		}
				
		#endregion

		public ManageBillTypeApplet()
		{			

		}

		/// <summary>
		/// This functions adds the main component into the
		/// CompList manually where it has not been added by the
		/// actions/available queries hasn't directly done so
		/// </summary>
		protected override Result SetDefaultValues()
		{
			// Result is combined with +=, so the base class defaults run first. The components
			// below are created only if that step succeeded.
			Result l_Result = Result.Success;
			l_Result += base.SetDefaultValues();

			if (l_Result.IsSuccess)
			{
				// add bill type component. 
				IBillType l_objBillType = 
					NewComponent(m_BILL_TYPE_SETUPMoniker, CurrentUser) as IBillType;
				if(l_objBillType != null)
				{
					CompList.Add( 
                        l_objBillType, 
						m_BILL_TYPE_SETUP);
				}
				// add bill type collection
				IBillTypeCollection l_BillTypes = 
					NewComponent(m_BILL_TYPE_SETUPSMoniker, CurrentUser) as IBillTypeCollection;
				if(l_BillTypes != null)
				{
					CompList.Add( 
						l_BillTypes, 
						m_BILL_TYPE_SETUPS);
				}
	
				// add line item setup collection
				ILineItemSetupCollection l_LineItems = 
					NewComponent(m_LINE_ITEM_SETUPSMoniker, CurrentUser)as ILineItemSetupCollection;
				if(l_LineItems!=null)
				{
					CompList.Add(
						l_LineItems, 
						m_LINE_ITEM_SETUPS);
				}
                
				// add batch process exceptions
				IBatchProcessExceptionCollection l_objBatchExceptions = 
					NewComponent(m_BATCH_PROCESS_EXCEPTIONS_Moniker, CurrentUser) as IBatchProcessExceptionCollection;

				if(l_objBatchExceptions!=null)
				{
					CompList.Add( 
						l_objBatchExceptions, 
						m_BATCH_PROCESS_EXCEPTIONS);
				}

				// collection for BillTypeInsertsSetup
				IBillTypeInsertSetup l_objBillTypeInsertSetup =
					NewComponent(m_BILL_TYPE_INSERT_SETUP_Moniker, CurrentUser) as IBillTypeInsertSetup;
				if(l_objBillTypeInsertSetup != null)
				{
					CompList.Add(
						l_objBillTypeInsertSetup,
						m_BILL_TYPE_INSERT_SETUP);
				}

				// The insert and message setups are each registered twice: once as a single
				// component and once as a collection, under separate IDs.
				IBillTypeInsertSetupCollection l_objBillTypeInserts =
					NewComponent(m_BILL_TYPE_INSERTS_Moniker, CurrentUser) as IBillTypeInsertSetupCollection;
				if(l_objBillTypeInserts != null)
				{
					CompList.Add(
						l_objBillTypeInserts,
						m_BILL_TYPE_INSERTS);
				}

				// collection for BillTypeMessagesSetup
				IBillTypeMessagesSetup l_objBillTypeMessagesSetup =
					NewComponent(m_BILL_TYPE_MESSAGE_SETUP_Moniker, CurrentUser) as IBillTypeMessagesSetup;
				if(l_objBillTypeMessagesSetup != null)
				{
					CompList.Add(
						l_objBillTypeMessagesSetup,
						m_BILL_TYPE_MESSAGE_SETUP);
				}

				IBillTypeMessagesSetupCollection l_objBillTypeMessages =
					NewComponent(m_BILL_TYPE_MESSAGES_Moniker, CurrentUser) as IBillTypeMessagesSetupCollection;
				if(l_objBillTypeMessages != null)
				{
					CompList.Add(
						l_objBillTypeMessages,
						m_BILL_TYPE_MESSAGES);
				}

				// The write-off moniker is written inline rather than held in a constant. The
				// component is stored under m_BILL_TYPE_WRITEOFF.
				IBillTypeWriteOff l_objBillTypeWriteOff =
					NewComponent(
					"Welririx.Billing.BillTypeWriteOff",
					CurrentUser) as IBillTypeWriteOff;
				if(l_objBillTypeWriteOff != null)
				{
					CompList.Add(
						l_objBillTypeWriteOff,
						m_BILL_TYPE_WRITEOFF);
				}

				// collection for LineItems
				ILineItemSetup l_objLineItemSetup
					= NewComponent(m_LINE_ITEM_SETUPMoniker,CurrentUser) as ILineItemSetup;
				if(l_objLineItemSetup!=null)
				{
					CompList.Add(
						l_objLineItemSetup,
						m_LINE_ITEM_SETUP);
				}
			}
			return l_Result;
		}

		/// <summary>
		/// clean up the state values on this Page
		/// </summary>
		protected override void CleanUpStateSettings()
		{			
			// The base cleanup runs first, then every session key this applet writes is removed,
			// so a new visit does not inherit a stale key, grid state or form mode.
			base.CleanUpStateSettings();
			ClearStateValue(m_SESSION_FORM_MODE);
			ClearStateValue(m_SESSION_BILLTYPE_KEY);		
			ClearStateValue(m_SESSION_BILLTYPE_ORIGINAL);
			ClearStateValue(m_SESSION_BILLTYPE_LINEITEM_GRID);
			ClearStateValue(m_SESSION_EXP_NONEXP_LINEITEM);
			ClearStateValue(m_SESSION_DISPALY_MODE);
			ClearStateValue(m_SESSION_CALLEDFROMBill);
			ClearStateValue(m_SESSION_PAYMENT_APPLICATION);
			ClearStateValue(m_SESSION_BATCH_PROCESS_EXCEPTION_KEY);
		}
		
		/// <summary>
		/// This functions validates user access information for login, and 
		/// set the screen title
		/// </summary>
		public override Result InitView()
		{
			// l_Result is still Success when the check inside runs, so SetViewPage runs whenever
			// access is granted. Without the Billing_BillTypeSetup access code the method returns
			// Success but sets no view and no state.
			Result l_Result = Result.Success;

			if(CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeSetup))
			{
				if(l_Result.IsSuccess)
				{
					l_Result += SetViewPage(PageUrl);
				}

				SaveStateValue(m_SESSION_DISPALY_MODE,m_SESSION_DISPALY_MODE);
				// NO_ACTION marks that no add or modify is under way yet. InitView(object) sets
				// MODIFY_BILL_TYPE instead.
				SaveStateValue(m_SESSION_FORM_MODE,enumFORM_MODE.NO_ACTION); 
				SaveStateValue(m_SESSION_CALLEDFROMBill,m_SESSION_CALLEDFROMBill); 
			}

			return l_Result;

		}

		/// <summary>
		/// This function is called from another applet such as the Billing 
		/// Options Setup applet
		/// </summary>
		public Result InitView(object objBillTypeKey)
		{
			Result l_Result = Result.Success;
			// Both the access code and a non-null key are required. If either is missing, the
			// method returns Success and does nothing else.
			if(CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeSetup) && objBillTypeKey != null)
			{				
				int l_iBillTypeKey = Converter.CastToInt(objBillTypeKey);				
				SaveStateValue(m_SESSION_FORM_MODE,enumFORM_MODE.MODIFY_BILL_TYPE);
				SaveStateValue(m_SESSION_BILLTYPE_KEY, l_iBillTypeKey);
				SaveStateValue(m_SESSION_CALLEDFROMBill, "NotBillType");


				// figure out if the current bill component is a bill (not bill type)
				IBillType l_objBillType = CompList.GetByID(m_BILL_TYPE_SETUP) as IBillType;
				if(l_objBillType != null && l_Result.IsSuccess)
				{
					// Opens UpdateBillTypeInformation.aspx at 756 by 880 with the update title.
					// That page reads the bill type key and MODIFY mode saved just above.
					l_Result += OpenModalWindow(base.PagePath + "/" + m_BILLTYPESETUP_INFORMATION_PAGEName,
						m_PAGE_WIDTH,
						m_PAGE_HIGHT_UPDATE,
						m_MODIFY_BILL_TYPE_ContextMenu
						);
				}
                
			}

			return l_Result;

		}

		/// <summary>
		/// This functions handles the Correspondence Setup Lookup
		/// </summary>
		public Result OnClickBillCorrespondenceSetup()
		{
			Result l_Result = Result.Success;
			// The key starts at NullDefault.IntDefault, so a missing bill type component leads to
			// the fallback call in the else branch.
			int l_iBillCorrespondenceProcessKey = NullDefault.IntDefault;

			IBillType l_objBillType = CompList.GetByID(m_BILL_TYPE_SETUP) as IBillType;

			// get the bill correspondence setup key
			if(l_objBillType != null)
			{
				l_iBillCorrespondenceProcessKey 
					= l_objBillType.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey;
			}
			else
			{
				// error due to component being NULL
				l_Result += new Result(
					this, ResultCodesApplet.NULLComponent,
					ResultSeverity.Error,
					"CorrespondenceProcessSetup component is NULL in OnClickBillCorrespondenceSetup().",
					l_Result.Exception);
			}

			// Only a key that is set and greater than 1 is passed to the lookup. For example, key
			// 7 opens the lookup with arguments (7, 0), while key 1 or the default opens it with
			// (1, 2).
			if(l_iBillCorrespondenceProcessKey != NullDefault.IntDefault &&
				l_iBillCorrespondenceProcessKey > 1)
			{
				l_Result += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet",
					new EventDelegate(this.OnClickBillCorrespondenceSetupClosed),
					true, 
					l_iBillCorrespondenceProcessKey,
					0);
			}
			else
			{
				// case when the bill type doesn't exist
				l_Result = Result.Success;
				l_Result += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet",
					new EventDelegate(this.OnClickBillCorrespondenceSetupClosed),
					true, 
					1,
					2);
			}
			return l_Result;
		}

		/// <summary>
		/// This functions handles the Correspondence Setup Lookup
		/// Overload after lookup is closed
		/// </summary>
		public Result OnClickBillCorrespondenceSetupClosed(params Object[] p_Return)
		{
			// The close callback does nothing when the lookup returns no values, so the current
			// correspondence setup stays in place.
			Result l_Result = Result.Success;
			if(p_Return != null && p_Return.Length > 0)
			{
				IBillType l_objBillType = CompList.GetByID(m_BILL_TYPE_SETUP) as IBillType;

				if(l_objBillType != null)
				{
					// A fresh correspondence setup component is created on every return and
					// replaces the bill type's current one, instead of the existing object being
					// edited.
					ICorrespondenceProcessSetup l_objBillCorrespondenceProcessSetup 
						= ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup",
						CurrentUser) as ICorrespondenceProcessSetup;

					if(l_objBillCorrespondenceProcessSetup != null)
					{
						int l_iBillCorrespondenceSetupKey = Converter.CastToInt(p_Return[0]);

						// The same rule as the lookup call: only keys greater than 1 are loaded.
						// For key 1 or the default, the fresh component is assigned without
						// LoadByKey, so the edit box shows the Name of an unloaded component.
						if(l_iBillCorrespondenceSetupKey != NullDefault.IntDefault &&
							l_iBillCorrespondenceSetupKey > 1)
						{
							l_objBillCorrespondenceProcessSetup.CorrespondenceProcessSetupKey
								= l_iBillCorrespondenceSetupKey;
							
							// when the correspondence setup <> default record 
							// load the properties
							l_Result += l_objBillCorrespondenceProcessSetup.LoadByKey();
						}

						// The assignment and the edit box update are skipped if LoadByKey failed,
						// so the bill type keeps its previous setup.
						if(l_Result.IsSuccess)
						{
							// assign the resulting component to the BillCorrespondenceProcessSetup component
							l_objBillType.CorrespondenceProcessSetup = l_objBillCorrespondenceProcessSetup;

							// set values to the edit box
							l_Result += SetControlValue(m_BILLCORRESPONDENCESETUPEditBox,
								l_objBillCorrespondenceProcessSetup.Name); 
						}
					}
					else
					{
						// error due to component being NULL
						l_Result += new Result(
							this, 4425991,
							ResultSeverity.Error,
							"CorrespondenceProcessSetup component is NULL in OnClickBillCorrespondenceSetupClosed().",
							l_Result.Exception);
					}
				}
				else
				{
					// error due to component being NULL
					l_Result += new Result(
						this, ResultCodesApplet.NULLComponent,
						ResultSeverity.Error,
						"CorrespondenceProcessSetup component is NULL in OnClickBillCorrespondenceSetupClosed().",
						l_Result.Exception);
				}

			}
			return l_Result;
		}

		/// <summary>
		/// First loads the component based on the component key.
		/// Then loads the bill type manage applet and fire up the 
		/// view bill operation from the server object
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			// The tab title is set only if the base load succeeded. LoadBillType runs whatever the
			// earlier steps returned, and its result is combined with theirs.
			Result l_Result = Result.Success;
			l_Result += base.InitialLoad();

			if(l_Result.IsSuccess)
			{
				l_Result += SetViewTabTitle("Bill Type");
			}

			l_Result += LoadBillType();

			return l_Result;
		}
				
		protected override Result InitialLoad(string id)
		{
			Result l_Result = Result.Success;
			l_Result += base.InitialLoad(id);
			return l_Result;
		}

		/// <summary>
		/// Walks the child controls and disables the controls
		/// placed inside group areas
		/// </summary>
		private Result FindChildControl(System.Web.UI.Control p_Parent)
		{
			// Recursive walk. For each child that is a GroupArea, its direct children are passed
			// one by one to DisableControls and not searched deeper. Any other child is walked
			// recursively. Once a step fails, the remaining controls are skipped.
			Result l_Result = Result.Success;
			if(l_Result.IsSuccess)
			{
				if(p_Parent!=null)
				{
					foreach(System.Web.UI.Control l_ctlChildControl in p_Parent.Controls)
					{
						if(l_Result.IsSuccess)
						{
							if(l_ctlChildControl is GroupArea)
							{
								// DisableControls is given the enumerator rather than the control
								// and reads Current, so it must be called only after a successful
								// MoveNext.
								IEnumerator l_Enum = l_ctlChildControl.Controls.GetEnumerator();
								while (l_Enum.MoveNext())
								{
									if(l_Result.IsSuccess)
									{
										l_Result += DisableControls(l_Enum);
									}
								}
							}
							else
							{
								l_Result += FindChildControl(l_ctlChildControl);
							} 
						}
					}
				}
			}
			return l_Result;
		}

		/// <summary>
		/// this function disable EditBox, Button, Grid and HTMLComments
		/// </summary>
		/// <param name="idDictionaryEnum"></param>
		/// <returns></returns>
		private Result DisableControls(IEnumerator idDictionaryEnum)
		{
			// Only the listed control types are changed; anything else is left as is. For a Grid,
			// adding and deleting are turned off along with Enabled. For a Button, only a
			// Save-type button or one whose ID ends in "btnLineItemSetupLink" is disabled.
			// EndsWith also matches IDs that carry a prefix. Any exception, such as a Button with
			// a null ID, is returned as a FAILEDOperation result.
			Result l_Result = Result.Success;
			try
			{
				if(idDictionaryEnum.Current is EditBox)
				{
					((EditBox)idDictionaryEnum.Current).Enabled = false;
				}
				else if (idDictionaryEnum.Current is DropDownBox)
				{
					((DropDownBox)idDictionaryEnum.Current).Enabled = false;
				}
				else if (idDictionaryEnum.Current is CheckBox)
				{
					((CheckBox)idDictionaryEnum.Current).Enabled = false;
				}
				else if (idDictionaryEnum.Current is HTMLComments)
				{
					((HTMLComments)idDictionaryEnum.Current).Enabled = false;
				}
				else if (idDictionaryEnum.Current is Grid)
				{
					((Grid)idDictionaryEnum.Current).CanAdd = false;
					((Grid)idDictionaryEnum.Current).CanAdd = false;
					((Grid)idDictionaryEnum.Current).CanDelete = false;
					((Grid)idDictionaryEnum.Current).Enabled = false;
				}
				else if (idDictionaryEnum.Current is Button)
				{
					if(((Button)idDictionaryEnum.Current).PredefinedType == Button.PredefinedButtons.Save) 
					{
						((Button)idDictionaryEnum.Current).Enabled = false;
					}

					if (((Button)idDictionaryEnum.Current).ID.EndsWith("btnLineItemSetupLink"))
					{
						((Button)idDictionaryEnum.Current).Enabled = false;
					}

				}
			}
			catch (Exception l_e)
			{
				l_Result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,l_e.Message);
			}
			return l_Result;
		}
		
		/// <summary>
		/// This functions call the LineItemSetup applet to associate Line Item Setups to
		/// a BillType/Bill component.
		/// </summary>
		/// <returns></returns>
		public Result OnAssociateLineItemSetup()
		{
			Result l_Result = Result.Success;

			// A key of 0 is treated as lost session state. In that case the association lookup is
			// not opened and a localized error is returned.
			int l_BillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
			// get the BillType component
			IBillType l_objBillType = CompList.GetByID(m_BILL_TYPE_SETUP) as IBillType;
			int l_iBillTypeFamily = NullDefault.IntDefault;
			
			if(l_objBillType != null)
			{
				// If the bill type component is missing, the family stays NullDefault.IntDefault
				// and is still passed to the lookup.
				l_iBillTypeFamily = (int)l_objBillType.BillingFamily;
			}

			if(l_BillTypeKey != 0)
			{			
				l_Result += CallChildApplet(m_SEARCHLINEITEMApplet,
					new EventDelegate(this.OnAssociateLineItemSetupClose),
					l_BillTypeKey, l_iBillTypeFamily);
			}
			else
			{
				l_Result += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
					LoadLocalString("OnAssociateLineItemSetupSessionStateLost"));
			}
			return l_Result;
		}
		
		/// <summary>
		/// reloading the line items after associating 
		/// </summary>
		/// <param name="p_objInput"></param>
		public Result OnAssociateLineItemSetupClose(params object[] p_objInput)
		{
			Result l_Result = Result.Success;
			// Any returned value triggers a reload of the non-expired line items. The surcharge
			// and discount section is reloaded only if that first reload succeeded.
			if(p_objInput.Length > 0)
			{
				l_Result += LoadAllNonExpireLineItemSetupForBillType();

				// reload the pay order collection
				if(l_Result.IsSuccess)
				{
					l_Result += ReloadSurchargeDiscountSection();
				}
			}
			return l_Result;
		}
		
		/// <summary>
		/// This functions constructs and dispatch the LineItemSetup
		/// Component to delete Line Item Setups from a BillType/Bill component.
		/// </summary>
		/// <returns></returns>
		public Result OnConfirmDisassociateLineItemSetup(params object[] p_objInput)
		{
			Result l_Result = Result.Success;

			if(p_objInput != null && p_objInput.Length >0)
			{
				string l_sResult = Converter.CastToString(p_objInput[0]);
				// The comparison is exact and case-sensitive. Any answer other than "Yes" skips
				// the delete, but the line item grid is still reloaded afterwards.
				if(l_sResult.Equals("Yes"))
				{
					IBillTypeLineItemSetup l_objBillTypeLineItemSetup = 
						NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPMoniker,CurrentUser) as IBillTypeLineItemSetup;

					// The grid state comes from session under m_SESSION_BILLTYPE_LINEITEM_GRID.
					// Only the first deleted key is processed; for example, with keys 12 and 15
					// pending, only 12 is removed.
					GridState	l_objGridState = (GridState) GetCurrentStateValue(m_SESSION_BILLTYPE_LINEITEM_GRID); 

					if(l_objGridState != null)
					{
						int l_iBillLineItemSetupKey = Converter.CastToInt(l_objGridState.DeletedKeys[0]);
						l_objBillTypeLineItemSetup.BillTypeLineItemSetupKey = l_iBillLineItemSetupKey;

						// The record is loaded by key before Delete runs, so a failed load skips
						// the delete and the surcharge reload.
						l_Result += l_objBillTypeLineItemSetup.LoadByKey();

						if(l_Result.IsSuccess)
						{
							l_Result += l_objBillTypeLineItemSetup.Delete();
						}

						// update the bill type surcharge and discount -- reload
						if(l_Result.IsSuccess)
						{
							l_Result += ReloadSurchargeDiscountSection();
						}
					}
					else
					{
						// we lost session value
						l_Result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
							LoadLocalString("OnConfirmDisassociateLineItemSetupSessionStateLost"));
					}

				}
				// load the grid
				l_Result += ReloadLineItemSetups();
			}
			return l_Result;
		}

		
		/// <summary>
		/// This functions use the LineItemSetup Manage applet to update specific line item
		/// setup from BillType/Bill
		/// </summary>
		/// <returns></returns>
		public Result OnClickLineItemEditLink()
		{
			Result l_Result = Result.Success;
			// The grid value is cast directly to GridState, and the first selected row's
			// gcLineItemSetupKey cell is passed as a string to the line item applet. At least one
			// selected row is needed. OnLineItemEditLinkClosed handles the return.
			Object l_grdLineItems = GetControlValueContaining(m_BILLLINEITEMSGrid);

			if(l_grdLineItems != null)
			{
				GridState l_objGridState = (GridState) l_grdLineItems;
				GridState.GridRow l_objGridRow = l_objGridState.SelectedRows[0];
				string l_sLineItemSetupKey = 
					Converter.CastToString(l_objGridRow.Cells["gcLineItemSetupKey"].Value);;

				l_Result += CallChildApplet(m_LINEITEMApplet,
					new EventDelegate(this.OnLineItemEditLinkClosed),
					l_sLineItemSetupKey);
			}
			else
			{
				// display error message
				l_Result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
					LoadLocalString("OnClickLineItemEditLinkGridNotFound"));		
			}

			return l_Result;
		}
	}
}
