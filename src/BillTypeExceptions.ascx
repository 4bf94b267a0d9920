<%@ Control Language="C#" Inherits="BillTypeApplet.BillTypeExceptions" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaBillExceptions" runat="server" Title="Batch Process Exceptions">
	<w:Button id="btnAddUserExceptionCode" runat="server" Text="Add Exception Codes" OnClickRule="OnAddUserExceptionCode"/>
	<w:Grid id="grdBillExceptions" runat="server" Bind="BatchProcessExceptionCollection" KeyColumn="gcBatchProcessExceptionKey"
		CanEdit="true" InlineEdit="true" CanDelete="true"
		OnRowChangeRuleId="OnChangeBatchProcessException" OnRowDeleteRuleId="OnDeleteBatchProcessException">
		<w:GridColumn id="gcCode" runat="server" DataField="UserExceptionCode.Code" DisplayName="Exception Code"/>
		<w:GridColumn id="gcDescription" runat="server" DataField="UserExceptionCode.Description" DisplayName="Description"/>
		<w:GridColumn id="gcProceedTo" runat="server" DataField="SeverityLevel" DisplayName="Proceed To"
			ToolTip="Notify, Warning3 or FailPayment (Warning3 and FailPayment for validation exceptions only)"/>
		<w:GridColumn id="gcBatchProcessExceptionKey" runat="server" DataField="BatchProcessExceptionKey" Visible="false"/>
	</w:Grid>
</w:GroupArea>
