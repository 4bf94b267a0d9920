/*
 * Backs a modal search page for linking line item setups to a bill type. InitView saves the bill
 * type key, and optionally a family key, in applet state and opens the page. InitialLoad and the
 * search action read the code and description boxes plus those keys to load the setups not yet
 * associated. OnAssociateLineItemSetupToBillType then sends the selected rows to the bill type
 * line item setup component. Components are looked up by name in CompList, so the load and
 * associate methods depend on SetDefaultValues having registered them.
 */
namespace Welririx.Billing
{
    using System;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class BillTypeLineItemsAssociationApplet : Welririx.UI.Web.ChildVisualApplet
    {
        /// <summary>
        /// Names under which SetDefaultValues registers components in CompList; later methods fetch
        /// them back with GetByID using the same names.
        /// </summary>
        private const string _BILL_TYPE_SETUP = "BillType";
        private const string _LINE_ITEM_SETUP = "LineItemSetup";
        private const string _LINE_ITEM_SETUPS = "LineItemSetups";
        private const string _BILL_TYPE_LINE_ITEM_SETUP = "BillTypeLineItemSetup";
        private const string _BILL_TYPE_LINE_ITEM_SETUPS = "BillTypeLineItemSetups";

        private const string _BILL_TYPE_SETUPMoniker = "Welririx.Billing.BillType";
        private const string _BILL_TYPE_LINE_ITEM_SETUPMoniker = "Welririx.Billing.BillTypeLineItemSetup";
        private const string _BILL_TYPE_LINE_ITEM_SETUPSMoniker = "Welririx.Billing.BillTypeLineItemSetupCollection";
        private const string _LINE_ITEM_SETUPMoniker = "Welririx.Billing.LineItemSetup";
        private const string _LINE_ITEM_SETUPSMoniker = "Welririx.Billing.LineItemSetupCollection";
        private const string _PAGEURL = "BillTypeLineItemsAssociation.aspx";
        private const int _PAGE_WIDTH = 660;
        private const int _PAGE_HEIGHT = 515;
        /// <summary>
        /// State keys for the bill type and family keys saved by InitView and cleared in
        /// CleanUpStateSettings.
        /// </summary>
        private const string _SVBillTypeKey = "BillTypeKey";
        private const string _SVBillTypeFamily = "BillTypeFamily";

        protected override string PageUrl
        {
            get { return this.PagePath + "/"+_PAGEURL; }
        }

        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(_SVBillTypeKey);
            this.ClearStateValue(_SVBillTypeFamily);
            base.CleanUpStateSettings();
        }
        /// <summary>
        /// Creates one component per moniker for the current user and registers it in CompList. A
        /// null component is not registered, so a later GetByID for that name finds nothing.
        /// </summary>
        protected override Core.Result SetDefaultValues()
        {
            Result l_r = Result.Success;
            l_r += base.SetDefaultValues();
            if (l_r.IsSuccess)
            {
                IBillType l_BillTypeSetup = (IBillType)this.NewComponent(_BILL_TYPE_SETUPMoniker, this.CurrentUser);
                if (l_BillTypeSetup != null)
                {
                    this.CompList.Add(l_BillTypeSetup, _BILL_TYPE_SETUP);
                }

                ILineItemSetup l_LineItemSetup = (ILineItemSetup)this.NewComponent(_LINE_ITEM_SETUPMoniker, this.CurrentUser);
                if (l_LineItemSetup != null)
                {
                    this.CompList.Add(l_LineItemSetup, _LINE_ITEM_SETUP);
                }

                ILineItemSetupCollection l_LineItemSetups = (ILineItemSetupCollection)this.NewComponent(_LINE_ITEM_SETUPSMoniker, this.CurrentUser);
                if (l_LineItemSetups != null)
                {
                    this.CompList.Add(l_LineItemSetups, _LINE_ITEM_SETUPS);
                }

                IBillTypeLineItemSetup l_BillTypeLineItemSetup = (IBillTypeLineItemSetup)this.NewComponent(_BILL_TYPE_LINE_ITEM_SETUPMoniker, this.CurrentUser);
                if (l_BillTypeLineItemSetup != null)
                {
                    this.CompList.Add(l_BillTypeLineItemSetup, _BILL_TYPE_LINE_ITEM_SETUP);
                }

                IBillTypeLineItemSetupCollection l_BillTypeLineItemSetups = (IBillTypeLineItemSetupCollection)this.NewComponent(_BILL_TYPE_LINE_ITEM_SETUPSMoniker, this.CurrentUser);
                if (l_BillTypeLineItemSetups != null)
                {
                    this.CompList.Add(l_BillTypeLineItemSetups, _BILL_TYPE_LINE_ITEM_SETUPS);
                }
            }
            return l_r;
        }
        /// <summary>
        /// Stores the bill type key, if given, before opening the page, because the load and
        /// associate steps read it back from state. This overload stores no family key.
        /// </summary>
        public override Welririx.Core.Result InitView(object id)
        {
            Result l_r = Result.Success;
            if (id != null)
            {
                int l_iKey = Converter.CastToInt(id);
                this.SaveStateValue(_SVBillTypeKey, l_iKey);
            }
            
            l_r += this.OpenModalWindow(this.PageUrl, _PAGE_WIDTH, _PAGE_HEIGHT, ServerApplication.Strings.LoadLocalString("AssociateLineItemSetup", this));
            return l_r;
        }
        /// <summary>
        /// Same as InitView(id), but also stores a bill type family key that the search passes to
        /// the load call. A null argument leaves that state value as it was.
        /// </summary>
        public Result InitView(object id, object familyId)
        {
            Result l_r = Result.Success;
            if (id != null)
            {
                int l_iKey = Converter.CastToInt(id);
                this.SaveStateValue(_SVBillTypeKey, l_iKey);
            }
            if (familyId != null)
            {
                int l_iFamilyKey = Converter.CastToInt(familyId);
                this.SaveStateValue(_SVBillTypeFamily, l_iFamilyKey);
            }
            
            l_r += this.OpenModalWindow(this.PageUrl, _PAGE_WIDTH, _PAGE_HEIGHT, ServerApplication.Strings.LoadLocalString("AssociateLineItemSetup", this));
            return l_r;
        }
        
