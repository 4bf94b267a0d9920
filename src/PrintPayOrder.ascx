<%@ Control Language="C#" Inherits="Welririx.Billing.PrintPayOrder" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="grpButtons" runat="server">
	<w:Button id="btnDefinePrintOrder" runat="server" Text="Print Order" OnClickRule="OnClickBillTypePrintOrder"/>
	<w:Button id="btnDefineCalculationOrder" runat="server" Text="Calculation Order" OnClickRule="OnClickBillTypeCalculationOrder"/>
	<w:Button id="btnDefinePayOrder" runat="server" Text="Pay Order" OnClickRule="OnClickBillTypePayOrder"/>
</w:GroupArea>
