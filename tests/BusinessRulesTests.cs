/*
 * Gives each test its own SQLite file built from the scripts, then checks bill type, line item
 * setup and association rules directly against the business classes, with no pages involved.
 * BillingDatabaseTest points the static Database settings at a new file before each test and
 * clears them afterwards. The tests compare result codes and rows read back with Count.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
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
		/// <summary>
		/// xUnit builds a new instance for each test, so the GUID gives every test a separate file.
		/// </summary>
		private readonly string m_File = Path.Combine(Path.GetTempPath(), "billing-" + Guid.NewGuid().ToString("N") + ".db");

		/// <summary>
		/// ScriptFolder and Path are both set before Reset runs, and Reset is called on every
		/// construction.
		/// </summary>
		protected BillingDatabaseTest()
		{
			Database.ScriptFolder = WebSession.ScriptFolder();
			Database.Path = m_File;
			Database.Reset();
		}

		/// <summary>
		/// Clearing the statics keeps a later test from reaching this file; a failed delete
		/// (IOException) is ignored so cleanup cannot fail the test.
		/// </summary>
		public void Dispose()
		{
			Database.Path = null;
			Database.ScriptFolder = null;
			try { File.Delete(m_File); } catch (IOException) { }
		}

		/// <summary>
		/// Returns the first value of the query as an int; it is used for COUNT(*) and for reading
		/// one stored column.
		/// </summary>
		protected static int Count(string sql, params object[] args) { return Converter.CastToInt(Database.Scalar(sql, args)); }
	}

	[Collection("Database")]
	public class BillTypeRulesTests : BillingDatabaseTest
	{
		/// <summary>
		/// A current check finds key 2 and a future check finds key 3; the lowercase name still
		/// matches, and the result codes are compared exactly as given.
		/// </summary>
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
			// A second current RESWATER row, effective three days ago, is added so that the check
			// meets two current versions.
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
			// The differently cased name and the future date match seeded key 3, so the save
			// replaces that row and does not add one.
			BillType overwrite = new BillType { Name = "ResWater", BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(30) };
			Assert.True(overwrite.SaveBillType(false, false).IsSuccess);
			Assert.Equal(3, overwrite.BillTypeKey);

			BillType second = new BillType { Name = "RESWATER", BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(30) };
			Assert.Equal(2465996L, second.SaveBillType(false, true).Code);
			// The refused second save leaves the seeded two RESWATER rows.
			Assert.Equal(2, Count("SELECT COUNT(*) FROM BillType WHERE UPPER(BillType) = 'RESWATER'"));
		}

		[Fact]
		public void CurrentOptionLeavesOutFutureAndExpiredVersionsInNameOrder()
		{
			BillTypeCollection types = new BillTypeCollection();
			Assert.True(types.LoadBillTypes("", 3).IsSuccess);
			// Keys 3 (future) and 4 (expired) are left out; the rest come in name order: PERMITS
			// 6, PROPERTY 5, RESWATER 2, STORMWATER 7.
			Assert.Equal(new[] { 6, 5, 2, 7 }, types.Items.Select(b => b.BillTypeKey).ToArray());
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
			// WATER is left out while IRRIGATION of the same family is listed, and PROPTAX from
			// another family is left out as well.
			Assert.DoesNotContain("WATER", codes);
			Assert.DoesNotContain("PROPTAX", codes);
		}
	}

	[Collection("Database")]
	public class BillTypeLineItemSetupRulesTests : BillingDatabaseTest
	{
		[Fact]
		public void APayOrderPositionUsedTwiceIsRefused()
		{
			// Both entries use position 2, so the batch is refused with InvalidPayOrder.
			Assert.Equal((long)ResultCodes.InvalidPayOrder, new BillTypeLineItemSetup().SavePayOrder(new object[] { "10,1,2", "11,2,3" }).Code);
			Assert.Equal(3, Count("SELECT PrincipalPayOrder FROM BillTypeLineItemSetup WHERE BillTypeLineItemSetupKey = 11"));
		}

		[Fact]
		public void AssociatingAddsTheLinesOnceOnly()
		{
			BillTypeLineItemSetup setup = new BillTypeLineItemSetup();
			Assert.True(setup.AddBillTypeLineItemSetup(new object[] { "7,13,Y" }).IsSuccess);
			Assert.Equal("Y", Converter.CastToString(Database.Scalar("SELECT IsDiscount FROM BillTypeLineItemSetup WHERE BillTypeKey = 7 AND LineItemSetupKey = 13")));
			// The batch repeats 7,13, so it fails as a whole: 7,2 is not added either and bill
			// type 7 keeps one line.
			Assert.False(setup.AddBillTypeLineItemSetup(new object[] { "7,2,N", "7,13,N" }).IsSuccess);
			Assert.Equal(1, Count("SELECT COUNT(*) FROM BillTypeLineItemSetup WHERE BillTypeKey = 7"));
		}

		[Fact]
		public void ALinkNeedsASurchargeOrDiscountParentAndANewChild()
		{
			BillTypeLineItem link = new BillTypeLineItem();
			// Parents 1 and 5 are both refused for child 2.
			Assert.False(link.AddBillTypeLineItemSetupChildKey(1, new ArrayList { 2 }).IsSuccess);
			Assert.False(link.AddBillTypeLineItemSetupChildKey(5, new ArrayList { 2 }).IsSuccess);
		}
	}
}
