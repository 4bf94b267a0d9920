namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Data;
	using Welririx.Core;
	using Welririx.Core.Correspondence;
	using Welririx.Core.Data.Paging;

	/// <summary>Penalty code referenced by bill types and line item setups (key 1 = none).</summary>
	public interface IPenaltyCode : IComponent
	{
		int PenaltyCodeKey { get; set; }
		string Code { get; set; }
	}

	public interface IBillTypeBase : IComponent
	{
		int BillTypeKey { get; set; }
	}

	public interface IBillType : IBillTypeBase
	{
		string BillType { get; set; }
		BillingFamily BillingFamily { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		int DueDateDays { get; set; }
		int DelinquentDateDays { get; set; }
		IEventHandler ConditionFormula { get; }
		IEventHandler DueDateFormula { get; }
		IEventHandler DelinquentDateFormula { get; }
		IEventHandler ViewBillImageFormula { get; }
		IEventHandler DiscountPenaltyDaysFormula { get; }
		IPenaltyCode PenaltyCode { get; }
		ILineItemSetup WaivePenaltyDefaultCode { get; }
		DiscountPenaltyType DiscountPenaltyType { get; set; }
		ILineItemSetup DiscountPenaltyLineItemSetup { get; }
		decimal DiscountPenaltyVariance { get; set; }
		PaymentApplicationRule PaymentApplicationRule { get; set; }
		TrackReadingsBilledBy ReadingsTracked { get; set; }
		ICorrespondenceProcessSetup CorrespondenceProcessSetup { get; set; }
		IBillTypeLineItemSetupCollection BillTypeLineItemSetups { get; }
		/// <summary>
		/// p_bUpdate: true updates the loaded record in place, false saves the values as a new record.
		/// p_bThisOnly: false lets a new record overwrite the other record of the same name and family
		/// in the same (current or future) category, when one exists.
		/// </summary>
		Result SaveBillType(bool p_bUpdate, bool p_bThisOnly);
		/// <summary>Deletes the loaded bill type with its inserts, messages and write-off setup.</summary>
		Result DeleteBillTypeDetails();
	}

	public interface IBillTypeCollection : IComponentCollection
	{
		/// <summary>p_iShowOption: 1 future, 2 expired, 3 current; keyword "" means all names.</summary>
		Result LoadBillTypes(string p_sKeyword, int p_iShowOption);
		/// <summary>Every bill type of that name (any family); succeeds when there is none.</summary>
		Result CheckDuplicateBillType(string p_sBillType);
		/// <summary>Current (true) or future (false) records of that name: 2465997 / 2465996 for one, 2465995 for more.</summary>
		Result CheckDuplicateBillType(int p_iBillingFamily, string p_sBillType, bool p_bCurrentRecords);
		Result GetPaymentApplicationRules(ref DataTable p_Data);
		Result GetTrackBilledReadingsList(ref DataTable p_Data);
	}

	public interface IBillCollection : IComponentCollection
	{
		/// <summary>Filter: the BillTypeKey of the bills to load.</summary>
		int BillType { get; set; }
	}

	public interface ILineItemSetupBase : IComponent
	{
		string Code { get; }
		string Description { get; }
		DateTime EffectiveDate { get; }
		DateTime ExpireDate { get; }
		LineItemSetupOneOffOption OneOffTypeIndicator { get; }
	}

	public interface ILineItemSetup : ILineItemSetupBase
	{
		int LineItemSetupKey { get; set; }
		new string Code { get; set; }
		bool IsEffective { get; }
		BillingFamily BillingFamily { get; }
		LineItemSetupTypeIndicator TypeIndicator { get; }
		IPenaltyCode PenaltyCode { get; }
		ILineItemSetup SettlementLineItemSetup { get; }
		Result CopyFrom(ILineItemSetup p_Source);
	}

	public interface ILineItemSetupCollection : IComponentCollection
	{
		Result GetLineItemSetup(string p_sCode, string p_sDescription, LineItemSetupTypeIndicator p_TypeIndicator);
		Result LoadAllUnAssociatedLineItemSetupForBillType(string p_sCode, string p_sDescription, int p_iBillTypeKey, int p_iBillingFamily);
	}

	public interface IBillTypeLineItemSetupBase : IComponent
	{
		int BillTypeLineItemSetupKey { get; set; }
		IBillType BillType { get; }
		ILineItemSetup LineItemSetup { get; }
	}

	public interface IBillTypeLineItemSetup : IBillTypeLineItemSetupBase
	{
		/// <summary>Each entry "billTypeLineItemSetupKey,principalOrder,penaltyOrder".</summary>
		Result SavePayOrder(object[] p_PayOrders);
		/// <summary>Each entry "billTypeKey,lineItemSetupKey,Y|N".</summary>
		Result AddBillTypeLineItemSetup(object[] p_Links);
	}

	public interface IBillTypeLineItemSetupCollection : IComponentCollection
	{
		/// <summary>Filter: the BillTypeKey of the rows to load.</summary>
		int BillType { get; set; }
		Result LoadLineItemSetupForBillType(string p_sSortBy, bool p_bExpired, ref DataSetPager p_Pager);
		Result LoadLineItemSetupForBillType(string p_sSortBy, DisplayMode p_Mode, ref DataSetPager p_Pager);
		Result LoadUnLinkedBillTypeLineItemSetup(int p_iParentKey, string p_sSurchargeOrDiscount, int p_iBillTypeKey, ref DataSetPager p_Pager);
		Result LoadSpecifiedActiveLineitemSetups(int p_iBillTypeKey, LineItemSetupTypeIndicator p_TypeIndicator);
	}

	public interface IBillTypeLineItemBase : IComponent
	{
		int BillTypeLineItemKey { get; }
		IBillTypeLineItemSetup Child { get; }
	}

	public interface IBillTypeLineItem : IBillTypeLineItemBase
	{
		Result AddBillTypeLineItemSetupChildKey(int p_iParentKey, ArrayList p_ChildKeys);
		Result DeleteBillTypeLineItemSetupChildKey(ArrayList p_BillTypeLineItemKeys);
	}

	public interface IBillTypeLineItemCollectionBase : IComponentCollection
	{
		/// <summary>Filter: the parent BillTypeLineItemSetupKey.</summary>
		int Parent { get; set; }
	}

	public interface IBillTypeLineItemCollection : IBillTypeLineItemCollectionBase
	{
		/// <summary>Filter: the child BillTypeLineItemSetupKey.</summary>
		int Child { get; set; }
	}

	public interface IBillTypeInsertSetup : IComponent
	{
		int BillTypeInsertSetupKey { get; set; }
		/// <summary>The bill type the insert belongs to (named as its key column).</summary>
		IBillTypeBase BillTypeKey { get; }
		IEventHandler ConditionalFormula { get; }
	}

	public interface IBillTypeInsertSetupCollection : IComponentCollection
	{
		Result LoadBillTypeInsertSetupCollection(int p_iBillTypeKey);
	}

	public interface IBillTypeMessagesSetup : IComponent
	{
		int BillTypeMessagesSetupKey { get; set; }
		IBillTypeBase BillType { get; }
		IMessages Message { get; }
		IEventHandler ConditionFormula { get; }
	}

	public interface IBillTypeMessagesSetupCollection : IComponentCollection
	{
		Result LoadBillTypeMessagesSetupCollection(int p_iBillTypeKey);
	}

	public interface IMessages : IComponent
	{
		int MessagesKey { get; set; }
		string Code { get; set; }
		string Text { get; set; }
	}

	public interface IBillTypeWriteOff : IComponent
	{
		IBillType BillType { get; }
		ILineItemSetup DefaultAdjustmentCode { get; }
		Result LoadWriteOffSetupValues(int p_iBillTypeKey);
		Result SaveBillTypeWriteOff();
	}
}
