<%@ Control Language="C#" Inherits="Welririx.Billing.WaivePenaltyCodePopup" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Code <w:EditBox id="ebPenaltyCode" runat="server"/></label>
	<label>Description <w:EditBox id="ebDescription" runat="server"/></label>
</w:SearchGridLayout>
<w:Grid id="gdPenaltyCode" runat="server" KeyColumn="LineItemSetup.LineItemSetupKey">
	<w:GridColumn id="gcCode" runat="server" DataField="LineItemSetup.Code" DisplayName="Code"/>
	<w:GridColumn id="gcDescription" runat="server" DataField="LineItemSetup.Description" DisplayName="Description"/>
</w:Grid>
