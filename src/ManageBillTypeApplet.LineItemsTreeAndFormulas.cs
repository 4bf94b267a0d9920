/*
 * Event handlers for the bill type setup screen, working through session state and one shared
 * BillType component taken from CompList. Deleting a line item setup first checks its links and
 * asks for confirmation only when none exist. Line item lists switch between expired and non
 * expired, and the bill type tree reloads from a keyword and two mutually exclusive check boxes.
 * The tree's context menu creates, modifies, views or removes bill types, and the formula popups
 * write the chosen formula onto the BillType component. Session keys tie the calls together:
 * m_SESSION_FORM_MODE and m_SESSION_BILLTYPE_KEY are saved before a window opens or a delete is
 * confirmed, and m_SESSION_DISPALY_MODE and m_SESSION_EXP_NONEXP_LINEITEM record which list is
 * shown.
 */
using System;
using Welririx.UI.FaultTolerance;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Resource;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ClientServer;

namespace Welririx.Billing
{
  /* This Class handles all operation on Bill Type Setup UI */
  public partial class ManageBillTypeApplet : VisualApplet
  {
    /// <summary>
    /// Checks three cases in order: the line item setup is a parent link, it is a child link, or
    /// another setup on the same bill type uses its line item as a settlement line item. A match
    /// shows a specific message and reloads the setups without deleting. Only when no case matches
    /// is the grid state stored and a confirmation shown whose answer goes to
    /// OnConfirmDisassociateLineItemSetup.
    /// </summary>
    public Result OnDeleteLineItemSetup()
    {
      Result l_Result = Result.Success;

      Object l_objGridStateValue = GetControlValueContaining(m_BILLLINEITEMSGrid);
      if (l_objGridStateValue != null)
      {
        GridState l_gridBillLineItems = (GridState)l_objGridStateValue;
        // Only the first entry of DeletedKeys is read, so when several rows are deleted in one go,
        // the checks below judge all of them by the first key.
        int l_intLISuKey = Converter.CastToInt(l_gridBillLineItems.DeletedKeys[0]);
        // Bug Id 10344
        ///First we will check it's exists in Linking table as a child or parent
        IBillTypeLineItemCollection l_objLink = NewComponent(
              "Welririx.Billing.BillTypeLineItemCollection", CurrentUser) as IBillTypeLineItemCollection;
        // The collection is first filtered by Parent. The Clear call below clears it before the Child filter is
        // set, so the two filters never combine.
        l_objLink.Parent = l_intLISuKey;
        l_Result += l_objLink.Load();
        // Added to show meaningful message while deleting a Line Item
        if (l_Result.IsSuccess)
        {
          // Any link row with this setup as parent blocks the delete; the child check below runs
          // only when there are none.
          if (l_objLink.Count > 0)
          {
            l_Result += DisplayMessage("LINKAsParent", m_SCREENTitle, 
                        NullDefault.StringDefault);
            if (l_Result.IsSuccess)
            {
              // The delete is not carried out; reloading the setups after the message puts the
              // grid back in step with the stored rows.
              l_Result += ReloadLineItemSetups();
            }
          }
          else
          {
            // Clearing drops the parent filter and the rows already loaded, so Count below
            // reflects only child links.
            l_objLink.Clear();
            l_objLink.Child = l_intLISuKey;
            l_Result += l_objLink.Load();
            // The child check runs on the reloaded collection, which now holds only rows whose
            // Child is the key being deleted.
            if (l_objLink.Count > 0)
            {
              l_Result += DisplayMessage("LINKAsChild", m_SCREENTitle, 
                    NullDefault.StringDefault);
              if (l_Result.IsSuccess)
              {
                l_Result += ReloadLineItemSetups();
              }
            }
            else if (l_Result.IsSuccess)
            {
              //Bug Id 14701
              IBillTypeLineItemSetup l_objBillTypeLISu = ServerApplication.NewComponent<IBillTypeLineItemSetup>();
              // The setup is loaded by key so its bill type key and line item setup key can drive
              // the settlement query below.
              l_objBillTypeLISu.BillTypeLineItemSetupKey = l_intLISuKey;
              l_objBillTypeLISu.LoadByKey().Assert();
              IBillTypeLineItemSetupCollection l_objBillTypeLISuColl =
                  ServerApplication.NewComponent<IBillTypeLineItemSetupCollection>();
              // Finds setups on the same bill type whose line item's settlement line item is this
              // setup's line item. Example: deleting a setup with line item setup key 7 on bill
              // type 3 is blocked while any setup on bill type 3 names line item 7 as its
              // settlement line item.
              l_Result += l_objBillTypeLISuColl.Load<IBillTypeLineItemSetup>(
              x => x.BillType.BillTypeKey == l_objBillTypeLISu.BillType.BillTypeKey && x.LineItemSetup.SettlementLineItemSetup.LineItemSetupKey == l_objBillTypeLISu.LineItemSetup.LineItemSetupKey
              );
              if (l_objBillTypeLISuColl.Count > 0)
              {
                // Showed meaningful message instead of default message
                l_Result += DisplayMessage("LINKAsSettlement", m_SCREENTitle,
                            NullDefault.StringDefault);
                if (l_Result.IsSuccess)
                {
                  l_Result += ReloadLineItemSetups();
                }
              }
              else
              {
                //Set the line item key into state variable.
                SaveStateValue(m_SESSION_BILLTYPE_LINEITEM_GRID, l_gridBillLineItems);
                // This Line Item Setup has been set as a member of a Bill Type. Are you sure you want to disassociate the Line ItemSetup from the Bill Type?
                l_Result += DisplayMessage("DISASSOCIATELineItemSetupToBillType", m_SCREENTitle, "OnConfirmDisassociateLineItemSetup");
              }
            }
          }
        }
      }
      else
      {
        // Without grid state there is no key to check, so an error result is returned and nothing
        // is deleted.
        l_Result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
            LoadLocalString("OnDeleteLineItemSetupGridNotFound"));
      }
      return l_Result;
    }
    /// <summary>
    /// Runs when the line item edit window closes and reloads the list named in
    /// m_SESSION_EXP_NONEXP_LINEITEM, so the user stays on the list they were viewing. A call with
    /// no arguments does nothing and returns success.
    /// </summary>
    public Result OnLineItemEditLinkClosed(params Object[] p_objInput)
    {
      Result l_Result = Result.Success;
      if (p_objInput != null && p_objInput.Length > 0)
      {
        string l_strExpNonExpCheck = NullDefault.StringDefault;
        Object l_objExNonexpLineItemSessionVal = GetCurrentStateValue(m_SESSION_EXP_NONEXP_LINEITEM);
        if (l_objExNonexpLineItemSessionVal != null)
        {
          l_strExpNonExpCheck = Converter.CastToString(l_objExNonexpLineItemSessionVal);
          // Only the exact string "NONEXPIRED" reloads the non expired list; any other stored
          // value reloads the expired list.
          if (l_strExpNonExpCheck.Equals("NONEXPIRED"))
          {
            l_Result += LoadAllNonExpireLineItemSetupForBillType();
          }
          else
          {
            l_Result += LoadAllExpireLineItemSetupForBillType();
          }
        }
        else
        {
          // A missing session value means the shown list cannot be known, so an error is returned
          // instead of guessing.
          l_Result += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
              LoadLocalString("OnLineItemEditLinkClosedSessionStateLost"));
        }
      }
      return l_Result;
    }
    /// <summary>
    /// The label text serves as both the caption and the toggle state. It is read once here, before
    /// it is changed, and every later test uses that old text.
    /// </summary>
    public Result OnShowExpiredLineItems()
    {
      Result l_Result = Result.Success;
      Object l_objDispValue = GetStateValue(m_SESSION_DISPALY_MODE);
      Object l_objLabelText = GetControlValueContaining(m_EXPIREDLINEITEMSLabel);
      string l_strLabelText = NullDefault.StringDefault;
      if (l_objLabelText != null)
      {
        l_strLabelText = Converter.CastToString(l_objLabelText);
      }
      if (l_objDispValue != null)
      {       
        string l_strMode = NullDefault.StringDefault;
        l_strMode = Converter.CastToString(l_objDispValue);
        // This branch runs only when the display mode state holds its own key name as its value.
        // The two check box handlers save that value when neither Show Expire nor Show Future is
        // set. The line items tab is refilled and the button area is swapped to the print pay
        // order control.
        if (l_strMode.Equals(m_SESSION_DISPALY_MODE))
        {
          l_Result += FillTab("tbBillInfo", "tbLineItems", PagePath + m_BILL_LINEITEMS_ASCX);
          l_Result += SwapView(GetDecoratedName("uccButtons"), this.PagePath + m_PRINT_PAY_ORDER_ASCX);
          GroupArea l_grpButtons = (GroupArea)FindControl("grpButtons");
          if (l_grpButtons != null)
          {
            // The old label "Show Expired Line Items" means the expired list is about to be shown,
            // so the button group is hidden; otherwise it is shown.
            if (l_strLabelText.Equals("Show Expired Line Items"))
            {
              l_grpButtons.Visible = false;
            }
            else
            {
              l_grpButtons.Visible = true;
            }
          }
          if (l_Result.IsSuccess)
          {
            l_Result += ReloadSurchargeDiscountSection();
          }
        }
      }
    
        /**We need to toggle between two test Based on state maintained in label.
         * Why we have not maintained that in a state is, We need this state further
         * multiple time till page refreshed once we Modify state will be redundant.
         * */
        ManageBillTypeApplet.enumFORM_MODE l_FormMode =
            (enumFORM_MODE)GetCurrentStateValue(m_SESSION_FORM_MODE);
        // The toggle applies only while modifying a bill type; in any other form mode the label,
        // list and grid stay as they are.
        if (l_FormMode == enumFORM_MODE.MODIFY_BILL_TYPE)
        {
            // Example: the label reads "Show Expired Line Items", so "EXPIRED" is saved, the label
            // becomes "Show Non Expired Line Items" and expired setups load. The next click
            // reverses all three.
            if (l_strLabelText.Equals("Show Expired Line Items"))
            {
                SaveStateValue(m_SESSION_EXP_NONEXP_LINEITEM, "EXPIRED");
                l_Result += SetControlAttribute(m_EXPIREDLINEITEMSLabel,"Text", "text", "Show Non Expired Line Items");
                l_Result += LoadAllExpireLineItemSetupForBillType();
            }
            else
            {
                SaveStateValue(m_SESSION_EXP_NONEXP_LINEITEM, "NONEXPIRED");
                l_Result += SetControlAttribute(m_EXPIREDLINEITEMSLabel, "Text", "text", "Show Expired Line Items");
                l_Result += LoadAllNonExpireLineItemSetupForBillType();
            }
            if (l_Result.IsSuccess)
            {
                Object l_objGridObject = FindControl(m_BILLLINEITEMSGrid);
                Object l_objGridStateValue = GetControlValueContaining(m_BILLLINEITEMSGrid);
                // Uses the label text from before the toggle: "Show Expired Line Items" means the
                // expired list is now shown, so adding rows is switched off; otherwise it is
                // switched on.
                bool l_booCanAdd = (!l_strLabelText.Equals("Show Expired Line Items"));
                // The live Grid control is preferred. When it is not in the control tree, the grid
                // state is changed instead and refreshed so that the new CanAdd setting applies.
                if (l_objGridObject != null)
                {
                    Grid l_grdBilllineItems = (Grid)l_objGridObject;
                    l_grdBilllineItems.CanAdd = l_booCanAdd;
                }
                else if (l_objGridStateValue != null)
                {
                    GridState l_grdBilllineItems = (GridState)l_objGridStateValue;
                    l_grdBilllineItems.CanAdd = l_booCanAdd;
                    l_Result += l_grdBilllineItems.Refresh(true);
                }
                else
                {
                    l_Result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
                        LoadLocalString("OnShowExpiredLineItemsBillLineItemNotFound"));
                }
            }
        }
    
      return l_Result;
    }
    /// <summary>
    /// Searches bill types by keyword. The tree's root is reset first, and the load runs only if
    /// queuing that reset succeeded.
    /// </summary>
    public Result OnClickBillTypeKeywordSearch()
    {
      Result l_Result = Result.Success;
      Object l_objTreeState = GetControlValue(m_BILLTYPETREE_Id);
      if (l_objTreeState != null)
      {
        TreeSelectionState l_Tree = (TreeSelectionState)l_objTreeState;
        string l_strSearchKeyWord = NullDefault.StringDefault;
        Object l_objKeyWord = GetControlValue("ebKeyword");
        if (l_objKeyWord != null)
        {
          l_strSearchKeyWord = Converter.CastToString(l_objKeyWord);
          l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
          if (l_Result.IsSuccess)
          {
            bool l_booShowFuture = false;
            bool l_booShowExpire = false;
            Object l_objShowfuture = GetControlValueContaining("chkShowFuture");
            if (l_objShowfuture != null)
            {
              l_booShowFuture = (bool)l_objShowfuture;
            }
            Object l_objShowExpire = GetControlValueContaining("chkShowExpire");
            if (l_objShowExpire != null)
            {
              l_booShowExpire = (bool)l_objShowExpire;
            }

            // Check box precedence is future, then expire, then neither, which LoadBillTypes gets
            // as 1, 2 or 3. If both boxes are set, future wins.
            if (l_booShowFuture)
            {
              l_Result += LoadBillTypes(l_strSearchKeyWord, 1);
            }
            else if (l_booShowExpire)
            {
              l_Result += LoadBillTypes(l_strSearchKeyWord, 2);
            }
            else
            {
              l_Result += LoadBillTypes(l_strSearchKeyWord, 3);
            }
          }
        }
        else
        {
          // An absent keyword value is an error; an empty keyword still searches.
          l_Result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
              LoadLocalString("OnClickBillTypeKeywordSearchebKeywordNotFound"));
        }
      }
      else
      {
        l_Result += new Result(this, ResultCodesApplet.NULLTreeState, ResultSeverity.Error,
              LoadLocalString("OnClickBillTypeKeywordSearchTreeStateNotFound"));
      }
      return l_Result;

    }
    /// <summary>
    /// The menu text's prefix selects the action. The tree's ActionNodeId is read as a billing
    /// family for create, and as a bill type key for modify, view and remove. An empty argument
    /// list, or text matching no prefix, does nothing.
    /// </summary>
    public Result OnClickBillTypesContextMenu(params Object[] p_objMenuText)
    {
      Result l_Result = Result.Success;
      string l_strMenuText = NullDefault.StringDefault;
      Object l_objCurrentTreeState = GetControlValue(m_BILLTYPETREE_Id);
      TreeSelectionState l_treeBillTypes;
      /**To show Error Message when State is missing, or not loaded while comming from
       * Modal Window*/
      if (l_objCurrentTreeState != null)
      {
        if (p_objMenuText.Length > 0)
        {
          l_strMenuText = Converter.CastToString(p_objMenuText[0]);
          l_treeBillTypes = (TreeSelectionState)l_objCurrentTreeState;
          // Saved on every click, so "ViewOnly" is true only after a View click; any other item
          // resets it to false.
          SaveStateValue("ViewOnly", l_strMenuText.StartsWith(m_VIEW_BILL_TYPE_ContextMenu));

          if (l_strMenuText.StartsWith(m_CREATE_BILL_TYPE_ContextMenu))
          {
            int l_intBillingFamily = Converter.CastToInt(l_treeBillTypes.ActionNodeId);
            try
            {
              // For create, the clicked node id is treated as the billing family of the new bill
              // type.
              BillingFamily l_BillingFamily = (BillingFamily)l_intBillingFamily;
              //Set the state value and call the child applet
              IBillType l_objBillType = CompList.GetByID("BillType") as IBillType;
              if (l_objBillType != null)
              {
                // The shared BillType and write-off components are cleared so values from a
                // previously viewed bill type do not carry into the new one.
                l_Result += l_objBillType.Clear();
                // Both shared components are cleared so values from a previously opened bill type
                // do not carry into the new one.
                l_Result += ((IBillTypeWriteOff)CompList.GetByID(m_BILL_TYPE_WRITEOFF)).Clear();
                l_objBillType.BillingFamily = l_BillingFamily;
                if (l_Result.IsSuccess)
                {
                  // The create mode is saved before the window opens, so the pages inside it see
                  // CREATE_BILL_TYPE.
                  this.SaveStateValue(m_SESSION_FORM_MODE, enumFORM_MODE.CREATE_BILL_TYPE);
                    l_Result += OpenModalWindow(PagePath + "/AddBillTypeInformation.aspx",
                        m_PAGE_WIDTH, m_PAGE_HIGHT_ADD, m_CREATE_BILL_TYPE_ContextMenu);
                }
              }
            }
            catch (Exception e)
            {
              // Any exception in the create path, whether from clearing, setting the family or
              // opening the window, becomes an error result carrying the exception's message.
              l_Result += new Result(this, 2465000, ResultSeverity.Error,
                 LoadLocalString("OnClickBillTypesContextMenuInvalidBillingFamily", e.Message), e);
            }
          }
          else if (l_strMenuText.StartsWith(m_MODIFY_BILL_TYPE_ContextMenu) || l_strMenuText.StartsWith(m_VIEW_BILL_TYPE_ContextMenu))
          {
            // Modify and View share one mode and one page; the menu text is the window title, and
            // View (state "ViewOnly") makes each tab read-only as it is filled.
            int l_intBillTypeKey = Converter.CastToInt(l_treeBillTypes.ActionNodeId);
            // Mode and key must be in session before the update window opens, because that
            // window's pages identify the bill type only through them.
            SaveStateValue(m_SESSION_FORM_MODE, enumFORM_MODE.MODIFY_BILL_TYPE);
            SaveStateValue(m_SESSION_BILLTYPE_KEY, l_intBillTypeKey);
            if (l_Result.IsSuccess)
            {
              l_Result += OpenModalWindow(this.PagePath + "/UpdateBillTypeInformation.aspx",
                          m_PAGE_WIDTH, m_PAGE_HIGHT_UPDATE, l_strMenuText);
            }
          }
          //Bug Id 12575
          else if (l_strMenuText.StartsWith(m_REMOVE_BILL_TYPE_ContextMenu))
          {
            int l_intBillTypeKey = Converter.CastToInt(l_treeBillTypes.ActionNodeId);
            // The remove mode and key are stored before DeleteBillType; OnConfirmDeleteBillType
            // later reads the key back from m_SESSION_BILLTYPE_KEY.
            SaveStateValue(m_SESSION_FORM_MODE, enumFORM_MODE.REMOVE_BILL_TYPE);
            SaveStateValue(m_SESSION_BILLTYPE_KEY, l_intBillTypeKey);
            l_Result += DeleteBillType();
          }
        }
      }
      else
      {
        l_Result += new Result(this, ResultCodesApplet.NULLTreeState, ResultSeverity.Error,
              LoadLocalString("OnClickBillTypesContextMenuTreeStateNotFound"));
      }
      return l_Result;
    }


    /// <summary>
    /// When Show Expire is checked, the tree resets, the display mode becomes "EXPIRED", the
    /// keyword is blanked, bill types load with mode 2 and Show Future is cleared, so the two boxes
    /// are never both set. When it is unchecked and Show Future is also unchecked, the default mode
    /// is restored and bill types load with mode 3. When Show Future is still checked, nothing
    /// changes.
    /// </summary>
    public Result OnClickShowExpiredBillType()
    {
      Result l_Result = Result.Success;
      bool l_booShowExpire = false;
      bool l_booShowFuture = false;
      Object l_objShowexpire = GetControlValueContaining("chkShowExpire");
      if (l_objShowexpire != null)
      {
        l_booShowExpire = (bool)l_objShowexpire;
      }
      //Bug Id 13205 : Need to refresh the Show Future Check box control here.
        if (l_booShowExpire)
        {
            l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
            SaveStateValue(m_SESSION_DISPALY_MODE, "EXPIRED");
            l_Result += SetControlValueContaining("ebKeyword", NullDefault.StringDefault);
            l_Result += LoadBillTypes(NullDefault.StringDefault, 2);
            l_Result += SetControlValueContaining("chkShowFuture", false);
        }
        else
        {
            Object l_objShowfuture = GetControlValueContaining("chkShowFuture");
            if (l_objShowfuture != null)
            {
                l_booShowFuture = (bool)l_objShowfuture;
            }
            if (!l_booShowFuture)
            {
                l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
                // The key name itself is stored as the value; OnShowExpiredLineItems compares
                // against that same key name to detect the default display.
                SaveStateValue(m_SESSION_DISPALY_MODE, m_SESSION_DISPALY_MODE);
                l_Result += SetControlValueContaining("ebKeyword", NullDefault.StringDefault);
                l_Result += LoadBillTypes(NullDefault.StringDefault, 3);
            }
        }
      return l_Result;
    }
    /// <summary>
    /// Mirror of OnClickShowExpiredBillType. Checking Show Future saves "FUTURE", loads with mode 1
    /// and clears Show Expire. Unchecking it restores the default only when Show Expire is also
    /// unchecked.
    /// </summary>
    public Result OnClickShowFutureBillType()
    {
      Result l_Result = Result.Success;
      bool l_booShowExpire = false;
      bool l_booShowFuture = false;
      Object l_objShowfuture = GetControlValueContaining("chkShowFuture");
      if (l_objShowfuture != null)
      {
        l_booShowFuture = (bool)l_objShowfuture;
      }
      //Bug Id 13205 : Need to refresh the Show Expire Check box control here.
        if (l_booShowFuture)
        {
            l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
            SaveStateValue(m_SESSION_DISPALY_MODE, "FUTURE");
            l_Result += SetControlValueContaining("ebKeyword", NullDefault.StringDefault);
            l_Result += LoadBillTypes(NullDefault.StringDefault, 1);
            l_Result += SetControlValueContaining("chkShowExpire", false);
        }
        else
        {
            Object l_objShowExpire = GetControlValueContaining("chkShowExpire");
            if (l_objShowExpire != null)
            {
                l_booShowExpire = (bool)l_objShowExpire;
            }
            if (!l_booShowExpire)
            {
                l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
                SaveStateValue(m_SESSION_DISPALY_MODE, m_SESSION_DISPALY_MODE);
                l_Result += SetControlValueContaining("ebKeyword", NullDefault.StringDefault);
                l_Result += LoadBillTypes(NullDefault.StringDefault, 3);
            }
        }
      return l_Result;
    }
    /// <summary>
    /// Acts only when the "BillType" state holds the string "BillType"; otherwise it returns
    /// success without touching the tree. It resets the root, blanks the keyword and reloads with
    /// the same check box precedence as the keyword search.
    /// </summary>
    public Result ReloadTree()
    {
      Result l_Result = Result.Success;
      Object l_objStateVal = GetStateValue("BillType");
      string l_strStateValue = NullDefault.StringDefault;
      if (l_objStateVal != null)
      {
        l_strStateValue = Converter.CastToString(l_objStateVal);
      }
      if (l_strStateValue.Equals("BillType"))
      {
        ///Bug Id 10405
        /// First Time when control comes to this method, tree control does not get reloaded from database,
        /// However we have decided to reset the tree.
        l_Result += Page.AddCommand(new CmdResetNode(m_BILLTYPETREE_Id, m_ROOT));
        if (l_Result.IsSuccess)
        {
          bool l_booShowFuture = false;
          bool l_booShowExpire = false;
          Object l_objShowfuture = GetControlValueContaining("chkShowFuture");
          if (l_objShowfuture != null)
          {
            l_booShowFuture = (bool)l_objShowfuture;
          }
          Object l_objShowExpire = GetControlValueContaining("chkShowExpire");
          if (l_objShowExpire != null)
          {
            l_booShowExpire = (bool)l_objShowExpire;
          }

          // If control comes to this method with blank keywords from any user controls.
          // We should set key word to the default value.
          l_Result += SetControlValueContaining("ebKeyword", NullDefault.StringDefault);
          // Refreshing the tree, that will be populated due to show future and show expire check
          // box.

          if (l_booShowFuture)
          {
            l_Result += LoadBillTypes(NullDefault.StringDefault, 1);
          }
          else if (l_booShowExpire)
          {
            l_Result += LoadBillTypes(NullDefault.StringDefault, 2);
          }
          else
          {
            l_Result += LoadBillTypes(NullDefault.StringDefault, 3);
          }
        }
        else
        {

          // Failing to queue the tree reset is reported as a fatal error.
          l_Result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.FatalError,
              LoadLocalString("ReloadTreeUnabletoGenBillType"));
        }
      }
      return l_Result;
    }
    /// <summary>
    /// Handler method should be call parent when Yes/No From Message Box.
    /// </summary>
    /// <param name="p_objInput"></param>
    /// <returns>Result</returns>
    public Result OnConfirmDeleteBillType(params Object[] p_objInput)
    {
      // Only the answer "Yes" deletes; any other answer returns success with nothing changed.
      Result l_Result = Result.Success;
      if (p_objInput[0] != null && Converter.CastToString(p_objInput[0]).Equals("Yes"))
      {
        IBillType l_objBillType = CompList.GetByID("BillType") as IBillType;
        if (l_objBillType != null)
        {
          int l_intBillKeyToBeDeleted = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
          // A key of 0 is treated as lost session state and reported instead of loading a bill
          // type.
          if (l_intBillKeyToBeDeleted != 0)
          {
            l_objBillType.BillTypeKey = l_intBillKeyToBeDeleted;
            l_Result += l_objBillType.LoadByKey();
            if (l_Result.IsSuccess)
            {
              l_Result += l_objBillType.DeleteBillTypeDetails();
              // The shared component is cleared after the delete so no data from the deleted bill
              // type stays in it. The tree reloads only if the load, delete and clear all
              // succeeded.
              l_Result += l_objBillType.Clear();
              if (l_Result.IsSuccess)
              {
                l_Result += ReloadTree();
              }
            }
          }
          else
          {
            l_Result += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
                LoadLocalString("OnConfirmDeleteBillTypeLostSession"));
          }
        }
      }
      return l_Result;
    }
    /// <summary>
    /// Called by View Bill Image Formula button in UI
    /// </summary>
    /// <returns>Result</returns>
    public Result OnBillTypeViewBillImageFormula()
    {
        // Opens the formula popup under the view bill event name; the choice comes back through
        // OnViewBillFormulaClosed.
        Result l_Result = Result.Success;
        ///Need to set Event Name
        l_Result += CallChildApplet(m_FORMULAPOPUPBILLTYPEApplet, new EventDelegate(OnViewBillFormulaClosed), m_BILL_TYPE_SETUPMoniker, m_EVTNAMEViewBill, "Formula Popup", 0, 0, 0);
        return l_Result;
    }

    public Result OnViewBillFormulaClosed(params Object[] p_SelectedRecord)
    {
        Result l_Result = Result.Success;
        // The popup returns its grid state as the first argument. Cancelling, or returning without
        // a selected key, leaves the formula unchanged.
        if (p_SelectedRecord != null && p_SelectedRecord.Length > 0 && p_SelectedRecord[0] is GridState)
        {
            GridState l_Grid = (GridState)p_SelectedRecord[0];
            if (l_Grid != null && l_Grid.SelectedKey != null)
            {
                int l_intFormulaKey = Converter.CastToInt(l_Grid.SelectedKey);
                IBillType l_objBillingType = CompList.GetByID("BillType") as IBillType;
                // The key comes from SelectedKey and the display name from the "gcDispName" cell
                // of the first selected row.
                l_objBillingType.ViewBillImageFormula.HandlerKey = l_intFormulaKey;
                l_objBillingType.ViewBillImageFormula.HandlerDisplayName = Converter.CastToString(l_Grid.SelectedRows[0].Cells["gcDispName"].Value);
            }
        }
        return l_Result;
    }
    /// <summary>
    /// Called by Condition Formula button in UI
    /// </summary>
    /// <returns>Result</returns>
    public Result OnBillTypeConditionFormula()
    {
      // Same popup as the other formula buttons; the event name m_EVTNAMECondition and the
      // callback route the choice to the condition formula.
      Result l_Result = Result.Success;
      ///Need to set Event Name
      l_Result += CallChildApplet(m_FORMULAPOPUPBILLTYPEApplet, new EventDelegate(OnBillTypeConditionFormulaClosed), m_BILL_TYPE_SETUPMoniker, m_EVTNAMECondition, "Formula Popup", 0, 0, 0);
      return l_Result;
    }
    /// <summary>
    /// Called when user clicks cancel/OK button in Formula PopUp Applet
    /// </summary>
    /// <param name="p_SelectedRecord"></param>
    /// <returns>Result</returns>
    public Result OnBillTypeConditionFormulaClosed(params Object[] p_SelectedRecord)
    {
      Result l_Result = Result.Success;
      if ((p_SelectedRecord != null) && (p_SelectedRecord.Length > 0) && (p_SelectedRecord[0] is GridState))
      {
        GridState l_Grid = (GridState)p_SelectedRecord[0];
        if (l_Grid != null)
        {
          // No selected key means the popup was closed without a choice, so the condition formula
          // keeps its value.
          if (l_Grid.SelectedKey != null)
          {
            int l_intFormulaKey = Converter.CastToInt(l_Grid.SelectedKey);
            //CALL THE FETCH PROCEDURE TO FILL UP THE FORM
            IBillType l_objBillingType = CompList.GetByID("BillType") as IBillType;
            if (l_objBillingType != null)
            {
              // Only the shared component in CompList is changed here; nothing is saved by this
              // method.
              l_objBillingType.ConditionFormula.HandlerKey = l_intFormulaKey;
              l_objBillingType.ConditionFormula.HandlerDisplayName = Converter.CastToString(l_Grid.SelectedRows[0].Cells["gcDispName"].Value);
            }
            else
            {
              l_Result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                  LoadLocalString("OnBillTypeConditionFormulaClosedNullComponent"));
            }
          }
        }
        else
        {
          l_Result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
              LoadLocalString("OnBillTypeConditionFormulaClosedNullGridState"));
        }
      }
      return l_Result;
    }
    /// <summary>
    /// Called When Pop Up search
    /// </summary>
    /// <returns>Result</returns>
    public Result OnBillTypePopup()
    {
      // Opens the bill type search only in modify mode and only when a display mode is stored. The
      // last argument is false when that mode is "EXPIRED", compared without regard to case, and
      // true for "FUTURE" or the default.
      Result l_Result = Result.Success;
      ManageBillTypeApplet.enumFORM_MODE l_FormMode =
            (enumFORM_MODE)GetCurrentStateValue(m_SESSION_FORM_MODE);
      if (l_FormMode == enumFORM_MODE.MODIFY_BILL_TYPE)
      {
        IBillType l_objBillingType = CompList.GetByID("BillType") as IBillType;

        if (l_objBillingType != null)
        {
          Object l_objShowExp = GetStateValue(m_SESSION_DISPALY_MODE);

          if (l_objShowExp != null)
          {
            string l_ShowExpirestatevalue = Converter.CastToString(l_objShowExp);
            if (l_ShowExpirestatevalue.ToUpper().Equals("EXPIRED"))
            {
              // The current bill type name and billing family are passed to the search, which
              // reports back through OnBillTypePopupClose.
              l_Result += CallChildApplet(m_SEARCHBILLTYPEApplet,new EventDelegate(OnBillTypePopupClose), 
                  l_objBillingType.BillType, (int)l_objBillingType.BillingFamily, false);
            }
            else
            {
              l_Result += CallChildApplet(m_SEARCHBILLTYPEApplet,new EventDelegate(OnBillTypePopupClose),
                  l_objBillingType.BillType,(int)l_objBillingType.BillingFamily,true);
            }
          }
        }
      }
      return l_Result;
    }
    //Event Handler Popup applet search
    public Result OnBillTypePopupClose(params Object[] p_SelectedRecord)
    {
      Result l_Result = Result.Success;
      if (p_SelectedRecord != null && p_SelectedRecord.Length > 0)
      {
        // The first cell of the first selected row is copied into the bill type edit box. With no
        // selected row the box is left as it was.
        GridState l_Grid = (GridState)p_SelectedRecord[0];
        if (l_Grid.SelectedRows.Count > 0)
        {
          string l_strDisplayField =
              Converter.CastToString(l_Grid.SelectedRows[0].Cells[0].Value);
          //CALL THE FETCH PROCEDURE TO FILL UP THE FORM
          l_Result += SetControlValueContaining(m_BILLTYPEEditBox, l_strDisplayField);
        }

      }
      return l_Result;

    }
    /// <summary>
    /// Called by Duedate Formula button in UI
    /// </summary>
    /// <returns>Result</returns>
    public Result OnDueDateFormula()
    {
      // Uses the due date event name so the choice returns through OnDueDateFormulaClosed and
      // lands on DueDateFormula.
      Result l_Result = Result.Success;
      ///Need to set Event Name
      l_Result += CallChildApplet(m_FORMULAPOPUPBILLTYPEApplet, new EventDelegate(OnDueDateFormulaClosed), m_BILL_TYPE_SETUPMoniker, m_EVTNAMEDueDate, "Formula Popup", 0, 0, 0);
      return l_Result;
    }

    /// <summary>
    /// Called when user clicks cancel/OK button in Formula PopUp Applet
    /// </summary>
    /// <param name="p_SelectedRecord"></param>
    /// <returns>Result</returns>
    public Result OnDueDateFormulaClosed(params Object[] p_SelectedRecord)
    {
      Result l_Result = Result.Success;
      if ((p_SelectedRecord != null) && (p_SelectedRecord.Length > 0) && (p_SelectedRecord[0] is GridState))
      {
        GridState l_Grid = (GridState)p_SelectedRecord[0];
        if (l_Grid != null)
        {
          if (l_Grid.SelectedKey != null)
          {
            int l_intFormulaKey = Converter.CastToInt(l_Grid.SelectedKey);
            //CALL THE FETCH PROCEDURE TO FILL UP THE FORM
            IBillType l_objBillingType = CompList.GetByID("BillType") as IBillType;
            if (l_objBillingType != null)
            {
              // As with the condition formula, the key and the "gcDispName" text are set on the
              // shared BillType component.
              l_objBillingType.DueDateFormula.HandlerKey = l_intFormulaKey;
              l_objBillingType.DueDateFormula.HandlerDisplayName = Converter.CastToString(l_Grid.SelectedRows[0].Cells["gcDispName"].Value);
            }
            else
            {
              l_Result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
                  LoadLocalString("OnDueDateFormulaClosedNullComponent"));
            }
          }
        }
        else
        {
          l_Result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
              LoadLocalString("OnDueDateFormulaClosedNullGridState"));
        }
      }
      return l_Result;
    }
    /// <summary>
    /// Opens the same formula popup with the delinquency date event name;
    /// OnDelinquentDateFormulaClosed receives the choice when it closes.
    /// </summary>
    public Result OnDelinquentDateFormula()
    {
      Result l_Result = Result.Success;
      l_Result += CallChildApplet(m_FORMULAPOPUPBILLTYPEApplet, new EventDelegate(OnDelinquentDateFormulaClosed), m_BILL_TYPE_SETUPMoniker, m_EVTNAMEDeliquencyDate, "Formula Popup", 0, 0, 0);
      return l_Result;
    }
  }
}
