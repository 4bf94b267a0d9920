<%@ Control Language="C#" Inherits="BillTypeApplet.BillTypeMessages" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaBillTypeMessages" runat="server" Title="Bill Messages">
	<w:Grid id="grdBillTypeMessages" runat="server" Bind="BillTypeMessagesSetupCollection" KeyColumn="gcBillTypeMessagesSetupKey"
		CanAdd="true" CanEdit="true" CanDelete="true" OnRowAddRuleId="OnAddBillTypeMessage" OnRowChangeRuleId="OnChangeBillTypeMessage" OnRowDeleteRuleId="OnDeleteBillTypeMessage">
		<w:GridColumn id="gcBillTypeMessagesSetupKey" runat="server" DataField="BillTypeMessagesSetupKey" Visible="false"/>
		<w:GridColumn id="gcMessage" runat="server" DataField="MessageText" DisplayName="Message"/>
		<w:GridColumn id="gcEffectiveDate" runat="server" DataField="EffectiveDate" DisplayName="Effective Date"/>
		<w:GridColumn id="gcExpireDate" runat="server" DataField="ExpireDate" DisplayName="Expire Date"/>
		<w:GridColumn id="gcPrintOrder" runat="server" DataField="PrintOrder" DisplayName="Print Order"/>
		<w:GridColumn id="gcFormula" runat="server" DataField="FormulaName" DisplayName="Condition Formula"/>
	</w:Grid>
</w:GroupArea>
