using System;
using System.Collections;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// A fresh SQLite file (Framework.sql, schema.sql, seed.sql) per test. Seeded bill types: 2 RESWATER
	/// (Utility, current), 3 RESWATER (Utility, future), 4 COMWATER (expired), 5 PROPERTY (Tax),
	/// 6 PERMITS (Sundry), 7 STORMWATER (Utility, nothing attached). The test classes share the static
	/// Database.Path, so they are in one collection and do not run in parallel.
	/// </summary>
	public abstract class BillingDatabaseTest : IDisposable
	{
		private readonly string m_File = Path.Combine(Path.GetTempPath(), "billing-" + Guid.NewGuid().ToString("N") + ".db");

		protected BillingDatabaseTest()
		{
			Database.ScriptFolder = WebSession.ScriptFolder();
			Database.Path = m_File;
			Database.Reset();
		}

		public void Dispose()
		{
			Database.Path = null;
			Database.ScriptFolder = null;
			try { File.Delete(m_File); } catch (IOException) { }
		}

		protected static int Count(string sql, params object[] args) { return Converter.CastToInt(Database.Scalar(sql, args)); }
	}

	[Collection("Database")]
	public class BillTypeRulesTests : BillingDatabaseTest
	{
		[Theory]
		[InlineData(true, 2465997L, 2)]
		[InlineData(false, 2465996L, 3)]
		public void OneCurrentOrFutureVersionIsADuplicateAndIsHandedBack(bool current, long code, int key)
		{
			BillTypeCollection types = new BillTypeCollection();
			Result result = types.CheckDuplicateBillType((int)BillingFamily.Utility, "reswater", current);
			Assert.Equal(code, result.Code);
			Assert.Equal(key, ((IBillType)types[0]).BillTypeKey);
		}

		[Fact]
		public void TwoCurrentVersionsGiveMoreThanOne()
		{
			Database.Execute("INSERT INTO BillType (BillType, BillingFamily, EffectiveDate) VALUES ('RESWATER', 3, @p0)", DateTime.Today.AddDays(-3));
			Assert.Equal(2465995L, new BillTypeCollection().CheckDuplicateBillType((int)BillingFamily.Utility, "RESWATER", true).Code);
		}

		[Fact]
		public void AnUnusedNameIsNoDuplicate()
		{
			Assert.True(new BillTypeCollection().CheckDuplicateBillType((int)BillingFamily.Utility, "NEWTYPE", true).IsSuccess);
			Assert.True(new BillTypeCollection().CheckDuplicateBillType("NEWTYPE").IsSuccess);
		}

		[Fact]
		public void ANewVersionOverwritesTheSameFamilyVersionOrIsRefused()
		{
			BillType overwrite = new BillType { Name = "ResWater", BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(30) };
			Assert.True(overwrite.SaveBillType(false, false).IsSuccess);
			Assert.Equal(3, overwrite.BillTypeKey);

			BillType second = new BillType { Name = "RESWATER", BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(30) };
			Assert.Equal(2465996L, second.SaveBillType(false, true).Code);
			Assert.Equal(2, Count("SELECT COUNT(*) FROM BillType WHERE UPPER(BillType) = 'RESWATER'"));
		}

		[Theory]
		[InlineData(1, new[] { 3 })]
		[InlineData(2, new[] { 4 })]
		[InlineData(3, new[] { 6, 5, 2, 7 })]
		public void ShowOptionSelectsFutureExpiredOrCurrent(int showOption, int[] keys)
		{
			BillTypeCollection types = new BillTypeCollection();
			Assert.True(types.LoadBillTypes("", showOption).IsSuccess);
			Assert.Equal(keys, types.Items.Select(b => b.BillTypeKey).ToArray());
		}

		[Fact]
		public void KeywordFiltersByName()
		{
			BillTypeCollection types = new BillTypeCollection();
			types.LoadBillTypes("water", 3);
			Assert.Equal(new[] { 2, 7 }, types.Items.Select(b => b.BillTypeKey).ToArray());
		}

		[Fact]
		public void DeleteIsRefusedWhileBillsOrLineItemsReferToTheBillType()
		{
			BillType used = new BillType { BillTypeKey = 2 };
			used.LoadByKey();
			Assert.Equal(6011L, used.DeleteBillTypeDetails().Code);
			BillType unused = new BillType { BillTypeKey = 7 };
			unused.LoadByKey();
			Assert.True(unused.DeleteBillTypeDetails().IsSuccess);
		}
	}

	[Collection("Database")]
	public class LineItemSetupRulesTests : BillingDatabaseTest
	{
		[Fact]
		public void UnassociatedSetupsAreThoseOfTheFamilyNotOnTheBillType()
		{
			LineItemSetupCollection setups = new LineItemSetupCollection();
			Assert.True(setups.LoadAllUnAssociatedLineItemSetupForBillType("", "", 2, (int)BillingFamily.Utility).IsSuccess);
			string[] codes = setups.Items.Select(l => l.Code).ToArray();
			Assert.Contains("IRRIGATION", codes);
			Assert.DoesNotContain("WATER", codes);
			Assert.DoesNotContain("PROPTAX", codes);
		}

		[Fact]
		public void FamilyZeroMeansEveryFamily()
		{
			LineItemSetupCollection setups = new LineItemSetupCollection();
			setups.LoadAllUnAssociatedLineItemSetupForBillType("PROP", "", 2, 0);
			Assert.Equal(new[] { "PROPTAX" }, setups.Items.Select(l => l.Code).ToArray());
		}
	}

	[Collection("Database")]
	public class BillTypeLineItemSetupRulesTests : BillingDatabaseTest
	{
		[Fact]
		public void PayOrderIsSavedAndReadBack()
		{
			Assert.True(new BillTypeLineItemSetup().SavePayOrder(new object[] { "10,3,1", "11,2,4" }).IsSuccess);
			BillTypeLineItemSetupCollection lines = new BillTypeLineItemSetupCollection { BillType = 5 };
			DataSetPager pager = null;
			lines.LoadLineItemSetupForBillType("PAYORDER", false, ref pager);
			Assert.Equal(new object[] { "TAXPEN", 2, 4, "PROPTAX", 3, 1 },
				pager.Tables[0].Rows.Cast<System.Data.DataRow>().SelectMany(r => new[] { r["LINEITEM"], r["PRINCIPALPAYORDER"], r["PENALTYPAYORDER"] }).ToArray());
		}

		[Fact]
		public void APayOrderPositionUsedTwiceIsRefused()
		{
			Assert.Equal((long)ResultCodes.InvalidPayOrder, new BillTypeLineItemSetup().SavePayOrder(new object[] { "10,1,2", "11,2,3" }).Code);
			Assert.Equal(3, Count("SELECT PrincipalPayOrder FROM BillTypeLineItemSetup WHERE BillTypeLineItemSetupKey = 11"));
		}

		[Fact]
		public void AssociatingAddsTheLinesOnceOnly()
		{
			BillTypeLineItemSetup setup = new BillTypeLineItemSetup();
			Assert.True(setup.AddBillTypeLineItemSetup(new object[] { "7,13,Y" }).IsSuccess);
			Assert.Equal("Y", Converter.CastToString(Database.Scalar("SELECT IsDiscount FROM BillTypeLineItemSetup WHERE BillTypeKey = 7 AND LineItemSetupKey = 13")));
			Assert.False(setup.AddBillTypeLineItemSetup(new object[] { "7,2,N", "7,13,N" }).IsSuccess);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM BillTypeLineItemSetup WHERE BillTypeKey = 7"));
		}

		[Fact]
		public void LinkedChildrenLeaveTheUnlinkedListAndCanBeUnlinked()
		{
			BillTypeLineItem link = new BillTypeLineItem();
			Assert.True(link.AddBillTypeLineItemSetupChildKey(4, new ArrayList { 2 }).IsSuccess);
			DataSetPager pager = null;
			new BillTypeLineItemSetupCollection().LoadUnLinkedBillTypeLineItemSetup(4, "DISCOUNT", 2, ref pager);
			Assert.DoesNotContain(pager.Tables[0].Rows.Cast<System.Data.DataRow>(), r => (int)r["BillTypeLineItemSetupKey"] == 2);

			BillTypeLineItemCollection links = new BillTypeLineItemCollection { Parent = 4 };
			links.Load();
			Assert.True(link.DeleteBillTypeLineItemSetupChildKey(new ArrayList(links.Items.Select(l => (object)l.BillTypeLineItemKey).ToList())).IsSuccess);
			Assert.Equal(0, Count("SELECT COUNT(*) FROM BillTypeLineItem WHERE Parent = 4"));
		}

		[Fact]
		public void ALinkNeedsASurchargeOrDiscountParentAndANewChild()
		{
			BillTypeLineItem link = new BillTypeLineItem();
			Assert.False(link.AddBillTypeLineItemSetupChildKey(1, new ArrayList { 2 }).IsSuccess);
			Assert.False(link.AddBillTypeLineItemSetupChildKey(5, new ArrayList { 2 }).IsSuccess);
		}
	}

	[Collection("Database")]
	public class InsertAndMessageRulesTests : BillingDatabaseTest
	{
		private static BillTypeInsertSetup Insert(string type, int fromDays, int toDays)
		{
			BillTypeInsertSetup insert = new BillTypeInsertSetup { InsertType = type, EffectiveDate = DateTime.Today.AddDays(fromDays), ExpireDate = DateTime.Today.AddDays(toDays) };
			insert.BillTypeKey.BillTypeKey = 2;
			return insert;
		}

		private static BillTypeMessagesSetup Message(int messagesKey, int fromDays, int toDays)
		{
			BillTypeMessagesSetup message = new BillTypeMessagesSetup { EffectiveDate = DateTime.Today.AddDays(fromDays), ExpireDate = DateTime.Today.AddDays(toDays) };
			message.BillType.BillTypeKey = 2;
			message.Message.MessagesKey = messagesKey;
			return message;
		}

		[Fact]
		public void AnInsertOfTheSameTypeInOverlappingDatesIsADuplicate()
		{
			Assert.Equal((long)ResultCodes.BillTypeInsertSetupDupRecord, Insert("rate change notice", 10, 100).Add().Code);
			Assert.True(Insert("Rate change notice", 60, 100).Add().IsSuccess);
		}

		[Fact]
		public void AnInsertExpiringBeforeItIsEffectiveIsADateMismatch()
		{
			Assert.Equal((long)ResultCodes.BillTypeInsertSetupDateRangeMismatch, Insert("New flyer", 10, 5).Add().Code);
		}

		[Fact]
		public void TheSameMessageInOverlappingDatesIsADuplicate()
		{
			Assert.Equal(9141995L, Message(1, 0, 30).Add().Code);
			Assert.True(Message(3, 0, 30).Add().IsSuccess);
		}

		[Fact]
		public void AMessageExpiringBeforeItIsEffectiveIsADateMismatch()
		{
			BillTypeMessagesSetup message = new BillTypeMessagesSetup { BillTypeMessagesSetupKey = 1 };
			message.LoadByKey();
			message.ExpireDate = message.EffectiveDate;
			Assert.Equal(9141994L, message.Update().Code);
		}
	}
}
