/*
 * Runs a modal popup that lists the formulas attached to one event of a business object, stored as
 * event handlers, and lets the user add, edit, delete or pick one. InitView saves the owner
 * moniker, event name and three grid access IDs into applet state and opens the popup. The grid
 * loader and the add and edit handlers read these values back, so InitView must come first. The
 * grid is rebuilt on initial load, after each add or edit window closes and after a blocked
 * delete. Picking a row closes the popup with the grid state.
 */
namespace Welririx.Billing
{
	using System;
	using System.Data;

	using Welririx.Common;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	
	public class BillTypeFormulaPopupApplet : ChildVisualApplet
	{
		/// <summary>
		/// defines a set of Result Codes to be used within this Applet
		/// </summary>
		public struct ResultCodesApplet
		{
			/// <summary>
			/// Codes for the error Results built below: FAILEDOperation when a handler can't be
			/// loaded for delete, FAILEDLoad when the event or its handlers fail to load, and
			/// NULLGridState when the grid has no state.
			/// </summary>
			public const long FAILEDOperation = 1;
			public const long FAILEDLoad = 2;
			public const long NULLGridState = 3;
			public static long NULLComponent;
		}

		#region constants

		/// <summary>
		/// Monikers passed to NewComponent and CallChildApplet to create the event, the event
		/// handler and the child applet that edits a formula.
		/// </summary>
		public const string m_WELRIRIX_EVENTMoniker = "Welririx.Core.WelririxEvent";
		public const string m_EVENT_HANDLERMoniker = "Welririx.Core.EventHandler";
		public const string m_CODEEVENTApplet = "Welririx.EventMaintenance.CodeEventApplet";
		public const string m_PAGEURL = "BillTypeConditionFormulaPopup.aspx";
		/// <summary>
		/// Grid control ID. It must equal the grdFormula ID in BillTypeConditionFormulaPopup for
		/// FindControl and GetControlValue to reach the grid.
		/// </summary>
		public const string m_GRIDFORMULA = "grdFormula";

		//for grid access
		public const string m_ADDACCESS = "AddAccess";
		/// <summary>
		/// State keys for the access IDs that InitView stores and the grid loader applies as add,
		/// edit and delete access.
		/// </summary>
		public const string m_UPDATEACCESS = "UpdAccess";
		public const string m_DELETEACCESS = "DeleteAccess";

		//session variable names (located at Type Level)
		public const string m_OWNER = "Owner";
		public const string m_EVTNAME = "EvtName";

		#endregion

		#region Properties

		protected override string PageUrl
		{
			get
			{
				// Built on every read. For example, a PagePath of /Billing gives
				// /Billing/BillTypeConditionFormulaPopup.aspx, and a PagePath ending in a slash
				// would give a double slash.
				string url = PagePath;
				url += "/";
				url += m_PAGEURL;

				return url;
			}
		}

		#endregion

		#region Methods that handle the applets life cycle

		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;

			res += base.SetDefaultValues();

			return res;
		}

		protected override void CleanUpStateSettings()
		{
			// Clears the same five keys InitView saves, before the base cleanup, so a later
			// InitView can't pick up stale owner, event or access values.
			this.ClearStateValue(m_OWNER);
			this.ClearStateValue(m_EVTNAME);
			this.ClearStateValue(m_ADDACCESS);
			this.ClearStateValue(m_UPDATEACCESS);
			this.ClearStateValue(m_DELETEACCESS);

			base.CleanUpStateSettings();
		}

