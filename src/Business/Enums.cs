namespace Welririx.Billing
{
	/// <summary>Billing family of a bill type or line item setup; the values are tree node ids.</summary>
	public enum BillingFamily
	{
		NullValue = 0,
		CDR = 1,
		Sundry = 2,
		Tax = 3,
		Utility = 4,
		OneTime = 5,
		TransOut = 6
	}

	/// <summary>Filters of the surcharge/discount list and of the linked line items.</summary>
	public enum DisplayMode
	{
		All = 0,
		Current = 1,
		NON_EXPIRED_LINE_ITEM = 2,
		LinkedActive = 3,
		LinkedInactive = 4
	}

	/// <summary>
	/// Stored in LineItemSetup.OneOffTypeIndicator (data-set column ONEOFFOPTIONINDICATOR):
	/// 0 normal, 1 one-off (no penalty pay order), 2 surcharge/recoverable, 3 discount.
	/// Allow is the value of LineItemSetup.IsDiscount that marks a setup as discountable.
	/// </summary>
	public enum LineItemSetupOneOffOption
	{
		None = 0,
		Normal = 0,
		False = 0,
		True = 1,
		Recoverable = 2,
		Surcharge = 2,
		Discount = 3,
		Allow = 4
	}

	/// <summary>Stored in LineItemSetup.TypeIndicator (data-set column TYPEINDICATOR).</summary>
	public enum LineItemSetupTypeIndicator
	{
		None = 0,
		Principal = 1,
		Penalty = 2,
		Adjustment = 3,
		Other = 4,
		DiscountPenalty = 5
	}

	/// <summary>Early payment discount or deferred penalty of a bill type; Cash is the "none" choice.</summary>
	public enum DiscountPenaltyType
	{
		None = 0,
		Cash = 0,
		Penalty = 2,
		Discount = 3,
		Deferred = 4,
		Posted = 5
	}

	/// <summary>How a payment is applied; the names are the Value column of the PaymentApplicationRule table.</summary>
	public enum PaymentApplicationRule
	{
		NullValue = 0,
		OldestFirst = 1,
		PayOrder = 2,
		ProRata = 3
	}

	/// <summary>How billed readings are tracked; the names are the value column of the TrackBilledReadings table.</summary>
	public enum TrackReadingsBilledBy
	{
		NotTracked = 0,
		BillPeriod = 1,
		ReadDate = 2
	}

	/// <summary>ONEOFFOPTIONINDICATOR values of the surcharge and discount lines.</summary>
	public enum enAssignTo
	{
		SURCHARGE = 2,
		DISCOUNT = 3
	}

	/// <summary>Column positions of the linked line item grid of BillTypeLineItemApplet.</summary>
	public enum DBLeftGridEnum
	{
		gcLineItem = 0,
		gcDescription = 1,
		gcBillTypeLineItemSetupkey = 2
	}

	/// <summary>Result codes of the billing components (cast to long by the applets).</summary>
	public enum ResultCodes : long
	{
		UpdateFailed = 2018,
		BillTypeDuplicateMoreThanOne = 2465995,
		BillTypeDuplicateFuture = 2465996,
		BillTypeDuplicateCurrent = 2465997,
		TrackBilledReadingsNotFound = 47000,
		TrackBilledReadingsInvalidValue = 47001,
		BillTypeInsertSetupDateRangeMismatch = 9127994,
		BillTypeInsertSetupDupRecord = 9127995,
		AppletSetupErrors = 9127999,
		BillTypeMessagesSetupDateRangeMismatch = 9141994,
		BillTypeMessagesSetupDupRecord = 9141995,
		InvalidPayOrder = 9127990,
		InvalidLineItemLink = 9127991
	}

	/// <summary>Access codes passed to IUser.HasAccess (cast to int).</summary>
	public enum CustomUserAccessCodes
	{
		Billing_BillTypeSetup = 9806,
		Billing_BillTypeMessages_Add = 8427,
		Billing_BillTypeMessages_Modify = 8428,
		Billing_BillTypeInsertSetup_Add = 8429,
		Billing_BillTypeInsertSetup_Modify = 8430
	}
}
