/*
 * Saves the bill type edited on the management screen, after checking its discount/penalty line
 * item, its duplicates and its dependencies. SaveBillType first validates the discount/penalty
 * line item. It then picks a save routine from the form mode and display mode held in session
 * state. Each routine compares the effective date with today and searches current or future
 * records for the same bill type text. It either saves and closes the modal view with
 * "ReloadTree", or shows a message or Yes/No prompt and reports success. The bill type, write-off
 * and line item setup components come from CompList, and the write-off setups are saved only after
 * the bill type save path succeeds.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Integrator;
using Welririx.Core.Query;
using Welririx.Core.Query.Operators;
using Welririx.UI.Security;
using Welririx.UI.Web;
using Welririx.UI.Web.Applications;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    public partial class ManageBillTypeApplet : VisualApplet
    {
        #region Methods

        /// <summary>
        ///     Checks if Bill Type has dependancies.       
        /// </summary>
        /// <returns></returns>
        private Welririx.Core.Result DependencyForBillTypeExists()
        {
            Welririx.Core.Result objResult;
            IBillCollection objBillCollection;
            int iBillTypeKey;

            // Starts as success, so a missing bill collection component returns success with no
            // check made. Only the load result and the two errors below can turn it into a
            // failure.
            objResult = Welririx.Core.Result.Success;
            // A fresh bill collection is built from the moniker on each call, so the filter set
            // below does not touch any component held in CompList.
            objBillCollection = NewComponent(m_BILL_SETUPSMoniker, CurrentUser) as IBillCollection;

            if (objBillCollection != null)
            {
                // The key is read from session state, not from the form. A key of 0 means the
                // session value is gone and is reported as a lost-session error without running a
                // query.
                iBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);


                if (iBillTypeKey != 0)
                {
                    objBillCollection.BillType = iBillTypeKey;


                    // A failed load is returned as it is, with no dependency error added, so
                    // callers see the load's own failure code.
                    objResult += objBillCollection.Load();

                    if (objResult.IsSuccess)
                    {
                        // Any loaded row blocks the action. Three bills for this type give the
                        // same single EXISTDependancy error as one bill.
                        if (objBillCollection.Count >= 1)
                        {
                            objResult += new Result(this, ResultCodesApplet.EXISTDependancy, ResultSeverity.Error, LoadLocalString("DependancyExistsinBillTable"));
                        }
                    }
                }
                else
                {
                    objResult += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error, LoadLocalString("DependencyForBillTypeExistsSessionStateLost"));
                }
            }

            return objResult;
        }

        /// <summary>
        /// Check if the BillType has any association with line item setups
        /// </summary>
        /// <returns></returns>
        private Welririx.Core.Result HasLineItemsAssociation(int p_iBillTypeKey, out bool p_HasAssociation)
        {
            Welririx.Core.Result objResult;
            IBillTypeLineItemSetupCollection objBillTypeLineItemSetupCollection;

            objResult = Welririx.Core.Result.Success;
            // The flag starts false, so every exit reports no association: a missing component, a
            // failed load and an empty result alike.
            p_HasAssociation = false;
            objBillTypeLineItemSetupCollection = NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;

            if (objBillTypeLineItemSetupCollection != null)
            {
                // The filter uses the key passed in rather than the session key.
                // ConfirmOverWriteBillType uses this to check the existing duplicate record
                // instead of the one being edited.
                objBillTypeLineItemSetupCollection.BillType = p_iBillTypeKey;

                objResult += objBillTypeLineItemSetupCollection.Load();

                if (objResult.IsSuccess)
                {
                    // Any count above zero sets the flag. The flag says nothing about how many
                    // setups are linked.
                    if (objBillTypeLineItemSetupCollection.Count > 0)
                    {
                        p_HasAssociation = true;
                    }
                }
                else
                {
                    // On a failed load the flag stays false and FAILEDLoad is added on top of the
                    // load's own result. ConfirmOverWriteBillType then shows neither of its
                    // messages.
                    objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, LoadLocalString("HasLineItemsAssociationFailtoLoadCollection"));
                }
            }

            return objResult;

        }

        /// <summary>
        /// This method checks whether a duplicate BillType exists for the current/future epfective date
        /// </summary>
        /// <param name="p_objCheckDuplicateBillType"> The duplicate BillType object</param>
        /// <param name="p_CurrentRecords"> If true, checks for current duplicate records </param>
        /// <returns></returns>
        private Welririx.Core.Result IsDuplicateBillType(ref IBillType p_objCheckDuplicateBillType, bool p_CurrentRecords)
        {
            Welririx.Core.Result objResult;
            IBillTypeCollection objBillTypeCollection;
            int iBillingFamily;

            objResult = Result.Success;
            // The billing family starts at IntDefault and keeps that value when CompList holds no
            // "BillType" component. The duplicate search then runs with the default family.
            iBillingFamily = NullDefault.IntDefault;
            objBillTypeCollection = NewComponent(m_BILL_TYPE_SETUPSMoniker, CurrentUser) as IBillTypeCollection;

            if (objBillTypeCollection != null)
            {

                // The bill type text is read from the edit box at call time, so the search uses
                // what is on screen now. A null control value leaves the text at StringDefault.
                object objBillType = GetControlValueContaining(m_BILLTYPEEditBox);

                string sBillType = NullDefault.StringDefault;

                if (objBillType != null)
                {
                    sBillType = Converter.CastToString(objBillType);
                }

                IBillType objBillTypeBase = CompList.GetByID("BillType") as IBillType;
                if (objBillTypeBase != null)
                {
                    iBillingFamily = (int)objBillTypeBase.BillingFamily;
                }

                // Callers test BillTypeDuplicateCurrent after passing true and
                // BillTypeDuplicateFuture after passing false. BillTypeDuplicateMoreThanOne can
                // follow either call.
                objResult += objBillTypeCollection.CheckDuplicateBillType(iBillingFamily, sBillType, p_CurrentRecords);
            }

            // On success the ref output is cleared, so a record found by an earlier call is not
            // carried into the caller's next branch.
            if (objResult.IsSuccess)
            {
                p_objCheckDuplicateBillType = null;
            }
            else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent || objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture
                        || objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
            {
                // The single row is handed back only when the collection holds exactly one. With
                // zero or several rows the ref becomes null. Any failure code other than the three
                // duplicate codes leaves the ref as the caller passed it.
                if (objBillTypeCollection.Count == 1)
                {
                    p_objCheckDuplicateBillType = (IBillType)objBillTypeCollection[0];
                }
                else
                {
                    p_objCheckDuplicateBillType = null;
                }
            }
            return objResult;
        }


        /// <summary>
        /// This method compares the BillType value in the BillType setup UI to the BillType value saved in current applet.  
        /// This was introduced because in UX450 we do not default the BillType overview panel to current.  User may open up the future record and then make 
        /// changes to the BillType panel. 
        /// </summary>
        /// <param name="p_objBillType"> Bill Type from the applet</param>
        /// <returns></returns>
        private bool IsValueChanged(IBillType p_objBillType)
        {
            // Starts true, so any mismatch with the stored original counts as a change.
            bool bIsValueChanged = true;

            // Both sides are upper-cased before comparing, so case is ignored. An original of
            // "Water" and an entry of "WATER" count as unchanged, while "Water " with a trailing
            // space counts as changed.
            string sBillTypeValueOriginal = Welririx.Core.Converter.CastToString(GetCurrentStateValue(m_SESSION_BILLTYPE_ORIGINAL)).ToUpper();
            if (p_objBillType.BillType.ToUpper().Equals(sBillTypeValueOriginal))
            {
                bIsValueChanged = false;
            }

            return bIsValueChanged;
        }

        /// <summary>
        /// This method checks to ensure the Maximum amount should not be less than the minimum amount.
        /// </summary>
        /// <param name="p_bIsMaxSmaller"></param>
        /// <returns></returns>
        private Welririx.Core.Result CheckPenaltyMinMaxAmount(out bool p_bIsMaxSmaller)
        {
            Welririx.Core.Result objResult = Result.Success;
            bool bIsMaxSmaller = false;
            string sMessage = NullDefault.StringDefault;
            // A null or empty control value counts as 0.
            decimal dPenaltyMinAmt = Converter.CastToDecimal(GetControlValueContaining(m_PENALTYMINAMTEditBox));
            decimal dPenaltyMaxAmt = Converter.CastToDecimal(GetControlValueContaining(m_PENALTYMAXAMTEditBox));

            // Only a maximum above NullDefault.DecimalDefault is checked. Any other maximum never
            // triggers the message, whatever the minimum is.
            if (dPenaltyMaxAmt > NullDefault.DecimalDefault)
            {
                // A minimum of 50 and a maximum of 20 fail, place the message and set the flag. A
                // minimum of 20 and a maximum of 50 pass, and so do equal amounts such as 30 and
                // 30.
                if (dPenaltyMaxAmt < dPenaltyMinAmt)
                {
                    // The message text has to load first. If LoadLocalString fails, no message is
                    // placed and the flag stays false even though the maximum is smaller.
                    objResult += LoadLocalString(ref sMessage, "PENALTYMinMaxAmount");

                    if (objResult.IsSuccess)
                    {
                        // The message is attached through the maximum box's decorated control
                        // name, so the page shows it against that field.
                        objResult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_PENALTYMAXAMTEditBox), sMessage));
                        bIsMaxSmaller = true;
                    }
                }
            }

            // The out flag is true when the maximum is smaller than the minimum,
            // meaning a validation message was placed on the maximum box.
            p_bIsMaxSmaller = bIsMaxSmaller;

            return objResult;
        }

        /// <summary>
        /// This method checks whether the user wants to save an existing FUTURE/CURRENT BillType.
        /// </summary>
        /// <param name="p_iBillTypeKey"> BillTypeKey </param>
        /// <param name="p_sMessage">Message for the user </param>
        /// <returns></returns>
        private Welririx.Core.Result ConfirmOverWriteBillType(int p_iBillTypeKey, string p_sMessage)
        {
            Welririx.Core.Result objResult = Result.Success;

            bool bHasAssociation = NullDefault.BoolDefault;
            // The key passed here belongs to the existing duplicate found by the search, not to
            // the record being saved. An overwrite is offered only when that record has no line
            // item setups linked.
            objResult += HasLineItemsAssociation(p_iBillTypeKey, out bHasAssociation);

            // If the association lookup fails, no message is shown and the failure goes back to
            // SaveInAddMode, which resets it to success.
            if (objResult.IsSuccess)
            {
                if (bHasAssociation)
                {
                    // The third argument stays at StringDefault here. The duplicate branches
                    // elsewhere pass OnConfirmSaveOriginalBillTypeOnly in that position.
                    objResult += DisplayMessage("CANNOTCREATEBILLTYPENewHasLineItems", m_SCREENTitle, NullDefault.StringDefault);
                }
                else
                {
                    // p_sMessage ("Future" or "Current" from SaveInAddMode) is formatted into the
                    // SameBillTypeSetUpName text. The Yes/No box defaults to No and is given
                    // OnConfirmSaveDuplicateBillType as its handler, so nothing is saved in this
                    // method.
                    objResult += OpenMessageBox(ServerApplication.Strings.LoadLocalString("SameBillTypeSetUpName", this, p_sMessage), CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmSaveDuplicateBillType, CmdShowMessageBox.MessageBoxButton.No);
                }
            }
            return objResult;
        }

        /// <summary>
        /// This method saves the Bill Type depending on the circumstance
        /// </summary>
        /// <returns> Success or Failure </returns>
        private Welririx.Core.Result SaveBillType()
        {
            Welririx.Core.Result objResult = Result.Success;

            // Both components come from CompList with whatever the screen has bound into them.
            // SetWriteOffSetups later fetches the same write-off component again.
            IBillType objBillType = this.CompList.GetByID("BillType") as IBillType;
            IBillTypeWriteOff objBillTypeWriteOff = this.CompList.GetByID(m_BILL_TYPE_WRITEOFF) as IBillTypeWriteOff;

            // The session form mode chooses between the create path and the modify paths that
            // follow.
            ManageBillTypeApplet.enumFORM_MODE enumFormMode = (ManageBillTypeApplet.enumFORM_MODE)GetCurrentStateValue(m_SESSION_FORM_MODE);

            if (objBillType != null)
            {
                if (objBillTypeWriteOff != null)
                {
                    ILineItemSetupCollection objLineItemSetups = (ILineItemSetupCollection)this.CompList.GetByID(m_LINE_ITEM_SETUPS);

                    if (objLineItemSetups != null)
                    {
                        bool bValidLineItem = false;
                        // Validation runs before any save. An invalid line item comes back with a
                        // success result and a false flag. Neither the bill type nor the write-off
                        // setups are then saved, and the user sees the message on the
                        // discount/penalty dropdown.
                        objResult += ValidateEarlyDiscountPenaltyLineItem(objBillType, out bValidLineItem);

                        if (objResult.IsSuccess)
                        {
                            if (bValidLineItem && objResult.IsSuccess)
                            {
                                // Create mode always goes through SaveInAddMode, whatever the
                                // display mode holds.
                                if (enumFormMode == enumFORM_MODE.CREATE_BILL_TYPE)
                                {
                                    objResult += SaveInAddMode(objBillType);
                                }
                                else if (enumFormMode == enumFORM_MODE.MODIFY_BILL_TYPE)
                                {
                                    // GetStateValue can return null, so the value is converted
                                    // only when present and otherwise stays at StringDefault.
                                    object objValue = GetStateValue(m_SESSION_DISPALY_MODE);
                                    string sDisplayMode = NullDefault.StringDefault;
                                    if (objValue != null)
                                    {
                                        sDisplayMode = Welririx.Core.Converter.CastToString(objValue);
                                    }

                                    if (objResult.IsSuccess)
                                    {
                                        // string.Equals with one argument is ordinal and
                                        // case-sensitive, so "Expired" or "Future" would not
                                        // match. "EXPIRED" reopens an expired record and "FUTURE"
                                        // edits a future-dated one.
                                        if (sDisplayMode.Equals("EXPIRED"))
                                        {
                                            objResult += SaveExpireToActiveRecord(objBillType);
                                        }
                                        else if (sDisplayMode.Equals(m_SESSION_DISPALY_MODE))
                                        {
                                            objResult += SaveCurrentRecord(objBillType);
                                        }
                                        else if (sDisplayMode.Equals("FUTURE"))
                                        {

                                            objResult += SaveFutureRecord(objBillType);
                                        }
                                    }
                                }
                            }
                        }

                        // Write-off setups are saved only when the bill type path returns success
                        // and the line item was valid. The routines that show a duplicate message
                        // reset their result to success, so this step runs after them too.
                        if (objResult.IsSuccess)
                        {
                            if (bValidLineItem)
                            {
                                objResult += SetWriteOffSetups(objBillType);
                            }
                        }

                        // A failure from validation, a save routine or the write-off save gets one
                        // generic FAILEDOperation error appended after the specific results.
                        if (!objResult.IsSuccess)
                        {
                            //Return an error if something went wrong.
                            objResult += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, "Bill Type Save Operation Failed.");
                        }
                    }
                }
                else
                {
                    // Without the write-off component nothing is validated or saved, and only this
                    // null-component error is returned.
                    objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillTypeWriteOff component is NULL in SaveBillType().");
                }
            }
            else
            {
                // The "BillType" component is checked first, so its absence is reported even when
                // the write-off component is also missing.
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, LoadLocalString("SaveBillTypeNullObj"));
            }

            return objResult;
        }

        /// <summary>
        /// This method saves the bill type info in Add mode
        /// </summary>
        /// <param name="p_OriginalBillType"> Bill Type object</param>
        /// <returns></returns>
        private Welririx.Core.Result SaveInAddMode(IBillType p_OriginalBillType)
        {
            Welririx.Core.Result objResult = Result.Success;
            // Filled in by the duplicate checks. When a clash is found, its billing family and key
            // are read to choose and build the prompt.
            IBillType objCheckDuplicateBillType = null;

            // The first duplicate check runs before the date split. Its failure codes select the
            // branches further down, and success leads on to the date-based check.
            objResult += CheckDuplicateBillType(ref objCheckDuplicateBillType, ref p_OriginalBillType);

            if (objResult.IsSuccess)
            {
                // DateTime.Today is midnight, so the time of day counts. An effective date of
                // today at 10:00 takes the future branch, while today at 00:00 takes the current
                // branch.
                if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                {
                    // A future-dated new record is checked against current records. A record
                    // effective next month whose text matches a current record gives
                    // BillTypeDuplicateCurrent and the ADDFUTUREExistingCURRENTBillType message.
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, true);

                    if (objResult.IsSuccess)
                    {
                        // Both date branches in add mode save with (false, true), and the view
                        // closes with "ReloadTree" only if the save succeeds.
                        objResult += p_OriginalBillType.SaveBillType(false, true);
                        if (objResult.IsSuccess)
                        {
                           objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent || objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                    {
                        // The reset to success that follows replaces the message call's result.
                        // SaveBillType then treats the request as handled and does not add its
                        // generic failure.
                        objResult += DisplayMessage("ADDFUTUREExistingCURRENTBillType", m_SCREENTitle, "OnConfirmSaveOriginalBillTypeOnly");
                        objResult = Result.Success;
                    }
                }
                else
                {
                    // A current-dated new record is checked against future records instead. A
                    // clash there leads to ADDCURRENTExistingFUTUREBillType rather than a save.
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, false);

                    if (objResult.IsSuccess)
                    {
                        objResult += p_OriginalBillType.SaveBillType(false, true);
                        if (objResult.IsSuccess)
                        {
                            objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture || objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                    {
                        objResult += DisplayMessage("ADDCURRENTExistingFUTUREBillType", m_SCREENTitle, "OnConfirmSaveOriginalBillTypeOnly");
                        objResult = Result.Success;
                    }
                }
            }
            else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
            {
                // More than one match in the first check only shows a message, chosen by the new
                // record's date. Nothing is saved.
                if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                {
                    objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                    objResult = Result.Success;
                }
                else
                {
                    objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                    objResult = Result.Success;
                }
            }
            else
            {
                // BillTypeDuplicateFuture is handled only for a future date, and
                // BillTypeDuplicateCurrent only for a date of today or earlier. Any other code, or
                // a code that doesn't match the date, is returned unchanged, and SaveBillType
                // appends its generic failure.
                if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                {
                    if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
                    {
                        // Only a clash within the same billing family can be overwritten.
                        // ConfirmOverWriteBillType then shows either the line-items message or the
                        // Yes/No confirmation.
                        if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                        {
                            objResult += ConfirmOverWriteBillType(objCheckDuplicateBillType.BillTypeKey, "Future");
                        }
                        else
                        {
                            // For a different family the message text carries the existing
                            // record's family, formatted with ToString.
                            objResult += this.OpenMessageBox(LoadLocalString("BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                        }
                        // The reset keeps a shown prompt from being reported as a failed save. The
                        // current-date branch below does the same.
                        objResult = Result.Success;
                    }
                }
                else if (p_OriginalBillType.EffectiveDate <= System.DateTime.Today)
                {
                    if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent)
                    {
                        if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                        {
                            objResult += ConfirmOverWriteBillType(objCheckDuplicateBillType.BillTypeKey, "Current");
                        }
                        else
                        {
                            objResult += this.OpenMessageBox(LoadLocalString("CurrentBillTypeExist", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                        }
                        objResult = Result.Success;
                    }
                }
            }
            return objResult;
        }

        /// <summary>
        /// This method validates that the employee has not used System LineItems for setting up the LineItems.
        /// This method also checks to ensure that Early Type Discount is working with Posted Line Item Setups
        /// and Deferred Type either uses DeferredDiscount and Deferred Penalty line item setups
        /// </summary>
        /// <returns> returns true if  Valid else false</returns>
        private Welririx.Core.Result ValidateEarlyDiscountPenaltyLineItem(IBillType p_objBillType, out bool p_bValidLineItem)
        {
            Welririx.Core.Result objResult = Result.Success;

            // Starts valid. It turns false only where a validation message is placed on the
            // discount/penalty dropdown.
            p_bValidLineItem = true;

            if (p_objBillType.DiscountPenaltyType != DiscountPenaltyType.None)
            {
                // A setup key of 1 or below is rejected at once with InvalidLineItem, before any
                // lookup. Type None sets the key to 1, the same value this test rejects for the
                // other types.
                if (p_objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey > 1)
                {
                    ILineItemSetup objLineItemSetup = CompList.GetByID(m_LINE_ITEM_SETUP) as ILineItemSetup;

                    if (objLineItemSetup != null)
                    {
                        // The lookup runs on a fresh collection, searching by the selected code
                        // with the DiscountPenalty indicator. The shared setup component is
                        // touched only through CopyFrom below.
                        ILineItemSetupCollection objLineItemSetups = NewComponent(m_LINE_ITEM_SETUPSMoniker, CurrentUser) as ILineItemSetupCollection;

                        if (objLineItemSetups != null)
                        {
                            string theEarlyDiscountLineItem = p_objBillType.DiscountPenaltyLineItemSetup.Code;
                            // The lookup is driven by the code, not the key. The key stored on the
                            // bill type is replaced later with the key of the row found.
                            objResult += objLineItemSetups.GetLineItemSetup(theEarlyDiscountLineItem, NullDefault.StringDefault, LineItemSetupTypeIndicator.DiscountPenalty);
                        }
                        else
                        {
                            objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "LineItemSetupCollection component is NULL in ValidateEarlyDiscountPenaltyLineItem().");
                        }

                        // A missing collection has already added an error, so it also reaches the
                        // else branch and gets the load failure added. The null collection is
                        // never read.
                        if (objResult.IsSuccess)
                        {
                            // Only the first returned row is used, and any further rows are
                            // ignored.
                            if (objLineItemSetups.Count > 0)
                            {
                                // Copy the first data row into the Line Item Setup component.
                                objResult += objLineItemSetup.CopyFrom(objLineItemSetups[0] as ILineItemSetup);

                                // If CopyFrom fails, no rule is checked and the flag stays true,
                                // but the key is not written back because the result is no longer
                                // success. Types other than Deferred and Posted have no indicator
                                // rule.
                                if (objResult.IsSuccess)
                                {
                                    // Check that the line item is valid based on the discount/penalty option chosen.
                                    if (p_objBillType.DiscountPenaltyType == DiscountPenaltyType.Deferred)
                                    {
                                        // Deferred type - the line item setup must have a Normal OneOffTypeIndicator.
                                        if (objLineItemSetup.OneOffTypeIndicator != LineItemSetupOneOffOption.Normal)
                                        {
                                            objResult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY), ServerApplication.Strings.LoadLocalString("InvalidLineItem", this)));
                                            p_bValidLineItem = false;
                                        }
                                    }
                                    else if (p_objBillType.DiscountPenaltyType == DiscountPenaltyType.Posted)
                                    {
                                        // Posted Type - must have a line item setup with a OneOffTypeIndicator type of
                                        // - 	0 None
                                        // - 	2 Recoverable.
                                        if (objLineItemSetup.OneOffTypeIndicator != LineItemSetupOneOffOption.None && objLineItemSetup.OneOffTypeIndicator != LineItemSetupOneOffOption.Recoverable)
                                        {
                                            objResult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY), ServerApplication.Strings.LoadLocalString("InvalidLineItem", this)));
                                            p_bValidLineItem = false;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // No records returned - the selected line item setup is not valid here.
                                objResult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY), ServerApplication.Strings.LoadLocalString("InvalidLineItem", this)));
                                p_bValidLineItem = false;
                            }

                            // The key is copied only while the result is still success and every
                            // rule passed.
                            if (objResult.IsSuccess)
                            {
                                if (p_bValidLineItem == true)
                                {
                                    // The saved bill type then points at the row matched by code.
                                    // If the code's row has key 42, that key replaces whatever
                                    // above-1 key the dropdown held.
                                    p_objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey = objLineItemSetup.LineItemSetupKey;
                                }
                            }
                        } // objResult.IsSuccess
                        else
                        {
                            // Reached when the lookup failed or the collection was missing. The
                            // flag stays true, but the failed result keeps SaveBillType from
                            // saving.
                            objResult += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
                                "Load failed on LineItem Setup object in ValidateEarlyDiscountPenaltyLineItem().");
                        }
                    }
                    else
                    {
                        objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "LineItemSetup component is NULL in ValidateEarlyDiscountPenaltyLineItem().");
                    }
                }
                else
                {
                    objResult += this.Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY), ServerApplication.Strings.LoadLocalString("InvalidLineItem", this)));
                    p_bValidLineItem = false;
                }
            }
            else
            {
                // With no discount/penalty, the line item is cleared to key 1 and the default
                // code. The flag stays true, so the save goes ahead.
                p_objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey = 1;
                p_objBillType.DiscountPenaltyLineItemSetup.Code = NullDefault.StringDefault;
            }

            return objResult;
        }

        /// <summary>
        /// This method checks whether the result is either a duplicate bill type or if more than one record is found.
        /// If either is true, then it displays the appropriate message.
        /// </summary>
        /// <param name="p_OriginalBillType"></param>
        private Welririx.Core.Result SaveCurrentRecord(IBillType p_OriginalBillType)
        {
            Welririx.Core.Result objResult = Result.Success;
            IBillType objCheckDuplicateBillType = null;

            // Moving a current record's date past today makes it future-dated, so it is checked
            // against future records. A record effective today moved to next month, with a future
            // record of the same text, gives BillTypeDuplicateFuture.
            if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
            {
                objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, false);
                if (objResult.IsSuccess)
                {
                    // With no future clash, the record is saved with (true, true), the flags
                    // SaveFutureRecord uses for its saves.
                    objResult += p_OriginalBillType.SaveBillType(true, true);
                    if (objResult.IsSuccess)
                    {
                        objResult += this.CloseModalView("ReloadTree");
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
                {
                    // The reset lets CheckDependencyForUpdate's result stand alone. It gets the
                    // future record found, the edited record and the
                    // ADDCURRENTExistingFUTUREBillType key.
                    objResult = Result.Success;
                    if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                    {
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, "ADDCURRENTExistingFUTUREBillType");
                    }
                    else
                    {
                        // For a different family, a Yes/No box names the existing record's family
                        // and nothing is saved.
                        objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                {
                    if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                }
            }
            else if (IsValueChanged(p_OriginalBillType) == true)
            {
                // A current-dated record whose text changed is checked against current records
                // first. Only if none clash is it checked against future records, and both checks
                // must pass before it is saved.
                objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, true);

                if (objResult.IsSuccess)
                {
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, false);
                    if (objResult.IsSuccess)
                    {
                        // Current-dated modify saves pass (true, false), unlike the (true, true)
                        // used when the date moves past today.
                        objResult += p_OriginalBillType.SaveBillType(true, false);
                        if (objResult.IsSuccess)
                        {
                            objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
                    {
                        objResult = Result.Success;
                        // The current check has passed and a future record clashes.
                        // CheckDependencyForUpdate gets ADDCURRENTExistingFUTUREBillType as the
                        // message key.
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, "ADDCURRENTExistingFUTUREBillType");
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                    {
                        if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                        {
                            objResult = Result.Success;
                            objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                        }
                        else
                        {
                            objResult = Result.Success;
                            objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                        }
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent)
                {
                    // A clash with a current record of the same family goes to
                    // CheckDependencyForUpdate with a StringDefault message key. A different
                    // family gets only the cannot-overwrite box.
                    objResult = Result.Success;
                    if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                    {
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                {
                    if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                }
            }
            else
            {
                // The text matches the session original and the date is not after today, so no
                // duplicate check runs and the record is saved directly with (true, false).
                objResult += p_OriginalBillType.SaveBillType(true, false);
                if (objResult.IsSuccess)
                {
                    objResult += this.CloseModalView("ReloadTree");
                }
            }

            return objResult;
        }

        /// <summary>
        /// This method checks whether the result is either a duplicate bill type or if more than one record is found.
        /// If either is true, then it displays the appropriate message.
        /// </summary>
        /// <param name="p_OriginalBillType"></param>
        private Welririx.Core.Result SaveExpireToActiveRecord(IBillType p_OriginalBillType)
        {
            Welririx.Core.Result objResult = Result.Success;
            IBillType objCheckDuplicateBillType = null;

            // An expired record goes through the same first duplicate check as SaveInAddMode, then
            // a date-based check against the other record set.
            objResult += CheckDuplicateBillType(ref objCheckDuplicateBillType, ref p_OriginalBillType);

            if (objResult.IsSuccess)
            {
                if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                {
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, true);

                    if (objResult.IsSuccess)
                    {
                        // Future-dated reactivation saves with (false, true), the same as add
                        // mode.
                        objResult += p_OriginalBillType.SaveBillType(false, true);
                        if (objResult.IsSuccess)
                        {
                            objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent || objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                    {
                        // The reset comes before the message here, so the message call's own
                        // result is what gets returned.
                        objResult = Result.Success;
                        objResult += DisplayMessage("ADDFUTUREExistingCURRENTBillType", m_SCREENTitle, "OnConfirmSaveOriginalBillTypeOnly");
                    }
                }
                else
                {
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, false);

                    if (objResult.IsSuccess)
                    {
                        // Current-dated reactivation saves with (false, false), while add mode
                        // uses (false, true) for the same case.
                        objResult += p_OriginalBillType.SaveBillType(false, false);
                        if (objResult.IsSuccess)
                        {
                            objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("ADDCURRENTExistingFUTUREBillType", m_SCREENTitle, "OnConfirmSaveOriginalBillTypeOnly");
                    }
                }
            }
            else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
            {
                // More than one match only shows a message chosen by the date. Nothing is saved.
                objResult = Result.Success;
                if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                {
                    objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                }
                else
                {
                    objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                }
            }
            else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent)
            {
                // Unlike SaveInAddMode, a clash with a current or future record is handled
                // whatever the new effective date. Only a same-family match reaches
                // CheckDependencyForUpdate.
                objResult = Result.Success;
                if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                {
                    objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, NullDefault.StringDefault);
                }
                else
                {
                    // A different family on a current clash uses the
                    // ManageBillTypeApplet_CreateBillTypeSetup text. The future clash below uses
                    // the cannot-overwrite text.
                    objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_CreateBillTypeSetup", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                }
            }
            else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
            {
                objResult = Result.Success;
                if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                {
                    objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, NullDefault.StringDefault);
                }
                else
                {
                    objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                }
            }

            return objResult;
        }

        /// <summary>
        /// This method checks whether the result is either a duplicate bill type or if more than one record is found.
        /// If either is true, then it displays the appropriate message.
        /// </summary>
        /// <param name="p_OriginalBillType"></param>
        private Welririx.Core.Result SaveFutureRecord(IBillType p_OriginalBillType)
        {
            Welririx.Core.Result objResult = Result.Success;
            IBillType objCheckDuplicateBillType = null;

            // Mirror of SaveCurrentRecord: a future record moved to today or earlier is checked
            // against current records. A record effective next month moved to yesterday, with a
            // current record of the same text, gives BillTypeDuplicateCurrent.
            if (p_OriginalBillType.EffectiveDate <= System.DateTime.Today)
            {
                objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, true);
                if (objResult.IsSuccess)
                {
                    // Every save reached in this method uses (true, true), whichever branch leads
                    // to it.
                    objResult += p_OriginalBillType.SaveBillType(true, true);
                    if (objResult.IsSuccess)
                    {
                        objResult += this.CloseModalView("ReloadTree");
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent)
                {
                    objResult = Result.Success;
                    // Only a same-family clash goes to CheckDependencyForUpdate, with the
                    // ADDFUTUREExistingCURRENTBillType key. A different family gets the
                    // cannot-overwrite box.
                    if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                    {
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, "ADDFUTUREExistingCURRENTBillType");
                    }
                    else
                    {
                        objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                {
                    if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                }
            }
            else if (IsValueChanged(p_OriginalBillType) == true)
            {
                // Changed text on a still-future record checks future records first, then current
                // records. This is the reverse of SaveCurrentRecord's order.
                objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, false);

                if (objResult.IsSuccess)
                {
                    objResult += IsDuplicateBillType(ref objCheckDuplicateBillType, true);
                    if (objResult.IsSuccess)
                    {
                        objResult += p_OriginalBillType.SaveBillType(true, true);
                        if (objResult.IsSuccess)
                        {
                            objResult += this.CloseModalView("ReloadTree");
                        }
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateCurrent)
                    {
                        objResult = Result.Success;
                        // A current clash found by the second check passes
                        // ADDFUTUREExistingCURRENTBillType to CheckDependencyForUpdate.
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, "ADDFUTUREExistingCURRENTBillType");
                    }
                    else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                    {
                        if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                        {
                            objResult = Result.Success;
                            objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                        }
                        else
                        {
                            objResult = Result.Success;
                            objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                        }
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateFuture)
                {
                    // A future clash from the first check follows the same family rule as the
                    // other routines, with a StringDefault message key.
                    objResult = Result.Success;
                    if (p_OriginalBillType.BillingFamily == objCheckDuplicateBillType.BillingFamily)
                    {
                        objResult += CheckDependencyForUpdate(objCheckDuplicateBillType, p_OriginalBillType, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult += this.OpenMessageBox(ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_BillingFamilyCannotOverwrite", objCheckDuplicateBillType.BillingFamily.ToString()), CmdShowMessageBox.MessageBoxType.YesNo);
                    }
                }
                else if (objResult.Code == (long)ResultCodes.BillTypeDuplicateMoreThanOne)
                {
                    if (p_OriginalBillType.EffectiveDate > System.DateTime.Today)
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONEFutureRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                    else
                    {
                        objResult = Result.Success;
                        objResult += DisplayMessage("MORETHANONECurrentRecord", m_SCREENTitle, NullDefault.StringDefault);
                    }
                }
            }
            else
            {
                // The text is unchanged and the date is still after today, so no duplicate check
                // runs before the save.
                objResult += p_OriginalBillType.SaveBillType(true, true);
                if (objResult.IsSuccess)
                {
                    objResult += this.CloseModalView("ReloadTree");
                }
            }

            return objResult;
        }

        /// <summary>
        /// Description:This method updates the penalty code of each line item setup associated with the bill type.
        /// </summary>
        /// <param name="objBillType"></param>
        private Welririx.Core.Result SetLineItemSetups(IBillType objBillType)
        {
            Welririx.Core.Result objResult = Result.Success;

            if (objBillType != null)
            {
                ILineItemSetup objLineItemSetup;

                // Each association gets its own freshly created setup component, loaded by key, so
                // each update writes one stored setup.
                foreach (IBillTypeLineItemSetup objBillTypeLineItemSetup in objBillType.BillTypeLineItemSetups)
                {
                    objLineItemSetup = (ILineItemSetup)NewComponent(m_LINE_ITEM_SETUPMoniker, CurrentUser);

                    // A null component skips that setup without adding an error.
                    if (objLineItemSetup != null)
                    {
                        objLineItemSetup.LineItemSetupKey = objBillTypeLineItemSetup.LineItemSetup.LineItemSetupKey;
                        objResult += objLineItemSetup.LoadByKey();

                        // The test reads the accumulated result. Once one load or update has
                        // failed, the later setups are still loaded but none of them is updated.
                        if (objResult.IsSuccess)
                        {
                            // The penalty code key comes from the bill type the association
                            // references, not from the objBillType argument.
                            objLineItemSetup.PenaltyCode.PenaltyCodeKey = objBillTypeLineItemSetup.BillType.PenaltyCode.PenaltyCodeKey;
                            objResult += objLineItemSetup.Update();
                        }
                    }
                }
            }

            return objResult;
        }

        /// <summary>
        /// This method saves the appropariate information in the Bill Type Write-Off Setups table.
        /// </summary>
        /// <param name="p_objBillType"></param>
        /// <returns></returns>
        private Welririx.Core.Result SetWriteOffSetups(IBillType p_objBillType)
        {
            Welririx.Core.Result objResult = Result.Success;

            // Fetched from CompList again rather than passed in. It is the same component
            // SaveBillType checked for null before validating.
            IBillTypeWriteOff objBillTypeWriteOff = this.CompList.GetByID(m_BILL_TYPE_WRITEOFF) as IBillTypeWriteOff;

            if (objBillTypeWriteOff != null)
            {
                // The text and the key are copied just before the save, so the write-off row uses
                // the bill type's values as they stand after the save routine ran in SaveBillType.
                objBillTypeWriteOff.BillType.BillType = p_objBillType.BillType;
                objBillTypeWriteOff.BillType.BillTypeKey = p_objBillType.BillTypeKey;
                objResult += objBillTypeWriteOff.SaveBillTypeWriteOff();
            }
            else
            {
                objResult += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillTypeWriteOff component is NULL in SetWriteOffSetups().");
            }

            return objResult;
        }

        #endregion
    }
}
