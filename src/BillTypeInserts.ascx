<%@ Control Language="C#" Inherits="BillTypeApplet.BillTypeInserts" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaBillTypeInserts" runat="server" Title="Bill Inserts">
	<w:Grid id="grdBillTypeInserts" runat="server" Bind="BillTypeInsertSetupCollection" KeyColumn="gcBillTypeInsertSetupKey"
		CanAdd="true" CanEdit="true" CanDelete="true" OnRowAddRuleId="OnAddBillTypeInsert" OnRowChangeRuleId="OnChangeBillTypeInsert" OnRowDeleteRuleId="OnDeleteBillTypeInsert">
		<w:GridColumn id="gcBillTypeInsertSetupKey" runat="server" DataField="BillTypeInsertSetupKey" Visible="false"/>
		<w:GridColumn id="gcInsertType" runat="server" DataField="InsertType" DisplayName="Insert Type"/>
		<w:GridColumn id="gcEffectiveDate" runat="server" DataField="EffectiveDate" DisplayName="Effective Date"/>
		<w:GridColumn id="gcExpireDate" runat="server" DataField="ExpireDate" DisplayName="Expire Date"/>
		<w:GridColumn id="gcInsertOrder" runat="server" DataField="InsertOrder" DisplayName="Order"/>
		<w:GridColumn id="gcFormula" runat="server" DataField="FormulaName" DisplayName="Condition Formula"/>
		<w:GridColumn id="gcComments" runat="server" DataField="Comments" DisplayName="Comments"/>
	</w:Grid>
</w:GroupArea>
