/*
 * Inserts and messages of a bill type, plus the message texts they point to. Add and Update on
 * both setups go through Check, which writes nested keys back to their columns, checks the date
 * range, then loads every row of the same bill type through its collection and looks for a
 * clashing row before calling the base save. The collections read rows by BillTypeKey and are used
 * both by the checks and for display. Messages only maps its columns.
 */
namespace Welririx.Billing
{
	using System;
	using System.Linq;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;

	/// <summary>
	/// An insert sent with the bills of a bill type (table BillTypeInsertSetup). Add and Update refuse
	/// an expire date not after the effective date (9127994) and a second insert of the same type in an
	/// overlapping date range (9127995).
	/// </summary>
	[Serializable]
	public class BillTypeInsertSetup : BillingComponent, IBillTypeInsertSetup
	{
		public BillTypeInsertSetup() : base("BillTypeInsertSetup", "BillTypeInsertSetupKey") { }

		public int BillTypeInsertSetupKey { get { return Key; } set { Key = value; } }
		public string InsertType { get { return GetString("InsertType"); } set { Set("InsertType", value); } }
		public int InsertOrder { get { return GetInt("InsertOrder"); } set { Set("InsertOrder", value); } }
		public DateTime EffectiveDate { get { return GetDate("EffectiveDate"); } set { SetDate("EffectiveDate", value); } }
		public DateTime ExpireDate { get { return GetDate("ExpireDate"); } set { SetDate("ExpireDate", value); } }
		public string Comments { get { return GetString("Comments"); } set { Set("Comments", value); } }
		/// <summary>Display name of the condition formula (for the inserts grid).</summary>
		public string FormulaName { get { return ConditionalFormula.HandlerDisplayName; } }

		public IBillTypeBase BillTypeKey
		{
			// With int.MaxValue as the load threshold, the bill type is created with its key set
			// but is not loaded for any key below int.MaxValue, so only its key can be relied on
			// here.
			get { return Reference<IBillTypeBase>("BillTypeKey", () => new BillType(), (b, k) => b.BillTypeKey = k, int.MaxValue); }
		}

		public IEventHandler ConditionalFormula { get { return Formula("ConditionalFormulaKey"); } }

		protected override void StoreReferences()
		{
			// A bill type whose key is below 1 stores NULL in BillTypeKey (p_iNone 0).
			StoreReference<IBillTypeBase>("BillTypeKey", b => b.BillTypeKey, 0);
			// Only formula keys above 1 are stored; otherwise the column becomes NULL.
			StoreFormula("ConditionalFormulaKey");
		}

		public override Result Add() { return Check(base.Add); }
		public override Result Update() { return Check(base.Update); }

		private Result Check(Func<Result> p_Save)
		{
			// Runs before the checks so that GetInt("BillTypeKey") and the dates reflect a bill
			// type set through the nested reference rather than a stale column.
			StoreReferences();
			// Example: effective 1 March with expire 1 March is refused. An unset expire date
			// skips this test and counts as open-ended in Overlap.
			if (ExpireDate != NullDefault.DateTimeDefault && ExpireDate <= EffectiveDate)
				return new Result(this, (long)ResultCodes.BillTypeInsertSetupDateRangeMismatch, ResultSeverity.Error, "The expire date must be after the effective date.");
			BillTypeInsertSetupCollection l_Others = new BillTypeInsertSetupCollection();
			Result l_Result = l_Others.LoadBillTypeInsertSetupCollection(GetInt("BillTypeKey"));
			if (!l_Result.IsSuccess) return l_Result;
			// o.Key != Key keeps an updated row from clashing with its own stored copy. Types
			// match after trimming and ignoring case, so " Flyer" and "flyer" clash. Because
			// Overlap uses strict comparisons, an existing row [1 Jan, 1 Feb) and a new one
			// starting 1 Feb do not overlap.
			if (l_Others.Items.Any(o => o.Key != Key && string.Equals(o.InsertType.Trim(), InsertType.Trim(), StringComparison.OrdinalIgnoreCase)
				&& BillingDates.Overlap(o.EffectiveDate, o.ExpireDate, EffectiveDate, ExpireDate)))
			{
				return new Result(this, (long)ResultCodes.BillTypeInsertSetupDupRecord, ResultSeverity.Error, "The insert '" + InsertType + "' is already set up for these dates.");
			}
			return p_Save();
		}
	}

	[Serializable]
	public class BillTypeInsertSetupCollection : ComponentCollection<BillTypeInsertSetup>, IBillTypeInsertSetupCollection
	{
		public Result LoadBillTypeInsertSetupCollection(int p_iBillTypeKey)
		{
			// Rows come back by InsertOrder, with InsertType breaking ties.
			return LoadFromSql("SELECT * FROM BillTypeInsertSetup WHERE BillTypeKey = @p0 ORDER BY InsertOrder, InsertType", p_iBillTypeKey);
		}
	}

