/*
 * Runs the bill-type message setup dialog. It opens BillTypeMessagesSetupPage.aspx as a modal
 * window, writes the mode and keys to state values, and on load either reads an existing record
 * into its component (Edit) or leaves it new (Add). The user then saves through Add or Update.
 * SetDefaultValues registers a setup component and a collection in CompList, and each handler that
 * touches the record fetches the setup component back by the same ID, so SetDefaultValues must run
 * first. The InitView overloads write the state values, InitialLoad and
 * OnSaveBillTypeMessagesSetup read them, and CleanUpStateSettings clears them. Two child lookups,
 * one for a condition formula and one for a message, return a GridState whose selected row is
 * copied onto the component.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace  Welririx.Billing
{
	/// <summary>
	/// Summary description for BillTypeMessagesSetupApplet.
	/// </summary>
	public class BillTypeMessagesSetupApplet : Welririx.UI.Web.ChildVisualApplet
	{
        #region Constants and Variables
        #region Constants

        /// <summary>
        /// IDs under which SetDefaultValues stores the setup component and the collection in
        /// CompList; every handler that reads or writes the record looks it up again by the first
        /// ID.
        /// </summary>
        private const string m_BILLTYPEMESSAGESSetup = "BillTypeMessagesSetup";
        private const string m_BILLTYPEMESSAGESSetupCollection = "BillTypeMessagesSetupCollection";
        /// <summary>
        /// Monikers passed to ServerApplication.NewComponent. The single-record moniker is also
        /// sent, with m_EVTNAMECondition, to the formula lookup applet and to ValidateFormula.
        /// </summary>
        private const string m_BILLTYPEMESSAGESSetup_Moniker = "Welririx.Billing.BillTypeMessagesSetup";
        private const string m_BILLTYPEMESSAGESSetupS_Moniker = "Welririx.Billing.BillTypeMessagesSetupCollection";
			   
        private const string m_POPUPToDisplay = "BillTypeMessagesSetupPage.aspx";
        /// <summary>
        /// Window size shared by all three InitView overloads.
        /// </summary>
        private const int m_WIDTH_BillTypeMessagesSetupPage = 490;
        private const int m_HEIGHT_BillTypeMessagesSetupPage = 310;
        private const string m_EVTNAMECondition = "BillTypeMessagesConditionFormula";
		
		/// <summary>
		/// Mode values written to state by InitView and compared by InitialLoad and
		/// OnSaveBillTypeMessagesSetup. InitialLoad treats anything other than Edit with a stored
		/// key as Add, and saving does nothing for a mode that matches neither value.
		/// </summary>
		private const string m_ADDMode = "Add";
		private const string m_EDITMode = "Edit";
          
        /// <summary>
        /// State keys for the setup record key, the bill type key and the mode; values are stored
        /// as strings and all three are cleared together in CleanUpStateSettings.
        /// </summary>
        private const string m_SESSION_BILLTYPE_MESSAGES_SETUPKey = "BillTypeMessagesSetupKey";
        private const string m_SESSION_BILLTYPE_Key = "BillTypeKey";
        private const string m_SESSION_Mode = "Mode";
       
        #endregion // Constants
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public BillTypeMessagesSetupApplet()
			: base()
		{
		}
		#endregion // Constructor
		
		#region Public Methods and Properties

        #region Page URL

        /// <summary>
        /// Overriden PageURL property
        /// </summary>
        protected override string PageUrl
		{
			// Every InitView overload opens this URL in the modal window.
			get { return base.PagePath + "/BillTypeMessagesSetupPage.aspx"; }
		}
		#endregion // PageURL

        
        #region SetDefaultValues
        /// <summary>
        /// Overridden SetDefaulValues Method
        /// Creates all the components at the beginning
        /// As well as all the associated components
        /// </summary>
        protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			// The base defaults are combined in first, and the components are created only when
			// that combined result is still a success.
			result = result + base.SetDefaultValues();

			if(result.IsSuccess)
			{
				// The as-cast turns a missing or mismatched component into null, which is simply
				// not registered; the handlers that later fetch it check for null and report
				// NULLComponent.
				IBillTypeMessagesSetup objBillTypeMessagesSetup = ServerApplication.NewComponent(
				m_BILLTYPEMESSAGESSetup_Moniker, null, CurrentUser) as IBillTypeMessagesSetup;
				
				if ( objBillTypeMessagesSetup != null )
				{
					CompList.Add(objBillTypeMessagesSetup, m_BILLTYPEMESSAGESSetup);
				}

				// The collection uses a NewComponent overload without the null argument and is
				// registered the same way under its own ID.
				IBillTypeMessagesSetupCollection objBillTypeMessagesSetupCollection = ServerApplication.NewComponent(
					m_BILLTYPEMESSAGESSetupS_Moniker, CurrentUser) as IBillTypeMessagesSetupCollection;
				
                if ( objBillTypeMessagesSetupCollection != null )
				{
					CompList.Add(objBillTypeMessagesSetupCollection, 
						m_BILLTYPEMESSAGESSetupCollection);
				}
			}

			return result;
		}
        #endregion /// SetDefaultValues

        #region CleanUpStateSettings
        /// <summary>
		/// Overriden CleanUpStateSettings Method
		/// Clears out all the session values as they must be set explicitly in each applet
		/// </summary>
		protected override void CleanUpStateSettings()
		{
            // Clears the mode and both keys so that values from an earlier dialog cannot reach the
            // next InitView and InitialLoad cycle, then lets the base clear its own settings.
            ClearStateValue(m_SESSION_BILLTYPE_MESSAGES_SETUPKey);
            ClearStateValue(m_SESSION_BILLTYPE_Key);
            ClearStateValue(m_SESSION_Mode);

			base.CleanUpStateSettings();
		}
        #endregion /// CleanUpStateSettings
       
        #region InitView
		/// <summary>
		/// Overriden InitView Method
		/// All Appslets must have an InitView and must call OpenModalWindow or OpenPopupWindow
		/// Opens a Pop up window with the BillTypeMessagesSetupPage.aspx as the URL
		/// </summary>
		public override Result InitView()
		{
			Result result = Result.Success;
		
            // The window is opened first, and Add mode is stored only if opening succeeded; this
            // overload stores no bill type key.
            result = result + OpenModalWindow( PageUrl,
				m_WIDTH_BillTypeMessagesSetupPage, m_HEIGHT_BillTypeMessagesSetupPage, "Bill Message");
	
			if(result.IsSuccess)	
			{
				SaveStateValue(m_SESSION_Mode, m_ADDMode);
			}
			
			return result;
		}
	
		
		/// <summary>
		/// Overriden InitView Method with one object
		/// Opens the BillTypeMessagesSetupPage.aspx in Add mode.
		/// </summary>
        /// <param name="p_objBillTypeKey">The BillTypeKey</param>
		public override Result InitView( object p_objBillTypeKey)
		{
            Result result = Result.Success;

            result = result + OpenModalWindow(PageUrl,
				m_WIDTH_BillTypeMessagesSetupPage, m_HEIGHT_BillTypeMessagesSetupPage,
				"Billing Messages");
			
			if (result.IsSuccess)
			{
				// A null bill type key adds an error to the result and leaves both the key and the
				// mode unsaved, even though the window has already been opened.
				if(p_objBillTypeKey != null)
				{
					// The key is stored as a string, and AddBillTypeMessages converts it back with
					// Converter.CastToInt.
					SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(p_objBillTypeKey));
					SaveStateValue(m_SESSION_Mode, m_ADDMode);
				}
				else
				{
					result += new Result(this, 9141999, ResultSeverity.Error,
						"FAILED to add data in InitView().");
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Overriden InitView Method where the keys decide the mode
        /// No BillTypeMessagesSetup Key - ADD New Mode
        /// BillTypeMessagesSetup Key given - EDIT Mode
		/// </summary>
		/// 
		public Result InitView( object p_objBillTypeKey, object p_objBillTypeMessagesSetupKey)
		{
			Result result = Result.Success;
		
            result = result + OpenModalWindow( PageUrl,
				m_WIDTH_BillTypeMessagesSetupPage, m_HEIGHT_BillTypeMessagesSetupPage,
				"Billing Messages");

			if (result.IsSuccess)
			{
				// The setup key alone picks the mode. For example, InitView(5, null) stores bill
				// type "5" with mode Add, while InitView(5, 12) stores bill type "5", setup key
				// "12" and mode Edit. The bill type key is saved in both branches without a null
				// check.
				if(p_objBillTypeMessagesSetupKey == null)
				{
                    SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(p_objBillTypeKey));					
					SaveStateValue(m_SESSION_Mode, m_ADDMode);
				}
				else
				{
                    SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(
                        p_objBillTypeKey));
                    SaveStateValue(m_SESSION_BILLTYPE_MESSAGES_SETUPKey,
                        Converter.CastToString(p_objBillTypeMessagesSetupKey));
					SaveStateValue(m_SESSION_Mode, m_EDITMode);
				}
			}
			
			return result;
		}
        #endregion /// InitView
      
		#region InitialLoad

        /// <summary>
        /// Called after InitView
        /// Define all the startup values for the page, based on the mode
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            // The base load runs first, and the page is filled only if it succeeded.
            result = result + base.InitialLoad();

            if (result.IsSuccess)
            {
                FindControl("ebMessageText");
                // Both state values pass through GetSessionValue, so a missing entry becomes
                // NullDefault.StringDefault, and the key is compared against that same default to
                // tell whether one was stored.
                string strBillTypeMessagesSetupKey = GetSessionValue(GetStateValue(m_SESSION_BILLTYPE_MESSAGES_SETUPKey));
                string strMode = GetSessionValue(GetStateValue(m_SESSION_Mode));

                // Edit runs only when the mode is Edit and a setup key was stored. In either
                // branch, a user without the matching Modify or Add access code still sees the
                // page but gets btnSave disabled, and the save handler checks the same codes
                // again.
                if (strMode.Equals(m_EDITMode) && strBillTypeMessagesSetupKey != NullDefault.StringDefault)
                {
                    result = result + OpenPopUpInEditMode(strBillTypeMessagesSetupKey);
                    if ((result.IsSuccess == true) && (CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeMessages_Modify) == false))
                    {
                        result = result + EnableDisableNavigationButton(
                            "nbBillTypeMessagesSetup", "btnSave", true);
                    }
                }
                else
                {
                    result = result + OpenPopUpInAddMode();
                    if ((result.IsSuccess == true) && (CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeMessages_Add) == false))
                    {
                        result = result + EnableDisableNavigationButton(
                            "nbBillTypeMessagesSetup", "btnSave", true);
                    }
                }
            }

            return result;
        }
        #endregion // InitialLoad
   
		/// <summary>
		/// Called when the close button is pressed
		/// </summary>
		/// <returns></returns>
		public Result OnCloseWindow()
		{
			Result result = Result.Success;
		
			// Closes the modal window without saving anything held on the component.
			result += CloseModalView();

			return result;
		}

        /// <summary>
		/// Called when the user click SaveBillTypeMessagesSetup button
		/// </summary>
		/// <returns></returns>
		public Result OnSaveBillTypeMessagesSetup()
		{
			Result result = Result.Success;
            // Nothing is saved unless ValidatePageControls passes, and an invalid page still
            // returns Success.
            bool dataValid = ValidatePageControls();

			if(dataValid)
			{
				string strModeValue = GetSessionValue(GetStateValue(
                    m_SESSION_Mode));
				bool bPopUpRequested = NullDefault.BoolDefault;

				if (result.IsSuccess && (bPopUpRequested == false))
				{
					// The stored mode chooses Add or Update. Without the matching access code the
					// call is skipped, Success is returned and the dialog stays open, because only
					// a successful Add or Update closes it.
					if (strModeValue.Equals(m_ADDMode))
					{
						if (CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeMessages_Add))
						{
							result += AddBillTypeMessages();
						}
					}
					else if (strModeValue.Equals(m_EDITMode))
					{
						if (CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeMessages_Modify))
						{
							result += EditBillTypeMessages();
						}
					}
				}
			}

			return result;
		}

        /// <summary>
        /// Called when the right click popup selects the code formula
        /// </summary>
        /// <returns></returns>
        public Result OnBillTypeMessagesConditionFormulaPopup()
        {
            Result result = Result.Success;
            // Opens the formula lookup child applet with this component's moniker, the condition
            // event name and a title, followed by three zeros passed as they stand;
            // OnBillTypeMessagesConditionFormulaClosed receives the selection.
            result = result + CallChildApplet("Welririx.Billing.BillTypeFormulaPopupApplet"
                , new EventDelegate(OnBillTypeMessagesConditionFormulaClosed),
                new object[] { m_BILLTYPEMESSAGESSetup_Moniker,m_EVTNAMECondition,"Formula Popup",0,0,0 });
            return result;
        }


        /// <summary>
        /// Called after the condition formula popup
        /// </summary>
        /// <param name="p_SelectedRecord"></param>
        /// <returns></returns>
        public Result OnBillTypeMessagesConditionFormulaClosed(params object[] p_SelectedRecord)
        {
            Result result = Result.Success;
            // Only a non-empty argument list whose first item is a GridState is handled; any other
            // call, or a GridState with no SelectedKey, returns Success and leaves the formula
            // unchanged.
            if (p_SelectedRecord != null && p_SelectedRecord.Length > 0
                && p_SelectedRecord[0] is GridState)
            {
                GridState gridResult = (GridState)p_SelectedRecord[0];
                if (gridResult != null)
                {
                    if (gridResult.SelectedKey != null)
                    {
                        // SelectedKey becomes HandlerKey, and the display name is read from the
                        // gcDispName cell of the first selected row, so whenever a key is set the
                        // lookup must also return at least one selected row that has that column.
                        int formulaKey = Converter.CastToInt(gridResult.SelectedKey);
                        IBillTypeMessagesSetup objBillTypeMessagesSetup =(IBillTypeMessagesSetup)CompList.GetByID(m_BILLTYPEMESSAGESSetup);
                       
                        if (objBillTypeMessagesSetup != null)
                        {
                            objBillTypeMessagesSetup.ConditionFormula.HandlerKey = formulaKey;
                            objBillTypeMessagesSetup.ConditionFormula.HandlerDisplayName =
                                 Converter.CastToString(gridResult.SelectedRows[0].Cells["gcDispName"].Value);
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeMessagesSetupApplet_OnBillTypeMessagesConditionFormulaClosedNullComponent"));
                        }
                    }
                }
                else
                {
                    result += new Result(this, BillTypeMessagesSetupApplet.ResultCodesApplet.NULLGridState, ResultSeverity.Error,
                        ServerApplication.Strings.LoadLocalString(
                        "BillTypeMessagesSetupApplet_OnBillTypeMessagesConditionFormulaClosedNullGridState"));
                }
            }

            return result;
        }

        /// <summary>
        /// Called when the right click popup selects Messages
        /// </summary>
        /// <returns></returns>
        public Result OnMessageSearchPopup()
        {
            Result result = Result.Success;
            // Opens the message lookup with one empty-string argument; the pick arrives in
            // OnMessageSearchPopupClosed.
            result = result + CallChildApplet("Welririx.Billing.MessagesLookupApplet",
                new EventDelegate(OnMessageSearchPopupClosed),
                new object[] { string.Empty});
            return result;
        }


        /// <summary>
        /// Called when Search/Pick button is pressed
        /// </summary>
        /// <returns></returns>
        public Result OnMessageSearchPopupClosed(params object[] objParam)
        {
            Result result = Result.Success;

            if (objParam != null && objParam.Length > 0)
            {
                GridState retGridState = objParam[0] as GridState;
                // The as-cast and row-count check mean that a cancelled lookup or an empty pick
                // changes nothing and returns Success.
                if (retGridState != null && retGridState.SelectedRows.Count > 0)
                {
                    IBillTypeMessagesSetup objBillTypeMessagesSetup =(IBillTypeMessagesSetup)CompList.GetByID(m_BILLTYPEMESSAGESSetup);

                    if (objBillTypeMessagesSetup != null)
                    {
                        // Both values come from the first selected row: its MessagesKey cell is
                        // stored as an int on the component's Message, and its Text cell is shown
                        // in ebMessageText, so the stored key and the displayed text belong to the
                        // same row.
                        objBillTypeMessagesSetup.Message.MessagesKey =
                            Converter.CastToInt(
                             (retGridState.SelectedRows[0].Cells.GetByInternalColumnID(
                             "MessagesKey").Value));
                        result += SetControlValueContaining("ebMessageText",
                                    retGridState.SelectedRows[0].Cells.GetByInternalColumnID("Text").Value);
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null component Payment Arrangement in OnArrangedByClose().");
                    }
                }
            }

            return result;
        }

		
		#region Private Methods
		/// <summary>
		/// Gets the Session Value
		/// </summary>
		private string GetSessionValue(object p_Value)
		{
			// Turns a state value into a string and returns NullDefault.StringDefault for null, so
			// callers compare against that default to detect a missing value.
			string strReturn = NullDefault.StringDefault;
			if(p_Value != null)
			{
				strReturn = Converter.CastToString(p_Value);
			}
			return strReturn;
		}
        
        /// <summary>
        /// Add BillTypeMessagesSetup.
        /// </summary>
        private Result AddBillTypeMessages()
		{
			Result result = Result.Success;
		
			IBillTypeMessagesSetup objBillTypeMessagesSetup = (IBillTypeMessagesSetup)CompList.GetByID(m_BILLTYPEMESSAGESSetup);	
		
			if(objBillTypeMessagesSetup != null)
			{
				string strBillTypeKey = GetSessionValue(GetStateValue(
                    m_SESSION_BILLTYPE_Key));
 				
				// Only the bill type key is set here, and it comes from the state written by
				// InitView rather than from a page control.
				objBillTypeMessagesSetup.BillType.BillTypeKey = Converter.CastToInt(strBillTypeKey);
				
				result += objBillTypeMessagesSetup.Add();
 			
				// Success closes the dialog. A duplicate-record or date-range-mismatch code is
				// replaced with Success and a localized message box is shown, keeping the dialog
				// open for correction; any other failure is returned as it is.
				if(result.IsSuccess)
				{
					result += CloseModalView();
				}
				else if(result.Code == (long)ResultCodes.BillTypeMessagesSetupDupRecord)
				{
					result = Result.Success;
                    result += DisplayMessage("DuplicateRecord");
				}
                else if(result.Code == (long)ResultCodes.BillTypeMessagesSetupDateRangeMismatch)
                   {
                         result = Result.Success;
                         result += DisplayMessage("DateMismatch");
                     }
			}
			else
			{
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "NULL BillTypeMessagesSetup component " +
                    "in CompList in AddBillTypeMessagesSetup().");
			}
			
			return result;
		}
        
        /// <summary>
        /// Edit BillTypeMessagesSetup.
        /// </summary>
        private Result EditBillTypeMessages()
		{
			Result result = Result.Success;
			IBillTypeMessagesSetup objBillTypeMessagesSetup = (IBillTypeMessagesSetup)
				CompList.GetByID(m_BILLTYPEMESSAGESSetup);	

			if(objBillTypeMessagesSetup != null)
			{
				// Unlike the Add path, no key is copied from state here; Update runs on the
				// component as it stands.
				result += objBillTypeMessagesSetup.Update();
		
				if(result.IsSuccess)
				{
					result += CloseModalView();
				}
				else if(result.Code == (long)ResultCodes.BillTypeMessagesSetupDupRecord)
				{
					result = Result.Success;
                    result += DisplayMessage("DuplicateRecord");
				}
                else if (result.Code == (long)ResultCodes.BillTypeMessagesSetupDateRangeMismatch)
                {
                    result = Result.Success;
                    result += DisplayMessage("DateMismatch");
                }
                else if (result.Code == (long)ResultCodes.UpdateFailed)
                {
                    result += new Result(this, 9141998,
                        ResultSeverity.Error, "Update Fails in EditBillTypeMessages().");
                }
			}
			else
			{
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "NULL BillTypeMessagesSetup component " +
                    "in CompList in EditBillTypeMessages().");
			}

			return result;
		}
        /// <summary>
        /// Enables or disables the control
        /// </summary>
        /// <param name="strNavbar"></param>
        /// <param name="strBtnName"></param>
        /// <param name="bDisable"></param>
        /// <returns></returns>

		private Result EnableDisableNavigationButton(string strNavbar, string strBtnName,
			bool bDisable)
		{
			Result result = Result.Success;
			
			// Queues a CmdSetInternalButtonDisabled command for the named button on the page;
			// passing true for bDisable disables the button.
			result += Page.AddCommand (new CmdSetInternalButtonDisabled  (strBtnName , bDisable));
			return result;
		}

        /// <summary>
        /// Retrieves the data for the page
        /// </summary>
        /// <param name="p_strBillTypeMessagesSetupKey"> String as the BillTypeMessagesSetup Key </param>
        /// <returns></returns>
        private Result OpenPopUpInEditMode(string p_strBillTypeMessagesSetupKey)
        {
            Result result = Result.Success;
            Result loadResult = Result.Success;
            IBillTypeMessagesSetup objBillTypeMessagesSetup =(IBillTypeMessagesSetup)
                CompList.GetByID(m_BILLTYPEMESSAGESSetup);

            if(objBillTypeMessagesSetup != null)
            {
                if(p_strBillTypeMessagesSetupKey != NullDefault.StringDefault)
                {
                    // The string key is converted back to an int and must be set on the component
                    // before LoadByKey is called.
                    objBillTypeMessagesSetup.BillTypeMessagesSetupKey =
                        Converter.CastToInt(p_strBillTypeMessagesSetupKey);

                    loadResult = objBillTypeMessagesSetup.LoadByKey();

                    result = result + loadResult;

                    // The message text is written to ebMessageText even if loading failed or found
                    // no data. ebMessageCode is disabled only when the combined result succeeded
                    // and data was found, so a missing record leaves the code editable.
                    result = result + SetControlValue("ebMessageText",
                        objBillTypeMessagesSetup.Message.Text);
                    if (result.IsSuccess && !loadResult.IsNoDataFound)
                    {
                        result += EnableControl("ebMessageCode", false);
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                    "NULL BillTypeMessagesSetup component " +
                    "in CompList in OpenPopUpinEditMode().");
            }

            return result;
        }
        /// <summary>
        /// Displays the specified message
        /// </summary>
        /// <param name="p_sMessageID"></param>
        /// <returns></returns>
        private Result DisplayMessage(string p_sMessageID)
		{
			Result result = Result.Success;
			string strMessage = NullDefault.StringDefault;
			// The ID is resolved as a local string for this applet. On success it is shown in a
			// message box with a fixed title; if the lookup fails, a FAILEDOperation error is
			// appended and no box is shown.
			result += ServerApplication.Strings.LoadLocalString(ref strMessage, this,
				p_sMessageID);

			if(result.IsSuccess)
			{
				string strMBTitle = "Bill Type Messages Setup";
				result += VisualApplet.OpenMessageBox(strMBTitle, strMessage, Page);		
			}
			else
			{
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Unable to read resource file " +
                    "in DisplayMessage().");
			}

			return result;
		}


        /// <summary>
        /// Open popup for Add Mode.
        /// </summary>
        private  Result OpenPopUpInAddMode()
		{
			Result result = Result.Success;
			
			return result;
		}



		#endregion // Private Methods
        /// <summary>
        /// Called when ebFormula TextChanged happens
        /// Assumes user will in future right click
        /// if the do not they will be shown an invalid 
        /// statement character
        /// </summary>
        /// <returns></returns>
        public Result OnChangeConditionFormula()
        {
            Result result = Result.Success;

            // Runs when the formula text changes. A non-blank display name is validated, a blank
            // one clears the condition formula, and a missing component adds a NULLComponent
            // error.
            IBillTypeMessagesSetup objBillTypeMessagesSetup = (IBillTypeMessagesSetup)CompList.GetByID(m_BILLTYPEMESSAGESSetup);
            if (objBillTypeMessagesSetup != null)
            {
                // find the handler and save it to the value
                if (objBillTypeMessagesSetup.ConditionFormula.HandlerDisplayName.Trim().Length > 0) // Check if there is formula being entered
                {
                    int intKey = NullDefault.IntDefault;
                    string strDispName = NullDefault.StringDefault;
                    AppletUtilities objUtil = new AppletUtilities();
                    // ValidateFormula resolves the typed display name for this moniker and
                    // condition event, and returns a key and a display name through the out
                    // parameters.
                    result = result + objUtil.ValidateFormula(CurrentUser, m_BILLTYPEMESSAGESSetup_Moniker,m_EVTNAMECondition, objBillTypeMessagesSetup.ConditionFormula.HandlerDisplayName, out intKey, out strDispName);
                    if (result.IsSuccess)
                    {
                        // Only a key greater than 1 is accepted and copied onto the formula
                        // together with the returned display name. Any key of 1 or less leaves the
                        // formula unchanged and places a localized validation message on
                        // ebFormula.
                        if (intKey > 1)
                        {
                            objBillTypeMessagesSetup.ConditionFormula.HandlerKey = intKey;
                            objBillTypeMessagesSetup.ConditionFormula.HandlerDisplayName =  strDispName;
                        }
                        else
                        {
                            result = result + Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName("ebFormula"),
                            ServerApplication.Strings.LoadLocalString("BillTypeMessagesSetupApplet_OnChangeConditionFormulaInvalidConditionFormula")));
                        }
                    }
                    else
                    {
                        // A failed validation call adds an error with code 0 and a localized
                        // message instead of setting a validation message.
                        result += new Result(this, 0, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeMessagesSetupApplet_OnChangeConditionFormulaCouldNotValidateFormula"));
                    }
                }
                else
                {
                    // Clearing the formula when the text is blank keeps an earlier handler key
                    // from remaining on the component.
                    result = result + objBillTypeMessagesSetup.ConditionFormula.Clear();
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeMessagesSetupApplet_OnChangeConditionFormulaNullComponent"));
            }
            return result;
        }

        #endregion // Public Methods and Properties
   
				
		#region Public Constants
        /// <summary>
		/// public static struct ResultCodes
		/// Contains public embeded struct of ResultCodes to indicate the error code
		/// returned by this applet.
		/// </summary>
        public struct ResultCodesApplet
        {
            /// <summary>
            /// Codes used in this applet's own Results: NULLComponent when the setup component
            /// cannot be found in CompList, NULLGridState for a missing lookup result, and
            /// FAILEDOperation when a message string cannot be loaded.
            /// </summary>
            public const long NULLComponent = 0;
            public const long NULLGridState = 1;
            public const long FAILEDOperation = 2;
            public const long DUPLICATERecord = 3;
        }

        #endregion // Public Constants
        #endregion //Constants and variables
	}
}
