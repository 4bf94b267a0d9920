using System;
using Welririx.UI.Web;
using Welririx.Core;

namespace Welririx.Billing
{
	/// <summary>
	/// Summary description for ManageBillType.
	/// </summary>
	public class ManageBillType : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Fields bound by ID from the markup; chkShowFuture and chkShowExpire are the filter check
		/// boxes for trBillType.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox gbHeader;
		protected Welririx.UI.Web.Controls.EditBox ebKeyword;
		protected Welririx.UI.Web.Controls.NavigationBar nbHeader;
		protected Welririx.UI.Web.Controls.CheckBox chkShowFuture;
		protected Welririx.UI.Web.Controls.CheckBox chkShowExpire;
		protected Welririx.UI.Web.Controls.GroupBox gbtreelContainer;
		protected Welririx.UI.Web.Controls.Tree trBillType;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Page_Load is hooked up in InitializeComponent, which has to run before base.OnInit
		/// raises further events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
