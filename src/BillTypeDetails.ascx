<%@ Control Language="C#" Inherits="Welririx.Billing.BillTypeDetails" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaCriteria" runat="server" Title="Details">
	<w:Label id="lblAttributes" runat="server" Text="Attributes"/>
	<label>Effective date <w:EditBox id="ebEffectiveDate" runat="server" Bind="BillType.EffectiveDate" DataType="Date" Required="true"/></label>
	<label>Expire date <w:EditBox id="ebExpireDate" runat="server" Bind="BillType.ExpireDate" DataType="Date"/></label>
	<label>Condition formula <w:EditBox id="ebCondition" runat="server" Bind="BillType.ConditionFormula.HandlerDisplayName" HasPopupButton="true" OnPopupRule="OnBillTypeConditionFormula" OnChangeRule="OnChangeConditionFormula"/></label>
	<label>View bill image formula <w:EditBox id="ebViewBillImage" runat="server" Bind="BillType.ViewBillImageFormula.HandlerDisplayName" HasPopupButton="true" OnPopupRule="OnBillTypeViewBillImageFormula" OnChangeRule="OnChangeBillImageFormula"/></label>
	<label>Pay order <w:EditBox id="ebPayOrder" runat="server" Bind="BillType.PayOrder" DataType="Integer"/></label>
</w:GroupArea>
<w:GroupArea id="gaBillOptions" runat="server" Title="Billing Options">
	<w:Label id="lblBillingOptions" runat="server" Text="Billing options"/>
	<w:CheckBox id="chkBillPeriod" runat="server" Bind="BillType.BillPeriod" Text="Bill period"/>
	<w:CheckBox id="useWinterAverage" runat="server" Bind="BillType.UseWinterAverage" Text="Use winter average"/>
	<w:Label id="lblTrackBillReadings" runat="server" Text="Track billed readings"/>
	<w:DropDownBox id="ddBilledReadings" runat="server" Bind="BillType.ReadingsTracked"/>
	<w:CheckBox id="chkPayDepositFirst" runat="server" Bind="BillType.PayDepositFirst" Text="Pay deposit first"/>
	<w:Label id="lblPayAppRule" runat="server" Text="Payment application rule"/>
	<w:DropDownBox id="ddPaymentApplicationRule" runat="server" Bind="BillType.PaymentApplicationRule" OnChangeRule="OnChangePaymentApplicationRule"/>
	<w:EditBox id="edPARDescription" runat="server" ReadOnly="true"/>
</w:GroupArea>
<w:GroupArea id="gaEarlyPaymentDiscount" runat="server" Title="Early Payment Discount / Deferred Penalty">
	<label>Type <w:DropDownBox id="ddDiscountPenaltyType" runat="server" Bind="BillType.DiscountPenaltyType" OnChangeRule="OnSelectDiscountPenaltyType">
		<w:DropDownItem runat="server" Text="Cash" Value="0"/>
		<w:DropDownItem runat="server" Text="Penalty" Value="2"/><w:DropDownItem runat="server" Text="Discount" Value="3"/>
		<w:DropDownItem runat="server" Text="Deferred" Value="4"/><w:DropDownItem runat="server" Text="Posted" Value="5"/>
	</w:DropDownBox></label>
	<label>Line item <w:DropDownBox id="ddbDiscountPenalty" runat="server" Bind="BillType.DiscountPenaltyLineItemSetup.LineItemSetupKey" OnChangeRule="OnDiscountPenaltySelected"/></label>
	<label>Variance <w:EditBox id="ebEarlyPaymentDiscountVariance" runat="server" Bind="BillType.DiscountPenaltyVariance" DataType="Decimal"/></label>
	<label>Days <w:EditBox id="ebEarlyPaymentDiscountDate" runat="server" Bind="BillType.DiscountPenaltyDays" DataType="Integer" HasPopupButton="true" OnPopupRule="OnEarlyPaymentDiscountDateFormula"/></label>
	<label>Days formula <w:EditBox id="ebEarlyPaymentDiscountFormula" runat="server" Bind="BillType.DiscountPenaltyDaysFormula.HandlerDisplayName" ReadOnly="true"/></label>
</w:GroupArea>
