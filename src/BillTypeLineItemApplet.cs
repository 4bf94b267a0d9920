/*
 * Drives a modal page that edits which line item setups are linked as children of one bill type
 * line item setup. InitView stores the parent setup key in applet state and opens the page.
 * InitialLoad then fills a display-mode drop-down and binds two grids: the right grid lists linked
 * setups filtered by expiry, and the left grid lists unlinked setups of the parent's discount or
 * surcharge kind. The move and clear handlers shift rows between the grids' in-memory tables and
 * set an unsaved-changes flag in state. Saving compares the right grid with the stored links, then
 * issues bulk deletes and adds. Changing the display mode while the flag is set asks the user
 * whether to save first, using the mode the grids were loaded with.
 */
using System;
using System.Collections;
using System.Data;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;



namespace Welririx.Billing
{
	/// <summary> 
    /// BillTypeLineItemApplet is used to associate the LineItems to a BillType
    /// </summary>
	public class BillTypeLineItemApplet : VisualApplet
	{
        #region MONIKERs

        /// <summary>
        /// Page opened by InitView as the modal window; PageUrl prefixes it with PagePath from the
        /// base class.
        /// </summary>
        const string m_PAGEURL = "/ManageBillTypeLineItem.aspx";
        protected override string PageUrl { get { return PagePath + m_PAGEURL; } }
        /// <summary>
        /// Monikers handed to NewComponent. The first builds link collections, which
        /// LoadBillTypeLineItems and UpdateBillTypeLineItem load by parent key. The second builds a
        /// single setup, loaded by key to learn the parent's kind, code, expiry and bill type.
        /// </summary>
        const string m_BILLTYPELINEITEMSMoniker = "Welririx.Billing.BillTypeLineItemCollection";
        const string m_BILLTYPELINEITEMSETUPMoniker = "Welririx.Billing.BillTypeLineItemSetup";
        /// <summary>
        /// Control ids of the two grids. The non-discounted grid is the left pane of unlinked
        /// setups. The discounted grid is the right pane of linked setups, and
        /// UpdateBillTypeLineItem treats its rows as the wanted set of links when saving.
        /// </summary>
        const string m_NOTDISCOUNTEDLineItemSetupGrid = "grdNonDiscountedLineItem";
        const string m_DISCOUNTEDLineItemSetupGrid = "grdDiscounted";
        #endregion

        #region C'TOR
        /// <summary>
        /// Initializes a new instance of the BillTypeLineItemApplet class
        /// </summary>
        public BillTypeLineItemApplet()
        {
        }
        #endregion

        #region Applet variables

        /// <summary>
        /// State key for the parent setup key saved by InitView. Every loader and the save read it
        /// back through GetSessionStateValue. LoadLeftSideGrid also uses the same text as a column
        /// name when reading the unlinked data set, so that column must keep this name.
        /// </summary>
        const string m_SVBILLTYPELINEITEMSETUPKEY = "BillTypeLineItemSetupKey";
        /// <summary>
        /// State key for the unsaved-moves flag. InitialLoad writes false and every move or clear
        /// that copies a row writes True. OnSelectDisplayMode compares the stored text with TRUE,
        /// ignoring case, to decide whether to prompt before reloading.
        /// </summary>
        const string m_SVRECORDSASSOCIATED = "False";
        /// <summary>
        /// State key for the display mode the grids were last loaded with.
        /// OnConfirmSaveNewlyAddedLineItemSetups saves with this mode rather than the newly chosen
        /// one, because the right grid still holds rows that were filtered by it.
        /// </summary>
        const string m_SVPREVIOUSDISPLAYMODE = "";

		#endregion

        #region PROPERTIES


        #endregion

       #region STRUCTS

		///<summary>
		/// Result codes used by this applet
		///</summary>
        public struct ResultCodesApplet
		{
            /// <summary>
            /// Codes attached to the Result objects built in this applet: a generic failed
            /// operation, a missing grid state, a failed load, and a missing component or record.
            /// </summary>
            public const long		FAILEDOperation							= 1;

            public const long		NULLGridState									= 2;

            public const long		FAILEDLoad										= 3;

            /// <summary>
            /// Passed as the code when the parent setup is not found in
            /// LoadAllUnLinkedBillTypeLineItemSetups, or when the link collection cannot be created
            /// in UpdateBillTypeLineItem. Unlike the other three codes it is a static field, not a
            /// constant.
            /// </summary>
            public static long		NULLComponent									;
		}

		#endregion
//__________________________________________________________________________________________

        #region STATE

         /// <summary>
        /// Clean up StateSettings
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // The three applet state keys are cleared before the base cleanup runs, so the parent
            // key, the unsaved-moves flag and the previous display mode do not carry over once
            // state is cleaned up.
            ClearStateValue(m_SVBILLTYPELINEITEMSETUPKEY);
            ClearStateValue(m_SVRECORDSASSOCIATED);
            ClearStateValue(m_SVPREVIOUSDISPLAYMODE);
            base.CleanUpStateSettings();
        }
		//__________________________________________________________________________________________
		#endregion

        #region Custom Methods

        /// <summary> 
        /// Method to open the Modal Window with the linked / unlinked line item setups
        /// </summary>
        /// <param name="p_BillTypeLineItemSetupKey"> PK of BillType Object</param>
        /// <returns> Result of its own operation</returns>
        public Result InitView(object p_BillTypeLineItemSetupKey)
        {
            // A null key fails with a critical localized result and no window is opened. Otherwise
            // the key is stored before the window opens, because InitialLoad and every later
            // handler on that page read it back from state.
            Result result = Result.Success;
            // trap for a missing parameter
            if (p_BillTypeLineItemSetupKey != null)
            {
                SaveStateValue(m_SVBILLTYPELINEITEMSETUPKEY, p_BillTypeLineItemSetupKey);
                // The modal is opened at a fixed size of 850 by 541 with a localized title, and
                // its result is added to the running result.
                result += OpenModalWindow(PageUrl, 850, 541, ServerApplication.Strings.LoadLocalString("LineItemApplication", this));

            }
            else
            {
                // Returned alone when no key was passed; the state key is left as it was.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, ServerApplication.Strings.LoadLocalString("BillTypeLineItemApplet_InitViewInvalidKey"));
            }
            return result;
        }
////__________________________________________________________________________________________
      
