<%@ Control Language="C#" Inherits="Welririx.Billing.BillTypeDelinquency" %>
<%@ Register TagPrefix="w" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx.Framework" %>
<w:GroupArea id="gaDelinquency" runat="server" Title="Delinquency">
	<label>Due date days <w:EditBox id="ebDueDateDays" runat="server" Bind="BillType.DueDateDays" DataType="Integer"/></label>
	<label>or formula <w:EditBox id="ebDueDate" runat="server" Bind="BillType.DueDateFormula.HandlerDisplayName" HasPopupButton="true" OnPopupRule="OnDueDateFormula" OnChangeRule="OnChangeDueDateFormula"/></label>
	<label>Delinquent date days <w:EditBox id="ebDelinquentDateDays" runat="server" Bind="BillType.DelinquentDateDays" DataType="Integer"/></label>
	<label>or formula <w:EditBox id="ebDelinquentDate" runat="server" Bind="BillType.DelinquentDateFormula.HandlerDisplayName" HasPopupButton="true" OnPopupRule="OnDelinquentDateFormula" OnChangeRule="OnChangeDelinquentDateFormula"/></label>
	<w:CheckBox id="cbIsDelinquencyExempt" runat="server" Bind="BillType.IsDelinquencyExempt" Text="Exempt from delinquency"/>
</w:GroupArea>
<w:GroupArea id="gaPenaltySetup" runat="server" Title="Penalty">
	<label>Penalty code <w:EditBox id="ebPenaltyCode" runat="server" Bind="BillType.PenaltyCode.Code" HasPopupButton="true" OnPopupRule="OnPenaltyCodePopup" OnChangeRule="OnChangePenaltyCode"/></label>
	<label>Waive penalty code <w:EditBox id="ebWaivePenaltyCode" runat="server" Bind="BillType.WaivePenaltyDefaultCode.Code" HasPopupButton="true" OnPopupRule="OnWaivePenaltyCodePopup" OnChangeRule="OnChangeWaivePenaltyCode"/></label>
	<label>Minimum amount <w:EditBox id="ebMinAmount" runat="server" Bind="BillType.MinAmount" DataType="Decimal"/></label>
	<label>Maximum amount <w:EditBox id="ebMaxAmount" runat="server" Bind="BillType.MaxAmount" DataType="Decimal"/></label>
	<label>Minimum charge <w:EditBox id="ebMinCharge" runat="server" Bind="BillType.MinCharge" DataType="Decimal"/></label>
	<w:CheckBox id="cbIsPenaltyPenalized" runat="server" Bind="BillType.IsPenaltyPenalized" Text="Penalize penalties"/>
	<w:CheckBox id="cbIsPenaltyAged" runat="server" Bind="BillType.IsPenaltyAged" Text="Age penalties"/>
	<w:CheckBox id="cbIsPenalizedAll" runat="server" Bind="BillType.IsPenalizedAll" Text="Penalize all line items"/>
</w:GroupArea>
<w:GroupArea id="gaWriteOffSetup" runat="server" Title="Write-off">
	<label>Adjustment type <w:EditBox id="ebAdjustmentType" runat="server" Bind="BillTypeWriteOff.DefaultAdjustmentCode.Code" HasPopupButton="true" OnPopupRule="OnClickAdjustmentTypePopup" OnChangeRule="OnTextChangeAdjustmentType"/></label>
	<label>Drop balance from <w:EditBox id="ebDropBalanceFrom" runat="server" Bind="BillTypeWriteOff.DropBalanceFrom" DataType="Decimal"/></label>
	<label>to <w:EditBox id="ebDropBalanceTo" runat="server" Bind="BillTypeWriteOff.DropBalanceTo" DataType="Decimal"/></label>
	<label>Reason <w:EditBox id="ebAdjustmentReason" runat="server" Bind="BillTypeWriteOff.AdjustmentReason"/></label>
</w:GroupArea>
<w:GroupArea id="gaCollections" runat="server" Title="Collections">
	<label>Resolution <w:EditBox id="ebCollResolution" runat="server" Bind="BillType.CollResolution"/></label>
	<label>Alert resolution <w:EditBox id="ebCollAlertResolution" runat="server" Bind="BillType.CollAlertResolution"/></label>
	<label>Status <w:EditBox id="ebCollStatus" runat="server" Bind="BillType.CollStatus"/></label>
</w:GroupArea>
<w:GroupArea id="gaLiens" runat="server" Title="Liens">
	<label>Resolution <w:EditBox id="ebLiensResolution" runat="server" Bind="BillType.LiensResolution"/></label>
	<label>Alert resolution <w:EditBox id="ebLiensAlertResolution" runat="server" Bind="BillType.LiensAlertResolution"/></label>
	<label>Status <w:EditBox id="ebLiensStatus" runat="server" Bind="BillType.LiensStatus"/></label>
</w:GroupArea>
