namespace Welririx.Billing
{
	using System;
	using System.Text;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;

	/// <summary>A penalty code (table PenaltyCode; key 1 = none).</summary>
	[Serializable]
	public class PenaltyCode : BillingComponent, IPenaltyCode
	{
		public PenaltyCode() : base("PenaltyCode", "PenaltyCodeKey") { }

		public int PenaltyCodeKey { get { return Key; } set { Key = value; } }
		public string Code { get { return GetString("Code"); } set { Set("Code", value); } }
		public string Description { get { return GetString("Description"); } set { Set("Description", value); } }
	}

	[Serializable]
	public class PenaltyCodeCollection : ComponentCollection<PenaltyCode> { }

	/// <summary>A line item setup (table LineItemSetup; key 1 = none).</summary>
	[Serializable]
	public class LineItemSetup : BillingComponent, ILineItemSetup
	{
		public LineItemSetup() : base("LineItemSetup", "LineItemSetupKey") { }

		public int LineItemSetupKey { get { return Key; } set { Key = value; } }
		public string Code { get { return GetString("Code"); } set { Set("Code", value); } }
		public string Description { get { return GetString("Description"); } set { Set("Description", value); } }
		public DateTime EffectiveDate { get { return GetDate("EffectiveDate"); } set { SetDate("EffectiveDate", value); } }
		public DateTime ExpireDate { get { return GetDate("ExpireDate"); } set { SetDate("ExpireDate", value); } }
		public LineItemSetupOneOffOption OneOffTypeIndicator { get { return (LineItemSetupOneOffOption)GetInt("OneOffTypeIndicator"); } set { Set("OneOffTypeIndicator", (int)value); } }
		public LineItemSetupTypeIndicator TypeIndicator { get { return (LineItemSetupTypeIndicator)GetInt("TypeIndicator"); } set { Set("TypeIndicator", (int)value); } }
		public BillingFamily BillingFamily { get { return (BillingFamily)GetInt("BillingFamily"); } set { Set("BillingFamily", (int)value); } }
		/// <summary>"CR" for credit line items, else empty.</summary>
		public string Designation { get { return GetString("Designation"); } set { Set("Designation", string.IsNullOrEmpty(value) ? null : value); } }
		/// <summary>Allow when the setup may be associated as a discounted line (flag Y of the association).</summary>
		public LineItemSetupOneOffOption IsDiscount { get { return (LineItemSetupOneOffOption)GetInt("IsDiscount"); } set { Set("IsDiscount", (int)value); } }

		/// <summary>In effect today: effective date reached and not expired.</summary>
		public bool IsEffective
		{
			get { return Key > 1 && EffectiveDate <= DateTime.Today && !BillingDates.IsExpired(ExpireDate); }
		}

		public IPenaltyCode PenaltyCode
		{
			get { return Reference<IPenaltyCode>("PenaltyCodeKey", () => new PenaltyCode(), (p, k) => p.PenaltyCodeKey = k, 2); }
		}

		public ILineItemSetup SettlementLineItemSetup
		{
			get { return Reference<ILineItemSetup>("SettlementLineItemSetupKey", () => new LineItemSetup(), (l, k) => l.LineItemSetupKey = k, 1); }
		}

		/// <summary>Copies every column value of another line item setup.</summary>
		public Result CopyFrom(ILineItemSetup p_Source)
		{
			if (p_Source == null) return new Result(this, 0, ResultSeverity.Error, "No line item setup to copy from.");
			Clear();
			foreach (string l_sColumn in Database.Columns(TableName)) SetDataValue(l_sColumn, p_Source.GetDataValue(l_sColumn));
			return Result.Success;
		}

		protected override void StoreReferences()
		{
			StoreReference<IPenaltyCode>("PenaltyCodeKey", p => p.PenaltyCodeKey, 1);
			StoreReference<ILineItemSetup>("SettlementLineItemSetupKey", l => l.LineItemSetupKey, 0);
		}
	}

	[Serializable]
	public class LineItemSetupCollection : ComponentCollection<LineItemSetup>, ILineItemSetupCollection
	{
		/// <summary>
		/// Setups with that code (and description, when given) of a type: None = any type,
		/// DiscountPenalty = the setups an early payment discount or deferred penalty may use
		/// (type Other or DiscountPenalty).
		/// </summary>
		public Result GetLineItemSetup(string p_sCode, string p_sDescription, LineItemSetupTypeIndicator p_TypeIndicator)
		{
			StringBuilder l_Sql = new StringBuilder("SELECT * FROM LineItemSetup WHERE LineItemSetupKey > 1 AND UPPER(Code) = UPPER(@p0)");
			if (!string.IsNullOrEmpty(p_sDescription)) l_Sql.Append(" AND UPPER(Description) = UPPER(@p1)");
			if (p_TypeIndicator == LineItemSetupTypeIndicator.DiscountPenalty)
				l_Sql.Append(" AND TypeIndicator IN (" + (int)LineItemSetupTypeIndicator.Other + ", " + (int)LineItemSetupTypeIndicator.DiscountPenalty + ")");
			else if (p_TypeIndicator != LineItemSetupTypeIndicator.None)
				l_Sql.Append(" AND TypeIndicator = @p2");
			l_Sql.Append(" ORDER BY LineItemSetupKey");
			return LoadFromSql(l_Sql.ToString(), (p_sCode ?? "").Trim(), (p_sDescription ?? "").Trim(), (int)p_TypeIndicator);
		}

		/// <summary>
		/// Unexpired setups not yet associated with the bill type, whose code starts with p_sCode and whose
		/// description contains p_sDescription, of the billing family when one is given (0 = any).
		/// </summary>
		public Result LoadAllUnAssociatedLineItemSetupForBillType(string p_sCode, string p_sDescription, int p_iBillTypeKey, int p_iBillingFamily)
		{
			Result l_Result = LoadFromSql(
				"SELECT l.* FROM LineItemSetup l WHERE l.LineItemSetupKey > 1"
				+ " AND NOT EXISTS (SELECT 1 FROM BillTypeLineItemSetup b WHERE b.LineItemSetupKey = l.LineItemSetupKey AND b.BillTypeKey = @p0)"
				+ " AND (@p1 = 0 OR l.BillingFamily = @p1)"
				+ " AND l.Code LIKE @p2 AND IFNULL(l.Description, '') LIKE @p3"
				+ " ORDER BY l.Code",
				p_iBillTypeKey, p_iBillingFamily, (p_sCode ?? "").Trim() + "%", "%" + (p_sDescription ?? "").Trim() + "%");
			if (l_Result.IsSuccess) Items.RemoveAll(l => BillingDates.IsExpired(l.ExpireDate));
			return l_Result;
		}
	}
}
