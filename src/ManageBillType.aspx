<%@ Page Language="C#" Inherits="Welririx.Billing.ManageBillType" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:GroupBox id="gbHeader" runat="server" Title="Bill Type Setup">
	<label>Keyword <w:EditBox id="ebKeyword" runat="server"/></label>
	<w:NavigationBar id="nbHeader" runat="server"><w:Button id="btnSearch" runat="server" PredefinedType="Search" OnClickRule="OnClickBillTypeKeywordSearch"/></w:NavigationBar>
	<w:CheckBox id="chkShowFuture" runat="server" Text="Show future" OnClickRule="OnClickShowFutureBillType"/>
	<w:CheckBox id="chkShowExpire" runat="server" Text="Show expired" OnClickRule="OnClickShowExpiredBillType"/>
</w:GroupBox>
<w:GroupBox id="gbtreelContainer" runat="server">
	<w:Tree id="trBillType" runat="server" RootNodeId="Root" RootText="Bill Types"/>
</w:GroupBox>
</form></body></html>
