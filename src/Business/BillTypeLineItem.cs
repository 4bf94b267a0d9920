namespace Welririx.Billing
{
	using System;
	using System.Collections;
	using System.Text;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;

	/// <summary>
	/// A parent/child link between two lines of one bill type (table BillTypeLineItem): the parent is a
	/// surcharge or discount line, the child a line it applies to.
	/// </summary>
	[Serializable]
	public class BillTypeLineItem : BillingComponent, IBillTypeLineItem
	{
		public BillTypeLineItem() : base("BillTypeLineItem", "BillTypeLineItemKey") { }

		public int BillTypeLineItemKey { get { return Key; } set { Key = value; } }

		public IBillTypeLineItemSetup Child
		{
			get { return Reference<IBillTypeLineItemSetup>("Child", () => new BillTypeLineItemSetup(), (s, k) => s.BillTypeLineItemSetupKey = k, 1); }
		}

		/// <summary>
		/// Links each child line to the parent, all or none. The parent must be a surcharge or discount line;
		/// a child must be another line of the same bill type, not linked to that parent yet.
		/// </summary>
		public Result AddBillTypeLineItemSetupChildKey(int p_iParentKey, ArrayList p_ChildKeys)
		{
			if (p_ChildKeys == null || p_ChildKeys.Count == 0) return Result.Success;
			object l_oParentBillType = Database.Scalar(
				"SELECT b.BillTypeKey FROM BillTypeLineItemSetup b JOIN LineItemSetup l ON l.LineItemSetupKey = b.LineItemSetupKey"
				+ " WHERE b.BillTypeLineItemSetupKey = @p0 AND l.OneOffTypeIndicator IN (@p1, @p2)",
				p_iParentKey, (int)LineItemSetupOneOffOption.Surcharge, (int)LineItemSetupOneOffOption.Discount);
			if (l_oParentBillType == null)
				return new Result(this, (long)ResultCodes.InvalidLineItemLink, ResultSeverity.Error, "Line " + p_iParentKey + " is not a surcharge or discount line.");
			return InTransaction(() =>
			{
				foreach (object l_oChild in p_ChildKeys)
				{
					int l_iChild = Converter.CastToInt(l_oChild);
					bool l_bSameBillType = Converter.CastToInt(Database.Scalar(
						"SELECT BillTypeKey FROM BillTypeLineItemSetup WHERE BillTypeLineItemSetupKey = @p0", l_iChild)) == Converter.CastToInt(l_oParentBillType);
					bool l_bLinked = Converter.CastToInt(Database.Scalar(
						"SELECT COUNT(*) FROM BillTypeLineItem WHERE Parent = @p0 AND Child = @p1", p_iParentKey, l_iChild)) > 0;
					if (l_iChild == p_iParentKey || !l_bSameBillType || l_bLinked)
						return new Result(this, (long)ResultCodes.InvalidLineItemLink, ResultSeverity.Error, "Line " + l_iChild + " cannot be linked to line " + p_iParentKey + ".");
					Database.Execute("INSERT INTO BillTypeLineItem (Parent, Child) VALUES (@p0, @p1)", p_iParentKey, l_iChild);
				}
				return Result.Success;
			});
		}

		/// <summary>Deletes the links with these BillTypeLineItem keys, all or none (2018 when one does not exist).</summary>
		public Result DeleteBillTypeLineItemSetupChildKey(ArrayList p_BillTypeLineItemKeys)
		{
			if (p_BillTypeLineItemKeys == null || p_BillTypeLineItemKeys.Count == 0) return Result.Success;
			return InTransaction(() =>
			{
				foreach (object l_oKey in p_BillTypeLineItemKeys)
				{
					if (Database.Execute("DELETE FROM BillTypeLineItem WHERE BillTypeLineItemKey = @p0", Converter.CastToInt(l_oKey)) == 0)
						return new Result(this, (long)ResultCodes.UpdateFailed, ResultSeverity.Error, "No line item link " + l_oKey + ".");
				}
				return Result.Success;
			});
		}
	}

	[Serializable]
	public class BillTypeLineItemCollection : ComponentCollection<BillTypeLineItem>, IBillTypeLineItemCollection
	{
		/// <summary>Filter of Load(): the parent BillTypeLineItemSetupKey (0 = any).</summary>
		public int Parent { get; set; }
		/// <summary>Filter of Load(): the child BillTypeLineItemSetupKey (0 = any).</summary>
		public int Child { get; set; }

		public override Result Load()
		{
			return LoadFromSql("SELECT * FROM BillTypeLineItem WHERE (@p0 = 0 OR Parent = @p0) AND (@p1 = 0 OR Child = @p1) ORDER BY BillTypeLineItemKey",
				Parent, Child);
		}

		/// <summary>Drops the filters and the rows.</summary>
		public override void Clear()
		{
			Parent = 0;
			Child = 0;
			base.Clear();
		}
	}
}
