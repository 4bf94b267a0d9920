<%@ Control Language="C#" Inherits="Welririx.Billing.BillTypeSurchargeDiscountLineItemSetups" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
Show: <w:DropDownBox id="ddDisplayMode" runat="server" OnChangeRule="OnSelectDisplayMode"/>
<w:GroupArea id="gaSurDisc" runat="server" Title="Surcharge and Discount Line Items">
	<w:DropDownBox id="dpSurDisc" runat="server"/>
	<w:Button id="btnLineItemSetupLink" runat="server" Text="Link Line Items" OnClickRule="OnClickLinkedSurchargeDiscountDropDrown"/>
</w:GroupArea>
