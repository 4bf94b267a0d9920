using System;
using System.Web;
using System.Data;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;

using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Billing
{
	/// <summary>
	/// The applet allows the admin to configure new and existing bill types.
	/// It is a complete Bill Type creation and update module.
	/// </summary>
	public partial class ManageBillTypeApplet : VisualApplet
	{
	#region Methods
		/// <summary>
		/// To load tree of bill types and select previous bill type  
		/// </summary>
		/// <returns></returns>
		private Result LoadBillTypeTree()
		{
			Result results = Result.Success;

			// The tree is loaded with no keyword and show option 3. The edit box is set up only
			// when that load succeeds.
			results += LoadBillTypes(NullDefault.StringDefault, 3);

			if(results.IsSuccess)
			{
				// The following will run only when this bill type applet runs for the first time.
				// There is no bill type stored in session in this case. Therefore, this action will
				// have be run only once when the applet runs the very first time.
				
				// load bill type moniker for show.
				object oBillType = FindControl(m_BILLTYPEEditBox);

				if (oBillType != null)
				{
					EditBox ebBillType = (EditBox)oBillType;
					enumFORM_MODE enFormMode =  (enumFORM_MODE)GetCurrentStateValue(m_SESSION_FORM_MODE);
                    
                    if(ebBillType != null)
					{
						// Create mode shows a blank moniker with no popup at width 150. Modify
						// mode adds the popup button and the setup moniker and widens the box to
						// 163, presumably to leave room for the button.
						if (enFormMode == enumFORM_MODE.CREATE_BILL_TYPE)
						{
                            ebBillType.HasPopupButton = false;
							ebBillType.Moniker = NullDefault.StringDefault;
							ebBillType.Width = 150;
						}
						else if (enFormMode == enumFORM_MODE.MODIFY_BILL_TYPE)
						{
							// handle bill type edit box
                            ebBillType.HasPopupButton = true;                            
                            ebBillType.Moniker = m_BILL_TYPE_SETUPMoniker;
                            ebBillType.Width = 163;
						}
					}
				}                
            }
			return results;
		}
		
		/// <summary>
		/// To load line item setup key's which has Exipre Date. This 
		/// is to display line item setups which are already expired.
		/// </summary>
		/// <returns></returns>
		private Result LoadAllExpireLineItemSetupForBillType()
		{
			Result results = Result.Success;

            int iBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);

			// A key of 0 means the bill type key is missing from session state, which is reported
			// as lost session.
			if (iBillTypeKey != 0)
			{
				//load billtype line item setup collection
				
				IBillTypeLineItemSetupCollection iBillTypeComp = NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;

				if (iBillTypeComp != null)
				{
					//load by key
					iBillTypeComp.BillType = iBillTypeKey;

					DataSetPager paging = null;
					results += iBillTypeComp.LoadLineItemSetupForBillType("Code", true, ref paging);

					try
					{
						// load into a table that can be loaded into a grid.
						DataTable dtBillLineItems = new DataTable();

						// initialize columns
						dtBillLineItems.Columns.Add(new DataColumn("gcLineItemSetupKey", typeof(System.Int32)));
						dtBillLineItems.Columns.Add(new DataColumn("gcLineItems", typeof(System.String)));
						dtBillLineItems.Columns.Add(new DataColumn("gcDescription", typeof(System.String)));
						dtBillLineItems.Columns.Add(new DataColumn("gcEffectiveDate", typeof(DateTime)));
						dtBillLineItems.Columns.Add(new DataColumn("gcExpireDate", typeof(DateTime)));
						dtBillLineItems.Columns.Add(new DataColumn("gcPrintOrder", typeof(System.Int32)));
						dtBillLineItems.Columns.Add(new DataColumn("gcPrincipalPayOrder", typeof(Int32)));
						dtBillLineItems.Columns.Add(new DataColumn("gcPenaltyPayOrder", typeof(Int32)));
						dtBillLineItems.Columns.Add(new DataColumn("gcCalculationOrder", typeof(Int32)));
						dtBillLineItems.Columns.Add(new DataColumn("gcTypeIndicator", typeof(System.String)));
						dtBillLineItems.Columns.Add(new DataColumn("gcBillTypeLineItemSetup", typeof(System.Int32)));
						
						// get the bill types and load table.
						string typeIndicator = NullDefault.StringDefault;
						foreach(DataRow dRow in paging.Tables[0].Rows)
						{
							typeIndicator = Enum.GetName(typeof(LineItemSetupTypeIndicator),Converter.CastToInt(dRow["TYPEINDICATOR"]));
							// Expired rows fill the four order columns with the default int,
							// because those values are only read for active setups.
							dtBillLineItems.Rows.Add(new object[]{dRow["LINEITEMSETUPKEY"], 
											dRow["LINEITEM"], 
											dRow["DESCRIPTION"],
                                            dRow["EFFDATE"],
                                            dRow["EXPDATE"],
											NullDefault.IntDefault,
											NullDefault.IntDefault,
											NullDefault.IntDefault,
											NullDefault.IntDefault,
											typeIndicator,
											dRow["BILLTYPELINEITEMSETUPKEY"]});
						}
						dtBillLineItems.AcceptChanges();

						// Commit changes to in memory data source.
						object oBillTypeLineItemGrid = GetControlValueContaining(m_BILLLINEITEMSGrid);

						if (oBillTypeLineItemGrid != null)
						{
							GridState gridState = (GridState)oBillTypeLineItemGrid;
							results += gridState.AddData(dtBillLineItems, false);
						}
						else
						{
							results += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
								LoadLocalString("LoadAllExpireLineItemSetupForBillTypeBillLineItemNotFound")
								);
						}							
					}
					catch(Exception ex)
					{
						results += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
							Converter.CastToString(ex.Message));
					}
				}
				else
				{
					results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						LoadLocalString("LoadAllExpireLineItemSetupForBillTypeNullCollection"));
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
					LoadLocalString("LoadAllExpireLineItemSetupForBillTypeSessionLost"));
			}

			return results;
		}

		/// <summary>
		/// To load line item setup key's which not expired by selected bill type.
		/// To display those line item setups which are active.
		/// </summary>
		/// <returns></returns>
		private Result LoadAllNonExpireLineItemSetupForBillType()
		{		
			Result results = Result.Success;

            int iBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
			DataTable dtBillLineItems = new DataTable();

			// A key of 0 here reports lost session state. The empty dtBillLineItems created above
			// is never bound on that path.
			if (iBillTypeKey != 0)
			{
				//load bill type line item setup collection
				IBillTypeLineItemSetupCollection iBillTypeComp = NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;

				if (iBillTypeComp != null)
				{
					//load by key
					iBillTypeComp.BillType = iBillTypeKey;

					// Load all non expire but Line item setup.
					DataSetPager paging = null;
					results += iBillTypeComp.LoadLineItemSetupForBillType("Code", false, ref paging);

					if(results.IsSuccess)
					{
						try
						{
							// load into a table that can be loaded into a grid.
							DataTable dt = new DataTable();
						

							// initialize columns
							dt.Columns.Add(new DataColumn("gcLineItemSetupKey", typeof(System.Int32)));
							dt.Columns.Add(new DataColumn("gcLineItems", typeof(System.String)));
							dt.Columns.Add(new DataColumn("gcDescription", typeof(System.String)));
							dt.Columns.Add(new DataColumn("gcEffectiveDate", typeof(DateTime)));
							dt.Columns.Add(new DataColumn("gcExpireDate", typeof(DateTime)));
							dt.Columns.Add(new DataColumn("gcPrintOrder", typeof(System.Int32)));
							dt.Columns.Add(new DataColumn("gcPrincipalPayOrder", typeof(Int32)));
							dt.Columns.Add(new DataColumn("gcPenaltyPayOrder", typeof(Int32)));
							dt.Columns.Add(new DataColumn("gcCalculationOrder", typeof(Int32)));
							dt.Columns.Add(new DataColumn("gcTypeIndicator", typeof(System.String)));
							dt.Columns.Add(new DataColumn("gcBillTypeLineItemSetup", typeof(System.Int32)));

							// get the bill types and load table.
							int nPrintOrder;
							string typeIndicator = NullDefault.StringDefault;
							foreach(DataRow dRow in paging.Tables[0].Rows)
							{
                                // The value is reset on every row, so a DBNull PrintOrder gets the
                                // default instead of keeping the value from the previous row.
                                nPrintOrder = NullDefault.IntDefault;
                                if (dRow["PrintOrder"] != System.DBNull.Value)
                                {
                                    nPrintOrder = Converter.CastToInt(dRow["PrintOrder"]);
                                }
                                // Enum.GetName returns null for a value that is not a defined
                                // member, and that row's type column is then left null.
                                typeIndicator = Enum.GetName(typeof(LineItemSetupTypeIndicator), Converter.CastToInt(dRow["TYPEINDICATOR"]));
                                dt.Rows.Add(new object[]{dRow["LINEITEMSETUPKEY"], 
											   dRow["LINEITEM"], 
											   dRow["DESCRIPTION"],
                                               dRow["EFFDATE"],
                                               dRow["EXPDATE"],
												nPrintOrder,
											   dRow["PrincipalPayOrder"],
											   dRow["PenaltyPayOrder"],
											   dRow["CalculationOrder"],
											   typeIndicator,
											   dRow["BILLTYPELINEITEMSETUPKEY"]});
							}
							dt.AcceptChanges();

							// set order for display
							results += SetOrder(dt, out dtBillLineItems);

							// Commit changes to in memory data source.
							object oBillTypeLineItemGrid = FindControl(m_BILLLINEITEMSGrid);
							object oBillTypeLineItemGridState = GetControlValueContaining(m_BILLLINEITEMSGrid);

							if (results.IsSuccess)
							{
								// The live Grid control is used first, and the stored GridState
								// only when the grid is not on the page. Only the GridState path
								// is refreshed after the data is added.
								if (oBillTypeLineItemGrid != null)
								{
									// Added check for closed applet
									results += ((Grid)oBillTypeLineItemGrid).AddData(dtBillLineItems, false);
								}
								else if (oBillTypeLineItemGridState != null)
								{
									// Added check for close applet
									GridState gridState = (GridState)oBillTypeLineItemGridState;
									results += gridState.AddData(dtBillLineItems, false);
									results += gridState.Refresh(true);
								}
								else
								{
									results += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
										LoadLocalString("LoadAllNonExpireLineItemSetupForBillTypeBillLineItemNotFound"));
								}
							}
						}
						catch(Exception ex)
						{
							results += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
								Converter.CastToString(ex.Message));
						}
					}
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
					LoadLocalString("LoadAllNonExpireLineItemSetupForBillTypeSessionStateLost"));
			}
			
			return results;
		}

		/// <summary>
		/// To build tree structure of bill types by billing families
		/// </summary>
		/// <param name="p_sBillTypeKeyword"></param>
		/// <returns></returns>
		private Result LoadBillTypes(string p_sBillTypeKeyword, int p_iShowOption)
		{
			Result results = Result.Success;

			IBillTypeCollection iBillTypeComp = (IBillTypeCollection)CompList.GetByID(m_BILL_TYPE_SETUPS);

			if (iBillTypeComp != null)
			{
				// create hashtable that holds each node's ID or relative id.
				Hashtable htNodeID = new Hashtable(4);

				// creates tree structure.
				results += BuildBillTypeFamily(htNodeID);

				if (results.IsSuccess)
				{
					// load collection
					if(p_sBillTypeKeyword.Length > 0)
					{
						results += iBillTypeComp.LoadBillTypes(p_sBillTypeKeyword, p_iShowOption);
					}
					else
					{
						results += iBillTypeComp.LoadBillTypes(NullDefault.StringDefault, p_iShowOption);
					}

					if(results.IsSuccess)
					{
						// get all the bill types for each type of node.
						int iBillingFamily;
						string sMoniker;

						foreach(IBillType iBillTypeWithBillingFamily in iBillTypeComp)
						{
							iBillingFamily = (int)iBillTypeWithBillingFamily.BillingFamily;
							// The hashtable maps a billing family to its tree node ID. Bill types
							// whose family got no entry from BuildBillTypeFamily read back as the
							// default string and are skipped.
							sMoniker = Converter.CastToString(htNodeID[iBillTypeWithBillingFamily.BillingFamily]);

							if(!sMoniker.Equals(NullDefault.StringDefault))
							{

								if(iBillingFamily == (int)BillingFamily.TransOut)
								{
									// The node text is the bill type name followed by its
									// effective date in short date format inside parentheses.
									results += AddBillTypeNode(	iBillTypeWithBillingFamily.BillTypeKey, 
										iBillTypeWithBillingFamily.BillType + " (" + iBillTypeWithBillingFamily.EffectiveDate.ToShortDateString() + " ) ",
										iBillingFamily.ToString(), 
										m_MODIFY_BILL_TYPE_ContextMenu,
										m_REMOVE_BILL_TYPE_ContextMenu,
										"page");
								}
								else
								{
									results += AddBillTypeNode(	iBillTypeWithBillingFamily.BillTypeKey, 
										iBillTypeWithBillingFamily.BillType + " (" + iBillTypeWithBillingFamily.EffectiveDate.ToShortDateString() + " ) ",
										iBillingFamily.ToString(), 
										m_MODIFY_BILL_TYPE_ContextMenu,
										m_REMOVE_BILL_TYPE_ContextMenu,
										"page");
								}

								// Building the tree stops at the first node that fails to add, so
								// the nodes already added stay in the tree.
								if (!results.IsSuccess)
								{
									break;
								}
							}
						}
					}
					else
					{
						results += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							LoadLocalString("LoadBillTypesUnabletoBuildNode"));
					}
				}
				else
				{
					results += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
						LoadLocalString("LoadBillTypesUnabletoBuildNode"));
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Fatal,
					LoadLocalString("LoadBillTypesUnabletoLoadCollection"));
			}

			return results;
		}

		/// <summary>
		/// Load Bill Type write off details for that bill type
		/// </summary>
		/// <returns></returns>
		private Result LoadWriteOffDetails()    
		{
			Result results = Result.Success;

			IBillType objBillType = CompList.GetByID("BillType") as IBillType;

            if (objBillType != null)
			{
                IBillTypeWriteOff objWriteOff = CompList.GetByID(m_BILL_TYPE_WRITEOFF) as IBillTypeWriteOff;

				if (objWriteOff != null)
				{
				    // The write-off settings are keyed by the BillTypeKey already held by the
				    // shared BillType component, so that component must be loaded first.
				    results += objWriteOff.LoadWriteOffSetupValues(objBillType.BillTypeKey);
				}
				else
				{
					results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillTypeWriteOff Component is NULL in LoadWriteOffDetails().");
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, "BillType Component is NULL in LoadWriteOffDetails().");
			}

			return results;
		}
		/// <summary>
		/// passes in the BillType Component by Ref because it's used to create
		/// UIBillType Component in calling methods. This method loads the Bill Type
        /// by key and BillTypeKey property.
		/// </summary>
		/// <param name="objBillType"></param>
		/// <returns></returns>
		private Result LoadBillTypeDetails(IBillType objBillType)
		{
			Result results = Result.Success;

            int BillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);

			if (BillTypeKey != 0)
			{
				objBillType.BillTypeKey = BillTypeKey;
                results += objBillType.LoadByKey();

				if (results.IsSuccess)
				{
                    // The trimmed name is kept in session so later steps can tell whether the
                    // administrator renamed the bill type.
                    SaveStateValue(m_SESSION_BILLTYPE_ORIGINAL, objBillType.BillType.Trim());
				}
				else
				{
					results += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
						LoadLocalString("LoadBillTypeDetailsFailLoadObj"));
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.LOSTSessionState, ResultSeverity.Error,
					LoadLocalString("LoadBillTypeDetailsSessionLost"));
			}

			return results;
		}

		/// <summary>
		/// To display existing surcharge and discount line items if any.
		/// </summary>
		/// <param name="p_enDisplayMode"></param>
		/// <returns></returns>
		private Result LoadSurchargeAndDiscountRecordsOnly(DisplayMode p_enDisplayMode)
		{
			Result results = Result.Success;

            int nBillTypeKey = GetCurrentIntStateValue(m_SESSION_BILLTYPE_KEY);
			int nDisplayModeValue = NullDefault.IntDefault;
			string strDisplayModeName = NullDefault.StringDefault;

			if (nBillTypeKey != 0)
			{
				Array displayModes = Enum.GetValues(typeof(DisplayMode));

				//load billtype line item setup collection
				DropDownBox ddDisplayMode = FindControl("ddDisplayMode") as DropDownBox;

				if(ddDisplayMode != null)
				{
					//load all available display modes.
					for (int i = 0; i < displayModes.Length; i ++)
					{
						// Each DisplayMode member becomes an item, with its name as text and its
						// integer value as the item value. The passed mode is then selected by
						// that same integer.
						strDisplayModeName = Enum.GetName(typeof(DisplayMode), displayModes.GetValue(i));
						nDisplayModeValue = (int)displayModes.GetValue(i);
						ddDisplayMode.Items.Add(new DropDownItem(strDisplayModeName, Converter.CastToString(nDisplayModeValue), NullDefault.StringDefault));
					}

					ddDisplayMode.SelectedValue = Converter.CastToString((int)p_enDisplayMode);
				}

				IBillTypeLineItemSetupCollection iBillTypeComp = NewComponent(m_BILL_TYPE_LINE_ITEM_SETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;

				if (iBillTypeComp != null)
				{
					//load all set-up disc and surcharge line items
					iBillTypeComp.BillType = nBillTypeKey;

					DataSetPager paging = null;
					results += iBillTypeComp.LoadLineItemSetupForBillType("Code", p_enDisplayMode, ref paging);

					if (results.IsSuccess && paging.Tables[0].Rows.Count > 0)
					{
						DropDownBox surDisc = FindControl("dpSurDisc") as DropDownBox;
						bool bSurDiscRecordExist = false;

						if(surDisc != null)
						{
							foreach(DataRow dRow in paging.Tables[0].Rows)
							{
								string strSurDisc = NullDefault.StringDefault;
								// Rows that are neither a surcharge nor a discount get no prefix
								// and are left out of the dropdown by the check below.
								if (Converter.CastToInt(dRow["ONEOFFOPTIONINDICATOR"]) == (int)enAssignTo.SURCHARGE)
								{
									strSurDisc = "SUR - ";
								}
								else if (Converter.CastToInt(dRow["ONEOFFOPTIONINDICATOR"]) == (int)enAssignTo.DISCOUNT)
								{
									strSurDisc = "DISC - ";
								}

								// A row with no effective date shows the default date in its text
								// instead of failing.
								DateTime dtEffDate = NullDefault.DateTimeDefault;
								if (dRow["EffDate"] != System.DBNull.Value)
								{
									dtEffDate = (DateTime)dRow["EffDate"] ; 
								}

								if (!strSurDisc.Equals(NullDefault.StringDefault))
								{
									surDisc.Items.Add(new DropDownItem(strSurDisc + Converter.CastToString(dRow["Description"]) + " - " + Converter.CastToString(dRow["LINEITEM"]) + " (" + dtEffDate.ToShortDateString() + ")",
										Converter.CastToString(dRow["BILLTYPELINEITEMSETUPKEY"]), NullDefault.StringDefault));

									if (!bSurDiscRecordExist)
									{
										bSurDiscRecordExist = true;
									}
								}
							}

							if (bSurDiscRecordExist)
							{
								// The first entry is selected only when at least one surcharge or
								// discount item was added.
								surDisc.SelectedIndex = 0;
							}

							results += ShowHideSurchargeDiscountDropDown(bSurDiscRecordExist);
						}
					}
					else
					{
						// With no rows at all, or when the load failed, the section is cleared and
						// given the no-records title.
						results += ShowHideSurchargeDiscountDropDown(false);
					}
				}
			}

			return results;
		}

		/// <summary>
		/// This method is to reload the Line Item setups
		/// section based on the display option chosen by 
		/// admin.
		/// </summary>
		/// <returns></returns>
		private Result ReloadLineItemSetups()
		{
			Result results = Result.Success;

			object oShowHideCaption = GetControlValueContaining(m_EXPIREDLINEITEMSLabel);

			string strShowHideCaption = NullDefault.StringDefault;

			if (oShowHideCaption != null)
			{
				strShowHideCaption = Converter.CastToString(oShowHideCaption);
			}

			// The caption names the action the link will take next, so "Show Expired Line Items"
			// means expired rows are hidden and only the active set is loaded. Any other caption,
			// including a blank one when the label is not found, loads the expired set instead.
			if (strShowHideCaption.Equals("Show Expired Line Items"))
			{
				results += LoadAllNonExpireLineItemSetupForBillType();
			}
			else
			{
				results += LoadAllExpireLineItemSetupForBillType();
			}

			return results;
		}

		/// <summary>
		/// This method is to hide/show surcharge and discount line items
		/// information for bill type.
		/// </summary>
		/// <param name="p_bRecordFound"></param>
		/// <returns></returns>
		private Result ShowHideSurchargeDiscountDropDown(bool p_bRecordFound)
		{
			Result results = Result.Success;

			GroupArea grpSurDisc = FindControl("gaSurDisc") as GroupArea;

			if (grpSurDisc != null)
			{
				string strTitle = NullDefault.StringDefault;

				if (!p_bRecordFound)
				{
					// Clearing the group's controls removes the dropdown itself, so a later reload
					// has to swap the view back in first.
					grpSurDisc.Controls.Clear();

					results += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strTitle, this, "NOSURDISCRecord");
					grpSurDisc.Title = strTitle;
				}
				else
				{
					results += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref strTitle, this, "SURDISCRecord");
					grpSurDisc.Title = strTitle;
				}
			}

			return results;
		}

		/// <summary>
		/// To get the decorator prefix of a control from its decorated name,
		/// so that the surcharge and discount user control can be refreshed.
		/// </summary>
        /// <param name="p_ControlName">Control Name on Detial Page</param>
		/// <param name="p_sDecoratorID"></param>
		/// <returns></returns>
		private Result GetDecoratorID(string p_ControlName, out string p_sDecoratorID)
		{
			Result results = Result.Success;

			p_sDecoratorID = NullDefault.StringDefault;

			string strSurchargeDiscDecoratorID = NullDefault.StringDefault;

            // To get ASCX Decorated ID prefix string
            strSurchargeDiscDecoratorID = GetDecoratedName(p_ControlName);

            if (strSurchargeDiscDecoratorID != null && strSurchargeDiscDecoratorID != NullDefault.StringDefault)
            {
                int index = strSurchargeDiscDecoratorID.IndexOf(p_ControlName);

                // The index must be greater than zero, which means a nonempty prefix has to come
                // before the control name. If the decorated name starts with the control name, or
                // does not contain it, the prefix stays at the default. Example:
                // "BillTypeDetail_p0_p1_ctrl1_lblNonExpiredLineItems" yields
                // "BillTypeDetail_p0_p1_ctrl1_".
                if (index > 0)
                {
                    p_sDecoratorID = strSurchargeDiscDecoratorID.Substring(0, index); // "BillTypeDetail_p0_p1_ctrl1_"
                }
            }
			return results;
		}

		/// <summary>
		/// To swap view of surcharge and discount line item
		/// This displays/hides combo box of surcharge and discounts
		/// records/message based on current set-up/bill type family. 
		/// </summary>
		/// <returns></returns>
		private Result ReloadSurchargeDiscountSection()
		{
			Result results = Result.Success;

            IBillType objBillType = CompList.GetByID("BillType") as IBillType;

			// The TransOut family has no surcharge and discount section. The group area is hidden
			// for it, and also when the BillType component is missing.
			if (objBillType != null && objBillType.BillingFamily != BillingFamily.TransOut)
			{
				string strSurchargeDiscDecoratorID = NullDefault.StringDefault;

                // get portal prefix from a temp label.
                results += GetDecoratorID("lblNonExpiredLineItems", out strSurchargeDiscDecoratorID);
                
                if (results.IsSuccess)
				{
					// The view is swapped before the records are loaded, so that the dropdowns
					// filled next belong to the newly loaded control.
					results += SwapView(strSurchargeDiscDecoratorID + "uccSurchargeDiscounts", PagePath + m_BILLTYPESURDISCLINEITEMSETUP_ASCX);
				}

				if (results.IsSuccess)
				{
                    results += LoadSurchargeAndDiscountRecordsOnly(DisplayMode.NON_EXPIRED_LINE_ITEM);
				}
			}
			else
			{
				GroupArea gaSurcharge = (GroupArea)FindControl("gaSurchargeDiscounts");
				
                if (gaSurcharge != null) 
				{
					gaSurcharge.Visible = false;
				}
			}
			return results;
		}

		/// <summary>
		/// To validate expiry date against effective date
		/// </summary>
		/// <returns></returns>
		private Result CheckExpireDate()
		{
			Result results = Result.Success;

			string strResponse = NullDefault.StringDefault;

			object oExpireDateEditBox = GetControlValueContaining(m_EXPIREDATEEditBox);
			object oEffectiveDateEditBox = GetControlValueContaining(m_EFFECTIVEDATEEditBox);
			
			if(oEffectiveDateEditBox != null)
			{
				// get the user input from the date text box controls.
				DateTime dtEffectiveDate = Converter.CastToDateTime(oEffectiveDateEditBox);

				if (oExpireDateEditBox != null)
				{
					DateTime dtExpireDate = Converter.CastToDateTime(oExpireDateEditBox);

					// Equals is added to reject to equate Effective and Expire Date

					if (dtExpireDate.Equals(dtEffectiveDate))
					{
						results += LoadLocalString(ref strResponse, "NOSAMEEffectiveAndExpireDate");

						if (results.IsSuccess)
						{
							results += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_EXPIREDATEEditBox), strResponse));

							results += new Result(this, ResultCodesApplet.INVALIDDate, ResultSeverity.Error,
								LoadLocalString("ExpireandEffectiveDatescannotNotbeSame"));
						}
					}
					else if((dtExpireDate < dtEffectiveDate) && (dtExpireDate != NullDefault.DateTimeDefault))
					{
						results += LoadLocalString(ref strResponse, "INVALIDExpireDate");

						if (results.IsSuccess)
						{
							results += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_EXPIREDATEEditBox), strResponse));

							results += new Result(this, ResultCodesApplet.INVALIDDate, ResultSeverity.Error,
                                Welririx.Core.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_ExpireearlierthanEffective")
								);
						}
					}
					else if((dtExpireDate <= DateTime.Today) && (dtExpireDate != NullDefault.DateTimeDefault))
					{
						results += LoadLocalString(ref strResponse, "INVALIDExpireDateLesserThanToday");

						if (results.IsSuccess)
						{
							results += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_EXPIREDATEEditBox), strResponse));

							results += new Result(this, ResultCodesApplet.INVALIDDate, ResultSeverity.Error,
								Welririx.Core.ServerApplication.Strings.LoadLocalString("ManageBillTypeApplet_CheckExpireDateExpireDateshouldbeGreaterthanToday"));
						}
					}
				}
				else
				{
					results += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
						LoadLocalString("CheckExpireDatedtEffectiveDateNotFound"));
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error,
					LoadLocalString("CheckExpireDateExpireDateNotFound"));
			}

			return results;
		}

		/// <summary>
		/// To validate Deliquency and due dates. It should not be
		/// simultaneously specified.
		/// </summary>
		/// <returns></returns>
		private Result ValidateDeliquencyAndDueDate()
		{
			Result results = Result.Success;

			string strResponse = NullDefault.StringDefault;

            IBillType objBillType = CompList.GetByID("BillType") as IBillType;

			if (objBillType != null)
			{
				// begin validation.
                if (objBillType.DueDateFormula.HandlerDisplayName.Length != 0 && objBillType.DueDateDays != 0)
				{
					results += LoadLocalString(ref strResponse, "INVALIDDueDate");

					if (results.IsSuccess)
					{
						results += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DUEDATEDAYSEditBox), strResponse));

						results += new Result(this, ResultCodesApplet.INVALIDDueDate, ResultSeverity.Error,
							LoadLocalString("DueDateandFormulacannotbeSpecified"));
					}
				}
                else if (objBillType.DelinquentDateFormula.HandlerDisplayName.Length != 0 && objBillType.DelinquentDateDays != 0)
				{
					results += LoadLocalString(ref strResponse, "INVALIDDeliquencyDate");

					if (results.IsSuccess)
					{
						results += Page.AddCommand(new CmdSetValidationMsg(GetDecoratedName(m_DELIQUENCYDATEDAYSEditBox), strResponse));

						results += new Result(this, ResultCodesApplet.INVALIDDeliquencyDate, ResultSeverity.Error,
							LoadLocalString("DelinquencyDateFormulacannotbeSpeicif"));
					}
				}
			}
			else
			{
				results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					LoadLocalString("ValidateDeliquencyAndDueDateNullObj")
					);
			}

			return results;
		}

		/// <summary>
		/// CheckDependencyForSave method first checks 
        /// if the Bill Type being modified has related 
		/// Line Item Setup(s) associated with it. If No, 
		/// It asks for confirmation on the Effective Date, 
		/// which is used to determine if Admin wants to 
		/// overwrite future set-up or current billtype.
		/// Otherwise, cannot create a new bill type with
		/// same name if there are line item setups already
		/// in it.
		/// </summary>
		/// <param name="p_DuplicateBillType"></param>
		/// <param name="p_OriginalBillType"></param>
		/// <param name="p_sResourceString"></param>
		/// <returns></returns>
		private Result CheckDependencyForUpdate(IBillType p_DuplicateBillType, 
												IBillType p_OriginalBillType,
												string p_sResourceString)
		{
			Result results = Result.Success;
			string strResponse = NullDefault.StringDefault;

			bool bLineItemsAssociated = NullDefault.BoolDefault;
			
			// check for associated line item setup.
			results += HasLineItemsAssociation(p_DuplicateBillType.BillTypeKey, out bLineItemsAssociated);

			if (results.IsSuccess)
			{
				// A duplicate that already has line item setups cannot be replaced. Only the
				// message box is shown, with no confirmation callback, so the save does not
				// continue through OnConfirmSaveDuplicateBillType.
				if (bLineItemsAssociated) 
				{
					strResponse = "CANNOTCREATEBILLTYPENewHasLineItems";
					results += LoadLocalString(ref strResponse, "CANNOTCREATEBILLTYPENewHasLineItems");
					results += OpenMessageBox(m_SCREENTitle, "'" + p_DuplicateBillType.BillType.ToString() + "', " + strResponse, Page);
				}
                else if (p_sResourceString.Equals(NullDefault.StringDefault))
				{
					// The same strict test chooses the message. An original effective after today
					// asks about overwriting the future set-up, and one effective today or earlier
					// asks about overwriting the current bill type.
					if (p_OriginalBillType.EffectiveDate > DateTime.Today)
					{
						results += DisplayMessage("OVERWRITEFUTUREBillType", m_SCREENTitle, "OnConfirmSaveDuplicateBillType");	
					}
					else
					{
						results += DisplayMessage("OVERWRITECURRENTBillType", m_SCREENTitle, "OnConfirmSaveDuplicateBillType");	
					}
				}
                else
				{
					// A caller that passes its own resource string gets that confirmation text in
					// place of the effective-date based one.
					results += DisplayMessage(p_sResourceString, m_SCREENTitle, "OnConfirmSaveDuplicateBillType");	
				}
            }

			return results;
		}

		/// <summary>
		/// CheckBillTypeInDifferentFamily if switching from lien or tranout to inhouse or vice versa.
		/// </summary>
		/// <param name="p_bBillTypeExistsInDifferentFamily"></param>
		/// <param name="p_sExistingBillingFamily"></param>
		/// <param name="p_sActiveInActiveBillType"></param>
		/// <returns></returns>
		private Result CheckBillTypeInDifferentFamily(out bool p_bBillTypeExistsInDifferentFamily,
			out string p_sExistingBillingFamily,
			out string p_sActiveInActiveBillType)
		{
			Result results = Result.Success;

			p_bBillTypeExistsInDifferentFamily = false;
			p_sExistingBillingFamily = NullDefault.StringDefault;
			p_sActiveInActiveBillType = NullDefault.StringDefault;

			IBillType objOldBillType = CompList.GetByID("BillType") as IBillType;

			if (objOldBillType != null)
			{
				IBillTypeCollection iBillTypeComp = NewComponent(m_BILL_TYPE_SETUPSMoniker, CurrentUser) as IBillTypeCollection;

				if (iBillTypeComp != null)
				{
					// load all bill types
					results += iBillTypeComp.CheckDuplicateBillType(objOldBillType.BillType);

					if (results.IsSuccess)
					{
						foreach (IBillType objBillType in iBillTypeComp)
						{
							// Only the first bill type with the same name in a different family is
							// reported. The break in every branch below stops the scan there, so
							// later matches never change the outputs.
							if (objBillType.BillingFamily != objOldBillType.BillingFamily)
							{
								p_bBillTypeExistsInDifferentFamily = true;
								p_sExistingBillingFamily = Enum.GetName(typeof(BillingFamily), (int)objBillType.BillingFamily);

								// A blank expire or effective date converts to the default date
								// and is treated as not set in the tests below.
								DateTime dtExpireDateOfBillType = Convert.ToDateTime(objBillType.ExpireDate);
								DateTime dtEffectiveDateOfBillType = Convert.ToDateTime(objBillType.EffectiveDate);

								// The order of these tests decides the label. An expire date that
								// is set and falls on or before today gives "Expired", even when
								// the effective date is also in the future. Otherwise an effective
								// date after today gives "Future", and everything else, including
								// blank dates, gives "Current".
								if ((dtExpireDateOfBillType != NullDefault.DateTimeDefault) && (dtExpireDateOfBillType <= DateTime.Today))
								{
									p_sActiveInActiveBillType = "Expired";
									break;
								}
								else if ((dtEffectiveDateOfBillType != NullDefault.DateTimeDefault) && (dtEffectiveDateOfBillType > DateTime.Today))
								{
									p_sActiveInActiveBillType = "Future";
									break;
								}
								else
								{
									p_sActiveInActiveBillType = "Current";
									break;
								}
							}
						}
					}
				}
				else
				{
					results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						LoadLocalString("CouldnotCreateComponent"));
				}
			}

			else
			{
				results += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
					LoadLocalString("MissingComponent"));
			}
			return results;
		}


		/// <summary>
		/// This method sets the appropriate bill type that needs to 
		/// be validated for duplicate instance, whether it is the 
		/// original or copied duplicate. If the admin decides to 
		/// update the effective date to today or earlier, then 
		/// the original BillType object will be validated and 
		/// vice versa for duplicate BillType.
		/// </summary>
		/// <param name="p_DuplicateBillType"></param>
		/// <param name="p_OriginalBillType"></param>
		/// <returns></returns>
		private Result CheckDuplicateBillType(ref IBillType p_DuplicateBillType, ref IBillType p_OriginalBillType)
		{
			Result results = Result.Success;

			// decide to validate current or updated Effective Date
			if (p_OriginalBillType.EffectiveDate > DateTime.Today)
			{
				results += IsDuplicateBillType(ref p_DuplicateBillType, false);	
            }
			else
			{
				results += IsDuplicateBillType(ref p_DuplicateBillType, true);
			}

			return results;
		}
	#endregion
	}
}
