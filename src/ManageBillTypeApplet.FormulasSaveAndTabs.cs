/*
 * Handles the bill type setup screen's events: formula and penalty-code entry, the save button,
 * the pay, print and calculation order popups, and filling each tab as it is shown. Handlers that
 * change the bill type look up the shared "BillType" component through CompList.GetByID and write
 * the user's choices into it, adding each step's Result to a running l_result with +=, which they
 * return. The penalty pickers open through CallChildApplet with a closing callback that copies the
 * chosen grid row back into the component. OnClickSaveBillType re-runs the formula and
 * penalty-code handlers, then checks the name, dates, amounts and billing family before calling
 * SaveBillType. swap_LineItemSetupSection stores "NONEXPIRED" in session state, and the three
 * order buttons act only while that value is present.
 */
#region Using Directives

using System;
using System.Data;

using Welririx.Applet;
using Welririx.Core;
using Welririx.Core.Business;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using Welririx.UI.Web.Services;
using Welririx.Search;

#endregion Using Directives

namespace Welririx.Billing
{
    public partial class ManageBillTypeApplet : VisualApplet
    {
        #region "Events"
        #region "Delinquency Date Formulas"

        /// <summary>
        /// Callback for the delinquency-date formula picker: when the picker returns a GridState
        /// with a selected key, the key and the first selected row's gcDispName cell are written
        /// into the component's DelinquentDateFormula. If the first argument is missing or is not a
        /// GridState, or no key is selected, nothing changes and Success is returned.
        /// </summary>
        public Result OnDelinquentDateFormulaClosed(params Object[] p_SelectedRecord)
        {
            Result l_result = Result.Success;

            if (p_SelectedRecord != null && p_SelectedRecord.Length > 0 && p_SelectedRecord[0] is GridState)
            {
                GridState l_GridState = (GridState)p_SelectedRecord[0];
                if (l_GridState != null)
                {
                    if (l_GridState.SelectedKey != null)
                    {
                        // The key is stored without going through ValidateFormula, and the name is
                        // read from SelectedRows[0], so a non-null SelectedKey is expected to come
                        // with at least one selected row.
                        int l_nKey = Converter.CastToInt(l_GridState.SelectedKey);
                        IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                        if (l_cnBillTypeSetup != null)
                        {
                            l_cnBillTypeSetup.DelinquentDateFormula.HandlerKey = l_nKey;
                            l_cnBillTypeSetup.DelinquentDateFormula.HandlerDisplayName = Converter.CastToString(l_GridState.SelectedRows[0].Cells["gcDispName"].Value);
                        }
                        else
                        {
                            // If the component is missing, the pick is dropped and a NULLComponent
                            // error is returned.
                            l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnDelinquentDateFormulaClosedNullComponent", new string[0]));
                        }
                    }
                }
                else
                {
                    l_result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, LoadLocalString("OnDelinquentDateFormulaClosedNullGridState", new string[0]));
                }
            }

            return l_result;
        }

        #endregion "Delinquency Date Formulas"

