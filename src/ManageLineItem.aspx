<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<html><body><form runat="server">
<w:NavigationBar id="nbLineItem" runat="server">
	<w:Button id="btnSave" runat="server" PredefinedType="Save" OnClickRule="OnClickSave"/>
	<w:Button id="btnClose" runat="server" PredefinedType="Close"/>
</w:NavigationBar>
<w:GroupArea id="gaLineItem" runat="server" Title="Line Item Setup">
	<label>Code <w:EditBox id="ebCode" runat="server" Bind="LineItemSetup.Code" Required="true"/></label>
	<label>Description <w:EditBox id="ebDescription" runat="server" Bind="LineItemSetup.Description" Required="true"/></label><br/>
	<label>Effective <w:EditBox id="ebEffectiveDate" runat="server" Bind="LineItemSetup.EffectiveDate" DataType="Date" Required="true"/></label>
	<label>Expires <w:EditBox id="ebExpireDate" runat="server" Bind="LineItemSetup.ExpireDate" DataType="Date"/></label><br/>
	<label>Type <w:DropDownBox id="ddTypeIndicator" runat="server" Bind="LineItemSetup.TypeIndicator">
		<w:DropDownItem runat="server" Text="Principal" Value="1"/><w:DropDownItem runat="server" Text="Penalty" Value="2"/>
		<w:DropDownItem runat="server" Text="Adjustment" Value="3"/><w:DropDownItem runat="server" Text="Other" Value="4"/>
		<w:DropDownItem runat="server" Text="Discount/Penalty" Value="5"/>
	</w:DropDownBox></label>
	<label>Charge <w:DropDownBox id="ddOneOffTypeIndicator" runat="server" Bind="LineItemSetup.OneOffTypeIndicator">
		<w:DropDownItem runat="server" Text="Normal" Value="0"/><w:DropDownItem runat="server" Text="One-off" Value="1"/>
		<w:DropDownItem runat="server" Text="Surcharge" Value="2"/><w:DropDownItem runat="server" Text="Discount" Value="3"/>
	</w:DropDownBox></label>
	<label>Discountable <w:DropDownBox id="ddIsDiscount" runat="server" Bind="LineItemSetup.IsDiscount">
		<w:DropDownItem runat="server" Text="No" Value="0"/><w:DropDownItem runat="server" Text="Yes" Value="4"/>
	</w:DropDownBox></label>
	<label>Designation <w:EditBox id="ebDesignation" runat="server" Bind="LineItemSetup.Designation" MaxLength="2"/></label>
</w:GroupArea>
</form></body></html>
