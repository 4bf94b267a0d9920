<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeInsertSetupPage" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><head><title>Billing Insert</title></head>
<body><form id="Form1" runat="server">
<w:GroupArea id="gaBillTypeInsertSetup" runat="server" Title="Bill Insert">
	<label>Insert Type <w:EditBox id="ebInsertType" runat="server" Required="true" Bind="BillTypeInsertSetup.InsertType"/></label><br/>
	<label>Condition Formula <w:EditBox id="ebFormula" runat="server" Bind="BillTypeInsertSetup.ConditionalFormula.HandlerDisplayName"
		OnChangeRule="OnChangeConditionFormula" OnPopupRule="OnBillTypeInsertConditionFormulaPopup" HasPopupButton="true"/></label><br/>
	<label>Insert Order <w:EditBox id="ebInsertOrder" runat="server" DataType="Integer" Bind="BillTypeInsertSetup.InsertOrder"/></label><br/>
	<label>Effective Date <w:EditBox id="ebEffectiveDate" runat="server" DataType="Date" Bind="BillTypeInsertSetup.EffectiveDate"/></label><br/>
	<label>Expire Date <w:EditBox id="ebExpireDate" runat="server" DataType="Date" Bind="BillTypeInsertSetup.ExpireDate"/></label>
</w:GroupArea>
<w:GroupArea id="gpComments" runat="server" Title="Comments">
	<w:HTMLComments id="HTMLComments" runat="server" Bind="BillTypeInsertSetup.Comments"/>
</w:GroupArea>
<w:NavigationBar id="nbBillTypeInsertSetup" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnSaveBillTypeInsertSetup"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close" OnClickRule="OnCloseWindow"/>
</w:NavigationBar>
</form></body></html>
