/*
 * Exercises the search lookups opened from boxes on the bill type update page. Search opens one
 * and scrapes the first text column of the result rows. Pick selects a row by that text and
 * returns to the update page. Saved saves the bill type and reads the stored value, and because
 * each test makes its own bill type, that value can only come from the pick.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The lookups of a bill type (jobs J8, J12-J16), through the pages: each test opens a Utility bill type of
	/// its own for update by posting the tree's menu rule, opens a lookup from its box, searches, picks a row and saves.
	/// </summary>
	[Collection("Database")]
	public class LookupTests
	{
		/// <summary>Opens the lookup from its box, searches for the text and returns the listed rows' first column.</summary>
		static string[] Search(WebSession s, string popupRule, string box, string searchBox, string text)
		{
			s.Post(popupRule, "", box);
			Assert.Contains("Welririx.Search.axd", s.Url);
			s.Set("SearchEdit_" + searchBox, text).Post("PerformSearch");
			// Each result row starts with a checkbox cell, and group 1 is the cell after it; a row
			// whose second cell is LATE5 yields LATE5.
			return Array.ConvertAll(Regex.Matches(s.Html, "<tr data-row=\"\\d+\"[^>]*><td><input[^>]*/></td><td>([^<]*)</td>").Cast<Match>().ToArray(), m => m.Groups[1].Value);
		}

		/// <summary>Picks the listed row whose first column is text, back on the bill type's page.</summary>
		static void Pick(WebSession s, string text)
		{
			// data-source carries the grid's posted name, which prefixes the pick field and is the
			// control the select is posted to. Group 1 is the row index.
			var m = Regex.Match(s.Html, "<tr data-row=\"(\\d+)\"[^>]*data-source=\"([^\"]+)\"[^>]*><td><input[^>]*/></td><td>" + Regex.Escape(text) + "</td>");
			Assert.True(m.Success, s.Html);
			s.Add(m.Groups[2].Value + "$pick", m.Groups[1].Value).Post("SelectRecord", "", m.Groups[2].Value);
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
		}

		static string Value(WebSession s, string id) { return s.Fields[s.Name(id)][0]; }

		/// <summary>
		/// Fails on any wx-error in the saved page before reading. The raw value is returned, so
		/// key columns are compared with long literals.
		/// </summary>
		static object Saved(WebSession s, string sql, int key)
		{
			s.Post("OnClickSaveBillType", "", "btnSave");
			Assert.DoesNotContain("wx-error", s.Html);
			return Database.Scalar(sql, key);
		}

		[Fact]
		public void BillTypeNamePickedFromTheActiveBillTypesOfTheFamilyIsSaved()
		{
			string prefix = WebSession.NewName("LK");
			// Of the three bill types sharing the prefix, X, made with the extra -400 and -10
			// arguments, is left out of the search. Ordering makes the check independent of
			// listing order.
			int key = WebSession.NewBillType(prefix + "A", 30);
			WebSession.NewBillType(prefix + "B", -10);
			WebSession.NewBillType(prefix + "X", -400, -10);
			var s = WebSession.Update(key);
			Assert.Equal(new[] { prefix + "A", prefix + "B" }, Search(s, "OnBillTypePopup", "ebBillType", "ebBillType", prefix).OrderBy(n => n));
			Pick(s, prefix + "B");
			Assert.Equal(prefix + "B", Value(s, "ebBillType"));
			Assert.Equal(prefix + "B", Saved(s, "SELECT BillType FROM BillType WHERE BillTypeKey = @p0", key));
		}

		[Fact]
		public void CorrespondenceSetupPickedInTheLookupIsSaved()
		{
			int key = WebSession.NewBillType(WebSession.NewName("LKC"), -10);
			var s = WebSession.Update(key);
			// The first column lists the setup key 3, while the box then shows the setup's name.
			Assert.Equal(new[] { "3" }, Search(s, "OnClickBillCorrespondenceSetup", "ebBillCorrespondenceSetup", "Name", "Email"));
			Pick(s, "3");
			Assert.Equal("Email Bill Notice", Value(s, "ebBillCorrespondenceSetup"));
			Assert.Equal(3L, Saved(s, "SELECT CorrespondenceProcessSetupKey FROM BillType WHERE BillTypeKey = @p0", key));
		}

		[Fact]
		public void PenaltyCodePickedInTheLookupIsSaved()
		{
			int key = WebSession.NewBillType(WebSession.NewName("LKP"), -10);
			var s = WebSession.Update(key, "tbDelinquency");
			// Searching with lower-case late finds both LATE codes.
			Assert.Equal(new[] { "LATE10", "LATE5" }, Search(s, "OnPenaltyCodePopup", "ebPenaltyCode", "ebPenaltyCode", "late").OrderBy(n => n));
			Pick(s, "LATE5");
			Assert.Equal("LATE5", Value(s, "ebPenaltyCode"));
			Assert.Equal(3L, Saved(s, "SELECT PenaltyCodeKey FROM BillType WHERE BillTypeKey = @p0", key));
		}

		[Fact]
		public void WaivePenaltyCodeFoundByTheWaivablePenaltySearchIsSaved()
		{
			int key = WebSession.NewBillType(WebSession.NewName("LKW"), -10);
			var s = WebSession.Update(key, "tbDelinquency");
			Assert.Equal(new[] { "ADJCR" }, Search(s, "OnWaivePenaltyCodePopup", "ebWaivePenaltyCode", "ebPenaltyCode", "ADJCR"));
			Pick(s, "ADJCR");
			Assert.Equal("ADJCR", Value(s, "ebWaivePenaltyCode"));
			Assert.Equal(9L, Saved(s, "SELECT WaivePenaltyDefaultCodeKey FROM BillType WHERE BillTypeKey = @p0", key));
		}

		[Fact]
		public void WriteOffAdjustmentTypeFromTheFamilysCreditAdjustmentsIsSaved()
		{
			int key = WebSession.NewBillType(WebSession.NewName("LKJ"), -10);
			var s = WebSession.Update(key, "tbDelinquency");
			// An empty search text lists only ADJCR.
			Assert.Equal(new[] { "ADJCR" }, Search(s, "OnClickAdjustmentTypePopup", "ebAdjustmentType", "ebCode", ""));
			Pick(s, "ADJCR");
			Assert.Equal("ADJCR", Value(s, "ebAdjustmentType"));
			Assert.Equal(9L, Saved(s, "SELECT DefaultAdjustmentCodeKey FROM BillTypeWriteOff WHERE BillTypeKey = @p0", key));
		}

		[Fact]
		public void AnAdjustmentCodeThatDoesNotExistIsRefusedBesideItsBox()
		{
			var s = WebSession.Update(WebSession.NewBillType(WebSession.NewName("LKI"), -10), "tbDelinquency");
			s.Set("ebAdjustmentType", "NOSUCHCODE").Post("OnTextChangeAdjustmentType", "", "ebAdjustmentType");
			Assert.Contains("The write-off adjustment code is not a valid line item setup.", s.Text);
		}
	}
}
