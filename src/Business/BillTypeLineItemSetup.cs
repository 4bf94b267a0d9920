namespace Welririx.Billing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;

	/// <summary>
	/// A line item setup associated with a bill type (table BillTypeLineItemSetup), with its print,
	/// calculation and pay orders (positions from 1; 0 or NULL = not ordered).
	/// </summary>
	[Serializable]
	public class BillTypeLineItemSetup : BillingComponent, IBillTypeLineItemSetup
	{
		public BillTypeLineItemSetup() : base("BillTypeLineItemSetup", "BillTypeLineItemSetupKey") { }

		public int BillTypeLineItemSetupKey { get { return Key; } set { Key = value; } }
		public int PrintOrder { get { return GetInt("PrintOrder"); } set { Set("PrintOrder", value); } }
		public int CalculationOrder { get { return GetInt("CalculationOrder"); } set { Set("CalculationOrder", value); } }
		public int PrincipalPayOrder { get { return GetInt("PrincipalPayOrder"); } set { Set("PrincipalPayOrder", value); } }
		public int PenaltyPayOrder { get { return GetInt("PenaltyPayOrder"); } set { Set("PenaltyPayOrder", value); } }
		/// <summary>"Y" when associated as a discounted line, else "N".</summary>
		public string IsDiscount { get { return GetString("IsDiscount"); } set { Set("IsDiscount", value); } }

		public IBillType BillType
		{
			get { return Reference<IBillType>("BillTypeKey", () => new BillType(), (b, k) => b.BillTypeKey = k, 1); }
		}

		public ILineItemSetup LineItemSetup
		{
			get { return Reference<ILineItemSetup>("LineItemSetupKey", () => new LineItemSetup(), (l, k) => l.LineItemSetupKey = k, 1); }
		}

		/// <summary>
		/// Saves the pay orders, one entry "billTypeLineItemSetupKey,principalOrder,penaltyOrder" per line.
		/// Every principal order must be a position from 1; one-off lines (and a penalty order of 0 or empty)
		/// get no penalty order; no position may be used twice.
		/// </summary>
		public Result SavePayOrder(object[] p_PayOrders)
		{
			if (p_PayOrders == null || p_PayOrders.Length == 0)
				return new Result(this, (long)ResultCodes.InvalidPayOrder, ResultSeverity.Error, "No pay orders to save.");
			List<int[]> l_Orders = new List<int[]>();
			HashSet<int> l_Used = new HashSet<int>();
			foreach (object l_Entry in p_PayOrders)
			{
				string[] l_Parts = Converter.CastToString(l_Entry).Split(',');
				int l_iKey, l_iPrincipal, l_iPenalty = 0;
				if (l_Parts.Length != 3 || !int.TryParse(l_Parts[0].Trim(), out l_iKey) || !int.TryParse(l_Parts[1].Trim(), out l_iPrincipal)
					|| (l_Parts[2].Trim().Length > 0 && !int.TryParse(l_Parts[2].Trim(), out l_iPenalty))
					|| l_iKey <= 0 || l_iPrincipal <= 0 || l_iPenalty < 0)
				{
					return new Result(this, (long)ResultCodes.InvalidPayOrder, ResultSeverity.Error, "Invalid pay order '" + Converter.CastToString(l_Entry) + "'.");
				}
				l_Orders.Add(new[] { l_iKey, l_iPrincipal, l_iPenalty });
			}
			foreach (int[] l_Order in l_Orders)
			{
				if (Converter.CastToInt(Database.Scalar("SELECT l.OneOffTypeIndicator FROM BillTypeLineItemSetup b JOIN LineItemSetup l"
					+ " ON l.LineItemSetupKey = b.LineItemSetupKey WHERE b.BillTypeLineItemSetupKey = @p0", l_Order[0])) == (int)LineItemSetupOneOffOption.True)
				{
					l_Order[2] = 0;
				}
				if (!l_Used.Add(l_Order[1]) || (l_Order[2] > 0 && !l_Used.Add(l_Order[2])))
					return new Result(this, (long)ResultCodes.InvalidPayOrder, ResultSeverity.Error, "Pay order position used twice for line " + l_Order[0] + ".");
			}
			return InTransaction(() =>
			{
				foreach (int[] l_Order in l_Orders)
				{
					int l_iRows = Database.Execute("UPDATE BillTypeLineItemSetup SET PrincipalPayOrder = @p0, PenaltyPayOrder = @p1 WHERE BillTypeLineItemSetupKey = @p2",
						l_Order[1], l_Order[2] > 0 ? (object)l_Order[2] : null, l_Order[0]);
					if (l_iRows == 0)
						return new Result(this, (long)ResultCodes.UpdateFailed, ResultSeverity.Error, "No bill type line item " + l_Order[0] + ".");
				}
				return Result.Success;
			});
		}

		/// <summary>
		/// Associates line item setups with bill types, one entry "billTypeKey,lineItemSetupKey,Y|N" each,
		/// all or none. New lines are not printed or calculated (order 0) and are paid after the existing
		/// ones (principal, then penalty unless one-off). A setup already associated is refused (6010).
		/// </summary>
		public Result AddBillTypeLineItemSetup(object[] p_Links)
		{
			if (p_Links == null || p_Links.Length == 0)
				return new Result(this, (long)ResultCodes.InvalidLineItemLink, ResultSeverity.Error, "No line item setups to associate.");
			return InTransaction(() =>
			{
				Result l_Result = Result.Success;
				foreach (object l_Entry in p_Links)
				{
					string[] l_Parts = Converter.CastToString(l_Entry).Split(',');
					int l_iBillType, l_iLineItem;
					if (l_Parts.Length != 3 || !int.TryParse(l_Parts[0].Trim(), out l_iBillType) || !int.TryParse(l_Parts[1].Trim(), out l_iLineItem)
						|| l_iBillType <= 1 || l_iLineItem <= 1)
					{
						return new Result(this, (long)ResultCodes.InvalidLineItemLink, ResultSeverity.Error, "Invalid association '" + Converter.CastToString(l_Entry) + "'.");
					}
					int l_iLast = Converter.CastToInt(Database.Scalar(
						"SELECT MAX(MAX(IFNULL(PrincipalPayOrder, 0)), MAX(IFNULL(PenaltyPayOrder, 0))) FROM BillTypeLineItemSetup WHERE BillTypeKey = @p0", l_iBillType));
					bool l_bOneOff = Converter.CastToInt(Database.Scalar("SELECT OneOffTypeIndicator FROM LineItemSetup WHERE LineItemSetupKey = @p0", l_iLineItem))
						== (int)LineItemSetupOneOffOption.True;
					BillTypeLineItemSetup l_Link = new BillTypeLineItemSetup { User = User };
					l_Link.Set("BillTypeKey", l_iBillType);
					l_Link.Set("LineItemSetupKey", l_iLineItem);
					l_Link.IsDiscount = l_Parts[2].Trim().ToUpper() == "Y" ? "Y" : "N";
					l_Link.PrintOrder = 0;
					l_Link.CalculationOrder = 0;
					l_Link.PrincipalPayOrder = l_iLast + 1;
					l_Link.Set("PenaltyPayOrder", l_bOneOff ? (object)null : l_iLast + 2);
					l_Result += l_Link.Add();
					if (!l_Result.IsSuccess) break;
				}
				return l_Result;
			});
		}
	}

	[Serializable]
	public class BillTypeLineItemSetupCollection : ComponentCollection<BillTypeLineItemSetup>, IBillTypeLineItemSetupCollection
	{
		/// <summary>Filter of Load(): the BillTypeKey (0 = every bill type).</summary>
		public int BillType { get; set; }

		public override Result Load()
		{
			if (BillType <= 0) return base.Load();
			return LoadFromSql("SELECT * FROM BillTypeLineItemSetup WHERE BillTypeKey = @p0 ORDER BY BillTypeLineItemSetupKey", BillType);
		}

		/// <summary>
		/// The lines of the bill type (filter BillType), expired ones or the others, sorted by code or
		/// ("PAYORDER") by principal pay order.
		/// </summary>
		public Result LoadLineItemSetupForBillType(string p_sSortBy, bool p_bExpired, ref DataSetPager p_Pager)
		{
			return LoadLines(p_sSortBy, r => BillingDates.IsExpired(Converter.CastToDateTime(r["ExpireDate"])) == p_bExpired, ref p_Pager);
		}

		/// <summary>
		/// The surcharge and discount lines of the bill type: Current = in effect today; NON_EXPIRED_LINE_ITEM
		/// and LinkedActive = not expired; LinkedInactive = expired; All = all. The pager always holds a table.
		/// </summary>
		public Result LoadLineItemSetupForBillType(string p_sSortBy, DisplayMode p_Mode, ref DataSetPager p_Pager)
		{
			return LoadLines(p_sSortBy, r =>
			{
				int l_iOneOff = Converter.CastToInt(r["OneOffTypeIndicator"]);
				if (l_iOneOff != (int)enAssignTo.SURCHARGE && l_iOneOff != (int)enAssignTo.DISCOUNT) return false;
				bool l_bExpired = BillingDates.IsExpired(Converter.CastToDateTime(r["ExpireDate"]));
				switch (p_Mode)
				{
					case DisplayMode.Current: return !l_bExpired && Converter.CastToDateTime(r["EffectiveDate"]) <= DateTime.Today;
					case DisplayMode.LinkedInactive: return l_bExpired;
					case DisplayMode.All: return true;
					default: return !l_bExpired;
				}
			}, ref p_Pager);
		}

		/// <summary>
		/// The unexpired lines of the bill type that are not the parent and not yet its children: for a
		/// "DISCOUNT" parent the normal lines (indicator 0), for a "SURCHARGE" parent normal and surcharge lines.
		/// </summary>
		public Result LoadUnLinkedBillTypeLineItemSetup(int p_iParentKey, string p_sSurchargeOrDiscount, int p_iBillTypeKey, ref DataSetPager p_Pager)
		{
			DataTable l_Data = new DataTable("UnLinked");
			l_Data.Columns.Add("LINEITEM", typeof(string));
			l_Data.Columns.Add("Description", typeof(string));
			l_Data.Columns.Add("BillTypeLineItemSetupKey", typeof(int));
			l_Data.Columns.Add("ONEOFFOPTIONINDICATOR", typeof(int));
			l_Data.Columns.Add("EFFDATE", typeof(DateTime));
			l_Data.Columns.Add("EXPDATE", typeof(DateTime));
			p_Pager = new DataSetPager(l_Data);
			bool l_bDiscount = string.Equals(p_sSurchargeOrDiscount, "DISCOUNT", StringComparison.OrdinalIgnoreCase);
			if (!l_bDiscount && !string.Equals(p_sSurchargeOrDiscount, "SURCHARGE", StringComparison.OrdinalIgnoreCase))
				return new Result(this, 0, ResultSeverity.Error, "Expected DISCOUNT or SURCHARGE, not '" + p_sSurchargeOrDiscount + "'.");
			try
			{
				DataTable l_Rows = Database.Query(
					"SELECT b.BillTypeLineItemSetupKey, l.Code, l.Description, l.OneOffTypeIndicator, l.EffectiveDate, l.ExpireDate"
					+ " FROM BillTypeLineItemSetup b JOIN LineItemSetup l ON l.LineItemSetupKey = b.LineItemSetupKey"
					+ " WHERE b.BillTypeKey = @p0 AND b.BillTypeLineItemSetupKey <> @p1"
					+ " AND b.BillTypeLineItemSetupKey NOT IN (SELECT Child FROM BillTypeLineItem WHERE Parent = @p1)"
					+ " ORDER BY l.Code", p_iBillTypeKey, p_iParentKey);
				foreach (DataRow l_Row in l_Rows.Rows)
				{
					int l_iOneOff = Converter.CastToInt(l_Row["OneOffTypeIndicator"]);
					if (BillingDates.IsExpired(Converter.CastToDateTime(l_Row["ExpireDate"]))) continue;
					if (l_iOneOff != (int)LineItemSetupOneOffOption.Normal && (l_bDiscount || l_iOneOff != (int)LineItemSetupOneOffOption.Surcharge)) continue;
					l_Data.Rows.Add(Converter.CastToString(l_Row["Code"]), Converter.CastToString(l_Row["Description"]),
						Converter.CastToInt(l_Row["BillTypeLineItemSetupKey"]), l_iOneOff,
						BillingDates.ToCell(l_Row["EffectiveDate"]), BillingDates.ToCell(l_Row["ExpireDate"]));
				}
				return Result.Success;
			}
			catch (Exception l_Ex) { return Database.ErrorResult(this, l_Ex); }
		}

		/// <summary>The unexpired lines of the bill type, of one type (None = every type), as components.</summary>
		public Result LoadSpecifiedActiveLineitemSetups(int p_iBillTypeKey, LineItemSetupTypeIndicator p_TypeIndicator)
		{
			Result l_Result = LoadFromSql(
				"SELECT b.* FROM BillTypeLineItemSetup b JOIN LineItemSetup l ON l.LineItemSetupKey = b.LineItemSetupKey"
				+ " WHERE b.BillTypeKey = @p0 AND (@p1 = 0 OR l.TypeIndicator = @p1) ORDER BY l.Code",
				p_iBillTypeKey, (int)p_TypeIndicator);
			if (l_Result.IsSuccess) Items.RemoveAll(b => BillingDates.IsExpired(b.LineItemSetup.ExpireDate));
			return l_Result;
		}

		/// <summary>
		/// The lines of the bill type that p_Keep accepts, one row each in the pager's table (upper-case columns: the setup's
		/// keys, type and one-off indicators, the four order numbers, code, description and dates), sorted by principal pay
		/// order then code for "PAYORDER", else by code.
		/// </summary>
		private Result LoadLines(string p_sSortBy, Func<DataRow, bool> p_Keep, ref DataSetPager p_Pager)
		{
			DataTable l_Data = new DataTable("BillTypeLineItemSetups");
			foreach (string l_sColumn in new[] { "LINEITEMSETUPKEY", "BILLTYPELINEITEMSETUPKEY", "TYPEINDICATOR", "ONEOFFOPTIONINDICATOR",
				"PRINTORDER", "CALCULATIONORDER", "PRINCIPALPAYORDER", "PENALTYPAYORDER" })
			{
				l_Data.Columns.Add(l_sColumn, typeof(int));
			}
			l_Data.Columns.Add("LINEITEM", typeof(string));
			l_Data.Columns.Add("DESCRIPTION", typeof(string));
			l_Data.Columns.Add("EFFDATE", typeof(DateTime));
			l_Data.Columns.Add("EXPDATE", typeof(DateTime));
			p_Pager = new DataSetPager(l_Data);
			try
			{
				DataTable l_Rows = Database.Query(
					"SELECT b.*, l.Code, l.Description, l.EffectiveDate, l.ExpireDate, l.TypeIndicator, l.OneOffTypeIndicator"
					+ " FROM BillTypeLineItemSetup b JOIN LineItemSetup l ON l.LineItemSetupKey = b.LineItemSetupKey"
					+ " WHERE b.BillTypeKey = @p0", BillType);
				IEnumerable<DataRow> l_Kept = l_Rows.Rows.Cast<DataRow>().Where(p_Keep);
				l_Kept = string.Equals(p_sSortBy, "PAYORDER", StringComparison.OrdinalIgnoreCase)
					? l_Kept.OrderBy(r => r["PrincipalPayOrder"] is DBNull ? int.MaxValue : Converter.CastToInt(r["PrincipalPayOrder"])).ThenBy(r => Converter.CastToString(r["Code"]))
					: l_Kept.OrderBy(r => Converter.CastToString(r["Code"]), StringComparer.OrdinalIgnoreCase);
				foreach (DataRow l_Row in l_Kept)
				{
					DataRow l_New = l_Data.NewRow();
					l_New["LINEITEMSETUPKEY"] = Converter.CastToInt(l_Row["LineItemSetupKey"]);
					l_New["BILLTYPELINEITEMSETUPKEY"] = Converter.CastToInt(l_Row["BillTypeLineItemSetupKey"]);
					l_New["TYPEINDICATOR"] = Converter.CastToInt(l_Row["TypeIndicator"]);
					l_New["ONEOFFOPTIONINDICATOR"] = Converter.CastToInt(l_Row["OneOffTypeIndicator"]);
					foreach (string l_sOrder in new[] { "PrintOrder", "CalculationOrder", "PrincipalPayOrder", "PenaltyPayOrder" })
						l_New[l_sOrder] = l_Row[l_sOrder] is DBNull ? (object)DBNull.Value : Converter.CastToInt(l_Row[l_sOrder]);
					l_New["LINEITEM"] = Converter.CastToString(l_Row["Code"]);
					l_New["DESCRIPTION"] = Converter.CastToString(l_Row["Description"]);
					l_New["EFFDATE"] = BillingDates.ToCell(l_Row["EffectiveDate"]);
					l_New["EXPDATE"] = BillingDates.ToCell(l_Row["ExpireDate"]);
					l_Data.Rows.Add(l_New);
				}
				l_Data.AcceptChanges();
				return Result.Success;
			}
			catch (Exception l_Ex) { return Database.ErrorResult(this, l_Ex); }
		}
	}
}
