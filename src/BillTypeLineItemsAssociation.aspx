<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeLineItemsAssociation" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:NavigationBar id="nbrBillTypeLineItemsAssociation" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnAssociateLineItemSetupToBillType"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close"/>
</w:NavigationBar>
<w:GroupArea id="gaSearch" runat="server" Title="Line Item Setups">
	<label>Code <w:EditBox id="ebCode" runat="server"/></label>
	<label>Description <w:EditBox id="ebDescription" runat="server"/></label>
	<w:Button id="btnSearch" runat="server" PredefinedType="Search" OnClickRule="OnSearchLineItemSetupForBillType"/>
	<w:Button id="btnClear" runat="server" PredefinedType="Clear" OnClickRule="OnClearLineItemSetupSearchParameters"/>
	<w:Grid id="grdLIneItemSetup" runat="server" Bind="LineItemSetups" KeyColumn="gcLineItemSetupKey">
		<w:GridColumn id="gcLineItemSetupKey" runat="server" DataField="LineItemSetupKey" Visible="false"/>
		<w:GridColumn id="gcCode" runat="server" DataField="Code" DisplayName="Code"/>
		<w:GridColumn id="gcDescription" runat="server" DataField="Description" DisplayName="Description"/>
		<w:GridColumn id="gcLineItemType" runat="server" DataField="TypeIndicator" DisplayName="Type"/>
		<w:GridColumn id="gcBillingFamily" runat="server" DataField="BillingFamily" DisplayName="Family"/>
		<w:GridColumn id="gcEffectiveDate" runat="server" DataField="EffectiveDate" DisplayName="Effective"/>
		<w:GridColumn id="gcExpireDate" runat="server" DataField="ExpireDate" DisplayName="Expires"/>
		<w:GridColumn id="gcIsDiscount" runat="server" DataField="IsDiscount" DisplayName="Discountable"/>
	</w:Grid>
</w:GroupArea>
</form></body></html>
