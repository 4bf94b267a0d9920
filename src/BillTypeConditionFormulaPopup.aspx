<%@ Page Language="C#" Inherits="Welririx.Billing.BillTypeConditionFormulaPopup" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html>
<head><title>Formula Popup</title></head>
<body>
<form runat="server">
	<w:Grid id="grdFormula" runat="server" KeyColumn="gcIntName" OnDoubleClickRuleId="OnDblClickGrid">
		<w:GridColumn id="gcDispName" runat="server" DisplayName="Formula"/>
		<w:GridColumn id="gcIntName" runat="server" DisplayName="Key"/>
	</w:Grid>
	<%-- Edit and Delete act on the ticked row: the grid raises the rule, so Edit gets the row's key and Delete its delete mark. --%>
	<script>function formulaRow(r, del) { var c = document.querySelector('input[name="grdFormula$sel"]:checked'); if (!c) return false;
		return wx(r, 'grdFormula', '', del ? { 'grdFormula$del': c.value } : null); }</script>
	<w:NavigationBar id="PageNavBar" runat="server">
		<w:Button id="btnSelect" runat="server" Text="Select" OnClickRule="OnNavigationSelect"/>
		<w:Button id="btnNew" runat="server" PredefinedType="New" OnClickRule="OnClickNewFormula"/>
		<button type="button" class="wx-button" data-rule="OnClickEditFormula" data-source="grdFormula" onclick="return formulaRow('OnClickEditFormula')">Edit</button>
		<button type="button" class="wx-button" data-rule="OnClickDeleteFormula" data-source="grdFormula" onclick="return formulaRow('OnClickDeleteFormula', true)">Delete</button>
	</w:NavigationBar>
</form>
</body>
</html>
