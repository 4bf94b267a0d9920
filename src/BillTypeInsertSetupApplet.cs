/*
 * Runs a modal popup page for adding or editing one bill type insert setup record, with the
 * popup's state passed through saved state values. One of the InitView overloads opens the window
 * and saves the bill type key, the setup key and the Add or Edit mode. SetDefaultValues puts a
 * single-record component and a collection component into CompList under the name constants, and
 * each later handler fetches the single-record component by name. InitialLoad reads the saved
 * mode, loads the record in Edit mode and turns off Save when the user lacks the Add or Modify
 * right. Saving adds or updates through the component, and the condition formula is set either by
 * a child picker popup or by typing a name that is then validated.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Component;
using Welririx.Core.Business;
using Search;
using Welririx.UI.Web.Lookup;

namespace Welririx.Billing
{
    /// <summary>
    /// A child applet whose state values persist between the InitView call that opens the popup and
    /// the later load and callback handlers.
    /// </summary>
    public class BillTypeInsertSetupApplet : ChildVisualApplet
    {
        /// <summary>
        /// Codes used in the Result objects this applet raises, for example NULLComponent when the
        /// component is missing from CompList.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0L;
            public const long NULLGridState = 1L;
            public const long FAILEDOperation = 2L;
            public const long DUPLICATERecord = 3L;

        }
        #region Defines
        // Component name constants
        private const string m_BILLTYPEINSERTSetup = "BillTypeInsertSetup";
        /// <summary>
        /// These names are the CompList keys: SetDefaultValues registers the components under them,
        /// and every GetByID call in this class uses m_BILLTYPEINSERTSetup.
        /// </summary>
        private const string m_BILLTYPEINSERTSetupCollection = "BillTypeInsertSetupCollection";
        // Component moniker constants
        private const string m_BILLTYPEINSERTSetup_Moniker = "Welririx.Billing.BillTypeInsertSetup";
        /// <summary>
        /// Monikers passed to ServerApplication.NewComponent in SetDefaultValues. The single-record
        /// moniker is also the formula scope for the picker popup and ValidateFormula.
        /// </summary>
        private const string m_BILLTYPEINSERTSetupS_Moniker = "Welririx.Billing.BillTypeInsertSetupCollection";

        //Popup Window To display
        private const string m_POPUPToDisplay = "BillTypeInsertSetupPage.aspx";

        //Popup Window Size
        private const int m_WIDTH_BillTypeInsertSetupPage = 858;
        /// <summary>
        /// Popup dimensions, in the same order as the width and height arguments each InitView
        /// overload passes to OpenModalWindow.
        /// </summary>
        private const int m_HEIGHT_BillTypeInsertSetupPage = 520;

        //Event Name Constants
        private const string m_EVTNAMECondition = "BillTypeInsertConditionFormula";

        // Constants for Mode.
        private const string m_ADDMode = "Add";
        /// <summary>
        /// Mode values are matched with string Equals, so a stored mode must match one of these
        /// exactly or neither the Add nor the Edit branch treats it as its own.
        /// </summary>
        private const string m_EDITMode = "Edit";

        // Constants - Session variable Keys.
        private const string m_SESSION_BILLTYPE_INSERT_SETUPKey = "BillTypeInsertSetupKey";
        /// <summary>
        /// State keys; CleanUpStateSettings clears all three.
        /// </summary>
        private const string m_SESSION_BILLTYPE_Key = "BillTypeKey";
        private const string m_SESSION_Mode = "Mode";
        #endregion

        /// <summary>
        /// Joins PagePath and the popup page name; for example, a PagePath of "/Billing" gives
        /// "/Billing/BillTypeInsertSetupPage.aspx".
        /// </summary>
        protected override string PageUrl
        {
            get { return this.PagePath + "/" + m_POPUPToDisplay; }
        }

        #region Constructor
        public BillTypeInsertSetupApplet()
        {
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Runs the base defaults first and creates the components only if that succeeded. When a
        /// cast to the interface gives null, nothing is added under that name, and the handlers
        /// that fetch the single-record component find null and report NULLComponent.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result lResult = Result.Success;

            lResult = lResult + base.SetDefaultValues();
            if (lResult.IsSuccess)
            {
                IBillTypeInsertSetup lobjBillTypeInsert = ServerApplication.NewComponent(m_BILLTYPEINSERTSetup_Moniker, null, this.CurrentUser) as IBillTypeInsertSetup;
                if (lobjBillTypeInsert != null)
                {
                    this.CompList.Add(lobjBillTypeInsert, m_BILLTYPEINSERTSetup);
                }

                IBillTypeInsertSetupCollection lobjBillTypeInsertCol = ServerApplication.NewComponent(m_BILLTYPEINSERTSetupS_Moniker, this.CurrentUser) as IBillTypeInsertSetupCollection;
                if (lobjBillTypeInsertCol != null)
                {
                    this.CompList.Add(lobjBillTypeInsertCol, m_BILLTYPEINSERTSetupCollection);
                }
            }
            
            return lResult;
        }

        /// <summary>
        /// Clears this applet's three state keys before the base cleanup, so an Edit mode or setup
        /// key from one opening does not carry into the next.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(m_SESSION_BILLTYPE_INSERT_SETUPKey);
            this.ClearStateValue(m_SESSION_BILLTYPE_Key);
            this.ClearStateValue(m_SESSION_Mode);
            base.CleanUpStateSettings();
        }

        /// <summary>
        /// The no-key overload stores only Add mode and no bill type key.
        /// </summary>
        public override Result InitView()
        {
            Result lResult = Result.Success;
            lResult = lResult + this.OpenModalWindow(this.PageUrl, m_WIDTH_BillTypeInsertSetupPage, m_HEIGHT_BillTypeInsertSetupPage, "Billing Insert");
            if (lResult.IsSuccess)
            {
                // State is saved only after the modal window opened successfully; if it failed,
                // InitialLoad sees no stored mode.
                this.SaveStateValue(m_SESSION_Mode, m_ADDMode);
            }
            return lResult;
        }

        /// <summary>
        /// With a null bill type key the window is already open, but no mode is saved and an
        /// AppletSetupErrors result is returned.
        /// </summary>
        public override Result InitView(object p_objBillTypeKey)
        {
            Result lobjResult = Result.Success;
            lobjResult = lobjResult + this.OpenModalWindow(this.PageUrl, m_WIDTH_BillTypeInsertSetupPage, m_HEIGHT_BillTypeInsertSetupPage, "Billing Insert");
            if (lobjResult.IsSuccess)
            {
                if (p_objBillTypeKey != null)
                {
                    this.SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(p_objBillTypeKey));
                    this.SaveStateValue(m_SESSION_Mode, m_ADDMode);
                }
                else
                {
                    lobjResult = lobjResult + new Result(this, (long)(ResultCodes.AppletSetupErrors), "FAILED to add data in InitView().");
                }
            }
            return lobjResult;
        }

        /// <summary>
        /// A null setup key means Add, with only the bill type key stored. A non-null setup key
        /// means Edit, with both keys stored. The bill type key itself is not null-checked here.
        /// </summary>
        public Result InitView(object p_objBillTypeKey, object p_objBillTypeInsertSetupKey)
        {
            Result lobjResult = Result.Success;
            lobjResult = lobjResult + this.OpenModalWindow(this.PageUrl, m_WIDTH_BillTypeInsertSetupPage, m_HEIGHT_BillTypeInsertSetupPage, "Billing Insert");
            if (lobjResult.IsSuccess)
            {
                if (p_objBillTypeInsertSetupKey == null)
                {
                    this.SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(p_objBillTypeKey));
                    this.SaveStateValue(m_SESSION_Mode, m_ADDMode);
                }
                else
                {
                    this.SaveStateValue(m_SESSION_BILLTYPE_Key, Converter.CastToString(p_objBillTypeKey));
                    this.SaveStateValue(m_SESSION_BILLTYPE_INSERT_SETUPKey, Converter.CastToString(p_objBillTypeInsertSetupKey));
                    this.SaveStateValue(m_SESSION_Mode, m_EDITMode);
                }
            }

            return lobjResult;
        }

        /// <summary>
        /// Runs after the base load and picks Edit or Add from the state values saved by InitView.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result lobjResult = Result.Success;
            lobjResult = lobjResult + base.InitialLoad();
            if (lobjResult.IsSuccess)
            {
                string lstrBillTypeInsertSetupKey = GetSessionValue(GetStateValue(m_SESSION_BILLTYPE_INSERT_SETUPKey));
                string lstrMode = GetSessionValue(GetStateValue(m_SESSION_Mode));

                // Edit is chosen only when the mode is "Edit" and a setup key was stored. Any
                // other combination, including no stored mode at all, falls through to the Add
                // branch.
                if (lstrMode.Equals(m_EDITMode) && (lstrBillTypeInsertSetupKey != NullDefault.StringDefault))
                {
                    lobjResult = lobjResult + OpenPopUpInEditMode(lstrBillTypeInsertSetupKey);
                    if (lobjResult.IsSuccess)
                    {
                        // The access check runs only after a successful load. Without the Modify
                        // right, Save is disabled but the record is still shown.
                        if (!(this.CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeInsertSetup_Modify)))
                        {
                            lobjResult += EnableDisableNavigationButton("nbBillTypeInsertSetup", "btnSave", true);
                        }
                    }
                }
                else
                {
                    lobjResult = lobjResult + OpenPopUpInAddMode();
                    if (lobjResult.IsSuccess)
                    {
                        // In Add mode the Add right is checked instead, with the same effect on
                        // the Save button.
                        if (!(this.CurrentUser.HasAccess((int)CustomUserAccessCodes.Billing_BillTypeInsertSetup_Add)))
                        {
                            lobjResult += EnableDisableNavigationButton("nbBillTypeInsertSetup", "btnSave", true);
                        }
                    }
                }
            }
            return lobjResult;
        }

        #region Applet CallBack Events

        /// <summary>
        /// Closes the popup without saving anything to the component.
        /// </summary>
        public Result OnCloseWindow()
        {
            Result lobjResult = Result.Success;
            lobjResult = lobjResult + this.CloseModalView();
            return lobjResult;
        }

        public Result OnSaveBillTypeInsertSetup()
        {
            Result lobjResult = Result.Success;
            // If page validation fails, the method returns Success and nothing is saved.
            if (this.ValidatePageControls())
            {
                string lstrMode = GetSessionValue(GetStateValue(m_SESSION_Mode));

                bool lbPopUpRequested=NullDefault.BoolDefault;

                // Routes to Add or Update by the stored mode; any other mode value saves nothing
                // and returns Success.
                if ((lobjResult.IsSuccess) && (!lbPopUpRequested))
                {
                    if (lstrMode.Equals(m_ADDMode))
                    {
                        lobjResult = lobjResult + AddBillTypeInsert();
                    }
                    else if (lstrMode.Equals(m_EDITMode))
                    {
                        lobjResult = lobjResult + EditBillTypeInsert();
                    }
                }
            }
            return lobjResult;
        }

        public Result OnBillTypeInsertConditionFormulaPopup()
        {
            Result lobjResult = Result.Success;            
            // Opens the formula picker child applet and registers
            // OnBillTypeInsertConditionFormulaClosed as the callback for when it closes. It passes
            // the moniker, the event name, a localized title and three zeros.
            lobjResult += this.CallChildApplet("Welririx.Billing.BillTypeFormulaPopupApplet", new EventDelegate(OnBillTypeInsertConditionFormulaClosed), new object[]
            { m_BILLTYPEINSERTSetup_Moniker, m_EVTNAMECondition, Strings.LoadLocalString("BillTypeInsertSetupApplet_BillInsertSetupTitle"), 0, 0, 0 });
            return lobjResult;
        }

        /// <summary>
        /// Callback from the picker. If the first argument is not a GridState, including when no
        /// arguments come back, it returns Success and changes nothing.
        /// </summary>
        public Result OnBillTypeInsertConditionFormulaClosed(params object[] p_SelectedRecord)
        {
            Result lobjResult = Result.Success;
            if ((p_SelectedRecord != null) && (p_SelectedRecord.Length > 0) && (p_SelectedRecord[0] is GridState))
            {
                GridState lobjGridState = (GridState)p_SelectedRecord[0];
                if (lobjGridState != null)
                {
                    // A null SelectedKey leaves the current formula unchanged.
                    if (lobjGridState.SelectedKey != null)
                    {
                        // The key and the display name come from the selection. The name is read
                        // from the "gcDispName" cell of the first selected row.
                        int lintFormulaKey = Converter.CastToInt(lobjGridState.SelectedKey);
                        IBillTypeInsertSetup lobjBillTypeInsert = (IBillTypeInsertSetup)CompList.GetByID(m_BILLTYPEINSERTSetup);
                        if (lobjBillTypeInsert != null)
                        {
                            lobjBillTypeInsert.ConditionalFormula.HandlerKey = lintFormulaKey;
                            lobjBillTypeInsert.ConditionalFormula.HandlerDisplayName = Converter.CastToString(lobjGridState.SelectedRows[0].Cells["gcDispName"].Value);
                        }
                        else
                        {
                            lobjResult += new Result(this, ResultCodesApplet.NULLComponent, ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnBillTypeInsertConditionFormulaClosedNullComponent"));
                        }
                    }
                }
                else
                {
                    lobjResult += new Result(this, ResultCodesApplet.NULLGridState, ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnBillTypeInsertConditionFormulaClosedNullGridState"));
                }
            }
            return lobjResult;
        }
        #endregion

        #region private mehtods
        ///<summary>
        /// Returns empty string if the param value is null, else returns the value
        ///</summary>
        private string GetSessionValue(object p_Value)
        {
            string lstrTempStr = NullDefault.StringDefault;
            if (p_Value != null)
            {
                lstrTempStr = Converter.CastToString(p_Value);
            }
            return lstrTempStr;
        }

        /// <summary>
        /// Add New Bill Type Insert Setup
        /// </summary>
        private Result AddBillTypeInsert()
        {
            Result lobjResult = Result.Success;
            IBillTypeInsertSetup lobjBillTypeInsert = (IBillTypeInsertSetup)CompList.GetByID(m_BILLTYPEINSERTSetup);

            if (lobjBillTypeInsert != null)
            {
                string lstrBillTypeKey = GetSessionValue(GetStateValue(m_SESSION_BILLTYPE_Key));
                lobjBillTypeInsert.BillTypeKey.BillTypeKey = Converter.CastToInt(lstrBillTypeKey);
                lobjResult += lobjBillTypeInsert.Add();
                if (lobjResult.IsSuccess)
                {
                    // On success the popup closes. For duplicate or date-mismatch codes it stays
                    // open and shows a message, and any other failure is returned to the caller
                    // unchanged.
                    lobjResult += this.CloseModalView();
                }
                else if (lobjResult.Code == (long)ResultCodes.BillTypeInsertSetupDupRecord)
                {
                    // The failure is replaced by Success, so the caller sees no error and only the
                    // message box reports it.
                    lobjResult = Result.Success;
                    lobjResult += DisplayMessage("DuplicateRecord");
                }
                else if (lobjResult.Code == (long)ResultCodes.BillTypeInsertSetupDateRangeMismatch)
                {
                    lobjResult = Result.Success;
                    lobjResult += DisplayMessage("DateMismatch");
                }
            }
            else
            {
                lobjResult += new Result(this, ResultCodesApplet.NULLComponent, "NULL BillTypeInsertSetup component in CompList in AddBillTypeInsertSetup().");
            }

            return lobjResult;
        }

        /// <summary>
        /// Modify the Existing Bill Type Insert
        /// </summary>
        private Result EditBillTypeInsert()
        {
            Result lobjResult = Result.Success;
            IBillTypeInsertSetup lobjBillTypeInsertSetup = (IBillTypeInsertSetup)CompList.GetByID(m_BILLTYPEINSERTSetup);

            if (lobjBillTypeInsertSetup != null)
            {
                lobjResult += lobjBillTypeInsertSetup.Update();
                if (lobjResult.IsSuccess)
                {
                    lobjResult += this.CloseModalView();
                }
                else if (lobjResult.Code == (long)ResultCodes.BillTypeInsertSetupDupRecord)
                {
                    lobjResult = Result.Success;
                    lobjResult += DisplayMessage("DuplicateRecord");
                }
                else if (lobjResult.Code == (long)ResultCodes.BillTypeInsertSetupDateRangeMismatch)
                {
                    lobjResult = Result.Success;
                    lobjResult += DisplayMessage("DateMismatch");
                }
                else if (lobjResult.Code == (long)ResultCodes.UpdateFailed)
                {
                    // An UpdateFailed result is kept, and a second Result with its own code is
                    // added on top of it.
                    lobjResult += new Result(this, 9127998L, "Update Fails in EditBillTypeInsert().");
                }
            }
            else
            {
                lobjResult += new Result(this, ResultCodesApplet.NULLComponent, "NULL BillTypeInsertSetup component in CompList in EditBillTypeInsert().");
            }

            return lobjResult;
        }

        /// <summary>
        /// Disables or enables the button by queuing a CmdSetInternalButtonDisabled command on the
        /// page. The bDisable argument is passed straight through, so true disables.
        /// </summary>
        private Result EnableDisableNavigationButton(string strNavbar, string strBtnName, bool bDisable)
        {
            Result lobjResult = Result.Success;
            lobjResult = lobjResult + this.Page.AddCommand(new CmdSetInternalButtonDisabled(strBtnName, bDisable));
            return lobjResult;
        }

        /// <summary>
        /// Sets the component's key from the stored string and loads the record.
        /// </summary>
        private Result OpenPopUpInEditMode(string p_strBillTypeInsertSetupKey)
        {
            Result lobjResult = Result.Success;
            Result lobjLoadResult = Result.Success;

            IBillTypeInsertSetup lobjBillTypeInsert = (IBillTypeInsertSetup)CompList.GetByID(m_BILLTYPEINSERTSetup);

            if (lobjBillTypeInsert != null)
            {
                if (p_strBillTypeInsertSetupKey != NullDefault.StringDefault)
                {
                    lobjBillTypeInsert.BillTypeInsertSetupKey = Converter.CastToInt(p_strBillTypeInsertSetupKey);
                    lobjLoadResult = lobjBillTypeInsert.LoadByKey();
                    lobjResult = lobjResult + lobjLoadResult;
                    // The ebInsertType control is turned off only when the load succeeded and
                    // found data. If no row was found, the control stays editable.
                    if (lobjResult.IsSuccess && !lobjLoadResult.IsNoDataFound)
                    {
                        lobjResult = lobjResult + this.EnableControl("ebInsertType", false);
                    }
                }
            }
            else
            {
                lobjResult += new Result(this, ResultCodesApplet.NULLComponent, "NULL BillTypeInsertSetup component in CompList in OpenPopUpinEditMode().");
            }
            return lobjResult;
        }

        /// <summary>
        /// Looks up the localized text for the message ID and shows it in a message box with a
        /// localized title. If the lookup fails, FAILEDOperation is added instead.
        /// </summary>
        private Result DisplayMessage(string p_sMessageID)
        {
            Result lobjResult = Result.Success;
            string lstrMsg = NullDefault.StringDefault;
            lobjResult += ServerApplication.Strings.LoadLocalString(ref lstrMsg, this, p_sMessageID);
            if (lobjResult.IsSuccess)
            {
                string lstrMessageBoxTitle = Strings.LoadLocalString("BillTypeInsertSetupApplet_DisplayMessageMessageBoxTitle");
                lobjResult += OpenMessageBox(lstrMessageBoxTitle, lstrMsg, this.Page);
            }
            else
            {
                lobjResult += new Result(this, ResultCodesApplet.FAILEDOperation, "Unable to read resource file in DisplayMessage().");
            }
            return lobjResult;
        }

        /// <summary>
        /// Add mode needs no preloading, so this only returns Success.
        /// </summary>
        private Result OpenPopUpInAddMode()
        {
            Result lobjResult = Result.Success;

            return lobjResult;
        }
        #endregion

        /// <summary>
        /// Handles a typed formula name. A blank name clears the component's formula. A non-blank
        /// name is validated with the same moniker and event name the picker uses.
        /// </summary>
        public Result OnChangeConditionFormula()
        {
            Result lresult = Result.Success;
            IBillTypeInsertSetup lobjBillTypeInsert = (IBillTypeInsertSetup)CompList.GetByID(m_BILLTYPEINSERTSetup);
            if (lobjBillTypeInsert != null)
            {
                if (lobjBillTypeInsert.ConditionalFormula.HandlerDisplayName.Trim().Length > 0)
                {
                    //ValidateFormula
                    int lintFormulaKey = NullDefault.IntDefault;
                    string lstrFormulaName = NullDefault.StringDefault;
                    AppletUtilities lobjAppletUtilities = new AppletUtilities();
                    lresult += lobjAppletUtilities.ValidateFormula(this.CurrentUser, m_BILLTYPEINSERTSetup_Moniker, m_EVTNAMECondition, lobjBillTypeInsert.ConditionalFormula.HandlerDisplayName, out lintFormulaKey, out lstrFormulaName);
                    if (lresult.IsSuccess)
                    {
                        // Only a returned key above 1 is accepted, and the typed text is then
                        // replaced by the returned formula name. For example, 2 is accepted, while
                        // 1 or 0 puts a validation message on the ebFormula field and leaves the
                        // component as typed.
                        if (lintFormulaKey > 1)
                        {
                            lobjBillTypeInsert.ConditionalFormula.HandlerKey = lintFormulaKey;
                            lobjBillTypeInsert.ConditionalFormula.HandlerDisplayName = lstrFormulaName;
                        }
                        else
                        {                            
                            lresult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName("ebFormula"), ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnChangeConditionFormulaInvalidConditionFormula")));
                        }
                    }
                    else
                    {
                        // When the validation call itself fails, a Result with code 0 and a
                        // localized text is added, on top of the failure already in lresult.
                        lresult += new Result(this, 0, ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnChangeConditionFormulaCouldNotValidateFormula"));
                    }
                }
                else
                {
                    lresult += lobjBillTypeInsert.ConditionalFormula.Clear();
                }
            }
            else
            {
                // Without the component, the typed name is neither validated nor cleared.
                lresult += new Result(this, ResultCodesApplet.NULLComponent, ServerApplication.Strings.LoadLocalString("BillTypeInsertSetupApplet_OnChangeConditionFormulaNullComponent"));
            }
            return lresult;
        }
        #endregion

    }
}