        /// <summary>
        /// Checks the typed view-bill formula name and, when the returned handler key is greater
        /// than 1, replaces the typed name with the resolved key and name. A blank or
        /// whitespace-only name clears the formula instead of being validated, so blanking the box
        /// is how a formula is removed.
        /// </summary>
        public Result OnChangeBillImageFormula()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = (IBillType)CompList.GetByID("BillType");
            //Validate Formula Name
            if (l_cnBillTypeSetup.ViewBillImageFormula.HandlerDisplayName.Trim().Length > 0)
            {
                int l_nHandlerKey = NullDefault.IntDefault;
                string l_sHandlerName = NullDefault.StringDefault;
                AppletUtilities l_util = new AppletUtilities();
                // ValidateFormula receives the current user, the setup moniker, the ViewBill event
                // name and the typed name, and hands back a handler key and name through out
                // parameters.
                l_result += l_util.ValidateFormula(CurrentUser, m_BILL_TYPE_SETUPMoniker, m_EVTNAMEViewBill,
                    l_cnBillTypeSetup.ViewBillImageFormula.HandlerDisplayName, out l_nHandlerKey, out l_sHandlerName);
                if (l_result.IsSuccess)
                {
                    // Example: a name that resolves to key 42 is stored with key 42 and the
                    // resolved name; a resolved key of 1 or less leaves the component unchanged
                    // and puts the InvalidViewBillFormula message on the formula edit box.
                    if (l_nHandlerKey > 1)
                    {
                        l_cnBillTypeSetup.ViewBillImageFormula.HandlerKey = l_nHandlerKey;
                        l_cnBillTypeSetup.ViewBillImageFormula.HandlerDisplayName = l_sHandlerName;
                    }
                    else
                    {
                        l_result += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_VIEWBILLFORMULAEditBox), LoadLocalString("InvalidViewBillFormula", new string[0])));
                    }
                }
            }
            else
            {
                l_result += l_cnBillTypeSetup.ViewBillImageFormula.Clear();
            }

            return l_result;
        }

        /// <summary>
        /// Same validate-and-resolve flow for the condition formula, checked against the Condition
        /// event name. OnClickSaveBillType also calls it before any save, so a name that was typed
        /// but never resolved is resolved at save time.
        /// </summary>
        public Result OnChangeConditionFormula()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = (IBillType)CompList.GetByID("BillType");
            if (l_cnBillTypeSetup != null)
            {
                //Validate Formula Name
                if (l_cnBillTypeSetup.ConditionFormula.HandlerDisplayName.Trim().Length > 0)
                {
                    int l_nHandlerKey = NullDefault.IntDefault;
                    string l_sHandlerName = NullDefault.StringDefault;
                    AppletUtilities l_util = new AppletUtilities();
                    l_result += l_util.ValidateFormula(CurrentUser, m_BILL_TYPE_SETUPMoniker, m_EVTNAMECondition,
                        l_cnBillTypeSetup.ConditionFormula.HandlerDisplayName, out l_nHandlerKey, out l_sHandlerName);
                    if (l_result.IsSuccess)
                    {
                        // Only keys above 1 are stored; a successful validation that returns 1 or
                        // less shows InvalidConditionFormula on the edit box and leaves the
                        // previous HandlerKey in place next to the typed name.
                        if (l_nHandlerKey > 1)
                        {
                            l_cnBillTypeSetup.ConditionFormula.HandlerKey = l_nHandlerKey;
                            l_cnBillTypeSetup.ConditionFormula.HandlerDisplayName = l_sHandlerName;
                        }
                        else
                        {
                            l_result += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_CONDITIONFORMULAEditBox), LoadLocalString("InvalidConditionFormula", new string[0])));
                        }
                    }
                    else
                    {
                        // A failed ValidateFormula call adds a further error with code 0 on top of
                        // whatever ValidateFormula already returned.
                        l_result += new Result(this, 0, ResultSeverity.Error, LoadLocalString("OnChangeConditionFormulaCouldNotValidateFormula", new string[0]));
                    }
                }
                else
                {
                    l_result += l_cnBillTypeSetup.ConditionFormula.Clear();
                }
            }
            else
            {
                // A missing BillType component is reported as a NULLComponent result rather than
                // thrown.
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnChangeConditionFormulaNullComponent", new string[0]));
            }

            return l_result;
        }

        /// <summary>
        /// Due-date variant of the same flow, checked against the DueDate event and reported on the
        /// due-date days formula edit box. OnClickSaveBillType also calls it before saving.
        /// </summary>
        public Result OnChangeDueDateFormula()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = (IBillType)CompList.GetByID("BillType");
            if (l_cnBillTypeSetup != null)
            {
                //Validate Formula Name
                if (l_cnBillTypeSetup.DueDateFormula.HandlerDisplayName.Trim().Length > 0)
                {
                    int l_nHandlerKey = NullDefault.IntDefault;
                    string l_sHandlerName = NullDefault.StringDefault;
                    AppletUtilities l_util = new AppletUtilities();
                    l_result += l_util.ValidateFormula(CurrentUser, m_BILL_TYPE_SETUPMoniker, m_EVTNAMEDueDate,
                        l_cnBillTypeSetup.DueDateFormula.HandlerDisplayName, out l_nHandlerKey, out l_sHandlerName);
                    if (l_result.IsSuccess)
                    {
                        if (l_nHandlerKey > 1)
                        {
                            l_cnBillTypeSetup.DueDateFormula.HandlerKey = l_nHandlerKey;
                            l_cnBillTypeSetup.DueDateFormula.HandlerDisplayName = l_sHandlerName;
                        }
                        else
                        {
                            l_result += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DUEDATEDAYSFORMULAEditBox), LoadLocalString("InvalidDueDateFormula", new string[0])));
                        }
                    }
                    else
                    {
                        l_result += new Result(this, 0, ResultSeverity.Error, LoadLocalString("OnChangeDueDateFormulaCouldNotValidateFormula", new string[0]));
                    }
                }
                else
                {
                    l_result += l_cnBillTypeSetup.DueDateFormula.Clear();
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnChangeDueDateFormulaNullComponent", new string[0]));
            }

            return l_result;
        }

        /// <summary>
        /// Delinquency-date variant, checked against m_EVTNAMEDeliquencyDate.
        /// OnDelinquentDateFormulaClosed fills the same DelinquentDateFormula without validating
        /// it, so a picked formula is validated by its display name when this runs during save.
        /// </summary>
        public Result OnChangeDelinquentDateFormula()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = (IBillType)CompList.GetByID("BillType");
            if (l_cnBillTypeSetup != null)
            {
                //Validate Formula Name
                if (l_cnBillTypeSetup.DelinquentDateFormula.HandlerDisplayName.Trim().Length > 0)
                {
                    int l_nHandlerKey = NullDefault.IntDefault;
                    string l_sHandlerName = NullDefault.StringDefault;
                    AppletUtilities l_util = new AppletUtilities();
                    l_result += l_util.ValidateFormula(CurrentUser, m_BILL_TYPE_SETUPMoniker, m_EVTNAMEDeliquencyDate,
                        l_cnBillTypeSetup.DelinquentDateFormula.HandlerDisplayName, out l_nHandlerKey, out l_sHandlerName);
                    if (l_result.IsSuccess)
                    {
                        if (l_nHandlerKey > 1)
                        {
                            l_cnBillTypeSetup.DelinquentDateFormula.HandlerKey = l_nHandlerKey;
                            l_cnBillTypeSetup.DelinquentDateFormula.HandlerDisplayName = l_sHandlerName;
                        }
                        else
                        {
                            l_result += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DELIQUENCYDATEFORMULAEditBox), LoadLocalString("InvalidDelinquentDateFormula", new string[0])));
                        }
                    }
                    else
                    {
                        l_result += new Result(this, 0, ResultSeverity.Error, LoadLocalString("OnChangeDelinquentDateFormulaCouldNotValidateFormula", new string[0]));
                    }
                }
                else
                {
                    l_result += l_cnBillTypeSetup.DelinquentDateFormula.Clear();
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnChangeDelinquentDateFormulaNullComponent", new string[0]));
            }

            return l_result;
        }

        /// <summary>
        /// Opens the penalty-code picker seeded with the current value of the penalty edit box;
        /// OnPenaltyCodePopupClosed receives the choice. If that value reads as null, no popup
        /// opens and a SystemError-level FAILEDOperation result is returned.
        /// </summary>
        public Result OnPenaltyCodePopup()
        {
            Result l_result = Result.Success;

            object l_Code = GetControlValueContaining(m_PENALTYEditBox);

            if (l_Code != null)
            {
                l_result += CallChildApplet(m_PenaltyCode_POPUPApplet, new 
                    EventDelegate(OnPenaltyCodePopupClosed), new object[]{l_Code});
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.SystemError, LoadLocalString("OnPenaltyCodePopupUnabletoReadPenaltyCode", new string[0]));
            }

            return l_result;
        }

        /// <summary>
        /// Copies Code and PenaltyCodeKey from the first selected row of the returned grid into the
        /// component's PenaltyCode. A close with no arguments, no grid or no selected rows returns
        /// Success and keeps the previous code.
        /// </summary>
        public Result OnPenaltyCodePopupClosed(params object[] p_Return)
        {
            Result l_result = Result.Success;

            if (p_Return != null && p_Return.Length > 0)
            {
                GridState grid = p_Return[0] as GridState;

                if (grid != null && grid.SelectedRows.Count > 0)
                {
                    GridState.GridRow row = grid.SelectedRows[0];
                    // These cell names must match the column names of the picker's grid.
                    object l_Code = row.Cells["PenaltyCode.Code"].Value;
                    object l_PenaltyCodeKey = row.Cells["PenaltyCode.PenaltyCodeKey"].Value;

                    IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                    if (l_cnBillTypeSetup != null)
                    {
                        l_cnBillTypeSetup.PenaltyCode.Code = Converter.CastToString(l_Code);
                        l_cnBillTypeSetup.PenaltyCode.PenaltyCodeKey = Converter.CastToInt(l_PenaltyCodeKey);
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnPenaltyCodePopupClosedNullComponent", new string[0]));
                    }
                }
            }

            return l_result;
        }

        /// <summary>
        /// Same pattern for the waive-penalty default code: the picker is seeded from the
        /// waive-penalty edit box and OnWaivePenaltyCodePopupClosed writes the choice back. Its
        /// error loads the OnPenaltyCodePopupUnabletoReadPenaltyCode string through
        /// ServerApplication.Strings rather than the applet's LoadLocalString.
        /// </summary>
        public Result OnWaivePenaltyCodePopup()
        {
            Result l_result = Result.Success;

            object l_Code = GetControlValueContaining(m_WAIVEPENALTYEditBox);

            if (l_Code != null)
            {
                l_result += CallChildApplet(m_WaivePenaltyCode_POPUPApplet, new
                    EventDelegate(OnWaivePenaltyCodePopupClosed), new object[] { l_Code });
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.SystemError, Welririx.Core.ServerApplication.Strings.LoadLocalString("OnPenaltyCodePopupUnabletoReadPenaltyCode", this));
            }

            return l_result;
        }

        /// <summary>
        /// Reads Code and LineItemSetupKey from the first selected row's LineItemSetup columns into
        /// WaivePenaltyDefaultCode; an empty selection leaves it unchanged.
        /// </summary>
        public Result OnWaivePenaltyCodePopupClosed(params object[] p_Return)
        {
            Result l_result = Result.Success;

            if (p_Return != null && p_Return.Length > 0)
            {
                GridState grid = p_Return[0] as GridState;

                if (grid != null && grid.SelectedRows.Count > 0)
                {
                    GridState.GridRow row = grid.SelectedRows[0];
                    object l_Code = row.Cells["LineItemSetup.Code"].Value;
                    object l_LineItemSetupKey = row.Cells["LineItemSetup.LineItemSetupKey"].Value;

                    IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                    if (l_cnBillTypeSetup != null)
                    {
                        l_cnBillTypeSetup.WaivePenaltyDefaultCode.Code = Converter.CastToString(l_Code);
                        l_cnBillTypeSetup.WaivePenaltyDefaultCode.LineItemSetupKey = Converter.CastToInt(l_LineItemSetupKey);
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, Welririx.Core.ServerApplication.Strings.LoadLocalString("OnPenaltyCodePopupClosedNullComponent", this));
                    }
                }
            }

            return l_result;
        }

        /// <summary>
        /// When the waive-penalty code text equals NullDefault.StringDefault, the key is set to 1,
        /// so a cleared code box no longer carries the key from an earlier popup pick. Any other
        /// text leaves the key alone, whether it was picked or typed.
        /// </summary>
        public Result OnChangeWaivePenaltyCode()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;

            if (l_cnBillTypeSetup != null)
            {
                // Equals is called on Code itself, so Code is expected to be non-null here.
                if (l_cnBillTypeSetup.WaivePenaltyDefaultCode.Code.Equals(NullDefault.StringDefault))
                {
                    l_cnBillTypeSetup.WaivePenaltyDefaultCode.LineItemSetupKey = 1;
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null BillType component in CompList in OnChangeWaivePenaltyCode().");
            }

            return l_result;
        }

        /// <summary>
        /// Penalty-code counterpart: a code equal to NullDefault.StringDefault sets PenaltyCodeKey
        /// to 1. OnClickSaveBillType runs this and OnChangeWaivePenaltyCode before its checks, so
        /// both keys are settled before any save.
        /// </summary>
        public Result OnChangePenaltyCode()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;

            if (l_cnBillTypeSetup != null)
            {
                if (l_cnBillTypeSetup.PenaltyCode.Code.Equals(NullDefault.StringDefault))
                {
                    l_cnBillTypeSetup.PenaltyCode.PenaltyCodeKey = 1;
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "Null BillType component in CompList in OnChangePenaltyCode().");
            }

            return l_result;
        }

        /// <summary>
        /// Callback for a confirmation box: only the exact, case-sensitive answer "Yes" saves
        /// through SaveBillType(false, false). Any other answer returns Success without saving.
        /// </summary>
        public Result OnConfirmSaveDuplicateBillType(params Object[] p_objInput)
        {
            Result l_result = Result.Success;

            if (p_objInput[0] != null && Converter.CastToString(p_objInput[0]).Equals("Yes"))
            {
                IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                if (l_cnBillTypeSetup != null)
                {
                    // The save's result decides whether the modal view closes with "ReloadTree";
                    // on failure the view stays open and the error is returned.
                    l_result += l_cnBillTypeSetup.SaveBillType(false, false);
                    if (l_result.IsSuccess)
                    {
                        l_result += CloseModalView("ReloadTree");
                    }
                }
                else
                {
                    l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnConfirmSaveDuplicateBillTypeNullComponent", new string[0]));
                }
            }
            return l_result;
        }

        /// <summary>
        /// Same confirmation flow as OnConfirmSaveDuplicateBillType, but it saves with
        /// SaveBillType(false, true) and uses its own error string.
        /// </summary>
        public Result OnConfirmSaveOriginalBillTypeOnly(params Object[] p_objInput)
        {
            Result l_result = Result.Success;

            if (p_objInput[0] != null && Converter.CastToString(p_objInput[0]).Equals("Yes"))
            {
                IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                if (l_cnBillTypeSetup != null)
                {
                    l_result += l_cnBillTypeSetup.SaveBillType(false, true);
                    if (l_result.IsSuccess)
                    {
                        l_result += CloseModalView("ReloadTree");
                    }
                }
                else
                {
                    l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("OnConfirmSaveOriginalBillTypeOnlyNullComponent", new string[0]));
                }
            }
            return l_result;
        }

        /// <summary>
        /// Save button handler; nothing runs unless ValidatePageControls passes. It then checks the
        /// name for forbidden characters, and CheckExpireDate, ValidateDeliquencyAndDueDate,
        /// CheckPenaltyMinMaxAmount and CheckBillTypeInDifferentFamily gate SaveBillType in that
        /// order. Each gate reads IsSuccess on l_result, which by then also holds what the formula
        /// and penalty-code handlers returned.
        /// </summary>
        public Result OnClickSaveBillType()
        {
            Result l_result = Result.Success;

            if (ValidatePageControls())
            {
                // These run first so that typed formula names are resolved to keys and cleared
                // penalty codes get key 1 before the checks and the save read the component.
                l_result += OnChangeConditionFormula();
                l_result += OnChangeDelinquentDateFormula();
                l_result += OnChangeDueDateFormula();
                l_result += OnChangePenaltyCode();
                l_result += OnChangeWaivePenaltyCode();

                //validate bill type name
                object l_sBillType = GetControlValueContaining(m_BILLTYPEEditBox);
                string l_sValue = NullDefault.StringDefault;
                if (l_sBillType != null)
                {
                    l_sValue = Converter.CastToString(l_sBillType);
                }
                // Example: a name of "Water_Res" gives IndexOfAny 5, so the validation message is
                // shown on the bill type box and none of the date, penalty or family checks run. A
                // null box value is treated as an empty name, which passes this check.
                char[] l_strInvalidCharsArray = { '%', '_', '[', ']' };
                int l_nPos = l_sValue.IndexOfAny(l_strInvalidCharsArray);
                if (l_nPos >= 0)
                {
                    string l_sTemp = NullDefault.StringDefault;
                    l_result += LoadLocalString(ref l_sTemp, "INVALIDBillType");
                    l_result += this.Page.AddCommand(new CmdSetValidationMsg(base.GetDecoratedName(m_BILLTYPEEditBox), l_sTemp));
                }
                else
                {
                    l_result += CheckExpireDate();
                    if (l_result.IsSuccess)
                    {
                        l_result += ValidateDeliquencyAndDueDate();
                        if (l_result.IsSuccess)
                        {
                            bool l_bRet = false;
                            l_result += CheckPenaltyMinMaxAmount(out l_bRet);
                            // When CheckPenaltyMinMaxAmount sets l_bRet to true, the save stops
                            // even though the result is a success.
                            if (l_result.IsSuccess && l_bRet == false)
                            {

                                bool l_bIsInValidBillType = false;
                                //CID = Customer Identification Information.
                                String l_strCID = NullDefault.StringDefault;
                                String l_strRefTab = NullDefault.StringDefault;

                                // If the bill type is flagged, a message box names the CID and
                                // reference tab that use it and no save happens, whatever the
                                // check returned; if it is not flagged, the save also needs a
                                // successful result.
                                l_result += CheckBillTypeInDifferentFamily(out l_bIsInValidBillType, out l_strCID, out l_strRefTab);
                                if (l_bIsInValidBillType == false)
                                {
                                    if (l_result.IsSuccess)
                                    {
                                        l_result += SaveBillType();
                                    }
                                }
                                else
                                {
                                    OpenMessageBox(LoadLocalString("BillTypeisBeingUsed", new String[] { l_strCID, l_strRefTab }));
                                }

                            }
                        }
                        else if (l_result.Code == ResultCodesApplet.INVALIDDeliquencyDate ||
                            l_result.Code == ResultCodesApplet.INVALIDDueDate)
                        {
                            // An INVALIDDeliquencyDate or INVALIDDueDate code from the date check
                            // is replaced by Success, which drops every result gathered so far,
                            // the formula handlers' included; the save is still skipped.
                            l_result = Result.Success;
                        }
                    }
                    else if (l_result.Code == ResultCodesApplet.INVALIDDate)
                    {
                        // An INVALIDDate code from CheckExpireDate is likewise returned as
                        // Success; any other failure code is returned unchanged.
                        l_result = Result.Success;
                    }
                }
            }

            return l_result;
        }
        #region "Bill Type Line Pay Order and Print Order"
        /// <summary>
        /// Opens the pay-order child applet for the current bill type. It acts only while the
        /// session value m_SESSION_EXP_NONEXP_LINEITEM reads "NONEXPIRED", which
        /// swap_LineItemSetupSection stores after loading the non-expired line items; with any
        /// other value, or none, it returns Success and does nothing.
        /// </summary>
        public Result OnClickBillTypePayOrder()
        {
            Result l_result = Result.Success;
            String l_sExpNonExpLineItems = NullDefault.StringDefault;
            Object l_objExpNonExpLineItems = GetCurrentStateValue(m_SESSION_EXP_NONEXP_LINEITEM);

            if (l_objExpNonExpLineItems != null)
            {
                l_sExpNonExpLineItems = Converter.CastToString(l_objExpNonExpLineItems);
                if (l_sExpNonExpLineItems.Equals("NONEXPIRED"))
                {
                    // The grid control's value is cast directly to GridState and its DataSource to
                    // DataView, so any other type throws InvalidCastException.
                    Object l_oGridController = GetControlValueContaining(m_BILLLINEITEMSGrid);

                    if (l_oGridController != null)
                    {
                        GridState l_grBillLineItems = (GridState)l_oGridController;
                        DataView l_dtvBillLineItemSource = (DataView)l_grBillLineItems.DataSource;

                        // Rows.Count is read from the DataView's underlying Table, so rows hidden
                        // by the view's filter still count toward the non-empty test.
                        if (l_dtvBillLineItemSource.Table.Rows.Count > 0)
                        {
                            int l_nBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
                            // A bill type key of 0 skips the popup with no message; the print and
                            // calculation order buttons pass the key on without this check.
                            if (l_nBillTypeKey != 0)
                            {
                                // On close, OnClickBillTypePrintOrderClosed reloads the line item
                                // grid; the pay order popup shares that callback with the other
                                // two order buttons.
                                l_result += CallChildApplet(m_BILLTYPELINEITEMPAYORDERApplet, new EventDelegate(OnClickBillTypePrintOrderClosed), new object[] { l_nBillTypeKey });
                            }
                        }
                        else
                        {
                            l_result += DisplayMessage("NOLineItemSetupsForBillType", m_SCREENTitle, NullDefault.StringDefault);
                        }
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, LoadLocalString("OnClickBillTypePayOrderBillLineItemNotFound", new string[0]));
                    }
                }
            }
            return l_result;
        }

        /// <summary>
        /// Same guards as OnClickBillTypePayOrder, then opens the shared line item order applet in
        /// "PRINTORDER" mode with its title; the mode argument is what sets this apart from the
        /// calculation order button.
        /// </summary>
        public Result OnClickBillTypePrintOrder()
        {
            Result l_result = Result.Success;
            String l_sExpNonExpLineItems = NullDefault.StringDefault;
            Object l_objExpNonExpLineItems = GetCurrentStateValue(m_SESSION_EXP_NONEXP_LINEITEM);

            if (l_objExpNonExpLineItems != null)
            {
                l_sExpNonExpLineItems = Converter.CastToString(l_objExpNonExpLineItems);
                if (l_sExpNonExpLineItems.Equals("NONEXPIRED"))
                {
                    Object l_oGridController = GetControlValueContaining(m_BILLLINEITEMSGrid);

                    if (l_oGridController != null)
                    {
                        GridState l_grBillLineItems = (GridState)l_oGridController;
                        DataView l_dtvBillLineItemSource = (DataView)l_grBillLineItems.DataSource;

                        if (l_dtvBillLineItemSource.Table.Rows.Count > 0)
                        {
                            int l_nBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
                            l_result += CallChildApplet(m_BILLTYPELINEITEMPRINTORDERApplet, new EventDelegate(OnClickBillTypePrintOrderClosed), new object[] { l_nBillTypeKey, "PRINTORDER", "Set Line Item Print Order" });
                        }
                        else
                        {
                            l_result += DisplayMessage("NOLineItemSetupsForBillType", m_SCREENTitle, NullDefault.StringDefault);
                        }
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, LoadLocalString("OnClickBillTypePrintOrderBillLineItemNotFound", new string[0]));
                    }
                }
            }
              return l_result;
          }

        /// <summary>
        /// Calculation-order twin of OnClickBillTypePrintOrder: the same applet and callback,
        /// passed "CALCULATIONORDER" and its own title. When the grid is missing, it reports the
        /// same string key as the print order button.
        /// </summary>
        public Result OnClickBillTypeCalculationOrder()
        {
            Result l_result = Result.Success;
            String l_sExpNonExpLineItems = NullDefault.StringDefault;
            Object l_objExpNonExpLineItems = GetCurrentStateValue(m_SESSION_EXP_NONEXP_LINEITEM);

            if (l_objExpNonExpLineItems != null)
            {
                l_sExpNonExpLineItems = Converter.CastToString(l_objExpNonExpLineItems);
                if (l_sExpNonExpLineItems.Equals("NONEXPIRED"))
                {
                    Object l_oGridController = GetControlValueContaining(m_BILLLINEITEMSGrid);

                    if (l_oGridController != null)
                    {
                        GridState l_grBillLineItems = (GridState)l_oGridController;
                        DataView l_dtvBillLineItemSource = (DataView)l_grBillLineItems.DataSource;

                        if (l_dtvBillLineItemSource.Table.Rows.Count > 0)
                        {
                            int l_nBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
                            l_result += CallChildApplet(m_BILLTYPELINEITEMPRINTORDERApplet, new EventDelegate(OnClickBillTypePrintOrderClosed), new object[] { l_nBillTypeKey, "CALCULATIONORDER", "Set Line Item Calculation Order" });
                        }
                        else
                        {
                            l_result += DisplayMessage("NOLineItemSetupsForBillType", m_SCREENTitle, NullDefault.StringDefault);
                        }
                    }
                    else
                    {
                        l_result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, LoadLocalString("OnClickBillTypePrintOrderBillLineItemNotFound", new string[0]));
                    }
                }
            }
            return l_result;
          }

        /// <summary>
        /// Shared close callback for the pay, print and calculation order popups. Any returned
        /// value triggers a reload of the non-expired line items; a close with no arguments leaves
        /// the grid as it was.
        /// </summary>
        public Result OnClickBillTypePrintOrderClosed(params Object[] p_SelectedRecord)
        {
            Result l_result = Result.Success;

            if (p_SelectedRecord != null && p_SelectedRecord.Length > 0)
            {
                //Refresh BillType Line Item Grid
                l_result += LoadAllNonExpireLineItemSetupForBillType();
            }

            return l_result;
        }
        #endregion "Bill Type Line Pay Order and Print Order"

        #region "tabs"
        /// <summary>
        /// Fills the bill type information tab, then adapts it to the billing family. For OneTime
        /// bills the billing period, tracked readings, billing options and winter average controls
        /// are hidden, and so is the early payment discount group; other families get tracked
        /// readings populated and the deferred penalty and early discount fields shown. Payment
        /// rules are populated for both families once the earlier steps succeed.
        /// </summary>
        public Result swap_BillTypeDetailSection(params object[] p_BillDetails)
        {
            Result l_result = Result.Success;
            // The first argument names the tab target for FillTab, so callers must supply at least
            // one argument.
            l_result += this.FillTab(this.VContext.SourceID, Converter.CastToString(p_BillDetails[0]), this.PagePath + m_BILLTYPEINFO_ASCX);

            if (l_result.IsSuccess)
            {
                IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
                if (l_cnBillTypeSetup != null)
                {
                    if (l_cnBillTypeSetup.BillingFamily == BillingFamily.OneTime)
                    {
                        DropDownBox l_DropDownBox = base.FindControl(m_TRACKBILLEDREADINGSDropDown) as DropDownBox;

                        if (l_DropDownBox != null)
                        {
                            l_DropDownBox.Bind = "";
                        }

                        l_result += base.SetControlAttribute("chkBillPeriod", "IsVisible", "visible", false);
                        l_result += base.SetControlAttribute(m_TRACKBILLEDREADINGSDropDown, "IsVisible", "visible", false);
                        l_result += base.SetControlAttribute("lblBillingOptions", "IsVisible", "visible", false);
                        l_result += base.SetControlAttribute("useWinterAverage", "IsVisible", "visible", false);

                    }
                    else
                    {
                        l_result += PopulateTrackBilledReadings();
                    }
                    if (l_result.IsSuccess)
                    {
                        l_result += PopulatePaymentRules();
                    }

                    if (l_result.IsSuccess)
                    {
                        if (l_cnBillTypeSetup.BillingFamily == BillingFamily.OneTime)
                        {
                            GroupArea l_EarlyPaymentDiscount = base.FindControl("gaEarlyPaymentDiscount") as GroupArea;
                            if (l_EarlyPaymentDiscount != null)
                            {
                                // The group area is hidden by setting Visible directly, so unlike
                                // the SetControlAttribute calls above this step adds nothing to
                                // the result.
                                l_EarlyPaymentDiscount.Visible = false;
                            }
                        }
                        else
                        {
                            l_result += DisplayDefferredPenaltyEarlyDiscountFields();
                        }
                    }
                }
            }
            // The ViewOnly test uses object.Equals with a boxed true, so only a stored bool true
            // matches, not a string such as "true". It runs even when filling the tab failed.
            if (Equals(GetStateValue("ViewOnly"), true)) l_result += FindChildControl(Page);
            return l_result;
        }

        /// <summary>
        /// Fills the delinquency tab and applies the same ViewOnly step as the other tabs; no
        /// component lookup is needed.
        /// </summary>
        public Result swap_DelinquencySection(params object[] p_BillDetails)
        {
            Result l_result = Result.Success;
            l_result += this.FillTab(this.VContext.SourceID, Converter.CastToString(p_BillDetails[0]), this.PagePath + m_BILLTYPEDELINQUENCY_ASCX);
            if (Equals(GetStateValue("ViewOnly"), true)) l_result += FindChildControl(Page);

            return l_result;
        }

        /// <summary>
        /// Fills the comments tab, then applies the ViewOnly step.
        /// </summary>
        public Result swap_CommentSection(params object[] p_BillDetails)
        {
            Result l_result = Result.Success;

            l_result += this.FillTab(this.VContext.SourceID, Converter.CastToString(p_BillDetails[0]), this.PagePath + m_BILLTYPECOMMENTS_ASCX);
            if (Equals(GetStateValue("ViewOnly"), true)) l_result += FindChildControl(Page);

            return l_result;
        }
        
        /// <summary>
        /// Fills the line items tab only for a bill type whose key differs from
        /// NullDefault.IntDefault; otherwise the tab stays unfilled and Success is returned. After
        /// loading the non-expired line items it stores "NONEXPIRED", which enables the pay, print
        /// and calculation order buttons. It then swaps in the button bar and, for families other
        /// than OneTime, the surcharge and discount view in Current mode.
        /// </summary>
        public Result swap_LineItemSetupSection(params object[] p_BillDetails)
        {
            Result l_result = Result.Success;

            IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;
            if (l_cnBillTypeSetup != null)
            {
                if (l_cnBillTypeSetup.BillTypeKey != NullDefault.IntDefault)
                {
                    l_result += this.FillTab(this.VContext.SourceID, Converter.CastToString(p_BillDetails[0]), PagePath + m_BILL_LINEITEMS_ASCX);

                    if (l_result.IsSuccess)
                    {
                        GroupArea l_BillTypeLineItemGroupArea = this.FindControl("gaBillLineItems") as GroupArea;
                        if (l_BillTypeLineItemGroupArea != null)
                        {
                            // If gaBillLineItems is not found, neither the load nor the NONEXPIRED
                            // state happens, but the display mode step below still runs.
                            l_BillTypeLineItemGroupArea.Visible = true;
                            l_result += LoadAllNonExpireLineItemSetupForBillType();
                            //Set Current State to Show only non expire Bill Line Item
                            if (l_result.IsSuccess)
                            {
                                SaveStateValue(m_SESSION_EXP_NONEXP_LINEITEM, "NONEXPIRED");
                            }
                        }
                        if (l_result.IsSuccess)
                        {
                            object l_objDisplayMode = GetStateValue(m_SESSION_DISPALY_MODE);
                            string l_sDisplayMode = NullDefault.StringDefault;
                            if (l_objDisplayMode != null)
                            {
                                l_sDisplayMode = Converter.CastToString(l_objDisplayMode);
                                // The button bar is swapped in only when the stored display mode
                                // equals the m_SESSION_DISPALY_MODE constant itself, the same
                                // string used as the state key. A null stored value skips both the
                                // buttons and the surcharge step.
                                if (l_sDisplayMode.Equals(m_SESSION_DISPALY_MODE))
                                {
                                    l_result += this.SwapView(base.GetDecoratedName("uccButtons"), this.PagePath + m_PRINT_PAY_ORDER_ASCX);
                                }
                                // The else branch runs for OneTime families and also when the
                                // button swap failed, and in both cases it hides the surcharge and
                                // discount group.
                                if (l_result.IsSuccess && l_cnBillTypeSetup.BillingFamily != BillingFamily.OneTime)
                                {
                                    l_result += this.SwapView(base.GetDecoratedName("uccSurchargeDiscounts"), this.PagePath + m_BILLTYPESURDISCLINEITEMSETUP_ASCX);

                                    // Loaded in DisplayMode.Current; OnSelectDisplayMode later
                                    // reloads the same view in the mode the user picks.
                                    l_result += LoadSurchargeAndDiscountRecordsOnly(DisplayMode.Current);
                                }
                                else
                                {
                                    GroupArea l_SurchargeandDiscount = this.FindControl("gaSurchargeDiscounts") as GroupArea;
                                    if (l_SurchargeandDiscount != null)
                                    {
                                        l_SurchargeandDiscount.Visible = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                l_result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("swap_LineItemSetupSectionNullBillTypeSetupObj", new string[0]));
            }
            // Runs even when the component was missing.
            if (Equals(GetStateValue("ViewOnly"), true)) l_result += FindChildControl(Page);

            return l_result;
        }
        #endregion "tabs"

        #region "Expired Items"

        /// <summary>
        /// Reloads the surcharge and discount view in the mode chosen in ddDisplayMode. The
        /// dropdown text must parse as a DisplayMode member name or number, or Enum.Parse throws
        /// ArgumentException. A null dropdown value skips the reload, but the ViewOnly step still
        /// runs.
        /// </summary>
        public Result OnSelectDisplayMode()
        {
            Result l_result = Result.Success;
            Object l_oDispMode = GetControlValueContaining("ddDisplayMode");
            if (l_oDispMode != null)
            {
                DisplayMode l_mode = (DisplayMode)Enum.Parse(typeof(DisplayMode), Converter.CastToString(l_oDispMode));
                l_result += SwapView(base.GetDecoratedName("uccSurchargeDiscounts"), PagePath + m_BILLTYPESURDISCLINEITEMSETUP_ASCX);
                if (l_result.IsSuccess)
                {
                    l_result += LoadSurchargeAndDiscountRecordsOnly(l_mode);
                }
            }
            if (Equals(GetStateValue("ViewOnly"), true)) l_result += FindChildControl(Page);
            return l_result;
        }

        /// <summary>
        /// Returns Success and does nothing else, so any event bound to it has no effect.
        /// </summary>
        public Result DummyFilter()
        {
            Result l_result = Result.Success;
            
            return l_result;
        }
        #endregion "Expired Items"

        #region "Surcharge Discount"
        
        /// <summary>
        /// Opens the line item applet for the surcharge or discount picked in dpSurDisc. Only a key
        /// above 0 opens it, and no callback is passed, so closing that applet triggers nothing
        /// here.
        /// </summary>
        public Result OnClickLinkedSurchargeDiscountDropDrown()
        {
            Result l_result = Result.Success;
            Object l_SurDisKey = GetControlValueContaining("dpSurDisc");
            if (l_SurDisKey != null && Converter.CastToInt(l_SurDisKey) > 0)
            {
                int l_nLineItemSetupKey = Converter.CastToInt(l_SurDisKey);
                // The applet is named by its full type name string, and the line item setup key is
                // its only argument.
                l_result += CallChildApplet("Welririx.Billing.BillTypeLineItemApplet", (EventDelegate)null, new object[] { l_nLineItemSetupKey });
            }
            return l_result;
        }

        /// <summary>
        /// Redraws the deferred penalty and early discount fields when the discount or penalty type
        /// changes, returning the result of DisplayDefferredPenaltyEarlyDiscountFields.
        /// </summary>
        public Result OnSelectDiscountPenaltyType()
        {
            Result l_result = Result.Success;
            IBillType l_cnBillTypeSetup = CompList.GetByID("BillType") as IBillType;

            l_result += DisplayDefferredPenaltyEarlyDiscountFields();

            return l_result;
        }

        #endregion "Surcharge Discount"

        #endregion
    }
}
