<%@ Page Language="C#" Inherits="Welririx.Billing.UpdateBillTypeInformation" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:NavigationBar id="NavigationBar1" runat="server"><w:GroupArea id="gaButtons" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnClickSaveBillType"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close" OnClickRule="OnCloseBillType"/>
</w:GroupArea></w:NavigationBar>
<w:GroupArea id="gaHeader" runat="server" Title="Bill Type">
	<label>Bill type <w:EditBox id="ebBillType" runat="server" Bind="BillType.Name" Required="true" HasPopupButton="true" OnPopupRule="OnBillTypePopup"/></label>
	<label>Description <w:EditBox id="ebDesc" runat="server" Bind="BillType.Description"/></label>
	<label>Bill correspondence setup <w:EditBox id="ebBillCorrespondenceSetup" runat="server" Bind="BillType.CorrespondenceProcessSetup.Name" ReadOnly="true" HasPopupButton="true" OnPopupRule="OnClickBillCorrespondenceSetup"/></label>
	<w:Label id="lblFamily" runat="server" Text="Family"/>
	<w:DropDownBox id="ddFamily" runat="server" Bind="BillType.BillingFamily" Enabled="false">
		<w:DropDownItem runat="server" Text="CDR" Value="1"/><w:DropDownItem runat="server" Text="Sundry" Value="2"/>
		<w:DropDownItem runat="server" Text="Tax" Value="3"/><w:DropDownItem runat="server" Text="Utility" Value="4"/>
		<w:DropDownItem runat="server" Text="One Time" Value="5"/><w:DropDownItem runat="server" Text="Transfer Out" Value="6"/>
	</w:DropDownBox>
	<w:CheckBox id="cbInterimBillRun" runat="server" Bind="BillType.InterimBillRun" Text="Interim bill run"/>
</w:GroupArea>
<w:TabPane id="tbBillInfo" runat="server">
	<w:TabPage id="tbBill" runat="server" Title="Details" OnClickRule="swap_BillTypeDetailSection"/>
	<w:TabPage id="tbDelinquency" runat="server" Title="Delinquency" OnClickRule="swap_DelinquencySection"/>
	<w:TabPage id="tbLineItems" runat="server" Title="Line Items" OnClickRule="swap_LineItemSetupSection"/>
	<w:TabPage id="tbExceptions" runat="server" Title="Exceptions" OnClickRule="swap_ExceptionSection"/>
	<w:TabPage id="tbInserts" runat="server" Title="Inserts" OnClickRule="swap_InsertsSetup"/>
	<w:TabPage id="tbMessages" runat="server" Title="Messages" OnClickRule="swap_MessagesSetup"/>
	<w:TabPage id="tbComments" runat="server" Title="Comments" OnClickRule="swap_CommentSection"/>
</w:TabPane>
</form></body></html>
