/*
 * Drives the bill type screen's tree and drop-down boxes by queuing page commands and filling
 * controls from the "BillType" component held in CompList. BuildBillTypeFamily walks the
 * BillingFamily enum and adds a root node for each licensed family through AddBillTypeNode and
 * AddBillTypeContextMenu, recording those families in a table the caller supplies. The
 * discount/penalty fields are shown or hidden by discount type, and the line item drop-down is
 * refilled from the bill type's own line item setups, with key 1 serving as the blank entry.
 * PopulatePaymentRules caches the payment application rules in session state so later description
 * lookups can read them back. Deletion and other confirmations go through DisplayMessage, which
 * wires Yes/No boxes to named handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Websecurity;
using Welririx.Core.Business;
using Welririx.Core.ServerApplication;
using Welririx.Core.WebControls;

namespace Welririx.Billing
{
    /// <summary>
    /// Summary description for ManageBillTypeApplet.
    /// </summary>
    public partial class ManageBillTypeApplet : Welririx.UI.Web.VisualApplet
    {
		#region Private Methods

		/// <summary>
		/// Shows the early discount date, formula, variance and line item drop-down for every
		/// discount type except Cash. When they are hidden, it also resets the values behind them
		/// so stale entries are not kept.
		/// </summary>
		private Result DisplayDefferredPenaltyEarlyDiscountFields()
		{
			Result result = Result.Success;
			IBillType objBillType = CompList.GetByID("BillType") as IBillType;

			// The component is dereferenced without a null check, so a "BillType" component must
			// already be in CompList when this runs.
			bool bVisibility = !(objBillType.DiscountPenaltyType == DiscountPenaltyType.Cash); 
	
			//Set visibility of QBE fields and the deferred payment drop down box
			result += SetControlAttribute(GetDecoratedName(m_EARLYPAYMENTDISCOUNTDATEEditBox), 
				"Visible", "Visible", bVisibility);

			result += SetControlAttribute(GetDecoratedName(m_EARLYPAYMENTDISCOUNTFORMULAEditBox), 
				"Visible", "Visible", bVisibility);

			result += SetControlAttribute(GetDecoratedName(m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY), 
				"Visible", "Visible", bVisibility);

			result += SetControlAttribute(GetDecoratedName(m_EARLYPAYMENTDISCOUNTVARIANCEEditBox), 
				"Visible", "Visible", bVisibility);
			
			
			//Clean up or populate fields
			if (!bVisibility)
			{
				//Reset the applicable fields...

				//The the early discount setup to none... as these values are displayed/valid
				//only when its not a 'Cash' driven discount.
				objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey = 1;
				// Key 1 is the value of the blank entry that LoadPenaltyDiscountDropDownBox puts
				// at the top of the list. OnDiscountPenaltySelected treats any key of 1 or less as
				// no line item.
				objBillType.DiscountPenaltyVariance = NullDefault.DecimalDefault;
			}
			else
			{

				// The drop-down is rebuilt each time the fields become visible, so its choices
				// follow the current DiscountPenaltyType.
				result += LoadPenaltyDiscountDropDownBox();

			}


			return result;
		}

		/// <summary>
		/// Opens the formula popup as a child applet on the bill type setup, targeting the
		/// DiscountPenaltyDaysFormula property. The pick is handled in
		/// OnEarlyPaymentDiscountDateFormulaClosed, which is passed in as the close callback.
		/// </summary>
		public Result OnEarlyPaymentDiscountDateFormula()
		{
			Result result = Result.Success;
			result += CallChildApplet(m_FORMULAPOPUPBILLTYPEApplet, 
				new Welririx.UI.Web.Events.EventDelegate(OnEarlyPaymentDiscountDateFormulaClosed), 
				m_BILL_TYPE_SETUPMoniker, 
				"DiscountPenaltyDaysFormula", 
				"Formula Popup", 
				0, 
				0, 
				0);
			return result;
		}

		/// <summary>
		/// Only a GridState in the first argument is acted on. Any other argument, and a null
		/// selected key, leave the formula unchanged and still return success.
		/// </summary>
		public Result OnEarlyPaymentDiscountDateFormulaClosed(params object[] p_SelectedRecord)
		{
			Result result = Result.Success;

			if (p_SelectedRecord != null && p_SelectedRecord.Length > 0 && p_SelectedRecord[0] is GridState)
			{
				GridState gridState = (GridState)p_SelectedRecord[0];
					
				if (gridState.SelectedKey != null)
				{
					int iKey = Converter.CastToInt(gridState.SelectedKey);
					IBillType objBillType = CompList.GetByID("BillType") as IBillType;
					if (objBillType != null)
					{
						objBillType.DiscountPenaltyDaysFormula.HandlerKey = iKey;
						// The display name is read from the "gcDispName" cell of the first
						// selected row, so the popup grid must expose that column and have at
						// least one selected row whenever SelectedKey is set.
						objBillType.DiscountPenaltyDaysFormula.HandlerDisplayName = Converter.CastToString(gridState.SelectedRows[0].Cells["gcDispName"].Value);
					}
					else
					{
						// A missing bill type component is reported as an error result rather than
						// thrown.
						result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, (LoadLocalString("OnDueDateFormulaClosedNullComponent")));
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Rebuilds the early discount/deferred penalty drop-down through page commands: first a
		/// clear, then a blank entry with value "1", then one entry per qualifying line item setup
		/// on the bill type.
		/// </summary>
		private Result LoadPenaltyDiscountDropDownBox()
		{
			Result result = Result.Success;

			IBillType objBillType = CompList.GetByID("BillType") as IBillType;
			
			//Get the drop down box where the line items will be added to.
			string strDropdownBoxId = GetDecoratedName (m_DROPDOWN_EARLYDISCOUNTDEFFEREDPENALTY);

			//Create a collection of oneofftypeindicator options based on the user's selection
			IList <LineItemSetupOneOffOption > ooList = new List<LineItemSetupOneOffOption>();
			// Penalties accept only line items whose one-off indicator is False. Discounts accept
			// True or None. Deferred accepts Normal, and Posted None or Recoverable, as the save
			// check does.
			if (objBillType.DiscountPenaltyType == DiscountPenaltyType.Penalty)
			{
				// Cash, and any type not tested below, leave the option list empty. No line item
				// can then match, so the box holds only the blank entry.
				ooList.Add(LineItemSetupOneOffOption.False);
			}

			else if (objBillType.DiscountPenaltyType == DiscountPenaltyType.Discount)
			{
				ooList.Add(LineItemSetupOneOffOption.True);
				ooList.Add(LineItemSetupOneOffOption.None);
			}
			else if (objBillType.DiscountPenaltyType == DiscountPenaltyType.Deferred)
			{
				ooList.Add(LineItemSetupOneOffOption.Normal);
			}
			else if (objBillType.DiscountPenaltyType == DiscountPenaltyType.Posted)
			{
				ooList.Add(LineItemSetupOneOffOption.None);
				ooList.Add(LineItemSetupOneOffOption.Recoverable);
			}

			// The result is still the initial success here, so the commands that follow are always
			// queued.
			if (result.IsSuccess)
			{
				//Clear existing items
				result += Page.AddCommand(new CmdClearDropDownBox(strDropdownBoxId));

				//Add none blank.. 
				result += Page.AddCommand (new CmdAddDropDownSelection(strDropdownBoxId, String.Empty, "1"));
				
				//Iterate through the available line items to find 
				//those qualified line items for early discount/late penalty.

				foreach (IBillTypeLineItemSetup oBLIS in objBillType.BillTypeLineItemSetups)
				{
					// Stops adding entries as soon as any queued command has failed. Entries
					// already queued stay in the box.
					if (!result.IsSuccess)
					{
						//If a problem occurs then bail
						break;
					}
					
					ILineItemSetup li = oBLIS.LineItemSetup;
					//only active, and active 
					//is valid for drop down.. 
                    //Comperative check based on BillingFamily , OneOffTypeIndicator for CDR Billing
					if ((li.IsEffective) && (ooList.Contains(li.OneOffTypeIndicator)) && 
                        (li.BillingFamily == objBillType.BillingFamily) && 
                        (li.TypeIndicator == LineItemSetupTypeIndicator.Other))
					{
							// The line item code is the visible text and its key is the value. A
							// selected value of "1" therefore maps back to the blank entry.
							result += Page.AddCommand (new CmdAddDropDownSelection(strDropdownBoxId, li.Code, li.LineItemSetupKey.ToString()));

					}
					// The selected value is sent again after each setup is examined. When the bill
					// type has no line item setups, no selection command is sent at all.
					result += Page.AddCommand (new CmdSetDropDownBoxSelectedValue(strDropdownBoxId, objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey.ToString() ));
				}

			}
			
			return result;
		}

		/// <summary>
		/// Handles a change in the drop-down. Keys above 1 load the chosen line item setup, while
		/// the blank entry (key 1) or lower clears it.
		/// </summary>
		public Result OnDiscountPenaltySelected()
		{
		
			Result result = Result.Success;	

			IBillType objBillType = CompList.GetByID("BillType") as IBillType;

			//If the drop down box for the discount penaly contains a valid value
			//get to that line item setup record into memory.
			if (objBillType.DiscountPenaltyLineItemSetup.LineItemSetupKey > 1 )
			{
				result += objBillType.DiscountPenaltyLineItemSetup.LoadByKey();
			}
			else
			{
				result += objBillType.DiscountPenaltyLineItemSetup.Clear();
			}


			return result;
		}

		/// <summary>
		/// Queues a tree node as a leaf under either the root or the given parent. Menus are
		/// attached only if the add command was accepted.
		/// </summary>
		private Result AddBillTypeNode(int p_iNodeId, string p_sNodeText, string p_sParentNodeID, string p_sFirstContextMenu, string p_sSecondContextMenu, string p_sImageUrl)
		{
			Result result = Result.Success; 
			// The integer id becomes the node's string id. BuildBillTypeFamily passes the enum's
			// numeric value, so each family node's id is its BillingFamily number.
			string sNodeId = Converter.CastToString (p_iNodeId);

			TreeNodeWeb objBillTypeNode = new TreeNodeWeb(sNodeId, p_sNodeText);

			if (objBillTypeNode != null)
			{
				objBillTypeNode.MightHaveChildren = false;
				objBillTypeNode.IconUrl = p_sImageUrl;

				// An empty-default parent id means the node is a top-level family node placed
				// under m_ROOT.
				if (p_sParentNodeID.Equals (NullDefault.StringDefault))
				{
					result += Page.AddCommand (new CmdAddTreeNode (m_BILLTYPETREE_Id, m_ROOT, objBillTypeNode));
				}
				else
				{
					result += Page.AddCommand (new CmdAddTreeNode (m_BILLTYPETREE_Id, p_sParentNodeID, objBillTypeNode));
				}

				//Add the context menu
				if (result.IsSuccess)
				{
					result += AddBillTypeContextMenu (p_sFirstContextMenu, objBillTypeNode);
					result += AddBillTypeContextMenu (p_sSecondContextMenu, objBillTypeNode);
				}
			}
			else
			{
				result += new Result (this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, LoadLocalString ("AddBillTypeNodeUnableToCreateNewBillTypeSetup"));
			}

			return result;

		}

		/// <summary>
		/// Adds a menu item only when the user's permissions allow it. Menu texts that match none
		/// of the cases, and the empty default, add nothing and still return success.
		/// </summary>
		private Result AddBillTypeContextMenu (string p_sMenuText, TreeNodeWeb p_objTreeNode)
		{
			Result result = Result.Success;
			if (!p_sMenuText.Equals (NullDefault.StringDefault))
			{

				switch (p_sMenuText)
				{
					case m_MODIFY_BILL_TYPE_ContextMenu:
						// A request for the modify menu falls back to the view menu for users who
						// hold view rights but not modify rights. Users with neither get no menu
						// item.
						if (CurrentUser.HasAccess(SystemPermissions.Base_ModifyBillType))
						{
							AddContextMenu (p_sMenuText, p_objTreeNode);
						}
						else if (CurrentUser.HasAccess(SystemPermissions.Base_ViewBillType))
						{
							AddContextMenu (m_VIEW_BILL_TYPE_ContextMenu, p_objTreeNode);
						}
						break;
					case m_CREATE_BILL_TYPE_ContextMenu:
						if (CurrentUser.HasAccess(SystemPermissions.Base_CreateBillType))
						{
							AddContextMenu (p_sMenuText, p_objTreeNode);
						}
						break;
					case m_REMOVE_BILL_TYPE_ContextMenu:
						if (CurrentUser.HasAccess(SystemPermissions.Base_DeleteBillType))
						{
							AddContextMenu (p_sMenuText, p_objTreeNode);
						}
						break;
					// The view menu needs no permission check.
					case m_VIEW_BILL_TYPE_ContextMenu:
						AddContextMenu (p_sMenuText, p_objTreeNode);
						break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Each menu item runs the "OnClickBillTypesContextMenu" server rule and passes its own
		/// text as the parameter. That lets one handler tell the menu items apart.
		/// </summary>
		private Result AddContextMenu (string p_sMenuText, TreeNodeWeb p_objTreeNode)
		{
			Result result = Result.Success;

			MenuCommand objMenuCommand = new MenuCommand (p_sMenuText, "OnClickBillTypesContextMenu"); 

			if (objMenuCommand != null)
			{
				objMenuCommand.ServerRuleParameter = p_sMenuText;
				p_objTreeNode.ContextMenu.Add(objMenuCommand);
			}
			else
			{
				result += new Result (this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, LoadLocalString ("AddBillTypeContextMenuUnabletoCreateNewContextMenu"));
			}

			return result;
		}


		/// <summary>
		/// Walks every member of BillingFamily and adds a root node for each of CDR, Sundry, Tax
		/// and Utility that the user holds a server license for. Each of those families is also
		/// recorded in the supplied table. Members outside those four, such as NullValue, get no
		/// node.
		/// </summary>
		private Result BuildBillTypeFamily (Hashtable p_htLicensedBillingFamilies)
		{
			Result result = Result.Success;

			int iKey = NullDefault.IntDefault;
			string sValue = NullDefault.StringDefault;
			string sImagePath = NullDefault.StringDefault;
			BillingFamily eBillingFamily = BillingFamily.NullValue;

			Hashtable htBillingFamilyImages = new Hashtable(5);

			// The image table must be filled before the loop, because each node looks up its icon
			// there by its enum value.
			result += PopulateImagePaths(htBillingFamilyImages);

			if (result.IsSuccess)
			{			
	
				Array availableBillingFamilyList = Enum.GetValues(typeof(BillingFamily));
			
				for (int iLoop = 0; iLoop < availableBillingFamilyList.Length; iLoop ++)
				{
					// The enum name becomes the node text and its numeric value becomes the node
					// id. For example, a member with value 2 gets node id "2".
					sValue = Enum.GetName(
						typeof(BillingFamily), availableBillingFamilyList.GetValue(iLoop) );

					//Get the actual enumeration as an integer.
					iKey = Converter.CastToInt(availableBillingFamilyList.GetValue(iLoop));

					//Re-cast this back to a BillingFamily enum value.
					eBillingFamily = (BillingFamily) Enum.Parse (typeof(BillingFamily), Converter.CastToString (iKey));

					//Get the image path corresponding to the retrieved enum.
					sImagePath = Converter.CastToString (htBillingFamilyImages[eBillingFamily]);
				
					//Only add those nodes which the current user has them licensed for.. 
					switch (eBillingFamily)
					{
						// Hashtable.Add throws on a duplicate key, so the caller's table must not
						// already hold these families when this method runs.
						case BillingFamily.CDR: 
							if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
							{ 
								p_htLicensedBillingFamilies.Add (BillingFamily.CDR, "CDR Billing");
								// CDR nodes get empty menu texts instead of the create menu that
								// the other families get.
								result += AddBillTypeNode (iKey, sValue, NullDefault.StringDefault, "", "", sImagePath);
							}
							break;
						case BillingFamily.Sundry: 
							if(CurrentUser.HasPurchasedServerLicense("Sundry"))
							{
								p_htLicensedBillingFamilies.Add (BillingFamily.Sundry, "Sundry");
								result += AddBillTypeNode (iKey, sValue, NullDefault.StringDefault, m_CREATE_BILL_TYPE_ContextMenu, String.Empty, sImagePath);
							}
							break;
						case BillingFamily.Tax: 
							if(CurrentUser.HasPurchasedServerLicense("Tax"))
							{
								p_htLicensedBillingFamilies.Add (BillingFamily.Tax, "Tax");
								result += AddBillTypeNode (iKey, sValue, NullDefault.StringDefault, m_CREATE_BILL_TYPE_ContextMenu, String.Empty, sImagePath);
							}
							break;
						case BillingFamily.Utility:
							if (CurrentUser.HasPurchasedServerLicense("Utility Billing"))
							{
								p_htLicensedBillingFamilies.Add (BillingFamily.Utility, "Utility Billing");
								result += AddBillTypeNode (iKey, sValue, NullDefault.StringDefault, m_CREATE_BILL_TYPE_ContextMenu, String.Empty, sImagePath);
							}
							break;
					}
				}
			}
			return result;		
		}


		/// <summary>
		/// Maps each family to its icon path, with "none" for all four families and the empty
		/// default for NullValue. A duplicate key in a table the caller has already filled throws,
		/// and that is turned into an error result.
		/// </summary>
		private Result PopulateImagePaths(Hashtable p_htBillingFamilyImages)
		{
			Result result = Result.Success;

			try
			{
				p_htBillingFamilyImages.Add (BillingFamily.NullValue, NullDefault.StringDefault);
				p_htBillingFamilyImages.Add (BillingFamily.CDR, "none");
				p_htBillingFamilyImages.Add (BillingFamily.Tax, "none");
				p_htBillingFamilyImages.Add (BillingFamily.Sundry, "none");
				p_htBillingFamilyImages.Add (BillingFamily.Utility, "none");

			}
			catch (Exception e)
			{
				result += new Result (this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, LoadLocalString ("PopulateImagePathsFailtoPopulateHashtable"), e);
			}

			return result;
		}

		/// <summary>
		/// Checks first whether other records depend on the bill type. After that it refuses
		/// deletion while any line item setups are still linked, and otherwise asks for
		/// confirmation. The deletion itself takes place in OnConfirmDeleteBillType.
		/// </summary>
		private Result DeleteBillType()
		{
			Result result = Result.Success;

			result += DependencyForBillTypeExists();
			if (result.IsSuccess)
			{
				IBillType objBillType = CompList.GetByID("BillType") as IBillType;

				if (objBillType != null)
				{					
					//get the selected bill type
					int iBillType = GetCurrentIntStateValue (m_SESSION_BILLTYPE_KEY);

					// GetCurrentIntStateValue returns 0 when the session holds no key, so 0 is
					// treated here as lost session state.
					if (iBillType != 0)
					{
						IBillTypeLineItemSetupCollection objBillLIS = NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;
						if (objBillLIS != null)
						{
							objBillLIS.BillType = iBillType; 
							result += objBillLIS.Load();
						
							if (result.IsSuccess)
							{
								//found some line items
								if (objBillLIS.Count > 0)
								{
									// An empty default delegate name gives a plain informational
									// box with no follow-up action.
									result += DisplayMessage ("RECORDEXISTSBillTypeLineItemSetup", m_SCREENTitle, NullDefault.StringDefault);
								}
								else
								{
									result += DisplayMessage ("DELETEBillTypeCode", m_SCREENTitle, "OnConfirmDeleteBillType");
								}
							}
							else
							{
								result += new Result (this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, LoadLocalString ("DeleteBillTypeFailedtoLoadObj"));
							}
						}
					}
					else
					{
						result += new Result (this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error, LoadLocalString ("DeleteBillTypeSessionLost"));
					}
				}
			}
			else if (result.Code == ResultCodesApplet.EXISTDependancy)
			{
				result += DisplayMessage ("DEPENDANCYFORBILLTYPEExists", m_SCREENTitle, NullDefault.StringDefault);
				// A dependency is shown to the user as a message and then cleared to success, so
				// the caller does not handle it as a failure.
				result = Result.Success;

			}


			return result;
		}

		/// <summary>
		/// Loads the localized message by id and chooses the box by delegate name. An empty default
		/// name gives a plain box with the title, and each known handler name gives a Yes/No box
		/// defaulting to No that calls that handler. Any other name shows nothing and returns
		/// success.
		/// </summary>
		private Result DisplayMessage (string p_sMsgID, string p_sTitle, string p_sDelegateName)
		{ 
			Result result = Result.Success;
			
			string sMessageString = NullDefault.StringDefault;

			result += Strings.LoadLocalString (ref sMessageString, this, p_sMsgID);

			if (p_sDelegateName.Equals (NullDefault.StringDefault))
			{
				result += OpenMessageBox (p_sTitle, sMessageString, Page);
			}
			else if (p_sDelegateName.Equals ("OnConfirmSaveDuplicateBillType"))
			{
				result += OpenMessageBox (sMessageString, CmdShowMessageBox.MessageBoxType.YesNo, 
					new Welririx.UI.Web.Events.EventDelegate(OnConfirmSaveDuplicateBillType), 
					CmdShowMessageBox.MessageBoxButton.No);
			}
			else if (p_sDelegateName.Equals ("OnConfirmSaveOriginalBillTypeOnly"))
			{
				result += OpenMessageBox (sMessageString, CmdShowMessageBox.MessageBoxType.YesNo, 
					new Welririx.UI.Web.Events.EventDelegate(OnConfirmSaveOriginalBillTypeOnly), 
					CmdShowMessageBox.MessageBoxButton.No);
			}
			else if (p_sDelegateName.Equals ("OnConfirmDeleteBillType"))
			{
				result += OpenMessageBox (sMessageString, CmdShowMessageBox.MessageBoxType.YesNo, 
					new Welririx.UI.Web.Events.EventDelegate(OnConfirmDeleteBillType), 
					CmdShowMessageBox.MessageBoxButton.No);
			}
			else if (p_sDelegateName.Equals ("OnConfirmDisassociateLineItemSetup"))
			{
				result += OpenMessageBox (sMessageString, CmdShowMessageBox.MessageBoxType.YesNo, 
					new Welririx.UI.Web.Events.EventDelegate(OnConfirmDisassociateLineItemSetup), 
					CmdShowMessageBox.MessageBoxButton.No);
			}
			else if (p_sDelegateName.Equals ("OnConfirmDisassociateUserExceptionCode"))
			{
				result += OpenMessageBox (sMessageString, CmdShowMessageBox.MessageBoxType.YesNo, 
					new Welririx.UI.Web.Events.EventDelegate(OnConfirmDisassociateUserExceptionCode), 
					CmdShowMessageBox.MessageBoxButton.No);
			}

			return result;
		}

		private object GetCurrentStateValue (string p_sStateValue)
		{
			return GetStateValue (p_sStateValue);
		}

		/// <summary>
		/// Converts the stored session value to int. A missing value gives 0, which callers use as
		/// the no-key case.
		/// </summary>
		private int GetCurrentIntStateValue (string p_sStateValue)
		{
			object objState = GetStateValue (p_sStateValue);

			if (objState != null)
			{
				return Converter.CastToInt(objState);
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Fills the payment application rule drop-down from GetPaymentApplicationRules and selects
		/// the bill type's current rule. The table is cached under m_SESSION_PAYMENT_APPLICATION,
		/// and GetPayamentApplicationDescription depends on that cache being present.
		/// </summary>
		private Result PopulatePaymentRules()
		{
			Result result = Result.Success; 

			//find the cached control on the applet
			string sPAR = NullDefault.StringDefault;
			object obj = FindControl(m_PaymentApplicationRule);
			if (obj != null)
			{
				DropDownBox ddParRule = (DropDownBox)obj;

				//Get the data table populated from BillType component
				IBillTypeCollection objBillTypes = NewComponent(m_BILL_TYPE_SETUPSMoniker,CurrentUser) as IBillTypeCollection;
				
				if (objBillTypes != null)
				{
					DataTable data = new DataTable();
					IBillType oBTData = CompList.GetByID("BillType") as IBillType;
					
					//Get the key set for Bill Type being viewed.
					string _currentKey = NullDefault.StringDefault;
					
					//GetPaymentApplicationRules is more of a check for the current user as its going to fail for
					//users that don't have permission to view the available payment application rules
					//If this call succeds though, we get to the valid data set to populate the drop down.
					result += objBillTypes.GetPaymentApplicationRules(ref data);
					
					// When the rule list cannot be read, the drop-down is left empty and the
					// failed result is passed back to the caller.
					if (result.IsSuccess)
					{
						//Keep the data table in cache and return the selection item based on the table
						SaveStateValue (m_SESSION_PAYMENT_APPLICATION, data);

						//Again, Populate the dropdown list
						string value = NullDefault.StringDefault;
						
						foreach (DataRow row in data.Rows)
						{
							value = Converter.CastToString(row["Value"]);
							ddParRule.Items.Add (new DropDownItem(Converter.CastToString(row["DisplayName"]), Converter.CastToString(row["value"]), NullDefault.StringDefault));
							
							// A row is chosen when it matches the bill type's rule, or when the
							// rule is unset and the row is flagged DefaultValue. The last matching
							// row wins.
							if ((oBTData.PaymentApplicationRule == PaymentApplicationRule.NullValue && (bool)row["DefaultValue"]) ||
								Converter.CastToString(oBTData.PaymentApplicationRule) .Equals(value))
							{
								_currentKey = value;
							}
						}

						if (_currentKey.Equals(NullDefault.StringDefault))
						{
							// With no match, the first row's value is used.
							_currentKey = Converter.CastToString(data.Rows[0]["Value"]);
						}

						//Set the key that's to be viewed
						ddParRule.SelectedValue = _currentKey;

						// Reads the description from the table that was just cached, so this
						// lookup has to follow SaveStateValue.
						result += GetPayamentApplicationDescription (_currentKey, out sPAR);

						//Save this for mod view
						EditBox edPARDescription = FindControl("edPARDescription") as EditBox;
						if (edPARDescription != null)
						{
							edPARDescription.Text = sPAR;
						}
	
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,(LoadLocalString("PopulatePaymentRulesNullBillTypeObj")));
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,(LoadLocalString("PopulatePaymentRulesPaymentApplicationRuleNotFound")));
			}

			return result;
		}

		/// <summary>
		/// Looks up the rule's description in the cached table. If the cache is missing, or the
		/// value matches zero rows or more than one row, the description stays at the empty
		/// default.
		/// </summary>
		private Result GetPayamentApplicationDescription (string p_PaymentApplicationRuleID, out string p_sPARDescription)
		{
			Result result = Result.Success;

			p_sPARDescription = NullDefault.StringDefault;

			//Populate the description for the drop down value.
			object obj = GetStateValue(m_SESSION_PAYMENT_APPLICATION);
			if (obj != null)
			{
				DataTable data = (DataTable)obj;

				// Single quotes in the value are doubled for the DataTable filter syntax, so a
				// value of O'X becomes the filter Value = 'O''X'. A null id is searched as an
				// empty string.
				DataRow[] foundRows = data.Select("Value = '" + (p_PaymentApplicationRuleID ?? String.Empty).Replace("'", "''") + "'");
		

				if (foundRows.Length == 1)
				{
					p_sPARDescription = Converter.CastToString(foundRows[0]["Description"]);
				}
			}

			return result;
		}
        #endregion

        #region Event
        /// <summary>
        /// Refreshes the description box when the selected rule changes. It uses the enum name of
        /// the bill type's PaymentApplicationRule as the lookup value, and that name has to match
        /// the table's "Value" column.
        /// </summary>
        public Result OnChangePaymentApplicationRule()
		{
			Result result = Result.Success;

			IBillType IBT = CompList.GetByID("BillType") as IBillType;
			if (IBT != null)
			{
				//set the current description text box to the value of the selected operation code

				string _currentKey = Enum.GetName(typeof(PaymentApplicationRule), IBT.PaymentApplicationRule);

				
				string sPARDescription = NullDefault.StringDefault;
				result += GetPayamentApplicationDescription(_currentKey, out sPARDescription);

				result += SetControlValueContaining("edPARDescription", sPARDescription);
			}
			return result;
		}

		/// <summary>
		/// Fills the tracked-readings drop-down from GetTrackBilledReadingsList and selects the row
		/// whose value parses to the bill type's ReadingsTracked.
		/// </summary>
		private Result PopulateTrackBilledReadings()
		{
			Result result = Result.Success;

			//find the cached control on the applet
			
			object obj = FindControl(m_TRACKBILLEDREADINGSDropDown);
			if (obj != null)
			{
				DropDownBox ddTrackBilledReadings = (DropDownBox)obj;	   
		
				IBillTypeCollection oBillTypeCol = NewComponent(m_BILL_TYPE_SETUPSMoniker,CurrentUser) as IBillTypeCollection;
				if (oBillTypeCol != null)
				{
		
					DataTable data = new DataTable();
					IBillType oBTData = CompList.GetByID("BillType") as IBillType;
					int iSelectedIndex = NullDefault.IntDefault;
					
					result += oBillTypeCol.GetTrackBilledReadingsList(ref data);

					if (result.IsSuccess)
					{

						for (int iLoop = 0; iLoop < data.Rows.Count; iLoop++)
						{
							// The "id" column is the visible text and the "value" column holds the
							// enum name that is parsed in the comparison below.
							ddTrackBilledReadings.Items.Add(new DropDownItem(Converter.CastToString(data.Rows[iLoop]["id"]) , Converter.CastToString(data.Rows[iLoop]["value"]), NullDefault.StringDefault));
							if (oBTData.ReadingsTracked == (TrackReadingsBilledBy)Enum.Parse(typeof(TrackReadingsBilledBy), Converter.CastToString(data.Rows[iLoop]["value"])))
							{
								iSelectedIndex = iLoop;
							}
						}

						// If no row matches, the index stays at NullDefault.IntDefault. If several
						// rows match, the last one is selected.
						ddTrackBilledReadings.SelectedIndex = iSelectedIndex;
					}
					else if (result.Code == (long)ResultCodes.TrackBilledReadingsNotFound)
					{
						//Handles scenario when the datafile might not be found.
						result = Result.Success;
						// A missing data file is shown to the user as a message and is not
						// returned as an error.
						result += DisplayMessage ("NOTFOUNDFile", m_SCREENTitle, NullDefault.StringDefault);
					}
					else if (result.Code == (long)ResultCodes.TrackBilledReadingsInvalidValue)
					{
						//Handles scenario when the datafile has an invalid or missing Node.
						result = Result.Success;
						result += DisplayMessage ("INVALIDNodeTrackedReading", m_SCREENTitle, NullDefault.StringDefault);
					}
					else if (result.Code == 2465999L)
					{
						//Handles scenario when the datafile has an invalid or missing Node.
						result = Result.Success;
						result += DisplayMessage ("INVALIDNodeTrackedReading", m_SCREENTitle, NullDefault.StringDefault);
					}
				}
				else
				{
					result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,(LoadLocalString("PopulateTrackBilledReadingsNullBillTypeObj")));
				}
			}
			else
			{
				result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,(LoadLocalString("SetTrackBilledReadingsForBillTypeTrackBilledReadingNotFound")));
			}
			return result;
		}

        /// <summary>
        /// Builds a copy of the line item grid table sorted by gcPrintOrder, then renumbers the
        /// nonzero print orders into a continuous sequence.
        /// </summary>
        private Result SetOrder(DataTable p_UnSortedPrintDataTable, out DataTable p_SortedPrintDataTable)
        {
            Result result = Result.Success;

            p_SortedPrintDataTable = new DataTable();
            // Clone copies only the schema, so the output starts with the same columns and no
            // rows.
            p_SortedPrintDataTable = p_UnSortedPrintDataTable.Clone();

            try
            {
                DataView dv = new DataView(p_UnSortedPrintDataTable, "", "gcPrintOrder", DataViewRowState.CurrentRows);
                foreach (DataRowView drv in dv)
                {
                    // Rows.Add sets values by position, so the table's columns must be in exactly
                    // this order of eleven fields.
                    p_SortedPrintDataTable.Rows.Add(drv.Row["gcLineItemSetupKey"], drv.Row["gcLineItems"],
                        drv.Row["gcDescription"], drv.Row["gcEffectiveDate"], drv.Row["gcExpireDate"],
                        drv.Row["gcPrintOrder"], drv.Row["gcPrincipalPayOrder"], drv.Row["gcPenaltyPayOrder"],
                        drv.Row["gcCalculationOrder"], drv.Row["gcTypeIndicator"], drv.Row["gcBillTypeLineItemSetup"]);
                }
                int iOrder = NullDefault.IntDefault;
                foreach (DataRow drow in p_SortedPrintDataTable.Rows)
                {
                    // Rows with print order 0 keep it. Each other row gets the counter plus one in
                    // sorted order, which closes gaps: starting from 0, orders 0, 3, 7 become 0,
                    // 1, 2.
                    if (Converter.CastToInt(drow["gcPrintOrder"]) != 0)
                    {
                        iOrder = iOrder + 1;
                        drow["gcPrintOrder"] = iOrder;
                    }
                }
                // AcceptChanges marks every row as unchanged, so the renumbering does not show up
                // as pending edits.
                p_SortedPrintDataTable.AcceptChanges();
            }
            catch (Exception ex)
            {
                // Any exception becomes an error result carrying its message. The output table may
                // then hold only some of the rows.
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, Converter.CastToString(ex.Message));
            }
            return result;
        }

        /// <summary>
        /// Stores the bill type's trimmed code and its display mode in session state for later
        /// steps of the modify view.
        /// </summary>
        private Result GetSpecifiedBillTypeCategory (int p_BillTypeKey, IBillType objBillType)
		{
			Result result = Result.Success;

			if (result.IsSuccess)
			{
				//Save the bill type code for later..
				SaveStateValue (m_SESSION_BILLTYPE_ORIGINAL, objBillType.BillType.Trim());

				//Check for display mode
				if (objBillType.ExpireDate < DateTime.Today && objBillType.ExpireDate != NullDefault.DateTimeDefault)
				{
					SaveStateValue (m_SESSION_DISPALY_MODE, "EXPIRED");
				}
				else if (objBillType.EffectiveDate > DateTime.Today)
				{
					SaveStateValue (m_SESSION_DISPALY_MODE, "FUTURE");
				}
				else 
				{
					// A record that is current stores the session key's own value as its mode,
					// which sets it apart from "EXPIRED" and "FUTURE".
					SaveStateValue (m_SESSION_DISPALY_MODE, m_SESSION_DISPALY_MODE);
				}
			}
			else
			{
				result += new Result (this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, LoadLocalString ("LoadAndRenderSpecifiedLineItemSetupInformationFailtoLoadOp"));
			}

			return result;
						
		}

		/// <summary>
		/// Find out whether a user had requested to work on a specified record or 
		/// loads the treeview for them to within.
		/// </summary>
		/// <returns></returns>
		private Result LoadBillType()
		{
			// The session form mode selects the work: MODIFY_BILL_TYPE loads the details,
			// NO_ACTION loads the tree, and a missing or other mode loads neither.
			Result result = Result.Success;
			//find the form mode.. are we doing a search or are we creating... 
			object obj = GetStateValue(m_SESSION_FORM_MODE);
			string sFormMode = NullDefault.StringDefault;
			
			if (obj != null)
			{
				sFormMode = Converter.CastToString(obj);

				//Doing a modify?
				if (sFormMode.Equals(enumFORM_MODE.MODIFY_BILL_TYPE.ToString()) )
				{
					result += LoadBillTypeForModify();
				}
				else if (sFormMode.Equals(enumFORM_MODE.NO_ACTION.ToString()))
				{
					result += LoadBillTypeTree();
				}

			}


			// Write-off details are loaded only when the earlier steps succeeded and the bill
			// type's key is above 1.
			if (result.IsSuccess)
			{
				IBillType oBillType = CompList.GetByID("BillType") as IBillType;
				if ((oBillType != null) && (oBillType.BillTypeKey > 1) )
				{
					result += LoadWriteOffDetails();
				}
			}

			return result;

		}

		/// <summary>
		/// Fills the detail controls and the correspondence setup name from the BillType component.
		/// The session category values are recorded unless the "BillType" state entry equals
		/// "BillType".
		/// </summary>
		private Result LoadBillTypeForModify()
		{
			Result result = Result.Success;
			
			IBillType objBillType = CompList.GetByID("BillType") as IBillType;
			if (objBillType != null)
			{

				result += LoadBillTypeDetails (objBillType);
				result += SetControlValue (m_BILLCORRESPONDENCESETUPEditBox, Converter.CastToString (objBillType.CorrespondenceProcessSetup.Name));
				
				//Check the view mode whether we are adding a new record.... requires a background copy

				object obj = GetStateValue ("BillType");
				string sOperationMode = NullDefault.StringDefault;

				if (obj != null)
				{
					sOperationMode = Converter.CastToString(obj);
				}
				
				if (!sOperationMode.Equals ("BillType"))
				{
					result += GetSpecifiedBillTypeCategory (objBillType.BillTypeKey, objBillType);
				}
			}

			return result;
		}

		#endregion
    }
}