        /// <summary>
        /// Fills the grid on first load, using whatever search text the edit boxes hold.
        /// </summary>
        protected override Core.Result InitialLoad()
        {
            Result l_r = Result.Success;
            l_r += base.InitialLoad();
            if (l_r.IsSuccess)
            {
                l_r += LoadUnAssociatedLineItemSetupForBillType();
            }
            return l_r;
        }

        /// <summary>
        /// Links the selected setups to the stored bill type in one call. Each selected row becomes
        /// a string of bill type key, setup key and Y or N, and the whole array goes to
        /// AddBillTypeLineItemSetup. The window closes only when that call succeeds. With no
        /// selection a message box is shown instead, and a bill type key of 0 means the state value
        /// was missing and gives LOSTSessionState.
        /// </summary>
        public Result OnAssociateLineItemSetupToBillType()
        {
            Result l_r = Result.Success;
            string l_sMsg = NullDefault.StringDefault;
            IBillTypeLineItemSetup l_BillTypeLineItemSetup;
            l_BillTypeLineItemSetup = (IBillTypeLineItemSetup)this.CompList.GetByID(_BILL_TYPE_LINE_ITEM_SETUP);
            object l_oGrid=this.GetControlValueContaining("grdLIneItemSetup");
            if (l_oGrid != null)
            {
                Welririx.UI.Web.Controls.GridState l_oGridState = (GridState)l_oGrid;
                if (l_oGridState != null)
                {
                    if (l_oGridState.SelectedRows.Count > 0)
                    {
                        // One entry per selected row, filled by index in the loop below.
                        object[] l_oVals = new object[l_oGridState.SelectedRows.Count];
                        GridState.GridRowCollection l_oGridRowCollection = l_oGridState.SelectedRows;
                        // Read once before the loop; the same bill type key goes into every entry.
                        int l_iBillTypeKey = GetCurrentIntStateValue(_SVBillTypeKey);
                        if (l_iBillTypeKey != 0)
                        {
                            int l_iLineItemSetupKey=NullDefault.IntDefault;
                            string l_sIsDiscount = NullDefault.StringDefault;
                            for (int i=0; i<=l_oGridRowCollection.Count-1; i++)
                            {
                                l_iLineItemSetupKey = Converter.CastToInt(l_oGridRowCollection[i].Cells["gcLineItemSetupKey"].Value);
                                l_sIsDiscount = Converter.CastToString(l_oGridRowCollection[i].Cells["gcIsDiscount"].Value);
                                // The value is Y when the gcIsDiscount cell parses as
                                // LineItemSetupOneOffOption.Allow and N for any other member.
                                // Enum.Parse throws if the text names no member, and this method
                                // does not catch it. Example: bill type 12, setup 34 and cell text
                                // Allow give "12,34,Y".
                                if (((LineItemSetupOneOffOption)Enum.Parse(typeof(LineItemSetupOneOffOption), l_sIsDiscount)) == LineItemSetupOneOffOption.Allow)
                                {
                                    l_sIsDiscount = "Y";
                                }
                                else
                                {
                                    l_sIsDiscount = "N";
                                }
                                
                                l_oVals[i] = l_iBillTypeKey + "," + l_iLineItemSetupKey + "," + l_sIsDiscount;
                            }

                            l_r += l_BillTypeLineItemSetup.AddBillTypeLineItemSetup(l_oVals);

                            if (l_r.IsSuccess)
                            {
                                l_r += CloseModalView(true, "Save");
                            }
                        }
                        else
                        {
                            l_r += new Result(this, BillTypeLineItemsAssociationApplet.ResultCodesApplet.LOSTSessionState
                                , ResultSeverity.Error
                                , ServerApplication.Strings.LoadLocalString("BillTypeLineItemsAssociationApplet_OnAssociateLineItemSetupToBillTypeSessionStateLost"));
                        }
                    }
                    else
                    {
                        // An empty selection is not an error: the user gets a plain message and
                        // the window stays open.
                        l_r += LoadLocalString(ref l_sMsg, "NORECORDSELECTEDLineItem");
                        l_r += OpenMessageBox(l_sMsg, CmdShowMessageBox.MessageBoxType.Plain);
                    }
                }
                else
                {
                    l_r += new Result(this, BillTypeLineItemsAssociationApplet.ResultCodesApplet.NULLGridState
                        , ResultSeverity.Error
                        , ServerApplication.Strings.LoadLocalString("BillTypeLineItemsAssociationApplet_OnAssociateLineItemSetupToBillTypeGridNotFound"));
                }
            }
            else
            {
                l_r += new Result(this, BillTypeLineItemsAssociationApplet.ResultCodesApplet.NULLGridState
                        , ResultSeverity.Error
                        , ServerApplication.Strings.LoadLocalString("BillTypeLineItemsAssociationApplet_OnAssociateLineItemSetupToBillTypeObjGridNotFound"));

            }
            return l_r;
        }

