<%@ Control Language="C#" Inherits="Welririx.Billing.BillTypeLineItems" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaBillLineItems" runat="server" Title="Line Items">
	<w:Label id="lblNonExpiredLineItems" runat="server"/>
	<w:TextTemplate id="ttExpiredLineItems" runat="server">
		<w:Label id="lblExpiredLineItems" runat="server" Text="Show Expired Line Items" OnClickRule="OnShowExpiredLineItems"/>
	</w:TextTemplate>
	<w:Grid id="gdBillLineItems" runat="server" KeyColumn="gcBillTypeLineItemSetup" CanAdd="true" CanDelete="true"
		OnRowAddRuleId="OnAssociateLineItemSetup" OnRowDeleteRuleId="OnDeleteLineItemSetup" OnDoubleClickRuleId="OnClickLineItemEditLink">
		<w:GridColumn id="gcLineItemSetupKey" runat="server" Visible="false"/>
		<w:GridColumn id="gcBillTypeLineItemSetup" runat="server" Visible="false"/>
		<w:GridColumn id="gcLineItems" runat="server" DisplayName="Line Item"/>
		<w:GridColumn id="gcDescription" runat="server" DisplayName="Description"/>
		<w:GridColumn id="gcEffectiveDate" runat="server" DisplayName="Effective"/>
		<w:GridColumn id="gcExpireDate" runat="server" DisplayName="Expires"/>
		<w:GridColumn id="gcTypeIndicator" runat="server" DisplayName="Type"/>
		<w:GridColumn id="gcPrintOrder" runat="server" DisplayName="Print Order"/>
		<w:GridColumn id="gcCalculationOrder" runat="server" DisplayName="Calculation Order"/>
		<w:GridColumn id="gcPrincipalPayOrder" runat="server" DisplayName="Principal Pay Order"/>
		<w:GridColumn id="gcPenaltyPayOrder" runat="server" DisplayName="Penalty Pay Order"/>
	</w:Grid>
	<w:UserControlContainer id="uccButtons" runat="server"/>
</w:GroupArea>
<w:UserControlContainer id="uccSurchargeDiscounts" runat="server"/>
