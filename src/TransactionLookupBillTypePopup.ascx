<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Bill type <w:EditBox id="ebBillType" runat="server"/></label>
</w:SearchGridLayout>
<w:Grid id="gdBillType" runat="server" KeyColumn="BillType.BillTypeKey">
	<w:GridColumn id="gcBillType" runat="server" DataField="BillType.BillType" DisplayName="Bill type"/>
	<w:GridColumn id="gcDescription" runat="server" DataField="BillType.Description" DisplayName="Description"/>
	<w:GridColumn id="gcEffectiveDate" runat="server" DataField="BillType.EffectiveDate" DisplayName="Effective"/>
	<w:GridColumn id="gcExpireDate" runat="server" DataField="BillType.ExpireDate" DisplayName="Expires"/>
</w:Grid>
