/*
 * Drives the bill type main page through WebSession, then checks both the HTML or text that comes
 * back and the site's database directly. The keyword and checkbox tests cannot see rows in the
 * tree, so they rebuild the same load with Loaded and check which seeded rows it returns. The
 * delete tests post the tree's context menu and then count BillType rows.
 */
using System;
using System.Linq;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The main page (jobs J1, J2, J3, J7). The licence stand-in refuses, so the tree shows only its root; the tests post
	/// the page's rules and check the collection loads the applet asks for, or post the tree's context menu themselves.
	/// </summary>
	[Collection("Database")]
	public class MainPageTests
	{
		/// <summary>
		/// Returns each loaded bill type as "Name/BillTypeKey", e.g. "RESWATER/2", so that two rows
		/// with one name are told apart by key.
		/// </summary>
		static string[] Loaded(string keyword, int option)
		{
			// Must run before the load so that the collection reads the database named by
			// BILLING_DB, the one the site writes.
			WebSession.UseSiteDatabase();
			var types = new BillTypeCollection();
			types.LoadBillTypes(keyword, option).Assert();
			return types.Items.Select(b => b.Name + "/" + b.BillTypeKey).ToArray();
		}

		[Fact]
		public void StartShowsBillTypeSetupWithTheTreeRootOnly()
		{
			var s = WebSession.Start();
			Assert.Contains("ManageBillType.aspx", s.Url);
			Assert.Contains("<li data-node=\"Root\"><span class=\"wx-node\">Bill Types</span></li>", s.Html);
			Assert.DoesNotContain("Create Bill Type Setup", s.Html);
		}

		[Fact]
		public void KeywordSearchLoadsTheCurrentBillTypesWithThatWord()
		{
			var s = WebSession.Start();
			s.Set("ebKeyword", "water").Post("OnClickBillTypeKeywordSearch", "", "btnSearch");
			Assert.Contains("data-node=\"Root\"", s.Html);
			Assert.DoesNotContain("wx-error", s.Html);
			// Of the seeded rows, only RESWATER with key 2 may come back for "water" with this
			// option.
			var current = Loaded("water", 3);
			Assert.Contains("RESWATER/2", current);
			Assert.DoesNotContain("RESWATER/3", current);
			Assert.DoesNotContain("COMWATER/4", current);
			Assert.DoesNotContain("PROPERTY/5", current);
		}

		[Fact]
		public void ShowFutureOrExpiredLoadsThoseAndUnticksTheOther()
		{
			var s = WebSession.Start();
			s.Check("chkShowExpire", true).Post("OnClickShowExpiredBillType", "", "chkShowExpire");
			Assert.Contains("name=\"chkShowExpire\" id=\"chkShowExpire\" value=\"1\" checked", s.Html);
			// Ticking future after expired must leave only future checked, so the page unticks the
			// other box itself.
			s.Check("chkShowFuture", true).Post("OnClickShowFutureBillType", "", "chkShowFuture");
			Assert.Contains("name=\"chkShowFuture\" id=\"chkShowFuture\" value=\"1\" checked", s.Html);
			Assert.DoesNotContain("name=\"chkShowExpire\" id=\"chkShowExpire\" value=\"1\" checked", s.Html);
			Assert.Contains("COMWATER/4", Loaded("", 2));
			// Of the RESWATER rows, only key 3 comes back with option 1.
			Assert.Equal(new[] { "RESWATER/3" }, Loaded("", 1).Where(t => t.StartsWith("RESWATER")));
		}

		[Fact]
		public void DeleteAsksAndYesRemovesNoKeeps()
		{
			// Effective today with no expire date, since expireDays 0 skips ExpireDate; the test
			// deletes its own row and not a seeded one.
			int key = WebSession.NewBillType(WebSession.NewName("DEL"), 0);
			var s = WebSession.Start();
			// "No" must come first: with "Yes" first, the row would be gone and the "No" pass
			// would count 0 instead of 1.
			foreach (string answer in new[] { "No", "Yes" })
			{
				// Add appends to the field, but each post rebuilds Fields from the new page, so
				// the key does not pile up across the passes.
				s.Add("trBillType$action", key.ToString()).Post("OnClickBillTypesContextMenu", "Delete Bill Type Setup", "trBillType");
				Assert.Contains("Are you sure you want to delete this bill type?", s.Text);
				s.Answer(answer);
				Assert.Equal(answer == "No" ? 1 : 0, Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM BillType WHERE BillTypeKey = @p0", key)));
			}
		}

		[Theory]
		[InlineData(5, "This bill type has line item setups and cannot be deleted.")]
		[InlineData(2, "This bill type is used by existing bills and cannot be deleted.")]
		public void DeleteOfABillTypeInUseIsRefusedWithItsMessage(int key, string message)
		{
			var s = WebSession.Menu("Delete Bill Type Setup", key);
			Assert.Contains(message, s.Text);
			Assert.DoesNotContain("Are you sure", s.Text);
			// Menu does not point Database at the site, so this call is needed before counting.
			WebSession.UseSiteDatabase();
			Assert.Equal(1, Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM BillType WHERE BillTypeKey = @p0", key)));
		}
	}
}