        /// <summary>
        /// Only empties the two search boxes; the grid keeps its rows until the next load.
        /// </summary>
        public Result OnClearLineItemSetupSearchParameters()
        {
            Result l_r = Result.Success;
            l_r += this.SetControlValueContaining("ebCode", NullDefault.StringDefault);
            l_r += this.SetControlValueContaining("ebDescription", NullDefault.StringDefault);
            return l_r;
        }

        public Result OnSearchLineItemSetupForBillType()
        {
            Result l_r = Result.Success;
            l_r += LoadUnAssociatedLineItemSetupForBillType();
            return l_r;
        }

        /// <summary>
        /// Reads the code and description filters and loads the line item setups not yet associated
        /// with the stored bill type, narrowed by the family key (0 when none was stored). A stored
        /// bill type key of 0 is treated as lost session state, and nothing is loaded. Any
        /// exception, such as the one from a collection missing from CompList, becomes a
        /// NULLComponent error.
        /// </summary>
        private Result LoadUnAssociatedLineItemSetupForBillType()
        {
            Result l_r = Result.Success;
            string l_sCode = Converter.CastToString(this.GetControlValueContaining("ebCode"));
            string l_sDescription = Converter.CastToString(this.GetControlValueContaining("ebDescription"));
            ILineItemSetupCollection l_oLineItemSetups;
            l_oLineItemSetups = (ILineItemSetupCollection)this.CompList.GetByID(_LINE_ITEM_SETUPS);
            int l_iBillTypeIdKey;
            l_iBillTypeIdKey = GetCurrentIntStateValue(_SVBillTypeKey);
            if (l_iBillTypeIdKey != 0)
            {
                try
                {
                    int billTypeFamilyIdKey = GetCurrentIntStateValue(_SVBillTypeFamily);
                    l_r += l_oLineItemSetups.LoadAllUnAssociatedLineItemSetupForBillType(l_sCode, l_sDescription, l_iBillTypeIdKey, billTypeFamilyIdKey);
                    if (l_r.IsSuccess)
                    {
                        l_r += RefreshGrid();
                    }
                }
                catch (Exception ex)
                {
                    l_r += new Result(this, BillTypeLineItemsAssociationApplet.ResultCodesApplet.NULLComponent
                        , ResultSeverity.Error
                        , ServerApplication.Strings.LoadLocalString("BillTypeLineItemsAssociationApplet_LoadUnAssociatedLineItemSetupForBillTypeComponentNotFound")
                        , ex);
                }
            }
            else
            {
                l_r += new Result(this, BillTypeLineItemsAssociationApplet.ResultCodesApplet.LOSTSessionState
                    , ResultSeverity.Error
                    , ServerApplication.Strings.LoadLocalString("BillTypeLineItemsAssociationApplet_LoadUnAssociatedLineItemSetupForBillTypeSessionStateLost"));
            }

            return l_r;
        }
        /// <summary>
        /// Clears the data held in the grid's state after a successful load. If no grid value is
        /// found, nothing happens and the result stays a success.
        /// </summary>
        private Result RefreshGrid()
        {
            Result l_r = Result.Success;
            object l_o=this.GetControlValueContaining("grdLIneItemSetup");
            if (l_o != null)
            {
                Welririx.UI.Web.Controls.GridState l_oGridState = (GridState)l_o;
                l_oGridState.ClearData();
            }
            return l_r;
        }
        /// <summary>
        /// Reads an int from applet state and returns 0 when nothing is stored; callers treat 0 as
        /// meaning the value is absent.
        /// </summary>
        private int GetCurrentIntStateValue(string p_sStateValue)
        {
            object l_oStateValue;
            l_oStateValue = this.GetStateValue(p_sStateValue);
            if (l_oStateValue != null)
            {
                return Converter.CastToInt(l_oStateValue);
            }
            return 0;
        }
        /// <summary>
        /// Codes for this applet's error Results; LOSTSessionState marks a missing bill type key.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 1;
            public const long NULLGridState = 2;
            public const long LOSTSessionState = 3;
        }
    }
}
