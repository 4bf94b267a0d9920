<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Code <w:EditBox id="ebCode" runat="server"/></label>
</w:SearchGridLayout>
<w:Grid id="gdLineItemSetup" runat="server" KeyColumn="LineItemSetup.LineItemSetupKey">
	<w:GridColumn id="gcCode" runat="server" DataField="LineItemSetup.Code" DisplayName="Code"/>
	<w:GridColumn id="gcDescription" runat="server" DataField="LineItemSetup.Description" DisplayName="Description"/>
</w:Grid>
