<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeMessagesSetupPage" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><head><title>Billing Messages</title></head>
<body><form id="Form1" runat="server">
<w:GroupArea id="gaBillTypeMessagesSetup" runat="server" Title="Bill Message">
	<label>Message Code <w:EditBox id="ebMessageCode" runat="server" ReadOnly="true" Bind="BillTypeMessagesSetup.MessageCode"/></label><br/>
	<label>Message <w:EditBox id="ebMessageText" runat="server" ReadOnly="true" Required="true" OnPopupRule="OnMessageSearchPopup" HasPopupButton="true"/></label><br/>
	<label>Effective Date <w:EditBox id="ebEffectiveDate" runat="server" DataType="Date" Bind="BillTypeMessagesSetup.EffectiveDate"/></label><br/>
	<label>Expire Date <w:EditBox id="ebExpireDate" runat="server" DataType="Date" Bind="BillTypeMessagesSetup.ExpireDate"/></label><br/>
	<label>Print Order <w:EditBox id="ebPrintOrder" runat="server" DataType="Integer" Bind="BillTypeMessagesSetup.PrintOrder"/></label><br/>
	<label>Condition Formula <w:EditBox id="ebFormula" runat="server" Bind="BillTypeMessagesSetup.ConditionFormula.HandlerDisplayName"
		OnChangeRule="OnChangeConditionFormula" OnPopupRule="OnBillTypeMessagesConditionFormulaPopup" HasPopupButton="true"/></label>
</w:GroupArea>
<w:NavigationBar id="nbBillTypeMessagesSetup" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnSaveBillTypeMessagesSetup"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close" OnClickRule="OnCloseWindow"/>
</w:NavigationBar>
</form></body></html>