        /// <summary> 
        /// Method to Initialize the form
        /// </summary>
        /// <returns> Result of its operation</returns>
        protected override Result InitialLoad()
        {
            // The base load runs first and its result is kept, but the drop-down and both grids
            // are still filled when it fails.
            Result result = Result.Success;
            result += base.InitialLoad();

            //Get the ENUM DISPLAYMODE VALUES
            Array oneOffLineItemSetupDispModes = Enum.GetValues(typeof(DisplayMode));
            
            //Load the Options of the each member of Enum
            DropDownBox ddlOneOffDisplayOption = FindControl("ddDisplayMode") as DropDownBox;
            // Placeholders filled on each pass of the loop below.
            int iDisVal = NullDefault.IntDefault;
            string sDisplayModeName = NullDefault.StringDefault;
            if (ddlOneOffDisplayOption != null)
            {
                // Each DisplayMode member becomes one drop-down item, with its name as text and
                // its integer value, as a string, as the value. The handlers later turn that
                // string back into the enum with Enum.Parse, which accepts the numeric form. The
                // default selection is LinkedActive, which matches the mode passed to the first
                // right-grid load.
                for (int ctrEnumVal = 0; ctrEnumVal < oneOffLineItemSetupDispModes.Length; ctrEnumVal++)
                {
                    sDisplayModeName = Enum.GetName(typeof(DisplayMode), oneOffLineItemSetupDispModes.GetValue(ctrEnumVal));
                    iDisVal = (int)oneOffLineItemSetupDispModes.GetValue(ctrEnumVal);
                    ddlOneOffDisplayOption.Items.Add(new DropDownItem(sDisplayModeName,
                    Converter.CastToString(iDisVal), NullDefault.StringDefault));
                }
                //setting default selection for drop down.
                ddlOneOffDisplayOption.SelectedValue = Converter.CastToString((int)(DisplayMode.LinkedActive));
            }            
            // The right grid is loaded first with LinkedActive. The left grid is loaded only if
            // that step's result is a success, so a failed parent lookup or a missing right grid
            // leaves the left grid unloaded.
            result += LoadAllLinkedBillTypeLineItemSetups(DisplayMode.LinkedActive);
            if (result.IsSuccess)
            {
                result += LoadAllUnLinkedBillTypeLineItemSetups();
            }
            // The flag starts as false and the previous mode as LinkedActive. A mode change before
            // any move then reloads without a prompt, and a prompted save compares against the
            // links shown under LinkedActive.
            SaveStateValue(m_SVRECORDSASSOCIATED,"false");
            SaveStateValue(m_SVPREVIOUSDISPLAYMODE, DisplayMode.LinkedActive);
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to clear the selection in the right side
        /// </summary> 
        /// <returns> Result of its operation</returns>
        public Result OnClickClear()
        {
            // Moves every row of the right grid to the left grid and then empties the right grid.
            // Both grid states must exist; otherwise nothing changes and a NULLGridState result is
            // returned.
            Result result = Result.Success;

            GridState gsDiscounted = (GridState)GetControlValueContaining(m_DISCOUNTEDLineItemSetupGrid);
            GridState gsNonDiscounted = (GridState)GetControlValueContaining(m_NOTDISCOUNTEDLineItemSetupGrid);
            if ((gsDiscounted != null) && (gsNonDiscounted != null))
            {
                DataView dvDiscounted = (DataView)gsDiscounted.DataSource;
                DataView dvNoDiscounted = (DataView)gsNonDiscounted.DataSource;

                try
                {

                    // Each right-grid row yields one left-grid row of five values. The first three
                    // are read by position through DBLeftGridEnum, and the flag and type are read
                    // by name. Effective and expiry dates are not copied. The flag is set inside
                    // the loop, so an empty right grid leaves it unchanged and a later mode change
                    // does not prompt.
                    foreach (DataRow dtRow in dvDiscounted.Table.Rows)
                    {
                        SaveStateValue(m_SVRECORDSASSOCIATED, "True");
                        dvNoDiscounted.Table.Rows.Add(new object[] {Converter.CastToString(dtRow[ (int)DBLeftGridEnum.gcLineItem ]),
                                                                   Converter.CastToString(dtRow[ (int)DBLeftGridEnum.gcDescription ]),
                                                                   Converter.CastToInt(dtRow[ (int)DBLeftGridEnum.gcBillTypeLineItemSetupkey ]), 
                                                                   dtRow["gcIsDiscount"],
                                                                   dtRow["gcRightLineItemType"]
                                                           });
                    }
                    // Changes are accepted so that both tables hold only unchanged rows before the
                    // grids are redrawn. Rows.Clear removes the right table's rows outright rather
                    // than marking them deleted, so a later save sees an empty grid and deletes
                    // the loaded links.
                    dvNoDiscounted.Table.AcceptChanges();
                    dvDiscounted.Table.Rows.Clear();
                    dvDiscounted.Table.AcceptChanges();
                }
                catch (Exception ex)
                {
                    // An exception in the copy becomes a critical result carrying its message, and
                    // the refresh below still runs.
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, Converter.CastToString(ex.Message));
                }
                // The right grid is always refreshed. The left grid is refreshed and rebound from
                // its table only when every step so far succeeded.
                result += gsDiscounted.Refresh(true);
                if (result.IsSuccess)
                {
                    result += gsNonDiscounted.Refresh(true);
                    result += gsNonDiscounted.AddData(dvNoDiscounted.Table, false);
                }
            }
            else
            {
                // Returned when either grid state is missing; neither table is touched.
                result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Critical, ServerApplication.Strings.LoadLocalString("BillTypeLineItemApplet_OnClearClickNullGridStateObj"));
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to shift the selected records from the right side to the left side
        /// </summary> 
        /// <returns> Result of its operation</returns>
        public Result OnClickMoveLeft()
        {
            // Moves only the selected right-grid rows to the left grid. Each selected row's setup
            // key is looked up in the right table with DataTable.Select, and a key with no
            // matching row is skipped without setting the flag.
            Result result = Result.Success;

            GridState gsDiscounted = (GridState)GetControlValueContaining(m_DISCOUNTEDLineItemSetupGrid);
            GridState gsNonDiscounted = (GridState)GetControlValueContaining(m_NOTDISCOUNTEDLineItemSetupGrid);
            if ((gsDiscounted != null) && (gsNonDiscounted != null))
            {
                DataView dvGsDiscounted = (DataView)gsDiscounted.DataSource;
                DataView dvGsNonDiscounted = (DataView)gsNonDiscounted.DataSource;
                DataRow[] dtRow;
                try
                {
                    int iRowKey = NullDefault.IntDefault;
                    int iRowCount = NullDefault.IntDefault;
                    
                    // Example: selected keys 15 and 22, with only 15 present in the table. One
                    // left row is added for 15 and row 15 is removed from the right table. Key 22
                    // is ignored, and the flag becomes True because of the row for 15.
                    for (int iSelectedRows = 0; iSelectedRows < gsDiscounted.SelectedRows.Count; iSelectedRows++)
                    {

                        // The key comes from the selected grid cell, while the row to move is
                        // found in the bound table, so grid selection and table contents are
                        // matched only by this key.
                        iRowKey = Converter.CastToInt(gsDiscounted.SelectedRows[iSelectedRows].Cells["gcBillTypeLineItemSetupkey"].Value);
                        dtRow = dvGsDiscounted.Table.Select(" gcBillTypeLineItemSetupkey = " + iRowKey);
                        if (dtRow.Length > 0)
                        {
                            SaveStateValue(m_SVRECORDSASSOCIATED, "True");
                            // Values are given in the left table's column order: code,
                            // description, key, flag, type. The effective and expiry dates are
                            // left unset on the moved row.
                            dvGsNonDiscounted.Table.Rows.Add(new object[] 
                                { 
                                    Converter.CastToString(dtRow[0]["gcLineItem"]),
                                    Converter.CastToString(dtRow[0]["gcDescription"]),
                                    Converter.CastToInt(dtRow[0]["gcBillTypeLineItemSetupkey"]),
                                    dtRow[0]["gcIsDiscount"],
                                    dtRow[0]["gcRightLineItemType"],
                                }
                                );
                            // Removing the matched row right after copying it keeps a key from
                            // ever being present in both tables.
                            dvGsDiscounted.Table.Rows.Remove(dtRow[0]);
                        }
                    }
                    // Both tables accept changes once, after the loop, so removed rows are gone
                    // rather than pending deletion when the grids rebind.
                    dvGsDiscounted.Table.AcceptChanges();
                    dvGsNonDiscounted.Table.AcceptChanges();
                }
                catch (Exception ex)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, Converter.CastToString(ex.Message));
                }
                // The right grid is refreshed and rebound even when the move failed. The left grid
                // is refreshed and rebound only when every step so far succeeded.
                result += gsDiscounted.Refresh(true);
                result += gsDiscounted.AddData(dvGsDiscounted.Table, false);
                if (result.IsSuccess)
                {
                    gsNonDiscounted.Refresh(true);
                    result += gsNonDiscounted.AddData(dvGsNonDiscounted.Table, false); 
                }
            }
            else
            {
                // Returned when either grid state is missing; no rows move.
                result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Critical, ServerApplication.Strings.LoadLocalString("BillTypeLineItemApplet_OnClickMoveLeftNullGridStateObj"));
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to shift the selected records from the left side to the right side
        /// </summary> 
        /// <returns> Result of its operation</returns>
        public Result OnClickMoveRight()
        {
            // Mirrors OnClickMoveLeft in the other direction. It reads the left table's
            // NonDiscounted column names and writes rows in the right table's column order, which
            // is what UpdateBillTypeLineItem later reads as the wanted links.
            Result result = Result.Success;

            GridState gsDiscounted = (GridState)GetControlValueContaining(m_DISCOUNTEDLineItemSetupGrid);
            GridState gsNonDiscounted = (GridState)GetControlValueContaining(m_NOTDISCOUNTEDLineItemSetupGrid);
            if ((gsNonDiscounted != null) && (gsDiscounted != null))
            {

                DataView dvGsNonDiscounted = (DataView)gsNonDiscounted.DataSource;
                DataView dvGsDiscounted = (DataView)gsDiscounted.DataSource;
                DataRow[] dtRow;
                try
                {
                    int iRowKey = NullDefault.IntDefault;
                    int iRowCount = NullDefault.IntDefault;

                    // Takes the left table's row count when its view exists. The loop below reads
                    // the view's table without this check.
                    if (dvGsNonDiscounted != null)
                    {
                        iRowCount = dvGsNonDiscounted.Table.Rows.Count;
                    }

                    // Example: selected left keys 30 and 31, both present. Two rows are appended
                    // to the right table and removed from the left, with changes accepted after
                    // each row rather than once at the end.
                    for (int iSelectedRows = 0; iSelectedRows < gsNonDiscounted.SelectedRows.Count; iSelectedRows++)
                    {                        
                        iRowCount++;
                        // The key is read from the selected cell and used in a Select filter
                        // against the left table. A key that is not found is skipped and sets no
                        // flag.
                        iRowKey = Converter.CastToInt(gsNonDiscounted.SelectedRows[iSelectedRows].Cells["gcNonDiscountedBillTypeLineItemSetupkey"].Value);
                        dtRow = dvGsNonDiscounted.Table.Select(" gcNonDiscountedBillTypeLineItemSetupkey = " + iRowKey);
                        if (dtRow.Length > 0)
                        {
                            SaveStateValue(m_SVRECORDSASSOCIATED, "True");
                            // Five values in right-table order: code, description, key, flag,
                            // type. The effective and expiry dates stay unset, and the flag and
                            // type are copied as they were stored on the left row.
                            dvGsDiscounted.Table.Rows.Add(new object[] 
                                { Converter.CastToString(dtRow[0]["gcNonDiscountedLineItem"]),
                                    Converter.CastToString(dtRow[0]["gcNonDiscountedDescription"]),
                                    Converter.CastToInt(dtRow[0]["gcNonDiscountedBillTypeLineItemSetupkey"]),
                                    dtRow[0]["gcNonDiscountedIsDiscount"],
                                    dtRow[0]["gcLeftLineItemType"],
                                }
                                );
                            
                            dvGsNonDiscounted.Table.Rows.Remove(dtRow[0]);
                            dvGsDiscounted.Table.AcceptChanges();
                            dvGsNonDiscounted.Table.AcceptChanges();
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, Converter.CastToString(ex.Message));
                }
                // The right grid is refreshed and the left grid rebound regardless of failure. The
                // second refresh and the right grid's rebind run only if all prior steps
                // succeeded.
                result += gsDiscounted.Refresh(true);
                result += gsNonDiscounted.AddData(dvGsNonDiscounted.Table, false);
                if (result.IsSuccess)
                {
                    result += gsNonDiscounted.Refresh(true);
                    result += gsDiscounted.AddData(dvGsDiscounted.Table, false); 
                }
            }
            else
            {
                // Returned when either grid state is missing; no rows move.
                result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Critical, ServerApplication.Strings.LoadLocalString("BillTypeLineItemApplet_OnClickMoveRightNullGridStateObj"));
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to save the setup parent and child relation
        /// </summary>
        /// <returns> Result of its operation</returns> 
        public Result OnClickSave()
        {
            // Reads the drop-down's numeric value, parses it back to DisplayMode, and saves with
            // the mode currently selected. The modal closes only when the save succeeds; a failure
            // adds a localized critical result and keeps the window open. With no drop-down value,
            // nothing is saved and success is returned.
            Result result = Result.Success;
            object objDisplayValue = GetControlValueContaining("ddDisplayMode");
            if (objDisplayValue != null)
            {
                DisplayMode enDisplayMode = (DisplayMode)(Enum.Parse(typeof(DisplayMode), Converter.CastToString(objDisplayValue)));
                
                // UpdateBillTypeLineItem compares the right grid with the links visible under this
                // mode, so links hidden by the selected mode are neither deleted nor added here.
                result += UpdateBillTypeLineItem(enDisplayMode);
                if (result.IsSuccess)
                {
                    result += CloseModalView(true);
                }
                else
                {    
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical,  ServerApplication.Strings.LoadLocalString("BillTypeLineItemApplet_OnClickSaveSaveOpeFailed"));
                }
            }
            
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to save the newly associated Line Item Setups
        /// </summary> 
        /// <returns> Result of its operation</returns>
        public Result OnConfirmSaveNewlyAddedLineItemSetups(params object[] p_objInput)
        {
            // Callback for the Yes/No box opened by OnSelectDisplayMode; the first input holds the
            // chosen button's text. A null first input does nothing, and so does a missing
            // drop-down value.
            Result result = Result.Success;
            if (p_objInput[0] != null)
            {
                //p_objInput[0] is the Yes or No confirmation.

                object objDisplayValue = GetControlValueContaining("ddDisplayMode");
                if (objDisplayValue != null)
                {
                    DisplayMode enDisplayMode = (DisplayMode)(Enum.Parse(typeof(DisplayMode), Converter.CastToString(objDisplayValue)));
                    // Only an answer whose text is exactly Yes saves. Any other answer skips the
                    // save, so the reload below discards the unsaved moves.
                    if (Converter.CastToString(p_objInput[0]).Equals("Yes") == true)
                    {
                        //Code when Yes is cicked:
                        //Save the updates using the previous Display Mode from Session

                        object objStateValue = GetStateValue(m_SVPREVIOUSDISPLAYMODE);
                        if (objStateValue != null)
                        {
                            // The save uses the previous mode from state rather than the new one.
                            // The right grid still holds rows loaded under the previous mode, and
                            // UpdateBillTypeLineItem compares the grid with links filtered by the
                            // mode passed to it, so the new mode would compare against a different
                            // set.
                            DisplayMode enDisplayModePrev = (DisplayMode)(Enum.Parse(typeof(DisplayMode), Converter.CastToString(objStateValue)));
                            result += UpdateBillTypeLineItem(enDisplayModePrev);
                        }

                    }
                    
                    SaveStateValue(m_SVRECORDSASSOCIATED, m_SVRECORDSASSOCIATED);
                    // The newly chosen mode becomes the previous mode before the reload, so a
                    // later prompted save compares against the links shown under it.
                    SaveStateValue(m_SVPREVIOUSDISPLAYMODE, Converter.CastToString(enDisplayMode));

                    // Both grids are rebuilt from stored data for the new mode, and both results
                    // are added to the running result.
                    result += LoadRightSidegridFromGridState(enDisplayMode);
                    result += LoadLeftSidegridFromGridState();
                    
                }
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to enable the buttons Move Right , Move Left , Clear and Save
        /// </summary> 
        /// <param name="p_bEnableButtons">To enable or disable the buttons</param>
        /// <returns> Result of its operation</returns>
        private Result EnableDisableButtons(bool p_bEnableButtons)
        {
            // Sets the enabled attribute of the move-right, move-left and clear buttons to the
            // argument. It also sends a page command for the save button on the nbBillType bar
            // whose last parameter means disabled, so that value is the inverse of the argument.
            Result result = Result.Success;
            if (p_bEnableButtons)
            {
                result += SetControlAttribute("btnRightShift", "enabled", "enabled", true);
                result += SetControlAttribute("btnLeftShift", "enabled", "enabled", true);
                result += SetControlAttribute("btnClear", "enabled", "enabled", true);
                result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("nbBillType", "btnSave", false));
            }
            else
            {
                result += SetControlAttribute("btnRightShift", "enabled", "enabled", false);
                result += SetControlAttribute("btnLeftShift", "enabled", "enabled", false);
                result += SetControlAttribute("btnClear", "enabled", "enabled", false);
                result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("nbBillType", "btnSave", true));
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Call to load the LeftSide Grid from GridState
        /// </summary> 
        /// <returns> Result of its operation</returns>
        private Result LoadLeftSidegridFromGridState()
        {
            // Rebuilds the left grid in place from the table its grid state already holds, instead
            // of building a new table. When the grid state is absent, nothing happens and success
            // is returned.
            Result result = Result.Success;
            GridState gsNotDiscounted = GetControlValueContaining(m_NOTDISCOUNTEDLineItemSetupGrid) as GridState;
            if (gsNotDiscounted != null)
            {
                object objBillTypeLineItemSetupKey = null;
                GetSessionStateValue(m_SVBILLTYPELINEITEMSETUPKEY, "int", out objBillTypeLineItemSetupKey);
                int iBillTypeLineItemSetupKey = Converter.CastToInt(objBillTypeLineItemSetupKey);

                // The parent setup is loaded by the stored key to learn its kind, expiry and bill
                // type. A failure or a not-found result stops the rebuild and leaves the grid
                // unchanged.
                IBillTypeLineItemSetup objBillTypeLineItemSetup = NewComponent(m_BILLTYPELINEITEMSETUPMoniker) as IBillTypeLineItemSetup;
                objBillTypeLineItemSetup.BillTypeLineItemSetupKey = iBillTypeLineItemSetupKey;
                result += objBillTypeLineItemSetup.LoadByKey();

                if (result.IsSuccess && (!result.IsNoDataFound))
                {
                    DataSetPager dsUnLinkBillTypeLineItemSetup = null;

                    IBillTypeLineItemSetupCollection objBillTypeLineItemSetups = NewComponent("Welririx.Billing.BillTypeLineItemSetupCollection") as IBillTypeLineItemSetupCollection;
                    if (objBillTypeLineItemSetups != null)
                    {
                        // Unlinked setups are fetched only when the parent has no expiry or
                        // expires after today, and only when it is a discount or a surcharge.
                        // Otherwise the data set stays null and the grid is cleared and left
                        // empty.
                        string sSurOrDisc = NullDefault.StringDefault;
                        //Expired line items are excluded from the left side pane
                        if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate == NullDefault.DateTimeDefault ||
                            ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate > System.DateTime.Today)
                        {
                            // The kind string is passed to the query and also to LoadLeftSideGrid,
                            // which filters rows by it. The bill type key limits the query to the
                            // parent's bill type.
                            if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                            {
                                sSurOrDisc = "DISCOUNT";
                                //The setup being edited is a Discount Linetype
                                //...Only add the Discount Linetypes
                                result += objBillTypeLineItemSetups.LoadUnLinkedBillTypeLineItemSetup(iBillTypeLineItemSetupKey, "DISCOUNT", 
                                    ((IBillTypeBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).BillType).BillTypeKey, 
                                    ref dsUnLinkBillTypeLineItemSetup);
                            }
                            else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                            {
                                sSurOrDisc = "SURCHARGE";
                                //The setup being edited is a Surcharge Linetype
                                //...Only add the Surcharge Linetypes
                                result += objBillTypeLineItemSetups.LoadUnLinkedBillTypeLineItemSetup(iBillTypeLineItemSetupKey, "SURCHARGE",
                                    ((IBillTypeBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).BillType).BillTypeKey, 
                                    ref dsUnLinkBillTypeLineItemSetup);
                            }
                        }
                        if (result.IsSuccess)
                        {
                            // Clear followed by AcceptChanges empties the bound table before rows
                            // are added again. The refilled table is then handed back to the grid
                            // state.
                            DataTable dtCompListbtView = gsNotDiscounted.Data.Table;
                            dtCompListbtView.Clear();
                            dtCompListbtView.AcceptChanges();

                            result += LoadLeftSideGrid(dtCompListbtView, dsUnLinkBillTypeLineItemSetup, sSurOrDisc);
                            if (result.IsSuccess)
                            {
                                dtCompListbtView.AcceptChanges();
                                gsNotDiscounted.AddData(dtCompListbtView, false);
                            }
                        }
                    }
                }
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Call to fetch and  Load the Data for Right Side Grid initially
        /// </summary> 
        /// <param name="p_enDisplayMode">specifies the filter criteria</param>
        /// <returns> Result of its operation</returns>
        private Result LoadAllLinkedBillTypeLineItemSetups(DisplayMode p_enDisplayMode)
        {
            // Builds the right grid on first load. It creates a new table with the linked layout,
            // loads the parent setup by key, sets the label and flag header from it, and turns the
            // links filtered by mode into rows.
            Result result = Result.Success;

            DataTable dtCompListbtView = new DataTable();
            CreateDataTableToLoadLinkedLineItemSetup(dtCompListbtView);

            // The right grid is found as a control here, whereas the handlers reach its grid state
            // through GetControlValueContaining.
            Grid grdDiscountedNodes = FindControl(m_DISCOUNTEDLineItemSetupGrid) as Grid;

            object objBillTypeLineItemSetupKey = null;
            GetSessionStateValue(m_SVBILLTYPELINEITEMSETUPKEY, "int", out objBillTypeLineItemSetupKey);
            int iBillTypeLineItemSetupKey = Converter.CastToInt(objBillTypeLineItemSetupKey);

            // When the grid is missing, the parent is not loaded and a NULLGridState result is
            // returned. When the parent is not found, the grid is simply left unbound.
            if (grdDiscountedNodes != null)
            {                
                //Load Data to GridSate 
                IBillTypeLineItemSetup objBillTypeLineItemSetup = NewComponent(m_BILLTYPELINEITEMSETUPMoniker) as IBillTypeLineItemSetup;
                objBillTypeLineItemSetup.BillTypeLineItemSetupKey = iBillTypeLineItemSetupKey;
                result += objBillTypeLineItemSetup.LoadByKey();
                if (result.IsSuccess && (!result.IsNoDataFound))
                {
                    TextTemplate ttLineItem = FindControl("ttLineItem") as TextTemplate;
                    if (ttLineItem != null)
                    {
                        // The label shows the parent setup's code wrapped in bold markup.
                        ttLineItem.Labels[0].Text = "<b>" + ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).Code + "</b>";
                    }

                    // The flag column header follows the parent's kind, Discounted or Surcharged.
                    // A parent of neither kind keeps the header as designed.
                    if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)

                    {
                        grdDiscountedNodes.Columns["gcIsDiscount"].DisplayName = "Discounted";
                        grdDiscountedNodes.Columns["gcIsDiscount"].ToolTip = "Discounted";
                    }
                    else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                    {
                        grdDiscountedNodes.Columns["gcIsDiscount"].DisplayName = "Surcharged";
                        grdDiscountedNodes.Columns["gcIsDiscount"].ToolTip = "Surcharged";
                        
                    }

                    #region Load BillTypeLIneItems Collection
                    IBillTypeLineItemCollection objBillTypeLineItemsSetup = NewComponent(m_BILLTYPELINEITEMSMoniker) as IBillTypeLineItemCollection;
                    if (objBillTypeLineItemsSetup != null)
                    {
                        // Links are first gathered into a fresh collection filtered by mode and
                        // then turned into rows. The grid is bound and sorted by code only if both
                        // steps succeed.
                        result += LoadBillTypeLineItems(objBillTypeLineItemsSetup, iBillTypeLineItemSetupKey, p_enDisplayMode);
                        if (result.IsSuccess)
                        {
                            result += LoadRightSideGrid(dtCompListbtView, objBillTypeLineItemsSetup, objBillTypeLineItemSetup, p_enDisplayMode);
                            if (result.IsSuccess)
                            {
                                dtCompListbtView.AcceptChanges();
                                grdDiscountedNodes.AddData(dtCompListbtView, false);
                                grdDiscountedNodes.SortColumn = "gcLineItem";
                            }
                        }
                    }

                    #endregion
        
                }
              
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Critical,"Unable to find the Grid in LoadAllLinkedBillTypeLineItemSetups().");
            }
            return result;
        }
        //__________________________________________________________________________________________
        
        /// <summary> 
        /// Method to Call to fetch and  Load the Data for Left Side Grid initially
        /// </summary> 
        /// <returns> Result of its operation</returns>
        private Result LoadAllUnLinkedBillTypeLineItemSetups()
        {
            // Builds the left grid on first load. Unlike the rebuild from grid state, it sets the
            // flag header for the parent's kind before the expiry test. It returns FAILEDLoad when
            // the query fails and NULLComponent when the parent is not found, and it sets the sort
            // column whenever the collection component exists.
            Result result = Result.Success;

            System.Collections.ArrayList alAlreadyAddedValues = new System.Collections.ArrayList();

            DataTable dtCompListbtView = new DataTable();
            CreateDataTableToLoadUnlinkedLineItemSetup(dtCompListbtView);

            Grid grdNonDiscountedNodes = FindControl(m_NOTDISCOUNTEDLineItemSetupGrid) as Grid;

            object objBillTypeLineItemSetupKey = null;
            GetSessionStateValue(m_SVBILLTYPELINEITEMSETUPKEY, "int", out objBillTypeLineItemSetupKey);
            int iBillTypeLineItemSetupKey = Converter.CastToInt(objBillTypeLineItemSetupKey);


            // A missing grid is reported with the FAILEDOperation code, while the right-grid
            // loader uses NULLGridState for the same case.
            if (grdNonDiscountedNodes != null)
            {
                //Load Data to GridSate 
                IBillTypeLineItemSetup objBillTypeLineItemSetup = NewComponent(m_BILLTYPELINEITEMSETUPMoniker) as IBillTypeLineItemSetup;
                objBillTypeLineItemSetup.BillTypeLineItemSetupKey = iBillTypeLineItemSetupKey;
                result += objBillTypeLineItemSetup.LoadByKey();
                if (result.IsSuccess)
                {
                    if (!result.IsNoDataFound)
                    {
                        // The collection component runs the unlinked-setup query; a null component
                        // skips loading and binding entirely.
                        IBillTypeLineItemSetupCollection objBillTypeLineItemSetups = NewComponent("Welririx.Billing.BillTypeLineItemSetupCollection") as IBillTypeLineItemSetupCollection;
                        if (objBillTypeLineItemSetups != null)
                        {
							DataSetPager dsUnLinkBillTypeLineItemSetup = null;
                            string sSurOrDisc = NullDefault.StringDefault;
                        
                            // Example: a discount parent with no expiry queries with DISCOUNT and
                            // its bill type key. The same parent with an expiry of yesterday sets
                            // the header and kind but skips the query, so the grid binds with no
                            // rows.
                            if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                            {
                                sSurOrDisc = "DISCOUNT";
                                grdNonDiscountedNodes.Columns["gcNonDiscountedIsDiscount"].DisplayName = "Discounted";
                                grdNonDiscountedNodes.Columns["gcNonDiscountedIsDiscount"].ToolTip = "Discounted";
                                if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate == NullDefault.DateTimeDefault ||
                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate > System.DateTime.Today)
                                {
                                    result += objBillTypeLineItemSetups.LoadUnLinkedBillTypeLineItemSetup(iBillTypeLineItemSetupKey, "DISCOUNT",
                                        ((IBillTypeBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).BillType).BillTypeKey,
                                        ref dsUnLinkBillTypeLineItemSetup);
                                }
                            }
                            else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                            {
                                sSurOrDisc = "SURCHARGE";
                                grdNonDiscountedNodes.Columns["gcNonDiscountedIsDiscount"].DisplayName = "Surcharged";
                                grdNonDiscountedNodes.Columns["gcNonDiscountedIsDiscount"].ToolTip = "Surcharged";
                                if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate == NullDefault.DateTimeDefault ||
                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).LineItemSetup).ExpireDate > System.DateTime.Today)
                                {
                                    result += objBillTypeLineItemSetups.LoadUnLinkedBillTypeLineItemSetup(iBillTypeLineItemSetupKey, "SURCHARGE",
                                        ((IBillTypeBase)((IBillTypeLineItemSetupBase)objBillTypeLineItemSetup).BillType).BillTypeKey,
                                        ref dsUnLinkBillTypeLineItemSetup);
                                }
                            }
                            // When the query or setup succeeded, rows are copied into the new
                            // table and bound. Otherwise FAILEDLoad is added on top of the failure
                            // already in the result.
                            if (result.IsSuccess)
                            {
                                result += LoadLeftSideGrid(dtCompListbtView, dsUnLinkBillTypeLineItemSetup, sSurOrDisc);
                                if (result.IsSuccess)
                                {
                                    dtCompListbtView.AcceptChanges();
                                    grdNonDiscountedNodes.AddData(dtCompListbtView, false);
                                }
                            }
                            else
                            {
                                result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Critical, "Unable to load Data from Database to load LeftSide Grid for surchrage or discount in LoadAllUnLinkedBillTypeLineItemSetups().");
                            }
                            // Sorting by code is set even when loading failed.
                            grdNonDiscountedNodes.SortColumn = "gcNonDiscountedLineItem";
                        }
                    }
                    else
                    {
                        // LoadByKey succeeded but found no row, so no parent kind is known and
                        // nothing is queried.
                        result += new Result(this,ResultCodesApplet.NULLComponent, ResultSeverity.Critical, "NULL LineItemSetup object in COMPLIST in LoadAllUnLinkedBillTypeLineItemSetups().");
                    }

                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "Unable to find the Grid in LoadAllUnLinkedBillTypeLineItemSetups().");
            }
            
          
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Call to load the Data in the Left Side Grid, from the fetched data
        /// </summary>
        /// <param name="p_LeftSideDataTable">DataTable for Left Grid</param>      
        /// <param name="p_dsUnLinkBillTypeLineItemSetup">DataSet to store the LineItemSetup records</param>
        /// <param name="p_sSurOrDisc">String DISCOUNT/SURCHARGE to Check when ONEOFF option Both</param>
        /// <returns> Result of its operation</returns>
        private Result LoadLeftSideGrid(DataTable p_LeftSideDataTable, DataSetPager p_dsUnLinkBillTypeLineItemSetup, string p_sSurOrDisc)
        {
            // Copies unlinked setups from the first table of the data set into the left table in
            // its column order: code, description, key, flag, type, effective date, expiry date. A
            // null data set adds nothing. Any exception is caught and returned as a critical
            // result, and rows added before it remain in the table.
            Result result = Result.Success;
            string sLineItemType = NullDefault.StringDefault;
            string sIsDiscount = NullDefault.StringDefault;
            try
            {
                if (p_dsUnLinkBillTypeLineItemSetup != null
                    && p_dsUnLinkBillTypeLineItemSetup.Tables.Count > NullDefault.IntDefault)
                {
                    foreach (System.Data.DataRow dtRow in p_dsUnLinkBillTypeLineItemSetup.Tables[0].Rows)
                    {
                        // With DISCOUNT, only rows whose ONEOFFOPTIONINDICATOR is 0 are added,
                        // each with flag N and an empty type. Example: indicators 0, 1 and 2 yield
                        // a single row.
                        if (p_sSurOrDisc.ToUpper().Equals("DISCOUNT"))
                        {
                            if (Converter.CastToInt(dtRow["ONEOFFOPTIONINDICATOR"]) == 0)
                            {
                                sLineItemType = NullDefault.StringDefault;
                                sIsDiscount = "N";
                                // The key is read from the column named by the state-key constant.
                                p_LeftSideDataTable.Rows.Add(new object[] { dtRow["LINEITEM"], 
                                                                                  dtRow["Description"], 
                                                                                  dtRow[m_SVBILLTYPELINEITEMSETUPKEY],
                                                                                  sIsDiscount,
                                                                                  sLineItemType,
                                                                                  dtRow["EFFDATE"],
                                                                                  dtRow["EXPDATE"],
                                                                                }
                                                        );
                            }
                        }
                        else if (p_sSurOrDisc.ToUpper().Equals("SURCHARGE"))
                        {
                            // With SURCHARGE, indicator 2 gives type S and flag Y, and indicator 0
                            // gives an empty type and flag N. Unlike the discount branch, a row is
                            // added for every source row.
                            if (Converter.CastToInt(dtRow["ONEOFFOPTIONINDICATOR"]) == 2)
                            {
                                sLineItemType = "S";
                                sIsDiscount = "Y";
                            }
                            else if (Converter.CastToInt(dtRow["ONEOFFOPTIONINDICATOR"]) == 0)
                            {
                                
                                sLineItemType = NullDefault.StringDefault;
                                sIsDiscount = "N";
                            }

                            p_LeftSideDataTable.Rows.Add(new object[] { dtRow["LINEITEM"], 
                                                                              dtRow["Description"],
                                                                              dtRow[m_SVBILLTYPELINEITEMSETUPKEY],
                                                                              sIsDiscount,
                                                                              sLineItemType,
                                                                              dtRow["EFFDATE"],
                                                                              dtRow["EXPDATE"],
                                                                            }
                                                    );
                        }
                    }
                    
                }
               
            }
            catch (Exception ex)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, Converter.CastToString(ex.Message));
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Creates a Datatable to Load the Data with Linked Linetype Setup
        /// Right Grid Data to be populated
        /// </summary>
        /// <param name="p_DataTable">DataTable to load the LINKED Records</param>       
        private void CreateDataTableToLoadLinkedLineItemSetup(DataTable p_DataTable)
        {
            // Column names must match the right grid's column ids and the value order used by
            // every Rows.Add that targets this table. The move and clear handlers fill only the
            // first five positions.
            if (p_DataTable != null)
            {
                p_DataTable.Columns.Add(new DataColumn("gcLineItem", typeof(System.String)));
                p_DataTable.Columns.Add(new DataColumn("gcDescription", typeof(System.String)));
                p_DataTable.Columns.Add(new DataColumn("gcBillTypeLineItemSetupkey", typeof(System.Int32)));
                p_DataTable.Columns.Add(new DataColumn("gcIsDiscount", typeof(string)));
                p_DataTable.Columns.Add(new DataColumn("gcRightLineItemType", typeof(System.String)));

                p_DataTable.Columns.Add(new DataColumn("gcRightEffective", typeof(DateTime)));
                p_DataTable.Columns.Add(new DataColumn("gcRightExpire", typeof(DateTime)));                
            }
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Creates a Datatable to Store the LineItemSetuip Key in the Right Grid Data
        /// </summary>
        /// <param name="p_DataTable">DataTable to store the LineIteSetup Key</param>        
        private void CreateDataTableToStoreLineItemSetupKey(DataTable p_DataTable)
        {
            // Two-column lookup table that UpdateBillTypeLineItem fills with each loaded link's
            // child setup key and link key, so that grid keys can be matched with
            // DataTable.Select.
            if (p_DataTable != null)
            {
                p_DataTable.Columns.Add(new DataColumn("gcBillTypeLineItemSetupkey", typeof(System.Int32)));
                p_DataTable.Columns.Add(new DataColumn("gcBillTypeLineItemkey", typeof(System.Int32)));
            }
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Creates a Datatable to Load LeftSide GridData
        /// </summary>
        /// <param name="p_DataTable"> DataTable to load NOT LINKED LineItemSetup Records</param>
        private void CreateDataTableToLoadUnlinkedLineItemSetup(DataTable p_DataTable)
        {
            // Left-table layout, in the order that LoadLeftSideGrid and OnClickMoveLeft write
            // values. OnClickMoveRight reads these names when moving rows back.
            if (p_DataTable != null)
            {
                p_DataTable.Columns.Add(new DataColumn("gcNonDiscountedLineItem", typeof(System.String)));
                p_DataTable.Columns.Add(new DataColumn("gcNonDiscountedDescription", typeof(System.String)));
                p_DataTable.Columns.Add(new DataColumn("gcNonDiscountedBillTypeLineItemSetupkey", typeof(System.Int32)));
                p_DataTable.Columns.Add(new DataColumn("gcNonDiscountedIsDiscount", typeof(System.String)));
                p_DataTable.Columns.Add(new DataColumn("gcLeftLineItemType", typeof(System.String)));

                p_DataTable.Columns.Add(new DataColumn("gcLeftEffective", typeof(DateTime)));
                p_DataTable.Columns.Add(new DataColumn("gcLeftExpire", typeof(DateTime)));  
            }
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Get the Session State Value
        /// </summary>
        /// <param name="p_SessionVarName">Name of the Session Variable</param>
        /// <param name="p_DataType">DataType of the value to be stored</param>
        /// <param name="p_objValue">Object that Stores the value</param>        
        private void GetSessionStateValue(string p_SessionVarName, string p_DataType, out object p_objValue)
        {

            // Returns the stored state value when present; otherwise it returns a default chosen
            // by type code. The codes dt, str and int give the matching NullDefault value, and any
            // other code gives null. Example: int with no stored key gives NullDefault.IntDefault,
            // which callers pass on through Converter.CastToInt.
            object objValueToBeSaved = null;

            //logically set default values for parameter passed
            switch (p_DataType)
            {
                case "dt":
                    objValueToBeSaved = NullDefault.DateTimeDefault;
                    break;
                case "str":
                    objValueToBeSaved = NullDefault.StringDefault;
                    break;
                case "int":
                    objValueToBeSaved = NullDefault.IntDefault;
                    break;
                default:
                    break;
            }
            object objStoredValue = null;
            // A stored value of any type replaces the default unchanged; the type code affects
            // only the missing case.
            objStoredValue = GetStateValue(p_SessionVarName);
            if (objStoredValue != null)
            {
                objValueToBeSaved = objStoredValue;
            }
            p_objValue = objValueToBeSaved;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Load the BillTypeLineItem Linked and Active Records/ Linked and Expired Records
        /// / Linked Records based on the filter
        /// </summary>
        /// <param name="p_objBillTypeLineItemCollection"> LineItem Collection</param>      
        /// <param name="p_iBillTypeLineItemParentKeySetupKey"> LineItemParent Key to filter for child rows</param>
        /// <param name="p_enDisplayMode">Filter criteria</param>
        /// <returns> Result of its operation</returns>
        private Result LoadBillTypeLineItems(IBillTypeLineItemCollection p_objBillTypeLineItemCollection, int p_iBillTypeLineItemParentKeySetupKey, DisplayMode p_enDisplayMode)
        {
            // Loads every link under the parent key into a separate collection, then adds to the
            // caller's collection only those that pass the mode filter. The filter is judged on
            // the child setup's expiry date. A DisplayMode value other than the three tested adds
            // nothing, and a failed load leaves the caller's collection empty.
            Result result = Result.Success;
            IBillTypeLineItemCollection objAllBillTypeLineItems = NewComponent(m_BILLTYPELINEITEMSMoniker) as IBillTypeLineItemCollection;
            if (objAllBillTypeLineItems != null)
            {
                ((IBillTypeLineItemCollectionBase)objAllBillTypeLineItems).Parent = p_iBillTypeLineItemParentKeySetupKey;
                result += objAllBillTypeLineItems.Load();
                if (result.IsSuccess)
                {
                    foreach (IBillTypeLineItem objBillTypeLineItem in objAllBillTypeLineItems)
                    {
                        // All copies every loaded link with no expiry test.
                        if (p_enDisplayMode == DisplayMode.All)
                        {
                            result += p_objBillTypeLineItemCollection.Add(objBillTypeLineItem);

                        }
                        else if (p_enDisplayMode == DisplayMode.LinkedInactive)
                        {
                            // Inactive means the child has an expiry date and it is today or
                            // earlier. Example: an expiry of today or yesterday is inactive; an
                            // expiry of tomorrow, or none, is active.
                            if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate != NullDefault.DateTimeDefault &&
                                ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate <= System.DateTime.Today)

                            {
                                result += p_objBillTypeLineItemCollection.Add(objBillTypeLineItem);
                            }

                        }
                        else if (p_enDisplayMode == DisplayMode.LinkedActive)
                        {
                            // Active is the complement of the inactive test: no expiry, or an
                            // expiry after today. Each link therefore falls into exactly one of
                            // the two filtered modes.
                            if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate == NullDefault.DateTimeDefault ||
                                ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate > System.DateTime.Today)
                            {
                                result += p_objBillTypeLineItemCollection.Add(objBillTypeLineItem);
                            }
                        }
                    }
                }
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to Load the RightSide Grid Method
        /// </summary>
        /// <param name="p_RightSideDataTable">DataTable for the Right Side </param>         
        /// <param name="p_objBillTypeLineItems">LineItem Collection</param>
        /// <param name="p_objBillTypeLineItemSetup">LineItemSetup object</param>
        /// <param name="p_enDisplyMode">Filter criteria</param>
        /// <returns> Result of its operation</returns>
        private Result LoadRightSideGrid(DataTable p_RightSideDataTable, IBillTypeLineItemCollection p_objBillTypeLineItems, IBillTypeLineItemSetup p_objBillTypeLineItemSetup, DisplayMode p_enDisplyMode)
        {
            // Turns each link into a right-table row. The flag and type come from comparing the
            // child's kind with the parent's. The same kind gives Y with type D or S. The opposite
            // kind gives N and marks the row so its flag is wrapped in red font markup. Any other
            // child kind gives N with an empty type.
            Result result = Result.Success;
            string sLineItemType = NullDefault.StringDefault;
            string sIsDiscount = NullDefault.StringDefault;
            string sLineItemSetupTypes = NullDefault.StringDefault;

            foreach (IBillTypeLineItem objBillTypeLineItem in p_objBillTypeLineItems)
            {
                // The marker is reset for each link so that only opposite-kind rows get red flags.
                sLineItemSetupTypes = NullDefault.StringDefault;

                if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)p_objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                {

                    // Example: parent Discount and child Surcharge give type S, flag N and marker
                    // SN, so the stored flag is N wrapped in red font markup.
                    if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                    {
                        sLineItemType = "D";
                        sIsDiscount = "Y";
                    }
                    else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                    {
                        sLineItemType = "S";
                        sIsDiscount = "N";
                        sLineItemSetupTypes = "SN";
                    }
                    else //if linteitem setup does not have both Suchage and Discound
                    {
                        sLineItemType = NullDefault.StringDefault;
                        sIsDiscount = "N";
                    }
                }
                else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)p_objBillTypeLineItemSetup).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                {

                    if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Discount)
                    {
                        sLineItemType = "D";
                        sIsDiscount = "N";
                        sLineItemSetupTypes = "DN";
                    }
                    else if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).OneOffTypeIndicator == LineItemSetupOneOffOption.Surcharge)
                    {
                        sLineItemType = "S";
                        sIsDiscount = "Y";
                    }
                    else //if linteitem setup does not have both Suchage and Discound
                    {
                        sLineItemType = NullDefault.StringDefault;
                        sIsDiscount = "N";
                    }
                }
                // Each link's row is added under its own try, so a failing link adds a critical
                // result while later links are still processed.
                try
                {
                    // The expiry test repeats the one in LoadBillTypeLineItems, so a collection
                    // filled for the same mode passes every link here.
                    if (p_enDisplyMode == DisplayMode.LinkedInactive)
                    {
                        if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate != NullDefault.DateTimeDefault &&
                            ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate <= System.DateTime.Today)

                        {
                            // Row order: code, description, child setup key, flag, type, effective
                            // date, expiry date, matching
                            // CreateDataTableToLoadLinkedLineItemSetup.
                            if (sLineItemSetupTypes.Equals("DN") || sLineItemSetupTypes.Equals("SN"))
                            {
                                p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    "<Font color=red >" + sIsDiscount + "</Font>",
                                                                    sLineItemType,

                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate
                                                                });

                            }
                            else
                            {
                                p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    sIsDiscount,
                                                                    sLineItemType,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate

                                                                });
                            }
                            
                        }

                    }
                    else if (p_enDisplyMode == DisplayMode.LinkedActive)
                    {
                        if (((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate == NullDefault.DateTimeDefault ||
                            ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate > System.DateTime.Today)
                        {

                            if (sLineItemSetupTypes.Equals("DN") || sLineItemSetupTypes.Equals("SN"))
                            {
                                p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    "<Font color=red >" + sIsDiscount + "</Font>",
                                                                    sLineItemType,

                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate
                                                                });

                            }
                            else
                            {
                                p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    sIsDiscount,
                                                                    sLineItemType,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate

                                                                });
                            }
                        }
                    }
                    else if (p_enDisplyMode == DisplayMode.All)
                    {
                        // All adds every link with no expiry test, and only the marker chooses
                        // between the red and plain flag.
                        if (sLineItemSetupTypes.Equals("DN") || sLineItemSetupTypes.Equals("SN"))
                        {
                            p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    "<Font color=red >" + sIsDiscount + "</Font>",
                                                                    sLineItemType,

                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate
                                                                });

                        }
                        else
                        {
                            p_RightSideDataTable.Rows.Add(new object[] {
                                                                   ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Code,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).Description,
                                                                    ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).BillTypeLineItemSetupKey,
                                                                    sIsDiscount,
                                                                    sLineItemType,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).EffectiveDate,
                                                                    ((ILineItemSetupBase)((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItem).Child).LineItemSetup).ExpireDate

                                                                });
                        }
                    }
                }
                catch (Exception ex)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, Converter.CastToString(ex.Message));
                }
            }
            return result;
        }
        //__________________________________________________________________________________________
        
        /// <summary> 
        /// Method to Call load the RightSide Grid from GridState
        /// </summary>
        /// <param name="p_enDisplayMode">Filter criteria</param>
        /// <returns> Result of its operation</returns>
        private Result LoadRightSidegridFromGridState(DisplayMode p_enDisplayMode)
        {
            // Rebuilds the right grid in place for a newly chosen mode. The parent is loaded by
            // the stored key, the links are filtered by mode, and the grid state's table is
            // cleared and refilled. Unlike the first load, it leaves the header and label alone
            // and returns success when the grid state is missing.
            Result result = Result.Success;
            GridState gsDiscounted = GetControlValueContaining(m_DISCOUNTEDLineItemSetupGrid) as GridState;
            if (gsDiscounted != null)
            {
                object objBillTypeLineItemSetupKey = null;
                GetSessionStateValue(m_SVBILLTYPELINEITEMSETUPKEY, "int", out objBillTypeLineItemSetupKey);
                int iBillTypeLineItemSetupKey = Converter.CastToInt(objBillTypeLineItemSetupKey);

                IBillTypeLineItemSetup objBillTypeLineItemSetup = NewComponent(m_BILLTYPELINEITEMSETUPMoniker) as IBillTypeLineItemSetup;
                objBillTypeLineItemSetup.BillTypeLineItemSetupKey = iBillTypeLineItemSetupKey;
                result += objBillTypeLineItemSetup.LoadByKey();
                if (result.IsSuccess && (!result.IsNoDataFound))
                {
                    IBillTypeLineItemCollection objBillTypeLineItemsSetup = NewComponent(m_BILLTYPELINEITEMSMoniker) as IBillTypeLineItemCollection;
                    if (objBillTypeLineItemsSetup != null)
                    {
                        result += LoadBillTypeLineItems(objBillTypeLineItemsSetup, iBillTypeLineItemSetupKey, p_enDisplayMode);
                        if (result.IsSuccess)
                        {
                            DataTable dtCompListbtView = gsDiscounted.Data.Table;
                            // Clearing and accepting before refilling ensures no rows from the
                            // previous mode survive in the bound table.
                            dtCompListbtView.Clear();
                            dtCompListbtView.AcceptChanges();

                            result += LoadRightSideGrid(dtCompListbtView, objBillTypeLineItemsSetup, objBillTypeLineItemSetup, p_enDisplayMode);
                            if (result.IsSuccess)
                            {
                                dtCompListbtView.AcceptChanges();
                                gsDiscounted.AddData(dtCompListbtView, false);
                            }
                        }
                    }
                }
            }
            return result;

        }
        //__________________________________________________________________________________________
        
        
        /// <summary> 
        /// Method to Update the BillTypeLineItem(Correct the Adding and Deleting Child Data)
        /// </summary>
        /// <param name="p_enDisplayMode">Filter criteria</param>
        /// <returns> Result of its operation</returns>
        private Result UpdateBillTypeLineItem(DisplayMode p_enDisplayMode)
        {
            // Saves the right grid as the parent's set of links by difference. Links loaded for
            // the given mode but absent from the grid are deleted, and grid keys with no such link
            // are added. Links hidden by the mode fall outside the comparison, so they are neither
            // deleted nor added again.
            Result result = Result.Success;
            // The components are created with CurrentUser. The single line item serves only to
            // call the bulk delete and add methods.
            IBillTypeLineItemCollection objBillTypeLineItems = NewComponent(m_BILLTYPELINEITEMSMoniker, CurrentUser) as IBillTypeLineItemCollection;
            IBillTypeLineItem objBillTypeLineItem = NewComponent("Welririx.Billing.BillTypeLineItem", CurrentUser) as IBillTypeLineItem;

            object objBillTypeLineItemSetupKey = null;
            GetSessionStateValue(m_SVBILLTYPELINEITEMSETUPKEY, "int", out objBillTypeLineItemSetupKey);
            int iBillTypeLineItemSetupKey = Converter.CastToInt(objBillTypeLineItemSetupKey);


            DataTable dtCompListbtViewAllValues = new DataTable();
            CreateDataTableToStoreLineItemSetupKey(dtCompListbtViewAllValues);
            DataRow[] drSelect;
            ArrayList alAlreadyAddedValues = new ArrayList();

            if (objBillTypeLineItems != null)
            {
                GridState gsDiscounted = (GridState)GetControlValueContaining(m_DISCOUNTEDLineItemSetupGrid);
                if (gsDiscounted != null)
                {
                    DataView dvGsDiscounted = (DataView)gsDiscounted.DataSource;
                    // Only links passing the mode filter are loaded, which is why the caller must
                    // pass the mode the grid was filled with.
                    result += LoadBillTypeLineItems(objBillTypeLineItems, iBillTypeLineItemSetupKey, p_enDisplayMode);
                    if (result.IsSuccess)
                    {
                        //Algorithm for Delete:
                        //if RecordSetKey = grid key then delete from BTLI
                        
                        if (objBillTypeLineItems.Count > 0)
                        {

                            // An empty grid deletes every loaded link. Example: links with link
                            // keys 5 and 6 and no grid rows send the list 5, 6 to the delete.
                            if (dvGsDiscounted.Table.Rows.Count == 0)
                            {
                                alAlreadyAddedValues.Clear();
                                foreach (IBillTypeLineItem objBillTypeLineItemTemp in objBillTypeLineItems)
                                {
                                    alAlreadyAddedValues.Add(objBillTypeLineItemTemp.BillTypeLineItemKey);
                                }
                                result += objBillTypeLineItem.DeleteBillTypeLineItemSetupChildKey(alAlreadyAddedValues);
                                if (!result.IsSuccess)
                                {
                                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "FAIL Operation on DeleteLineItemChildKeyFromLineItem in AddOrRemoveRecordsFromLineItem().");
                                }
                            }
                            else if (dvGsDiscounted.Table.Rows.Count > 0)
                            {
                                
                                // Links missing from the grid are deleted first, then grid rows
                                // with no link are added. Example: links {10, 11} and grid
                                // {10, 15}: the link to 11 is deleted and 15 is added.
                                {
                                    alAlreadyAddedValues.Clear();
                                    foreach (IBillTypeLineItem objBillTypeLineItemTemp in objBillTypeLineItems)
                                    {
                                        // The match is on the child setup key, but the list sent
                                        // for deletion holds each link's own key.
                                        drSelect = dvGsDiscounted.Table.Select(" gcBillTypeLineItemSetupkey = " + ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItemTemp).Child).BillTypeLineItemSetupKey);
                                        if (drSelect.Length == 0)
                                        {
                                            alAlreadyAddedValues.Add(objBillTypeLineItemTemp.BillTypeLineItemKey);
                                        }
                                    }
                                    result += objBillTypeLineItem.DeleteBillTypeLineItemSetupChildKey(alAlreadyAddedValues);
                                    if (!result.IsSuccess)
                                    {
                                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "FAIL Operation on DeleteLineItemChildKeyFromLineItem in AddOrRemoveRecordsFromLineItem().");
                                    }
                                }
                                // Adds are attempted only if the delete step succeeded.
                                if (result.IsSuccess)
                                {
                                    // The loaded links are copied into a small table of (setup
                                    // key, link key) so that each grid row can be looked up with
                                    // DataTable.Select. Example: links {10} and grid {10, 15}, so
                                    // only 15 is sent to be added.
                                    foreach (IBillTypeLineItem objBillTypeLineItemTemp1 in objBillTypeLineItems)
                                    {
                                        // Each loaded link contributes its child setup key and its
                                        // link key to the lookup table.
                                        dtCompListbtViewAllValues.Rows.Add(
                                            new object[] { 
                                                ((IBillTypeLineItemSetupBase)((IBillTypeLineItemBase)objBillTypeLineItemTemp1).Child).BillTypeLineItemSetupKey, 
                                                ((IBillTypeLineItemBase)objBillTypeLineItemTemp1).BillTypeLineItemKey
                                                });
                                        
                                        dtCompListbtViewAllValues.AcceptChanges();
                                    }
                                    alAlreadyAddedValues.Clear();
                                    foreach (DataRow dtRow in dvGsDiscounted.Table.Rows)
                                    {
                                        // Grid rows whose setup key is not in the lookup table are
                                        // collected. Adds receive setup keys, not link keys,
                                        // together with the parent key.
                                        drSelect = dtCompListbtViewAllValues.Select(" gcBillTypeLineItemSetupkey = " + dtRow["gcBillTypeLineItemSetupkey"]);
                                        if (drSelect.Length == 0)
                                        {
                                            alAlreadyAddedValues.Add(dtRow["gcBillTypeLineItemSetupkey"]);
                                        }
                                    }
                                    result += objBillTypeLineItem.AddBillTypeLineItemSetupChildKey(iBillTypeLineItemSetupKey, alAlreadyAddedValues);
                                    if (!result.IsSuccess)
                                    {
                                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "FAIL Operation on AddLineItemChildKeyInLineItem in AddOrRemoveRecordsFromLineItem().");
                                    }
                                }
                            }
                        }
                        else if (objBillTypeLineItems.Count == 0 && dvGsDiscounted.Table.Rows.Count > 0)
                        {
                            // With no loaded links, every grid key is added. When both the links
                            // and the grid are empty, nothing is sent.
                            alAlreadyAddedValues.Clear();
                            foreach (DataRow dtRow in dvGsDiscounted.Table.Rows)
                            {
                                alAlreadyAddedValues.Add(dtRow["gcBillTypeLineItemSetupkey"]);
                            }
                            result += objBillTypeLineItem.AddBillTypeLineItemSetupChildKey(iBillTypeLineItemSetupKey, alAlreadyAddedValues);
                            if (!result.IsSuccess)
                            {
                                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Critical, "FAIL Operation on AddLineItemChildKeyInLineItem in UpdateBillTypeLineItem().");
                            }
                        }
                    }
                    else
                    {
                        // A failed link load stops the save with FAILEDLoad, and no deletes or
                        // adds are sent.
                        result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Critical, "Load Operation Failed on BillTypeLineItemCollection in UpdateBillTypeLineItem().");
                    }

                }
                else
                {
                    // A missing grid state is reported at medium severity, unlike the other
                    // failures here.
                    result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Medium, "NULL GridState object in COMPLIST in UpdateBillTypeLineItem().");
                }

            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Critical, "NULL BillTypeLineItemSetupCollection object in COMPLIST in UpdateBillTypeLineItem().");
            }
            return result;
        }
        //__________________________________________________________________________________________

        /// <summary> 
        /// Method to be called when the DisplayMode is selected
        /// </summary>
        /// <returns> Result of its operation</returns>
        public Result OnSelectDisplayMode()
        {
            // Handles a drop-down change. When the unsaved-moves flag reads TRUE in any case, it
            // only opens a Yes/No box and leaves the reload to
            // OnConfirmSaveNewlyAddedLineItemSetups. Otherwise both grids are rebuilt for the new
            // mode and that mode becomes the previous one. A missing flag value does nothing.
            Result result = Result.Success;
            object objDisplayValue = GetControlValueContaining("ddDisplayMode");
            if (objDisplayValue != null)
            {
                DisplayMode enDisplayMode = (DisplayMode)(Enum.Parse(typeof(DisplayMode), Converter.CastToString(objDisplayValue)));
                object objStoredValue = GetStateValue(m_SVRECORDSASSOCIATED);
                if (objStoredValue != null)
                {
                    string sAssoBool = Converter.CastToString(objStoredValue);
                    if (sAssoBool.ToUpper().Equals("TRUE"))
                    {
                        // The callback runs after the user answers, so the grids keep their
                        // current rows until then.
                        result += OpenMessageBox("Do you want to save the updates.", CmdShowMessageBox.MessageBoxType.YesNoCancel,
                                new EventDelegate(OnConfirmSaveNewlyAddedLineItemSetups),
                                new CmdShowMessageBox.MessageBoxButton[] {
                                        CmdShowMessageBox.MessageBoxButton.YesNo
                                        }
                                    );
                    }
                    else
                    {
                        result += LoadRightSidegridFromGridState(enDisplayMode);
                        result += LoadLeftSidegridFromGridState();
                        // The raw drop-down value, the enum's integer as a string, is stored; it
                        // is later parsed back with Enum.Parse.
                        SaveStateValue(m_SVPREVIOUSDISPLAYMODE,  Converter.CastToString(objDisplayValue));
                    }
                }
            }
            return result;
        }
        //__________________________________________________________________________________________
		#endregion
    }   

}
