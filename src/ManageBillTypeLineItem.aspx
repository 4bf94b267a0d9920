<%@ Page Language="C#" Inherits="Welririx.Billing.ManageBillTypeLineItem" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:GroupArea id="gaLineItemApplication" runat="server" Title="Line Item Application">
	<w:TextTemplate id="ttLineItem" runat="server"/>
	Show: <w:DropDownBox id="ddDisplayMode" runat="server" OnChangeRule="OnSelectDisplayMode"/>
	<table><tr><td valign="top">
		<w:Grid id="grdNonDiscountedLineItem" runat="server" KeyColumn="gcNonDiscountedBillTypeLineItemSetupkey">
			<w:GridColumn id="gcNonDiscountedLineItem" runat="server" DisplayName="Line Item"/>
			<w:GridColumn id="gcNonDiscountedDescription" runat="server" DisplayName="Description"/>
			<w:GridColumn id="gcNonDiscountedBillTypeLineItemSetupkey" runat="server" Visible="false"/>
			<w:GridColumn id="gcNonDiscountedIsDiscount" runat="server" DisplayName="Discounted"/>
			<w:GridColumn id="gcLeftLineItemType" runat="server" DisplayName="Type"/>
			<w:GridColumn id="gcLeftEffective" runat="server" DisplayName="Effective"/>
			<w:GridColumn id="gcLeftExpire" runat="server" DisplayName="Expire"/>
		</w:Grid>
	</td><td valign="middle">
		<w:Button id="btnRightShift" runat="server" Text="&gt;" ToolTip="Link the selected line items" OnClickRule="OnClickMoveRight"/><br/>
		<w:Button id="btnLeftShift" runat="server" Text="&lt;" ToolTip="Unlink the selected line items" OnClickRule="OnClickMoveLeft"/><br/>
		<w:Button id="btnClear" runat="server" Text="&lt;&lt;" ToolTip="Unlink all line items" OnClickRule="OnClickClear"/>
	</td><td valign="top">
		<w:Grid id="grdDiscounted" runat="server" KeyColumn="gcBillTypeLineItemSetupkey">
			<w:GridColumn id="gcLineItem" runat="server" DisplayName="Line Item"/>
			<w:GridColumn id="gcDescription" runat="server" DisplayName="Description"/>
			<w:GridColumn id="gcBillTypeLineItemSetupkey" runat="server" Visible="false"/>
			<w:GridColumn id="gcIsDiscount" runat="server" DisplayName="Discounted"/>
			<w:GridColumn id="gcRightLineItemType" runat="server" DisplayName="Type"/>
			<w:GridColumn id="gcRightEffective" runat="server" DisplayName="Effective"/>
			<w:GridColumn id="gcRightExpire" runat="server" DisplayName="Expire"/>
		</w:Grid>
	</td></tr></table>
</w:GroupArea>
<w:NavigationBar id="nbBillType" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnClickSave"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close"/>
</w:NavigationBar>
</form></body></html>