	/// <summary>
	/// A message printed on the bills of a bill type (table BillTypeMessagesSetup). Add and Update refuse
	/// an expire date not after the effective date (9141994) and the same message in an overlapping date
	/// range (9141995).
	/// </summary>
	[Serializable]
	public class BillTypeMessagesSetup : BillingComponent, IBillTypeMessagesSetup
	{
		public BillTypeMessagesSetup() : base("BillTypeMessagesSetup", "BillTypeMessagesSetupKey") { }

		public int BillTypeMessagesSetupKey { get { return Key; } set { Key = value; } }
		public DateTime EffectiveDate { get { return GetDate("EffectiveDate"); } set { SetDate("EffectiveDate", value); } }
		public DateTime ExpireDate { get { return GetDate("ExpireDate"); } set { SetDate("ExpireDate", value); } }
		public int PrintOrder { get { return GetInt("PrintOrder"); } set { Set("PrintOrder", value); } }
		/// <summary>Code of the message whose key Message holds (a lookup pick sets only the key).</summary>
		public string MessageCode
		{
			// Builds and loads a separate Messages on every read, so each call costs a database
			// lookup and bypasses the cached Message reference.
			get { Messages l_Picked = new Messages { User = User, MessagesKey = Message.MessagesKey }; l_Picked.LoadByKey(); return l_Picked.Code; }
		}

		/// <summary>Text and formula name (for the messages grid).</summary>
		public string MessageText { get { return Message.Text; } }
		public string FormulaName { get { return ConditionFormula.HandlerDisplayName; } }

		public IBillTypeBase BillType
		{
			get { return Reference<IBillTypeBase>("BillTypeKey", () => new BillType(), (b, k) => b.BillTypeKey = k, int.MaxValue); }
		}

		public IMessages Message
		{
			// A load threshold of 1 means any positive message key is loaded, so MessageText reads
			// the stored text.
			get { return Reference<IMessages>("MessagesKey", () => new Messages(), (m, k) => m.MessagesKey = k, 1); }
		}

		public IEventHandler ConditionFormula { get { return Formula("ConditionFormulaKey"); } }

		protected override void StoreReferences()
		{
			StoreReference<IBillTypeBase>("BillTypeKey", b => b.BillTypeKey, 0);
			// A message whose key is below 1 stores NULL in MessagesKey.
			StoreReference<IMessages>("MessagesKey", m => m.MessagesKey, 0);
			StoreFormula("ConditionFormulaKey");
		}

		public override Result Add() { return Check(base.Add); }
		public override Result Update() { return Check(base.Update); }

		private Result Check(Func<Result> p_Save)
		{
			StoreReferences();
			if (ExpireDate != NullDefault.DateTimeDefault && ExpireDate <= EffectiveDate)
				return new Result(this, (long)ResultCodes.BillTypeMessagesSetupDateRangeMismatch, ResultSeverity.Error, "The expire date must be after the effective date.");
			BillTypeMessagesSetupCollection l_Others = new BillTypeMessagesSetupCollection();
			Result l_Result = l_Others.LoadBillTypeMessagesSetupCollection(GetInt("BillTypeKey"));
			if (!l_Result.IsSuccess) return l_Result;
			// Compares the MessagesKey columns, not the texts: two Messages rows with identical
			// text but different keys do not clash.
			if (l_Others.Items.Any(o => o.Key != Key && o.GetInt("MessagesKey") == GetInt("MessagesKey")
				&& BillingDates.Overlap(o.EffectiveDate, o.ExpireDate, EffectiveDate, ExpireDate)))
			{
				return new Result(this, (long)ResultCodes.BillTypeMessagesSetupDupRecord, ResultSeverity.Error, "The message is already set up for these dates.");
			}
			return p_Save();
		}
	}

	[Serializable]
	public class BillTypeMessagesSetupCollection : ComponentCollection<BillTypeMessagesSetup>, IBillTypeMessagesSetupCollection
	{
		public Result LoadBillTypeMessagesSetupCollection(int p_iBillTypeKey)
		{
			// Ties in PrintOrder are ordered by key, so rows with equal print orders keep a stable
			// order.
			return LoadFromSql("SELECT * FROM BillTypeMessagesSetup WHERE BillTypeKey = @p0 ORDER BY PrintOrder, BillTypeMessagesSetupKey", p_iBillTypeKey);
		}
	}

	/// <summary>A bill message text (table Messages); one used by a bill type cannot be deleted (6011).</summary>
	[Serializable]
	public class Messages : BillingComponent, IMessages
	{
		public Messages() : base("Messages", "MessagesKey") { }

		public int MessagesKey { get { return Key; } set { Key = value; } }
		public string Code { get { return GetString("Code"); } set { Set("Code", value); } }
		public string Text { get { return GetString("Text"); } set { Set("Text", value); } }
	}
}
