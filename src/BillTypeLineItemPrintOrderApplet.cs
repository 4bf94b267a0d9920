/*
 * Runs a modal editor that splits a bill type's line item setups into an unordered grid and a
 * print-order grid and writes the chosen order back. InitView stores a BillTypeOrderMode in applet
 * state and opens the page, and InitialLoad reads Mode to load the setups and bind both grids. The
 * move and clear handlers shift rows between the DataTables held in each grid's GridState.
 * OnClickSave then writes each row's order into the column that Mode names.
 */
namespace Welririx.Billing
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Welririx.Core;
    using Welririx.Core.Business;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

    public class BillTypeLineItemPrintOrderApplet : Welririx.UI.Web.ChildVisualApplet
    {
        #region Private Members

        private const string m_BILLTYPELINEITEMSETUPMoniker = "Welririx.Billing.BillTypeLineItemSetup";
        private const string m_BILLTYPELINEITEMSETUPSMoniker = "Welririx.Billing.BillTypeLineItemSetupCollection";
        private const string m_BILL_TYPE_SETUPMoniker = "Welririx.Billing.BillType";
        private string m_PAGEURL = "BillTypeLineItemPrintOrder.aspx";
        private const string m_GRIDLineItem = "grdLineItem";
        private const string m_GRIDPrintOrder = "grdPrintOrder";
        private const int m_PAGE_WIDTH = 546;
        private const int m_PAGE_HEIGHT = 600;

        #endregion

        #region Public Properties

        protected override string PageUrl
        {
            get { return this.PagePath + "/" + m_PAGEURL; }
        }
        /// <summary>
        /// State key for Mode, also cleared by CleanUpStateSettings.
        /// </summary>
        private const string AppletMode = "AppletMode";
        private BillTypeOrderMode _mode;
        /// <summary>
        /// Mode is reflects the state of the Applet
        /// </summary>
        public BillTypeOrderMode Mode
        {
            // The first read pulls Mode from applet state and caches it in the field; later reads
            // use the cache once it is non-null.
            get
            {
                if (_mode == null)
                {
                    _mode = GetStateValue<BillTypeOrderMode>(AppletMode);

                }
                return _mode;
            }
            // Writes the field and applet state together, so a fresh instance's getter can recover
            // the mode.
            set
            {
                _mode = value;
                this.SaveStateValue(AppletMode, _mode);
            }
        }
        #endregion

        protected override void CleanUpStateSettings()
        {
            this.ClearStateValue(AppletMode);
            base.CleanUpStateSettings();
        }

        protected override Core.Result SetDefaultValues()
        {
            Result l_r = Result.Success;
            l_r += base.SetDefaultValues();
            return l_r;
        }

        /// <summary>
        /// Mode must be set before the page loads. InitialLoad takes the bill type key from it, and
        /// the load split and OnClickSave use its ColumnName. The title also becomes the window
        /// caption.
        /// </summary>
        public Result InitView(int billTypeKey, string columnName, string title)
        {
            Result l_r = Result.Success;
            Mode = new BillTypeOrderMode(billTypeKey, columnName, title);

            l_r += this.OpenModalWindow(this.PageUrl, m_PAGE_WIDTH, m_PAGE_HEIGHT, title);
            return l_r;
        }

        /// <summary>
        /// Each step runs only if every earlier one succeeded, so a base failure leaves both grids
        /// unbound.
        /// </summary>
        protected override Welririx.Core.Result InitialLoad()
        {
            Result l_r = Result.Success;
            l_r += base.InitialLoad();
            IBillTypeLineItemSetupCollection l_objBillTypeLineItemSetups = ServerApplication.NewComponent<IBillTypeLineItemSetupCollection>();

            if (l_r.IsSuccess)
            {
                l_r += l_objBillTypeLineItemSetups.LoadSpecifiedActiveLineitemSetups(Mode.BillTypeKey, LineItemSetupTypeIndicator.None);
            }

            if (l_r.IsSuccess)
            {
                l_r += LoadLineItemObjectsToOrder(l_objBillTypeLineItemSetups);
            }

            return l_r;
        }

        /// <summary>
        /// Walks the control tree depth-first from p_Parent. A GroupArea's direct children go to
        /// DisableControls one by one, and any other control is searched recursively. Controls
        /// deeper inside a GroupArea are not reached. The walk stops at the first failed Result.
        /// </summary>
        private Result FindChildControl(System.Web.UI.Control p_Parent)
        {
            Result result = Result.Success;
            if (p_Parent != null)
            {
                foreach (System.Web.UI.Control objChildControl in p_Parent.Controls)
                {
                    if (objChildControl is Welririx.UI.Web.Controls.GroupArea)
                    {
                        IEnumerator idDictionaryEnum = objChildControl.Controls.GetEnumerator();
                        while (idDictionaryEnum.MoveNext())
                        {
                            result += DisableControls(idDictionaryEnum);
                            if (!result.IsSuccess)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        result += FindChildControl(objChildControl);
                    }

                    if (!result.IsSuccess)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Disables the enumerator's current control according to its type. A Grid has its add and
        /// delete flags cleared, its OrderIndexColumn emptied and is disabled. A Button is disabled
        /// only if it is the predefined Save button or its ID ends in btnRightShift, btnLeftShift
        /// or btnClear, so other buttons stay usable. Any other WebControl is disabled.
        /// </summary>
        private Result DisableControls(IEnumerator idDictionaryEnum)
        {
            Result functionReturnValue = Result.Success;
            try
            {
                if (idDictionaryEnum.Current is Welririx.UI.Web.Controls.Grid)
                {
                    ((Welririx.UI.Web.Controls.Grid)idDictionaryEnum.Current).CanAdd = false;
                    ((Welririx.UI.Web.Controls.Grid)idDictionaryEnum.Current).CanAdd = false;
                    ((Welririx.UI.Web.Controls.Grid)idDictionaryEnum.Current).CanDelete = false;
                    ((Welririx.UI.Web.Controls.Grid)idDictionaryEnum.Current).Enabled = false;
                    ((Welririx.UI.Web.Controls.Grid)idDictionaryEnum.Current).OrderIndexColumn = "";
                }
                else if (idDictionaryEnum.Current is Welririx.UI.Web.Controls.Button)
                {
                    if (((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).PredefinedType == Welririx.UI.Web.Controls.Button.PredefinedButtons.Save)
                    {
                        ((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).Enabled = false;
                    }

                    if (((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).ID.EndsWith("btnRightShift"))
                    {
                        ((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).Enabled = false;
                    }

                    if (((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).ID.EndsWith("btnLeftShift"))
                    {
                        ((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).Enabled = false;
                    }

                    if (((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).ID.EndsWith("btnClear"))
                    {
                        ((Welririx.UI.Web.Controls.Button)idDictionaryEnum.Current).Enabled = false;
                    }
                }
                else if (idDictionaryEnum.Current is System.Web.UI.WebControls.WebControl)
                {
                    ((System.Web.UI.WebControls.WebControl)idDictionaryEnum.Current).Enabled = false;
                }
            }
            catch (Exception ex)
            {
                // An exception becomes an error Result, which ends FindChildControl's walk.
                functionReturnValue += new Result(this, BillTypeLineItemPrintOrderApplet.ResultCodesApplet.FAILEDOperation, ResultSeverity.Error, ex.Message);
            }

            return functionReturnValue;
        }

        /// <summary>
        /// Every print-order row gets its grid order written into the column named by
        /// Mode.ColumnName, and every unordered row gets 0. This matches the load rule that only
        /// values above zero count as ordered. Each setup is loaded by key, and only that column
        /// changes before Update. Failed results accumulate while the loops go on, but an exception
        /// ends them, and earlier updates are not undone here. The window closes only if everything
        /// succeeded.
        /// </summary>
        public Result OnClickSave()
        {
            Result l_r = Result.Success;
            try
            {
                GridState l_oSelectedRows = GetControlValueContaining<GridState>(m_GRIDPrintOrder);
                GridState l_oRemovedRows = GetControlValueContaining<GridState>(m_GRIDLineItem);
                IBillTypeLineItemSetup l_objBillTypeLineItemSetup;
                foreach (DataRow l_drRow in l_oSelectedRows.Data.Table.Rows)
                {
                    l_objBillTypeLineItemSetup = NewComponent<IBillTypeLineItemSetup>();
                    // Column names differ per grid and must match the tables built in
                    // LoadLineItemObjectsToOrder.
                    l_objBillTypeLineItemSetup.BillTypeLineItemSetupKey = Converter.CastToInt(l_drRow["gcBillTypeLineItemSetupkeyGreaterThanZero"]);
                    l_r += l_objBillTypeLineItemSetup.LoadByKey();
                    l_objBillTypeLineItemSetup.SetDataValue(Mode.ColumnName, l_drRow["gcLineItemPrintOrder"]);
                    l_r += l_objBillTypeLineItemSetup.Update();
                }

                IBillTypeLineItemSetup l_objLineItemSetup;
                foreach (DataRow l_drRow in l_oRemovedRows.Data.Table.Rows)
                {
                    l_objLineItemSetup = NewComponent<IBillTypeLineItemSetup>();
                    l_objLineItemSetup.BillTypeLineItemSetupKey = Converter.CastToInt(l_drRow["gcBillTypeLineItemSetupkeyZero"]);
                    l_r += l_objLineItemSetup.LoadByKey();
                    l_objLineItemSetup.SetDataValue(Mode.ColumnName, 0);
                    l_r += l_objLineItemSetup.Update();
                }

            }
            catch (Exception l_e)
            {
                l_r += new Result(this
                    , ResultCodesApplet.FAILEDOperation
                    , ResultSeverity.Error
                    , Converter.CastToString(l_e.Message));

            }

            if (l_r.IsSuccess)
            {
                l_r += CloseModalView(true, "Save");
            }
            return l_r;
        }

        /// <summary>
        /// Selected print-order rows are found by their order value and moved to the unordered
        /// table, and the remaining rows are renumbered. Example: with orders 1, 2, 3 and row 2
        /// selected, rows 1 and 3 are left, and the second loop renumbers them consecutively in row
        /// order.
        /// </summary>
        public Result OnClickMoveLeft()
        {
            Result l_r = Result.Success;

            GridState l_oLIneItemPrintOrderGrid = GetControlValueContaining<GridState>(m_GRIDPrintOrder);
            GridState l_oLineItemGrid = GetControlValueContaining<GridState>(m_GRIDLineItem);
            DataView l_oLIneItem = l_oLineItemGrid.Data;
            DataView l_oLineItemRemoved = l_oLIneItemPrintOrderGrid.Data;
            int l_iPrintOrder = NullDefault.IntDefault;

            for (int i = 0; i < l_oLIneItemPrintOrderGrid.SelectedRows.Count; i++)
            {
                l_iPrintOrder = Converter.CastToInt(l_oLIneItemPrintOrderGrid.SelectedRows[i].Cells["gcLineItemPrintOrder"].Value);
                DataRow[] rows = l_oLineItemRemoved.Table.Select(" gcLineItemPrintOrder = " + l_iPrintOrder);
                if (rows.Length > 0)
                {
                    // Positional values must follow the unordered table's column order of key,
                    // code, order. The order becomes NullDefault.IntDefault because the row is no
                    // longer ordered.
                    l_oLIneItem.Table.Rows.Add(new object[] {
                        Welririx.Core.Converter.CastToInt(rows[0]["gcBillTypeLineItemSetupkeyGreaterThanZero"]),
                        Welririx.Core.Converter.CastToString(rows[0]["gcLineItem"]),
                        NullDefault.IntDefault});
                    l_oLineItemRemoved.Table.Rows.Remove(rows[0]);
                    l_oLineItemRemoved.Table.AcceptChanges();
                    l_oLIneItem.Table.AcceptChanges();
                }
            }


            // Renumbering waits until after the move loop, because that loop finds rows by their
            // old order values. Numbers start one above NullDefault.IntDefault.
            int i_NewOrder = NullDefault.IntDefault;
            List<DataRow> lstDataRow = l_oLineItemRemoved.Table.Select().ToList();
            if (lstDataRow != null)
            {
                foreach (DataRow dtrow in lstDataRow)
                {
                    i_NewOrder = i_NewOrder + 1;
                    dtrow["gcLineItemPrintOrder"] = i_NewOrder;
                    dtrow.EndEdit();
                }
            }
            if (l_r.IsSuccess)
            {
                // Both grids get their changed tables and are refreshed; the unordered grid is
                // skipped if the print-order update fails.
                l_r += l_oLIneItemPrintOrderGrid.AddData(l_oLineItemRemoved.Table, false);
                l_r += l_oLIneItemPrintOrderGrid.Refresh(true);
            }

            if (l_r.IsSuccess)
            {
                l_r += l_oLineItemGrid.AddData(l_oLIneItem.Table, false);
                l_r += l_oLineItemGrid.Refresh(true);
            }

            return l_r;
        }

        /// <summary>
        /// Selected unordered rows are found by setup key and appended to the print-order table,
        /// numbered on from its row count. Example: with 3 ordered rows and two rows selected, the
        /// new rows get 4 and 5 in selection order.
        /// </summary>
        public Result OnClickMoveRight()
        {
            Result l_r = Result.Success;

            DataRow[] l_oLIneItem;
            GridState l_oLIneItemPrintOrderGrid = GetControlValueContaining<GridState>(m_GRIDPrintOrder);
            GridState l_oLineItemGrid = GetControlValueContaining<GridState>(m_GRIDLineItem);
            DataView l_oLineItemAdded = l_oLineItemGrid.Data;
            DataView l_oLIneItemPrintOrder = l_oLIneItemPrintOrderGrid.Data;
            int l_iLineItemSetupKey = NullDefault.IntDefault;
            int l_iDisplayOrder = NullDefault.IntDefault;
            if (l_oLIneItemPrintOrder != null)
            {
                l_iDisplayOrder = l_oLIneItemPrintOrder.Table.Rows.Count;
            }

            for (int i = 0; i < l_oLineItemGrid.SelectedRows.Count; i++)
            {
                l_iDisplayOrder++;
                l_iLineItemSetupKey = Converter.CastToInt(l_oLineItemGrid.SelectedRows[i].Cells["gcBillTypeLineItemSetupkeyZero"].Value);
                l_oLIneItem = l_oLineItemAdded.Table.Select(" gcBillTypeLineItemSetupkeyZero = " + l_iLineItemSetupKey);

                if (l_oLIneItem.Length > 0)
                {
                    // Positional values follow the print-order table's column order of key, code,
                    // order.
                    l_oLIneItemPrintOrder.Table.Rows.Add(new object[] {
                        Welririx.Core.Converter.CastToInt(l_oLIneItem[0]["gcBillTypeLineItemSetupkeyZero"]),
                        Welririx.Core.Converter.CastToString(l_oLIneItem[0]["gcLineItemZero"]),
                        l_iDisplayOrder});
                    l_oLineItemAdded.Table.Rows.Remove(l_oLIneItem[0]);
                }
            }

            l_oLIneItemPrintOrder.Table.AcceptChanges();
            l_oLineItemAdded.Table.AcceptChanges();

            if (l_r.IsSuccess)
            {
                l_r += l_oLIneItemPrintOrderGrid.ClearSelections();
                l_r += l_oLIneItemPrintOrderGrid.AddData(l_oLIneItemPrintOrder.Table, false);
            }

            if (l_r.IsSuccess)
            {
                l_r += l_oLineItemGrid.ClearSelections();
                l_r += l_oLineItemGrid.AddData(l_oLineItemAdded.Table, false);
            }

            return l_r;
        }

        /// <summary>
        /// Moves every print-order row back to the unordered table with order
        /// NullDefault.IntDefault. Nothing is stored until OnClickSave, which then writes 0 for
        /// these rows.
        /// </summary>
        public Result OnClickClear()
        {
            Result l_r = Result.Success;
            GridState l_oLIneItemPrintOrderGrid = GetControlValueContaining<GridState>(m_GRIDPrintOrder);
            GridState l_oLineItemGrid = GetControlValueContaining<GridState>(m_GRIDLineItem);
            DataView l_oLineItemAdded = l_oLineItemGrid.Data;
            DataView l_oLineItemRemoved = l_oLIneItemPrintOrderGrid.Data;

            foreach (DataRow l_drRow in l_oLineItemRemoved.Table.Rows)
            {
                l_oLineItemAdded.Table.Rows.Add(new object[] {Converter.CastToInt(l_drRow["gcBillTypeLineItemSetupkeyGreaterThanZero"]),
                                                            l_drRow["gcLineItem"],
                                                            NullDefault.IntDefault});
                l_drRow.EndEdit();
            }
            l_oLineItemAdded.Table.AcceptChanges();
            // The print-order rows are cleared only after the loop, since changing the Rows
            // collection while the foreach enumerates it would throw.
            l_oLineItemRemoved.Table.Rows.Clear();
            l_oLineItemRemoved.Table.AcceptChanges();
            if (l_r.IsSuccess)
            {
                l_r += l_oLineItemGrid.AddData(l_oLineItemAdded.Table, false);
                l_oLineItemGrid.Refresh(true);
            }

            if (l_r.IsSuccess)
            {
                l_r += l_oLIneItemPrintOrderGrid.AddData(l_oLineItemRemoved.Table, false);
                l_oLIneItemPrintOrderGrid.Refresh(true);
            }
            return l_r;
        }

        /// <summary>
        /// Builds both grid tables from the loaded setups. A value above zero in Mode.ColumnName
        /// puts a setup in the print-order table, and any other value puts it in the unordered one.
        /// Example: values 3, 0 and 1 give one unordered row and print-order rows sorted 1 then 3;
        /// the gap at 2 stays until a move-left renumbers.
        /// </summary>
        private Result LoadLineItemObjectsToOrder(IBillTypeLineItemSetupCollection objBillTypeLineItemSetups)
        {
            Result l_r = Result.Success;

            // Column order matters because the move and clear handlers add rows as positional
            // arrays of key, code, order.
            DataTable LineItemNotPresent = new DataTable();
            LineItemNotPresent.Columns.Add(new DataColumn("gcBillTypeLineItemSetupkeyZero", typeof(int)));
            LineItemNotPresent.Columns.Add(new DataColumn("gcLineItemZero", typeof(string)));
            LineItemNotPresent.Columns.Add(new DataColumn("gcLineItemPrintOrderZero", typeof(int)));
            DataTable LineItemPresent = new DataTable();
            LineItemPresent.Columns.Add(new DataColumn("gcBillTypeLineItemSetupkeyGreaterThanZero", typeof(int)));
            LineItemPresent.Columns.Add(new DataColumn("gcLineItem", typeof(string)));
            LineItemPresent.Columns.Add(new DataColumn("gcLineItemPrintOrder", typeof(int)));

            Action<DataTable, IBillTypeLineItemSetup, int> action = (x, y, z) =>
            {
                x.Rows.Add(new object[] { y.BillTypeLineItemSetupKey,
                        y.LineItemSetup.Code,
                        z });
            };
            int intPrintOrder;
            foreach (IBillTypeLineItemSetup objBillTypeLineItemSetup in objBillTypeLineItemSetups)
            {
                intPrintOrder = Welririx.Core.Converter.CastToInt(objBillTypeLineItemSetup.GetDataValue(Mode.ColumnName));
                action(intPrintOrder > 0 ? LineItemPresent : LineItemNotPresent, objBillTypeLineItemSetup, intPrintOrder);
            }
            LineItemNotPresent.AcceptChanges();
            // The ordered rows are kept in their order, since move-left renumbers them by row position.
            LineItemPresent.DefaultView.Sort = "gcLineItemPrintOrder";
            // ToTable copies the rows in the view's sorted order into a new table, so the grid
            // receives them ordered by value rather than by load order.
            LineItemPresent = LineItemPresent.DefaultView.ToTable();
            LineItemPresent.AcceptChanges();

            l_r += BindGrid(m_GRIDLineItem, LineItemNotPresent);
            l_r += BindGrid(m_GRIDPrintOrder, LineItemPresent);

            return l_r;
        }

        /// <summary>
        /// Finds a grid by ID and hands it the data. A missing control yields a NOTFOUNDControl
        /// error, and a control of another type makes the direct cast throw.
        /// </summary>
        private Result BindGrid(string id, object data)
        {
            Result result = Result.Success;
            Welririx.UI.Web.Controls.Grid grid = (Welririx.UI.Web.Controls.Grid)this.FindControl(id);
            if (grid != null)
            {
                grid.AddData(data, false);
            }
            else
            {
                result += new Result(this, ResultCodesApplet.NOTFOUNDControl, ResultSeverity.Error, ServerApplication.Strings.LoadLocalString("BillTypeLineItemPrintOrderApplet_LoadLineItemPrintOrderGreaterThanZeroUnabletoFindGrid"));
            }

            return result;
        }

        /// <summary>
        /// Codes for this applet's error Results; FAILEDOperation is a static field, not a
        /// constant.
        /// </summary>
        public struct ResultCodesApplet
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 2;
            public const long NULLGridState = 3;
            public const long FAILEDLoad = 4;
            public static long FAILEDOperation = 1;
        }
    }
}
