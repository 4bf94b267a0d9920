<%@ Control Language="C#" Inherits="Welririx.Billing.BillTypeComments" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="GroupArea1" runat="server" Title="Comments">
	<w:HTMLComments id="HTMLComments" runat="server" Bind="BillType.Comments"/>
</w:GroupArea>
