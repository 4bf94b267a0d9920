namespace Welririx.Billing
{
	using System;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;

	/// <summary>
	/// The write-off setup of a bill type (table BillTypeWriteOff, one row per BillTypeKey): balances
	/// between DropBalanceFrom and DropBalanceTo are written off with the default adjustment line item
	/// (key 1 = none).
	/// </summary>
	[Serializable]
	public class BillTypeWriteOff : BillingComponent, IBillTypeWriteOff
	{
		public BillTypeWriteOff() : base("BillTypeWriteOff", "BillTypeWriteOffKey") { }

		public int BillTypeWriteOffKey { get { return Key; } set { Key = value; } }
		public decimal DropBalanceFrom { get { return GetDecimal("DropBalanceFrom"); } set { Set("DropBalanceFrom", value); } }
		public decimal DropBalanceTo { get { return GetDecimal("DropBalanceTo"); } set { Set("DropBalanceTo", value); } }
		public string AdjustmentReason { get { return GetString("AdjustmentReason"); } set { Set("AdjustmentReason", value); } }

		/// <summary>The bill type the setup belongs to; its key and name are copied on save.</summary>
		public IBillType BillType
		{
			get { return Reference<IBillType>("BillTypeKey", () => new BillType(), (b, k) => b.BillTypeKey = k, int.MaxValue); }
		}

		public ILineItemSetup DefaultAdjustmentCode
		{
			get { return Reference<ILineItemSetup>("DefaultAdjustmentCodeKey", () => new LineItemSetup(), (l, k) => l.LineItemSetupKey = k, 2); }
		}

		protected override void StoreReferences()
		{
			StoreReference<IBillType>("BillTypeKey", b => b.BillTypeKey, 0);
			StoreReference<ILineItemSetup>("DefaultAdjustmentCodeKey", l => l.LineItemSetupKey, 1);
		}

		/// <summary>Loads the setup of the bill type; without one the values are cleared (IsNoDataFound).</summary>
		public Result LoadWriteOffSetupValues(int p_iBillTypeKey)
		{
			Clear();
			Set("BillTypeKey", p_iBillTypeKey);
			Result l_Result = Load();
			if (l_Result.IsNoDataFound)
			{
				Clear();
				Set("BillTypeKey", p_iBillTypeKey);
			}
			return l_Result;
		}

		/// <summary>Adds or updates the row of BillType.BillTypeKey; stores nothing while the bill type has no key (not saved yet).</summary>
		public Result SaveBillTypeWriteOff()
		{
			StoreReferences();
			int l_iBillTypeKey = GetInt("BillTypeKey");
			if (l_iBillTypeKey <= 1) return Result.Success;
			string l_sName = Converter.CastToString(BillType.BillType);
			if (l_sName.Length > 0) Set("BillType", l_sName);
			Key = Converter.CastToInt(Database.Scalar("SELECT BillTypeWriteOffKey FROM BillTypeWriteOff WHERE BillTypeKey = @p0", l_iBillTypeKey));
			return Key > 0 ? Update() : Add();
		}
	}
}
