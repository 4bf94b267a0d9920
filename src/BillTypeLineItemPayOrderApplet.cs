using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using SRV = Welririx.Core.ServerApplication;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using WEBCONTROLS = System.Web.UI.WebControls;
using System.Linq;
namespace Welririx.Billing
{
	public class BillTypeLineItemPayOrderApplet : Welririx.UI.Web.ChildVisualApplet
	{
        #region Constants

		private const string m_BILLTYPELINEITEMSETUPMoniker = "Welririx.Billing.BillTypeLineItemSetup";
        private const string m_BILLTYPELINEITEMSETUPSMoniker = "Welririx.Billing.BillTypeLineItemSetupCollection";
        private const string m_BILL_TYPE_SETUPMoniker = "Welririx.Billing.BillType";
        private const string m_PAYORDERGrid = "grdPayOrder";
        private const int m_PAGE_WIDTH = 546;
        private const int m_PAGE_HEIGHT = 600;
        private const string m_SVBillTypeKey = "BillTypeKey";
        #endregion Constants

        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long FAILEDOperation = 1;
            public const long NOTFOUNDControl = 2;
            public const long NULLGridState = 3;
            public const long FAILEDLoad = 4;
        }

		private string m_PAGEURL = "BillTypeLineItemPayOrder.aspx";
        protected override String PageUrl
        {
            get
            {
                return this.PagePath + "/" + m_PAGEURL;
            }
        }

		#region public methods
		public BillTypeLineItemPayOrderApplet()
		{
			
		}

        protected override void CleanUpStateSettings()
        {
            // The bill type key is stored under this key by InitView and read back by
            // LoadBillTypeLineItem, so clearing it ends the dialog's link to the bill type.
            ClearStateValue(m_SVBillTypeKey);
            base.CleanUpStateSettings();
        }

        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;
            result += base.SetDefaultValues();
           
