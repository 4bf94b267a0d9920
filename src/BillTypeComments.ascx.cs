namespace Welririx.Billing
{
	using System;

	using Welririx.Core;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	
	
	/// <summary>
	/// User control for a bill type's comments; it only declares the comments control and its group
	/// area, and the markup fills them.
	/// </summary>
	public class BillTypeComments : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments;
		protected Welririx.UI.Web.Controls.GroupArea GroupArea1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The Load handler is attached before base.OnInit so it is in place before the Load
			// event fires.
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