		public Result InitView(string p_Owner, string p_EvtName, 
			string p_PopupTitle, int p_AddAccess, int p_UpdAccess, int p_DelAccess)
		{
			Result res = Result.Success;

			//save the access on the old session
			this.SaveStateValue(m_ADDACCESS, p_AddAccess);
			this.SaveStateValue(m_UPDATEACCESS, p_UpdAccess);
			this.SaveStateValue(m_DELETEACCESS, p_DelAccess);

			this.SaveStateValue(m_OWNER, p_Owner);
			this.SaveStateValue(m_EVTNAME, p_EvtName);

			// Equals is called on the title, so callers ask for the default title with
			// NullDefault.StringDefault rather than null. Both branches open the same 600 by 473
			// window at PageUrl.
			if (!p_PopupTitle.Equals(NullDefault.StringDefault))
			{
				//do set the popup title as given by client
				res += base.OpenModalWindow(this.PageUrl, 600, 473, p_PopupTitle);
			}
			else
			{
				//do use the default popup formula title
				res += base.OpenModalWindow(this.PageUrl, 600, 473, 
					ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_FormulaPopup"));
			}

			return res;
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			
			//do inherited initail load
			res += base.InitialLoad();

			// The grid is filled only after a successful base load; a base failure is returned as
			// is.
			if (res.IsSuccess)
			{
				res += this.LoadGridForFormulaPopUp();
			}
			
			return res;
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Opens the code event applet on the formula whose handler key is p_Key. Its argument list
		/// differs from OnClickNewFormula only by the appended empty string and key.
		/// OnCloseFormulaManipulationWindow is the callback that rebuilds the grid when the child
		/// closes.
		/// </summary>
		public Result OnClickEditFormula(string p_Key)
		{
			Result res = Result.Success;
			
			//get the session on the value
			object objVal = null;
			this.GetSessionStateValue(m_OWNER, "str", out objVal);
			string sOwner = Converter.CastToString(objVal);

			this.GetSessionStateValue(m_EVTNAME, "str", out objVal);
			string sEvtName = Converter.CastToString(objVal);

			//editing a formula
			res += base.CallChildApplet(BillTypeFormulaPopupApplet.m_CODEEVENTApplet, 
				new EventDelegate(this.OnCloseFormulaManipulationWindow), 
				new Object[]{sOwner, sEvtName, "component", "", p_Key});

			return res;
		}

		public Result OnClickNewFormula()
		{
			Result res = Result.Success;

			//get the session on the value
			object objVal = null;
			this.GetSessionStateValue(m_OWNER, "str", out objVal);
			string sOwner = Converter.CastToString(objVal);

			this.GetSessionStateValue(m_EVTNAME, "str", out objVal);
			string sEvtName = Converter.CastToString(objVal);

			//adding a new formula
			res += base.CallChildApplet(BillTypeFormulaPopupApplet.m_CODEEVENTApplet,
				new EventDelegate(this.OnCloseFormulaManipulationWindow), 
				new Object[]{sOwner, sEvtName, "component" });

			return res;
		}

		/// <summary>
		/// alt. to double clicking grid row, selecting grid row then navigating in close modal window
		/// </summary>
		public Result OnNavigationSelect()
		{
			Result res = Result.Success;

			// The grid state itself becomes the popup's result, for the caller to read the chosen
			// row from. Without it, a NULLGridState error is added and CloseModalView is not
			// called.
			Object oGSObject = base.GetControlValue(BillTypeFormulaPopupApplet.m_GRIDFORMULA);
			if (oGSObject != null)
			{
				GridState gsFormula = (GridState) oGSObject;
			
				res += base.CloseModalView(gsFormula);
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
					ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_OnNavigationSelectFormulaNotFound"));
			}

			return res;
		}

		/// <summary>
		/// when you double click on a grid row, the currently selected record in the grid
		/// is loaded returned in this modal window
		/// </summary>
		public Result OnDblClickGrid()
		{
			Result res = Result.Success;

			// Same path as OnNavigationSelect; only the error text differs.
			Object oGSObject = base.GetControlValue(BillTypeFormulaPopupApplet.m_GRIDFORMULA);
			if (oGSObject != null)
			{
				GridState gsFormula = (GridState) oGSObject;
	
				res += base.CloseModalView(gsFormula);
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
					ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_OnDblClickGridFormulaNotFound"));
			}
			return res;
		}

		public Result OnClickDeleteFormula()
		{
			Result res = Result.Success;

			Object oGSObject = base.GetControlValue(BillTypeFormulaPopupApplet.m_GRIDFORMULA);
			if (oGSObject != null)
			{
				GridState gsFormula = (GridState) oGSObject;
			
				// The handler key is the first entry of the grid's DeletedKeys, so the grid must
				// have marked a row for deletion. For example, DeletedKeys of [42] deletes handler
				// 42.
				int nHandlerKey = Converter.CastToInt(gsFormula.DeletedKeys[0]);
	
				IEventHandler evtHandler = base.NewComponent(BillTypeFormulaPopupApplet.m_EVENT_HANDLERMoniker, base.CurrentUser) as IEventHandler;
				if (evtHandler != null)
				{
					evtHandler.HandlerKey = nHandlerKey;
					res += evtHandler.Load();
	
					if (res.IsSuccess)
					{
						// The delete runs in a transaction on the loaded handler. Commit follows
						// only if begin and delete both succeeded; any other outcome goes to the
						// else branch and its rollback.
						res += evtHandler.BeginTransaction();
						if (res.IsSuccess)
						{
							res += evtHandler.Delete();
						}
						if (res.IsSuccess)
						{
							res += evtHandler.CommitTransaction();							
						}
						else
						{
							//if fk constraint violated display msg
							if (res.Code == 6011
								|| res.Code == 6012 
								)
							{
								// For codes 6011 and 6012 the failure is swapped for Success, so
								// the user gets a message box and a rebuilt grid instead of an
								// error Result; other failure codes are kept. The rollback below
								// runs in both cases.
								res = Result.Success;
							
								string sMessage = base.LoadLocalString("FKConstraintViolation", new string[0]);
								res += base.OpenMessageBox(sMessage);
								
								//reload the grid, so the formula that was not deleted is listed again
								res += this.LoadGridForFormulaPopUp();
							}

							//any exception, rollback the transaction
							res += evtHandler.RollBackTransaction();
						}
					}
					else
					{
						// Handler load failed, so no transaction was begun.
						res += new Result(this, ResultCodesApplet.FAILEDOperation, ResultSeverity.Error,
							ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_OnClickDeleteFormulaComponentLoadFailed"));
					}
				}
				else
				{
					// NewComponent gave null or an object that the as cast could not turn into
					// IEventHandler.
					res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
						ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_OnClickDeleteFormulaNullComponent"));
				}
			}
			else
			{
				res += new Result(this, ResultCodesApplet.NULLGridState, ResultSeverity.Error,
					ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_OnClickDeleteFormulaFomulaNotFound"));
			}
			
			return res;
		}

		/// <summary>
		/// refresh the formula grid
		/// </summary>
		public Result OnCloseFormulaManipulationWindow(params object[] p_parms)
		{
			Result res = Result.Success;

		    // The params are ignored: whatever the child passes back, the grid is rebuilt from the
		    // stored owner and event.
		    res += LoadGridForFormulaPopUp();
		
			return res;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Loads the event named by the stored owner and event name, then its associated handlers.
		/// It writes one row per handler, with gcIntName set to HandlerKey and gcDispName to
		/// HandlerDisplayName. Error Results are added only when a load fails or the handler
		/// collection is null.
		/// </summary>
		private Result LoadGridForFormulaPopUp()
		{
			Result res = Result.Success;

			Object objVal = null;
			this.GetSessionStateValue(m_OWNER, "str", out objVal);
			//p_Owner = full moniker class
			string sOwner = Converter.CastToString(objVal);

			this.GetSessionStateValue(m_EVTNAME, "str", out objVal);
			//p_EvtName = eventhandler name within the businessobject
			string sEvtName = Converter.CastToString(objVal);

			//create a data table to serve as the source data for the gird
			DataTable dtFormula = new DataTable();
			dtFormula.Columns.Add("gcDispName");
			dtFormula.Columns.Add("gcIntName");

			//instantiate an event
			IWelririxEvent evtEvent = this.NewComponent(BillTypeFormulaPopupApplet.m_WELRIRIX_EVENTMoniker, base.CurrentUser) as IWelririxEvent;
			if (evtEvent != null)
			{
				// The event is found by family and component name, both split out of the owner
				// moniker, plus the event name.
				evtEvent.ProductFamilyName = Moniker.GetFamilyName(sOwner);
				evtEvent.BusinessObjectName = Moniker.GetCompName(sOwner);
				evtEvent.Name = sEvtName;
				res += evtEvent.Load();

				if (res.IsSuccess)
				{
					//load the associated event handlers
					res += evtEvent.AssociatedEvents.Load();

					if (res.IsSuccess)
					{
						//iterate the event collection
						IEventHandlerCollection evtHandlerCol = evtEvent.AssociatedEvents;
						if (evtHandlerCol != null)
						{
							//populate the data table
							foreach(IEventHandler evtHandler in evtHandlerCol)
							{
								//add an record
								DataRow dr = dtFormula.NewRow();
								dr["gcIntName"] = evtHandler.HandlerKey;
								dr["gcDispName"] = evtHandler.HandlerDisplayName;
								dtFormula.Rows.Add(dr);
							}

							// When the grid control is present, its key column is set to
							// gcIntName, so row keys are handler keys, and the access IDs are set
							// before the rows are added. Otherwise the rows go into the grid state
							// from GetControlValue, and neither key column nor access IDs are set.
							Grid grdFormula = (Grid) this.FindControl(BillTypeFormulaPopupApplet.m_GRIDFORMULA);
							if (grdFormula != null)
							{
								//get the access on the session
								GetSessionStateValue(m_ADDACCESS, "i", out objVal);
								int nAddAccess = Converter.CastToInt(objVal);

								GetSessionStateValue(m_UPDATEACCESS, "i", out objVal);
								int nUpdAccess = Converter.CastToInt(objVal);

								GetSessionStateValue(m_DELETEACCESS, "i", out objVal);
								int nDelAccess = Converter.CastToInt(objVal);

								//add the data to the grid
								grdFormula.KeyColumn = "gcIntName";
								grdFormula.AddAccessID = nAddAccess;
								grdFormula.EditAccessID = nUpdAccess;
								grdFormula.DeleteAccessID = nDelAccess;
								grdFormula.AddData(dtFormula, false);
							}
							else
							{
								GridState gsFormula = (GridState) this.GetControlValue(BillTypeFormulaPopupApplet.m_GRIDFORMULA);

								//add the data to the grid
								gsFormula.AddData(dtFormula, false);
							}
						}
						else
						{
							res += new Result(this, ResultCodesApplet.NULLComponent, ResultSeverity.Error,
								ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_InitialLoadNullCollection"));
						}
					}
					else
					{
						res += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
							ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_InitialLoadLoadFail"));
					}
				}
				else
				{
					res += new Result(this, ResultCodesApplet.FAILEDLoad, ResultSeverity.Error,
						ServerApplication.Strings.LoadLocalString("BillTypeFormulaPopupApplet_InitialLoadLoadFail"));
				}
			}
			return res;
		}

		/// <summary>
		/// Reads a state value with a fallback chosen by type code: "i" gives
		/// NullDefault.IntDefault, "str" gives NullDefault.StringDefault, "dt" gives
		/// NullDefault.DateTimeDefault, and any other code gives null. A non-null stored value
		/// replaces the fallback without a type check. For example, reading m_OWNER before InitView
		/// yields NullDefault.StringDefault.
		/// </summary>
		private void GetSessionStateValue(string p_SessionVarName, string p_DataType, out object p_objValue)
		{
			//default values
			Object oOut = null;
			Object oVal = null;

			//check for null default
			switch (p_DataType)
			{
				case "i":
					oOut = NullDefault.IntDefault;
					break;
				case "str":
					oOut = NullDefault.StringDefault;
					break;
				case "dt":
					oOut = NullDefault.DateTimeDefault;
					break;
			}
			
			oVal = base.GetStateValue(p_SessionVarName);
			if (oVal != null)
			{
				oOut = oVal;
			}

			p_objValue = oOut;
		}
		#endregion

	}
}