            return result;
        }

        /// <summary>
        /// This function will be called when user clicks the pay order button of BilltypelineItemSetup Applet
        /// It will save the billtype key of the currently selected billtype
        /// and then opens the Define Setu Pay Order page as a modal window
        /// </summary>
        /// <param name="p_iBillTypeKey">The billtypekey of the current billtype</param>
        /// <returns>Result</returns>
        public override Result InitView(Object p_iBillTypeKey)
        {
            Result result = Result.Success;
            if (p_iBillTypeKey != null)
            {
                // The key is saved before the window opens, because the dialog's InitialLoad reads
                // it from state.
                int iBillTypeKey = Converter.CastToInt(p_iBillTypeKey);
                    SaveStateValue(m_SVBillTypeKey, iBillTypeKey);
                    result += OpenModalWindow(this.PageUrl, m_PAGE_WIDTH, m_PAGE_HEIGHT, ServerApplication.Strings.LoadLocalString("DefineSetuPayOrder", this));
                }

            return result;
        }

		/// <summary>
		/// This method will do the following when the applet is first loaded:
		///		1.	Read through the input parameter and based on the key and then reload the data. 
		///			
		///	</summary>
        /// <returns>Result</returns>
        protected override Result InitialLoad()
		{
            Result result = Result.Success;
            result += base.InitialLoad();
            if (result.IsSuccess)
            {
                // Line items load only when the base load succeeded.
                result += LoadBillTypeLineItem();
            }
            return result;
            
        }//InitialLoad



        protected override Result InitialLoad(string id)
        {
            Result result = Result.Success;
            result += base.InitialLoad(id);

            return result;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// This function will recursively go thru the pages controls.  It  will go thru all the applets 
        /// within the page.  Since there is only one applet then it will go to the controls with in that applet
        /// It will only collect the controls that are groupareas and disable its controls.
        /// </summary>
        /// <param name="p_Parent">page control</param>
        /// <returns>Result</returns>
        private Result FindChildControl(System.Web.UI.Control p_Parent)
        {
            Result result = Result.Success;
            if (result.IsSuccess == true && p_Parent != null)
            {
                foreach (System.Web.UI.Control childControl in p_Parent.Controls)
                {
                    if (result.IsSuccess)
                    {
                        if (childControl is GroupArea)
                        {
                            // Inside a GroupArea only direct children are disabled; nested
                            // containers in it are not walked.
                            IEnumerator idDictionaryEnum = childControl.Controls.GetEnumerator();
                            while (idDictionaryEnum.MoveNext())
                            {
                                if (result.IsSuccess)
                                {
                                    result += DisableControls(idDictionaryEnum);
                                }

                            }
                        }
                        else
                        {
                            result += FindChildControl(childControl);
                        }
                    }

                }
            }
            return result;
        }

        /// <summary>
        /// This function will disable groupareaPayment controls
        /// </summary>
        /// <param name="idDictionaryEnum">Controls Collections</param>
        /// <returns>Result</returns>
        private Result DisableControls(IEnumerator idDictionaryEnum)
        {
            Result result = Result.Success;
            try
            {
                if (idDictionaryEnum.Current is EditBox)
                {
                    ((EditBox)idDictionaryEnum.Current).Enabled = false;
                }
                else
                    if (idDictionaryEnum.Current is DropDownBox)
                    {
                        
                        ((DropDownBox)idDictionaryEnum.Current).Enabled = false;
                    }
                    else
                        if (idDictionaryEnum.Current is CheckBox)
                        {
                            ((CheckBox)idDictionaryEnum.Current).Enabled = false;
                        }
                        else
                            if (idDictionaryEnum.Current is HTMLComments)
                            {
                                ((WEBCONTROLS.WebControl)idDictionaryEnum.Current).Enabled = false;
                            }
                            else
                                if (idDictionaryEnum.Current is Grid)
                                {
                                    ((Grid)idDictionaryEnum.Current).CanAdd = false;
                                    ((Grid)idDictionaryEnum.Current).CanAdd = false;
                                    ((Grid)idDictionaryEnum.Current).CanDelete = false;
                                    ((WEBCONTROLS.WebControl)idDictionaryEnum.Current).Enabled = false;
                                    ((Grid)idDictionaryEnum.Current).OrderIndexColumn = "";
                                }
                                else
                                    if (idDictionaryEnum.Current is Button)
                                    {
                                        if (((Button)idDictionaryEnum.Current).PredefinedType == Button.PredefinedButtons.New)
                                        {
                                            ((WEBCONTROLS.WebControl)idDictionaryEnum.Current).Enabled = false;
                                        }
                                    }

            }
            catch (Exception e)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, e.Message);
            }

            return result;
        }

        /// <summary>
        /// This will call the Setu component to save the pay order of the line item
        /// principal and penalty for th configured billtype
        /// Once it successfully saved then it will close the page
        /// </summary>
        /// <returns>Result</returns>
        public Result OnClickSave()
        {
            Result result = Result.Success;
            DataTable dtGridManifest = new DataTable();
            IBillTypeLineItemSetup ibBillTypeLineItemSetup = NewComponent(m_BILLTYPELINEITEMSETUPMoniker, CurrentUser) as IBillTypeLineItemSetup;
            if (ibBillTypeLineItemSetup != null)
            {
                result += SetPrincipalOrPenaltyPayOrderForUpdate(out dtGridManifest);

                if (result.IsSuccess)
                {
                    // Each entry is "key,principalOrder,penaltyOrder", one per bill type line
                    // item.
                    object[] objData = new object[dtGridManifest.Rows.Count ];
                    int index = NullDefault.IntDefault;
                    
                    foreach (DataRow row in dtGridManifest.Rows)
                    {
                        // The column named gcPenaltyOrder here differs in case from
                        // gcpenaltyOrder. DataTable column lookup falls back to a case-insensitive
                        // match when there is no exact one.
                        objData[index++] = row["gcBilltypeLineItemSetupkey"] + "," + row["gcPrincipalOrder"]+ "," + row["gcPenaltyOrder"];
                    }

                    result += ibBillTypeLineItemSetup.SavePayOrder(objData);
                    if (result.IsSuccess)
                    {
                        // The dialog closes only after a successful save, so the user keeps their
                        // edits when the save fails.
                        result += CloseModalView(true, "Save");
                    }
                    else
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_OnClickSaveSaveOpeFailed"));
                    }
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_OnClickSaveNullComponent"));
                return result;

            }

            return result;
        }
        /// <summary>
        /// This will create an object for BillTypeLineItemSetup,BillTypeLineItemSetupCollection and BillType
        /// It will get the billtypekey from the session varibale which has earlier been set in InitView
        /// It will then query the bill type line item applet based on the passed billtypekey
        /// For each of the payorder paid by the passed billtype it will create a datarow  with the 
        /// principal and penalty and add the datarow to tha datatable
        /// Then it will call set order which will assigned the value of the pay order to the unique id
        /// It will then load the pay order grid with the value of the set order datatable that contains the 
        /// unique id and pay order of hte current billtype
        /// </summary>
        /// <returns>Result</returns>
        private Result LoadBillTypeLineItem()
        {
            Result result = Result.Success;
            int Billtypekey = NullDefault.IntDefault;

            IBillTypeLineItemSetupCollection ibBillTypeLineItemSetupCol = NewComponent(m_BILLTYPELINEITEMSETUPSMoniker, CurrentUser) as IBillTypeLineItemSetupCollection;
            ArrayList arBillTypeLineItemSetupCol = new ArrayList();

            if (ibBillTypeLineItemSetupCol != null)
            {
                object objBillType = GetStateValue(m_SVBillTypeKey);
                if (objBillType != null)
                {
                    Billtypekey = Converter.CastToInt(objBillType);

                }
                ibBillTypeLineItemSetupCol.BillType = Billtypekey;

                DataSetPager dataSetPager = null;
                DataTable dtGridData = new DataTable();
                DataTable dtSortedData = new DataTable();
                // The pager is passed as null and is expected back filled; the loop below reads
                // its first table.
                result += ibBillTypeLineItemSetupCol.LoadLineItemSetupForBillType("PAYORDER", false ,ref dataSetPager);
                if (result.IsSuccess)
                {
                    try
                    {
                        dtGridData.Columns.Add(new DataColumn("gcPayOrderUnique", typeof(int)));
                        dtGridData.Columns.Add(new DataColumn("gcLineItemSetupkey", typeof(int)));
                        dtGridData.Columns.Add(new DataColumn("gcLineItem", typeof(string)));
                        dtGridData.Columns.Add(new DataColumn("gcDescription", typeof(string)));
                        dtGridData.Columns.Add(new DataColumn("gcDiscount", typeof(string)));
                        dtGridData.Columns.Add(new DataColumn("gcPrincipalOrder", typeof(int)));
                        dtGridData.Columns.Add(new DataColumn("gcType", typeof(string)));
                        dtGridData.Columns.Add(new DataColumn("gcpenaltyOrder", typeof(int)));
                        dtGridData.Columns.Add(new DataColumn("gcBilltypeLineItemSetupkey", typeof(int)));

                        // Each line item gives one Principal row, and a second Penalty row unless
                        // it is flagged one off, since only non one-off items carry a penalty.
                        string strType = "Principal";
                        //Looping thru the paging datatable to get the pay order info of the current billtype
                        foreach (DataRow row in dataSetPager.Tables[0].Rows)
                        {
                            strType = "Principal";
                            // The first column takes the row's own pay order, the principal order
                            // for a Principal row and the penalty order for a Penalty row, so both
                            // rows sort together in one sequence.
                            dtGridData.Rows.Add(new object[]
						{
							  row["PRINCIPALPAYORDER"],
							  row["LINEITEMSETUPKEY"],
							  row["LINEITEM"],
							  row["DESCRIPTION"],
							  row["ONEOFFOPTIONINDICATOR"],
							  row["PRINCIPALPAYORDER"],
							  strType,
							  row["PENALTYPAYORDER"],
                              row["BILLTYPELINEITEMSETUPKEY"]
							});
                            //if the line item is not one off then we need to add another row so the user can update its penalty
                            //since penalties are only calculated on not one off line item
                            if (Converter.CastToInt(row["ONEOFFOPTIONINDICATOR"]) != 1)
                            {
                                strType = "Penalty";
                                dtGridData.Rows.Add(new object[]
						    {
							    row["PENALTYPAYORDER"],
							    row["LINEITEMSETUPKEY"],
							    row["LINEITEM"],
							    row["DESCRIPTION"],
							    row["ONEOFFOPTIONINDICATOR"],
							    row["PRINCIPALPAYORDER"],
							    strType,
							    row["PENALTYPAYORDER"],
                                row["BILLTYPELINEITEMSETUPKEY"]
							});
                            }
                            dtGridData.AcceptChanges();
                        }

                        //Used to link the currently saved  principal and penalty and sort the datatable based on its payorder
                      
                        result += SetOrder(dtGridData, out dtSortedData);

                        Grid grdPayOrder = (Grid)FindControl(m_PAYORDERGrid);

                        if (grdPayOrder != null)
                        {

                            result += grdPayOrder.AddData(dtSortedData, false);
                        }
                        else
                        {
                            result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_LoadBillTypeLineItemUnabletoFindGrid"));                            
                        }
                    }
                    catch (Exception e)
                    {
                        result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, e.Message);
                    }
                }
                else
                {
                    result += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_LoadBillTypeLineItemUnableLoadRecord"));
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_LoadBillTypeLineItemNullObjComponent"));
            }
            return result;
        }

        /// <summary>
        /// This will sort the data table using system.data.dataview based on the pay order
        /// For every dataview row it will assigned a unique id starting from 1 to as many as the rows of the datatable
        /// </summary>
        /// <param name="p_UnSortedDataTable">The unsorted datatable that contains the pay order</param>
        /// <param name="p_SortedDataTable">The sorted datatable that contains the pay order</param>
        /// <returns>Result</returns>
        private Result SetOrder(DataTable p_UnSortedDataTable, out DataTable p_SortedDataTable)
        {
            Result result = Result.Success;
            int index = NullDefault.IntDefault;
            p_SortedDataTable = new DataTable();
            p_SortedDataTable = p_UnSortedDataTable.Clone();
            // The sort uses the original pay order values, so equal values keep no defined order
            // between themselves.
            System.Data.DataView dataview = new DataView(p_UnSortedDataTable, "", "gcPayOrderUnique", System.Data.DataViewRowState.CurrentRows);

            //Copy the dataview to the sorted datatable
            foreach (System.Data.DataRowView row in dataview)
            {
                p_SortedDataTable.Rows.Add(new object[]{row.Row["gcPayOrderUnique"],
                row.Row["gcLineItemSetupkey"],
                row.Row["gcLineItem"],
                row.Row["gcDescription"],
                row.Row["gcDiscount"],
                row.Row["gcPrincipalOrder"],
                row.Row["gcType"],
                row.Row["gcpenaltyOrder"],
                row.Row["gcBilltypeLineItemSetupkey"]});
            }

            //Loop thru the datatable and assign the uique id starting from 1 to as many as the rows of the datatable
            index = NullDefault.IntDefault;
            // Renumbering runs after the copy, so the grid shows consecutive positions with no
            // gaps, whatever gaps the stored orders had.
            foreach (System.Data.DataRow row in p_SortedDataTable.Rows)
            {
                index++;
                row["gcPayOrderUnique"] = index; 
            }

            p_SortedDataTable.AcceptChanges(); 
            return result;
        }
        /// <summary>
        /// This method will added columns in the dataview so as to have all the necessary 
        /// data needed to save the pay order
        /// </summary>
        /// <param name="p_DataTable">Datatable that contains pay order info</param>
        /// <returns>Result</returns>
        private  Result SetPrincipalOrPenaltyPayOrderForUpdate(out  DataTable p_DataTable)
        {
            Result result = Result.Success;
            DataTable dtSelected = new DataTable();
            // The grid state holds the rows in the order the user left them, and that row position
            // becomes the new pay order.
            object stateObj = GetControlValueContaining(m_PAYORDERGrid);
            if (stateObj != null)//pay order grid state has been stored
            {

                //  ((GridState)stateObj).DataSource is a DataView object
                GridState gs = (GridState)stateObj;


                try
                {
                    DataView dvGridDataSource = (DataView)gs.DataSource;

                    int iIndex = NullDefault.IntDefault;
                    
                    // Positions count from NullDefault.IntDefault plus one, per row, across
                    // Principal and Penalty rows alike. For example, rows P(A), P(B), Pen(A) give
                    // A a principal order of 1, B 2, and A a penalty order of 3.
                    foreach (DataRow rowPrincipalOrPenalty in dvGridDataSource.Table.Rows)
                    {
                        if( result.IsSuccess==false)
                        {
                            break; 
                        }
                         iIndex++;
                        if (Converter.CastToString(rowPrincipalOrPenalty["gcType"]).Equals("Principal"))
                        {
                            rowPrincipalOrPenalty["gcPrincipalOrder"] = iIndex;
                            rowPrincipalOrPenalty.EndEdit();
                            dvGridDataSource.Table.AcceptChanges();
                        }
                        else
                        {
                            //the principal and penalty will be determined by what type is equal to the principal.
                            //we will find all rows where type is equal to principal where the row 
                            //that we are dealing with is a penalty row so we can save its pay order to the principal
                            //and save the principal pay order to the penalty. this is to save it in one payorder field in the BTL
                            //field but will separate this principal and penalty pay order on its retrieval
                            //penalty and principal must always follow each other else a diff penalty will be applied
                            //on the principal after saving the pay order
                            result += UpdatePenaltyOrder(dvGridDataSource, Converter.CastToInt(rowPrincipalOrPenalty["gcBilltypeLineItemSetupkey"]), iIndex);

                        }
                    }

                    if (result.IsSuccess)
                    {
                        // Only Principal rows are returned. Each one now carries both its
                        // principal and its penalty order.
                        DataRow[] arrPrincipal = dvGridDataSource.Table.Select("gcType='Principal'");

                        //set the return Datatable
                        dtSelected.Columns.Add(new DataColumn("gcPayOrderUnique", typeof(int)));
                        dtSelected.Columns.Add(new DataColumn("gcLineItemSetupkey", typeof(int)));
                        dtSelected.Columns.Add(new DataColumn("gcLineItem", typeof(string)));
                        dtSelected.Columns.Add(new DataColumn("gcDescription", typeof(string)));
                        dtSelected.Columns.Add(new DataColumn("gcDiscount", typeof(string)));
                        dtSelected.Columns.Add(new DataColumn("gcPrincipalOrder", typeof(int)));
                        dtSelected.Columns.Add(new DataColumn("gcType", typeof(string)));
                        dtSelected.Columns.Add(new DataColumn("gcpenaltyOrder", typeof(int)));
                        dtSelected.Columns.Add(new DataColumn("gcBilltypeLineItemSetupkey", typeof(int)));

                        foreach (DataRow row in arrPrincipal)
                        {
                            dtSelected.Rows.Add(new object[]
				            {  
                              Converter.CastToInt(row["gcPayOrderUnique"]),
                              Converter.CastToString(row["gcLineItemSetupkey"]),
                              Converter.CastToString(row["gcLineItem"]),
                              Converter.CastToString(row["gcDescription"]),
                              Converter.CastToInt(row["gcDiscount"]),
                              Converter.CastToString(row["gcPrincipalOrder"]),
                              Converter.CastToString(row["gcType"]),
                              Converter.CastToInt(row["gcpenaltyOrder"]),
                              Converter.CastToInt(row["gcBilltypeLineItemSetupkey"])
							});
                        }
                    }
                }
                catch (Exception e)
                {
                    result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, e.Message);
                }
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPayOrderApplet_SetPrincipalOrPenaltyPayOrderForUpdateCouldNotFindGridState"));
            }
            p_DataTable = dtSelected;
            return result;
        }

        /// <summary>
        /// This method will update the penalty pay order of the principal pay order of hte current row
        /// that we are dealing on in the dataview as paremeter since this method will be called inside the for each loop
        /// </summary>
        /// <param name="p_dvGridDataSource">Dataview of the grid</param>
        /// <param name="p_ikey">The billtypelineitemsetupkey of the row that we are currently deailing with inside the foreach loop</param>
        /// <param name="p_iPayorder">The payorder that we alomost like to assign concurrent in the penalty pay order</param>
        /// <returns>Result</returns>
        private Result UpdatePenaltyOrder(DataView p_dvGridDataSource, int p_ikey, int p_iPayorder)
        {
            Result result = Result.Success;
            DataView dvGridDataSource = p_dvGridDataSource;
            try
            {
                if (dvGridDataSource.Table.Rows.Count > 0)
                {
                    // The key is put straight into the filter expression. It is an int, so the
                    // expression stays well formed.
                    DataRow[] row = dvGridDataSource.Table.Select("gcType = 'Principal' and gcBilltypeLineItemSetupkey =" + p_ikey);
                    if (row.Length > 0)
                    {
                        // Only the first match is updated; a key shared by several Principal rows
                        // leaves the others unchanged.
                        DataRow rowpenalty = row[0];
                        if (rowpenalty != null)
                        {
                            rowpenalty["gcpenaltyOrder"] = p_iPayorder;
                            rowpenalty.EndEdit();
                            dvGridDataSource.Table.AcceptChanges();
                        }

                    }
                }
            }
            catch (Exception e)
            {
                result += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, e.Message);
            }
            return result;
        }

        #endregion

	}//CLASS
}//NAMESPACE
