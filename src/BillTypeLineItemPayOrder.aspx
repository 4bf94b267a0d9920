<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeLineItemPayOrder" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:NavigationBar id="nbPayOrder" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnClickSave"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close"/>
</w:NavigationBar>
<w:GroupArea id="gaBillTypeLineItemPayOrder" runat="server" Title="Pay Order (move the rows up or down)">
	<w:Grid id="grdPayOrder" runat="server" KeyColumn="gcPayOrderUnique" OrderIndexColumn="gcPayOrderUnique">
		<w:GridColumn id="gcPayOrderUnique" runat="server" DisplayName="Pay Order"/>
		<w:GridColumn id="gcLineItemSetupkey" runat="server" Visible="false"/>
		<w:GridColumn id="gcLineItem" runat="server" DisplayName="Line Item"/>
		<w:GridColumn id="gcDescription" runat="server" DisplayName="Description"/>
		<w:GridColumn id="gcType" runat="server" DisplayName="Principal / Penalty"/>
		<w:GridColumn id="gcDiscount" runat="server" DisplayName="One-Off Option"/>
		<w:GridColumn id="gcPrincipalOrder" runat="server" DisplayName="Saved Principal Order"/>
		<w:GridColumn id="gcpenaltyOrder" runat="server" DisplayName="Saved Penalty Order"/>
		<w:GridColumn id="gcBilltypeLineItemSetupkey" runat="server" Visible="false"/>
	</w:Grid>
</w:GroupArea>
</form></body></html>
