<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:SearchGridLayout id="SearchGridLayout1" runat="server">
	<label>Penalty code <w:EditBox id="ebPenaltyCode" runat="server"/></label>
</w:SearchGridLayout>
<w:Grid id="gdPenaltyCode" runat="server" KeyColumn="PenaltyCode.PenaltyCodeKey">
	<w:GridColumn id="gcCode" runat="server" DataField="PenaltyCode.Code" DisplayName="Code"/>
	<w:GridColumn id="gcDescription" runat="server" DataField="PenaltyCode.Description" DisplayName="Description"/>
</w:Grid>
