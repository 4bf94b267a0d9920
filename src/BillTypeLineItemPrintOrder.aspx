<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeLineItemPrintOrder" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:NavigationBar id="nbPrintOrder" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnClickSave"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close"/>
</w:NavigationBar>
<w:GroupArea id="gaPrintOrder" runat="server">
<table><tr>
	<td>Not ordered
		<w:Grid id="grdLineItem" runat="server" KeyColumn="gcBillTypeLineItemSetupkeyZero">
			<w:GridColumn id="gcBillTypeLineItemSetupkeyZero" runat="server" Visible="false"/>
			<w:GridColumn id="gcLineItemZero" runat="server" DisplayName="Line Item"/>
		</w:Grid></td>
	<td><w:Button id="btnRightShift" runat="server" Text="Move Right" ToolTip="Append the checked line items to the order" OnClickRule="OnClickMoveRight"/><br/>
		<w:Button id="btnLeftShift" runat="server" Text="Move Left" ToolTip="Take the checked line items out of the order" OnClickRule="OnClickMoveLeft"/><br/>
		<w:Button id="btnClear" runat="server" PredefinedType="Clear" ToolTip="Take every line item out of the order" OnClickRule="OnClickClear"/></td>
	<td>Order
		<w:Grid id="grdPrintOrder" runat="server" KeyColumn="gcBillTypeLineItemSetupkeyGreaterThanZero">
			<w:GridColumn id="gcBillTypeLineItemSetupkeyGreaterThanZero" runat="server" Visible="false"/>
			<w:GridColumn id="gcLineItemPrintOrder" runat="server" DisplayName="Order"/>
			<w:GridColumn id="gcLineItem" runat="server" DisplayName="Line Item"/>
		</w:Grid></td>
</tr></table>
</w:GroupArea>
</form></body></html>
