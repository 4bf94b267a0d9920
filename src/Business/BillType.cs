namespace Welririx.Billing
{
	using System;
	using System.Data;
	using System.Linq;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Correspondence;
	using Welririx.Core.Data;

	/// <summary>
	/// A bill type version (table BillType; key 1 = none). A name may have at most one current and one
	/// future record in a family; expired records stay as history.
	/// </summary>
	[Serializable]
	public class BillType : BillingComponent, IBillType
	{
		public BillType() : base("BillType", "BillTypeKey") { }

		public int BillTypeKey { get { return Key; } set { Key = value; } }
		string IBillType.BillType { get { return Name; } set { Name = value; } }
		/// <summary>The bill type code (column BillType).</summary>
		public string Name { get { return GetString("BillType"); } set { Set("BillType", value); } }
		public string Description { get { return GetString("Description"); } set { Set("Description", value); } }
		public BillingFamily BillingFamily { get { return (BillingFamily)GetInt("BillingFamily"); } set { Set("BillingFamily", (int)value); } }
		public DateTime EffectiveDate { get { return GetDate("EffectiveDate"); } set { SetDate("EffectiveDate", value); } }
		public DateTime ExpireDate { get { return GetDate("ExpireDate"); } set { SetDate("ExpireDate", value); } }
		public int DueDateDays { get { return GetInt("DueDateDays"); } set { Set("DueDateDays", value); } }
		public int DelinquentDateDays { get { return GetInt("DelinquentDateDays"); } set { Set("DelinquentDateDays", value); } }
		public bool IsDelinquencyExempt { get { return GetBool("IsDelinquencyExempt"); } set { Set("IsDelinquencyExempt", value); } }
		public decimal MinAmount { get { return GetDecimal("MinAmount"); } set { Set("MinAmount", value); } }
		public decimal MaxAmount { get { return GetDecimal("MaxAmount"); } set { Set("MaxAmount", value); } }
		public decimal MinCharge { get { return GetDecimal("MinCharge"); } set { Set("MinCharge", value); } }
		public bool IsPenaltyPenalized { get { return GetBool("IsPenaltyPenalized"); } set { Set("IsPenaltyPenalized", value); } }
		public bool IsPenaltyAged { get { return GetBool("IsPenaltyAged"); } set { Set("IsPenaltyAged", value); } }
		public bool IsPenalizedAll { get { return GetBool("IsPenalizedAll"); } set { Set("IsPenalizedAll", value); } }
		public DiscountPenaltyType DiscountPenaltyType { get { return (DiscountPenaltyType)GetInt("DiscountPenaltyType"); } set { Set("DiscountPenaltyType", (int)value); } }
		public decimal DiscountPenaltyVariance { get { return GetDecimal("DiscountPenaltyVariance"); } set { Set("DiscountPenaltyVariance", value); } }
		public int DiscountPenaltyDays { get { return GetInt("DiscountPenaltyDays"); } set { Set("DiscountPenaltyDays", value); } }
		public PaymentApplicationRule PaymentApplicationRule { get { return (PaymentApplicationRule)GetInt("PaymentApplicationRule"); } set { Set("PaymentApplicationRule", (int)value); } }
		public bool PayDepositFirst { get { return GetBool("PayDepositFirst"); } set { Set("PayDepositFirst", value); } }
		public TrackReadingsBilledBy ReadingsTracked { get { return (TrackReadingsBilledBy)GetInt("ReadingsTracked"); } set { Set("ReadingsTracked", (int)value); } }
		public bool BillPeriod { get { return GetBool("BillPeriod"); } set { Set("BillPeriod", value); } }
		public bool UseWinterAverage { get { return GetBool("UseWinterAverage"); } set { Set("UseWinterAverage", value); } }
		public int PayOrder { get { return GetInt("PayOrder"); } set { Set("PayOrder", value); } }
		public bool InterimBillRun { get { return GetBool("InterimBillRun"); } set { Set("InterimBillRun", value); } }
		public string Comments { get { return GetString("Comments"); } set { Set("Comments", value); } }
		public string CollResolution { get { return GetString("CollResolution"); } set { Set("CollResolution", value); } }
		public string CollAlertResolution { get { return GetString("CollAlertResolution"); } set { Set("CollAlertResolution", value); } }
		public string CollStatus { get { return GetString("CollStatus"); } set { Set("CollStatus", value); } }
		public string LiensResolution { get { return GetString("LiensResolution"); } set { Set("LiensResolution", value); } }
		public string LiensAlertResolution { get { return GetString("LiensAlertResolution"); } set { Set("LiensAlertResolution", value); } }
		public string LiensStatus { get { return GetString("LiensStatus"); } set { Set("LiensStatus", value); } }

		public IEventHandler ConditionFormula { get { return Formula("ConditionFormulaKey"); } }
		public IEventHandler DueDateFormula { get { return Formula("DueDateFormulaKey"); } }
		public IEventHandler DelinquentDateFormula { get { return Formula("DelinquentDateFormulaKey"); } }
		public IEventHandler ViewBillImageFormula { get { return Formula("ViewBillImageFormulaKey"); } }
		public IEventHandler DiscountPenaltyDaysFormula { get { return Formula("DiscountPenaltyDaysFormulaKey"); } }

		public IPenaltyCode PenaltyCode
		{
			get { return Reference<IPenaltyCode>("PenaltyCodeKey", () => new PenaltyCode(), (p, k) => p.PenaltyCodeKey = k, 2); }
		}

		public ILineItemSetup WaivePenaltyDefaultCode
		{
			get { return Reference<ILineItemSetup>("WaivePenaltyDefaultCodeKey", () => new LineItemSetup(), (l, k) => l.LineItemSetupKey = k, 2); }
		}

		public ILineItemSetup DiscountPenaltyLineItemSetup
		{
			get { return Reference<ILineItemSetup>("DiscountPenaltyLineItemSetupKey", () => new LineItemSetup(), (l, k) => l.LineItemSetupKey = k, 2); }
		}

		/// <summary>Never null: key 1 is the default correspondence setup.</summary>
		public ICorrespondenceProcessSetup CorrespondenceProcessSetup
		{
			get
			{
				return Reference<ICorrespondenceProcessSetup>("CorrespondenceProcessSetupKey",
					() => new Welririx.Core.Correspondence.CorrespondenceProcessSetup(), (c, k) => c.CorrespondenceProcessSetupKey = k, 2);
			}
			set { SetReference("CorrespondenceProcessSetupKey", value); }
		}

		/// <summary>The line item setups associated with this bill type (loaded on each call).</summary>
		public IBillTypeLineItemSetupCollection BillTypeLineItemSetups
		{
			get
			{
				BillTypeLineItemSetupCollection l_Items = new BillTypeLineItemSetupCollection { User = User, BillType = Key };
				if (Key > 0) l_Items.Load();
				return l_Items;
			}
		}

		protected override void StoreReferences()
		{
			StoreFormula("ConditionFormulaKey");
			StoreFormula("DueDateFormulaKey");
			StoreFormula("DelinquentDateFormulaKey");
			StoreFormula("ViewBillImageFormulaKey");
			StoreFormula("DiscountPenaltyDaysFormulaKey");
			StoreReference<IPenaltyCode>("PenaltyCodeKey", p => p.PenaltyCodeKey, 1);
			StoreReference<ILineItemSetup>("WaivePenaltyDefaultCodeKey", l => l.LineItemSetupKey, 1);
			StoreReference<ILineItemSetup>("DiscountPenaltyLineItemSetupKey", l => l.LineItemSetupKey, 1);
			StoreReference<ICorrespondenceProcessSetup>("CorrespondenceProcessSetupKey", c => c.CorrespondenceProcessSetupKey, 1);
		}

		/// <summary>
		/// Saves the bill type. p_bUpdate true updates the loaded record in place; false saves the values as
		/// a new version. p_bThisOnly false first looks for the other record of the same name and family in
		/// the category of the new dates (current or future): when there is one (the user confirmed
		/// overwriting it), the values are written over it instead of adding a record. A name keeps at most
		/// one current and one future record per family: a second one is refused (2465997 / 2465996).
		/// </summary>
		public Result SaveBillType(bool p_bUpdate, bool p_bThisOnly)
		{
			Name = Name.Trim();
			int l_iOriginalKey = Key;
			Result l_Result = InTransaction(() =>
			{
				if (!p_bUpdate || Key <= 0)
				{
					int l_iTarget = p_bThisOnly ? 0 : OtherVersion();
					Key = l_iTarget > 0 ? l_iTarget : 0;
				}
				int l_iCategory = BillingDates.Category(EffectiveDate, ExpireDate);
				if (l_iCategory != 2 && OtherVersion() > 0)
				{
					return new Result(this, (long)(l_iCategory == 3 ? ResultCodes.BillTypeDuplicateCurrent : ResultCodes.BillTypeDuplicateFuture), ResultSeverity.Error,
						"Bill type '" + Name + "' already has a " + (l_iCategory == 3 ? "current" : "future") + " record in this family.");
				}
				return Key > 0 ? Update() : Add();
			});
			if (!l_Result.IsSuccess) Key = l_iOriginalKey;
			return l_Result;
		}

		/// <summary>The key of the same-name, same-family record in this record's category (current or future), other than this one; 0 when none.</summary>
		private int OtherVersion()
		{
			BillTypeCollection l_Same = new BillTypeCollection { User = User };
			if (!l_Same.CheckDuplicateBillType(Name).IsSuccess) return 0;
			int l_iCategory = BillingDates.Category(EffectiveDate, ExpireDate);
			BillType l_Found = l_Same.Items.FirstOrDefault(b => b.Key != Key && b.BillingFamily == BillingFamily
				&& BillingDates.Category(b.EffectiveDate, b.ExpireDate) == l_iCategory);
			return l_Found == null ? 0 : l_Found.Key;
		}

		/// <summary>
		/// Deletes the loaded bill type with its inserts, messages, write-off setup and exception links.
		/// Refused (6011) while bills or associated line item setups refer to it.
		/// </summary>
		public Result DeleteBillTypeDetails()
		{
			if (Key <= 1) return new Result(this, 0, ResultSeverity.Error, "No bill type to delete.");
			if (Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM Bill WHERE BillTypeKey = @p0", Key)) > 0)
				return new Result(this, 6011, ResultSeverity.Error, "Bills refer to bill type '" + Name + "'.");
			if (Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM BillTypeLineItemSetup WHERE BillTypeKey = @p0", Key)) > 0)
				return new Result(this, 6011, ResultSeverity.Error, "Line item setups are associated with bill type '" + Name + "'.");
			return InTransaction(() =>
			{
				foreach (string l_sTable in new[] { "BillTypeInsertSetup", "BillTypeMessagesSetup", "BillTypeWriteOff" })
					Database.Execute("DELETE FROM " + l_sTable + " WHERE BillTypeKey = @p0", Key);
				if (Database.Columns("BatchProcessException").Contains("Process"))
					Database.Execute("DELETE FROM BatchProcessException WHERE Process = @p0", Key);
				return Delete();
			});
		}
	}

	[Serializable]
	public class BillTypeCollection : ComponentCollection<BillType>, IBillTypeCollection
	{
		/// <summary>Bill types whose name contains the keyword, of one category: 1 future, 2 expired, 3 current.</summary>
		public Result LoadBillTypes(string p_sKeyword, int p_iShowOption)
		{
			Result l_Result = LoadFromSql("SELECT * FROM BillType WHERE BillTypeKey > 1 AND BillType LIKE @p0 ORDER BY BillType, EffectiveDate",
				"%" + (p_sKeyword ?? "").Trim() + "%");
			if (l_Result.IsSuccess) Items.RemoveAll(b => BillingDates.Category(b.EffectiveDate, b.ExpireDate) != p_iShowOption);
			return l_Result;
		}

		/// <summary>Every bill type with that name (trimmed, any case), in any family.</summary>
		public Result CheckDuplicateBillType(string p_sBillType)
		{
			return LoadFromSql("SELECT * FROM BillType WHERE BillTypeKey > 1 AND UPPER(TRIM(BillType)) = UPPER(TRIM(@p0)) ORDER BY EffectiveDate",
				p_sBillType ?? "");
		}

		/// <summary>
		/// The current (p_bCurrentRecords) or future records with that name, in any family: success when there is
		/// none, 2465997 (current) / 2465996 (future) for one, 2465995 for more. The collection holds them.
		/// The family is not a filter: a name in another family is a conflict the caller reports.
		/// </summary>
		public Result CheckDuplicateBillType(int p_iBillingFamily, string p_sBillType, bool p_bCurrentRecords)
		{
			Result l_Result = CheckDuplicateBillType(p_sBillType);
			if (!l_Result.IsSuccess) return l_Result;
			int l_iCategory = p_bCurrentRecords ? 3 : 1;
			Items.RemoveAll(b => BillingDates.Category(b.EffectiveDate, b.ExpireDate) != l_iCategory);
			if (Count > 1)
				return new Result(this, (long)ResultCodes.BillTypeDuplicateMoreThanOne, ResultSeverity.Error,
					"More than one " + (p_bCurrentRecords ? "current" : "future") + " bill type '" + p_sBillType + "' exists.");
			if (Count == 1)
				return new Result(this, (long)(p_bCurrentRecords ? ResultCodes.BillTypeDuplicateCurrent : ResultCodes.BillTypeDuplicateFuture),
					ResultSeverity.Error, "A " + (p_bCurrentRecords ? "current" : "future") + " bill type '" + p_sBillType + "' exists.");
			return l_Result;
		}

		/// <summary>Columns Value (a PaymentApplicationRule name), DisplayName, DefaultValue (bool), Description.</summary>
		public Result GetPaymentApplicationRules(ref DataTable p_Data)
		{
			try
			{
				DataTable l_Rows = Database.Query("SELECT Value, DisplayName, DefaultValue, Description FROM PaymentApplicationRule ORDER BY PaymentApplicationRuleKey");
				DataTable l_Data = new DataTable("PaymentApplicationRules");
				l_Data.Columns.Add("Value", typeof(string));
				l_Data.Columns.Add("DisplayName", typeof(string));
				l_Data.Columns.Add("DefaultValue", typeof(bool));
				l_Data.Columns.Add("Description", typeof(string));
				foreach (DataRow l_Row in l_Rows.Rows)
				{
					l_Data.Rows.Add(Converter.CastToString(l_Row["Value"]), Converter.CastToString(l_Row["DisplayName"]),
						Converter.CastToBool(l_Row["DefaultValue"]), Converter.CastToString(l_Row["Description"]));
				}
				if (l_Data.Rows.Count == 0)
					return new Result(this, 0, ResultSeverity.Error, "No payment application rules are set up.");
				p_Data = l_Data;
				return Result.Success;
			}
			catch (Exception l_Ex) { return Database.ErrorResult(this, l_Ex); }
		}

		/// <summary>
		/// Columns id (text) and value (a TrackReadingsBilledBy name) from table TrackBilledReadings:
		/// 47000 when the list is missing, 47001 when a value is not a TrackReadingsBilledBy member.
		/// </summary>
		public Result GetTrackBilledReadingsList(ref DataTable p_Data)
		{
			DataTable l_Rows;
			try { l_Rows = Database.Query("SELECT Id, Value FROM TrackBilledReadings ORDER BY TrackBilledReadingsKey"); }
			catch (Exception l_Ex) { return new Result(this, (long)ResultCodes.TrackBilledReadingsNotFound, ResultSeverity.Error, "Track billed readings list not found.", l_Ex); }
			if (l_Rows.Rows.Count == 0)
				return new Result(this, (long)ResultCodes.TrackBilledReadingsNotFound, ResultSeverity.Error, "Track billed readings list not found.");
			DataTable l_Data = new DataTable("TrackBilledReadings");
			l_Data.Columns.Add("id", typeof(string));
			l_Data.Columns.Add("value", typeof(string));
			foreach (DataRow l_Row in l_Rows.Rows)
			{
				string l_sValue = Converter.CastToString(l_Row["Value"]);
				if (!Enum.IsDefined(typeof(TrackReadingsBilledBy), l_sValue))
					return new Result(this, (long)ResultCodes.TrackBilledReadingsInvalidValue, ResultSeverity.Error, "Invalid tracked reading value '" + l_sValue + "'.");
				l_Data.Rows.Add(Converter.CastToString(l_Row["Id"]), l_sValue);
			}
			p_Data = l_Data;
			return Result.Success;
		}
	}

	/// <summary>A bill (table Bill); here only as a dependency of its bill type.</summary>
	[Serializable]
	public class Bill : BillingComponent
	{
		public Bill() : base("Bill", "BillKey") { }
	}

	[Serializable]
	public class BillCollection : ComponentCollection<Bill>, IBillCollection
	{
		public int BillType { get; set; }

		public override Result Load()
		{
			if (BillType <= 0) return base.Load();
			return LoadFromSql("SELECT * FROM Bill WHERE BillTypeKey = @p0 ORDER BY BillKey", BillType);
		}
	}
}
