namespace Welririx.Billing
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;

	/// <summary>
	/// Base of the billing components: dates stored as NULL when not set, and nested components
	/// (a penalty code, a formula, a line item setup …) read and written through their key column.
	/// </summary>
	[Serializable]
	public abstract class BillingComponent : Component
	{
		[Serializable]
		private sealed class RefEntry
		{
			public int LoadedKey;
			public object Item;
		}

		private readonly Dictionary<string, RefEntry> m_References = new Dictionary<string, RefEntry>(StringComparer.OrdinalIgnoreCase);

		protected BillingComponent(string p_sTable, string p_sKeyColumn) : base(p_sTable, p_sKeyColumn) { }

		/// <summary>The date of a column, NullDefault.DateTimeDefault when not set.</summary>
		protected DateTime GetDate(string p_sColumn) { return GetDateTime(p_sColumn).Date; }

		protected void SetDate(string p_sColumn, DateTime p_Value)
		{
			Set(p_sColumn, p_Value == NullDefault.DateTimeDefault ? (object)null : p_Value.Date);
		}

		/// <summary>
		/// The component referenced by a key column. It is created on first use, or again when the column
		/// has changed since (e.g. after a load), with its key set from the column; it is loaded when the
		/// key is at least p_iLoadFrom (2 where key 1 is the "none" row).
		/// </summary>
		protected T Reference<T>(string p_sColumn, Func<T> p_Create, Action<T, int> p_SetKey, int p_iLoadFrom) where T : class
		{
			int l_iKey = GetInt(p_sColumn);
			RefEntry l_Ref;
			if (!m_References.TryGetValue(p_sColumn, out l_Ref) || l_Ref.LoadedKey != l_iKey)
			{
				T l_Item = p_Create();
				IComponent l_Comp = l_Item as IComponent;
				if (l_Comp != null) l_Comp.User = User;
				if (l_iKey > 0)
				{
					p_SetKey(l_Item, l_iKey);
					if (l_iKey >= p_iLoadFrom && l_Comp != null) l_Comp.LoadByKey();
				}
				l_Ref = new RefEntry { LoadedKey = l_iKey, Item = l_Item };
				m_References[p_sColumn] = l_Ref;
			}
			return (T)l_Ref.Item;
		}

		/// <summary>Replaces the component referenced by a key column (its key is stored on save).</summary>
		protected void SetReference(string p_sColumn, object p_Item)
		{
			m_References[p_sColumn] = new RefEntry { LoadedKey = GetInt(p_sColumn), Item = p_Item };
		}

		/// <summary>Writes the key of a nested component that is in use back to its column; keys below 1 store p_iNone.</summary>
		protected void StoreReference<T>(string p_sColumn, Func<T, int> p_GetKey, int p_iNone) where T : class
		{
			RefEntry l_Ref;
			if (!m_References.TryGetValue(p_sColumn, out l_Ref) || l_Ref.Item == null) return;
			int l_iKey = p_GetKey((T)l_Ref.Item);
			if (l_iKey < 1) l_iKey = p_iNone;
			Set(p_sColumn, l_iKey > 0 ? (object)l_iKey : null);
			l_Ref.LoadedKey = l_iKey > 0 ? l_iKey : 0;
		}

		/// <summary>Writes the nested keys back to their columns before an add or update.</summary>
		protected virtual void StoreReferences() { }

		public override Result Add() { StoreReferences(); return base.Add(); }

		/// <summary>As the base update, but no row updated (2018) is a failure.</summary>
		public override Result Update()
		{
			StoreReferences();
			Result l_Result = base.Update();
			if (l_Result.IsSuccess && l_Result.Code == (long)ResultCodes.UpdateFailed)
			{
				l_Result = new Result(this, (long)ResultCodes.UpdateFailed, ResultSeverity.Error, l_Result.Message);
			}
			return l_Result;
		}

		public override Result Clear()
		{
			m_References.Clear();
			return base.Clear();
		}

		protected override void LoadFrom(DataRow p_Row)
		{
			m_References.Clear();
			base.LoadFrom(p_Row);
		}

		/// <summary>Runs p_Work in a transaction, committed only when it succeeds.</summary>
		protected Result InTransaction(Func<Result> p_Work)
		{
			Result l_Result;
			try
			{
				Database.BeginTransaction();
				l_Result = p_Work();
			}
			catch (Exception l_Ex)
			{
				l_Result = Database.ErrorResult(this, l_Ex);
			}
			try
			{
				if (l_Result.IsSuccess) Database.CommitTransaction(); else Database.RollbackTransaction();
			}
			catch (Exception l_Ex)
			{
				l_Result += Database.ErrorResult(this, l_Ex);
			}
			return l_Result;
		}

		/// <summary>A formula (event handler) of this component, stored by its key column (NULL = none; real formulas have keys above 1).</summary>
		protected IEventHandler Formula(string p_sColumn)
		{
			return Reference<IEventHandler>(p_sColumn, () => new Welririx.Core.EventHandler(), (h, k) => h.HandlerKey = k, 2);
		}

		protected void StoreFormula(string p_sColumn)
		{
			StoreReference<IEventHandler>(p_sColumn, h => h.HandlerKey > 1 ? h.HandlerKey : 0, 0);
		}
	}

	/// <summary>Date rules shared by the billing components.</summary>
	public static class BillingDates
	{
		/// <summary>Expired: an expire date is set and is today or earlier (line items, inserts, messages).</summary>
		public static bool IsExpired(DateTime p_ExpireDate)
		{
			return p_ExpireDate != NullDefault.DateTimeDefault && p_ExpireDate <= DateTime.Today;
		}

		/// <summary>Bill type category: 1 future, 2 expired, 3 current (the show options of LoadBillTypes).</summary>
		public static int Category(DateTime p_EffectiveDate, DateTime p_ExpireDate)
		{
			if (p_ExpireDate != NullDefault.DateTimeDefault && p_ExpireDate < DateTime.Today) return 2;
			if (p_EffectiveDate > DateTime.Today) return 1;
			return 3;
		}

		/// <summary>Whether [effective, expire) ranges overlap; an unset expire date is open-ended.</summary>
		public static bool Overlap(DateTime p_Eff1, DateTime p_Exp1, DateTime p_Eff2, DateTime p_Exp2)
		{
			DateTime l_End1 = p_Exp1 == NullDefault.DateTimeDefault ? DateTime.MaxValue : p_Exp1;
			DateTime l_End2 = p_Exp2 == NullDefault.DateTimeDefault ? DateTime.MaxValue : p_Exp2;
			return p_Eff1 < l_End2 && p_Eff2 < l_End1;
		}

		/// <summary>A database value as a date, DBNull when not set (for the data sets).</summary>
		public static object ToCell(object p_Value)
		{
			DateTime l_Date = Converter.CastToDateTime(p_Value);
			return l_Date == NullDefault.DateTimeDefault ? (object)DBNull.Value : l_Date.Date;
		}
	}
}
