/*
 * Checks the line items tab of a bill type update, where surcharge and discount lines are listed
 * by display mode and candidate line items are moved in or out of a line's links. Links picks the
 * parent line and opens ManageBillTypeLineItem.aspx, and Mode posts a display mode. Children then
 * reads the stored links straight from BillTypeLineItem, so each save is checked in the database
 * and not only on the page.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// J25, J26 on seeded bill type 2 (RESWATER): its discount line 4 (SENIORDISC, linked to WATER 1) and
	/// surcharge line 5 (LATESUR, linked to WATER 1 and SEWER 2); the candidates are SEWER 2 and PENALTY 6.
	/// </summary>
	public class SurchargeDiscountTests
	{
		/// <summary>Picks a surcharge or discount line in the tab and opens its linked line items.</summary>
		static WebSession Links(WebSession s, int parent)
		{
			// Set resolves dpSurDisc to its full decorated input name, and Post decorates the
			// source id the same way.
			s.Set("dpSurDisc", parent.ToString()).Post("OnClickLinkedSurchargeDiscountDropDrown", "", "btnLineItemSetupLink");
			Assert.Contains("ManageBillTypeLineItem.aspx", s.Url);
			return s;
		}

		/// <summary>
		/// The dropdown's option values are the DisplayMode enum's int values.
		/// </summary>
		static WebSession Mode(WebSession s, DisplayMode mode)
		{
			s.Set("ddDisplayMode", ((int)mode).ToString()).Post("OnSelectDisplayMode", "", "ddDisplayMode");
			return s;
		}

		static string Children(int parent)
		{
			WebSession.UseSiteDatabase();
			return string.Join(",", Database.Query("SELECT Child FROM BillTypeLineItem WHERE Parent = @p0 ORDER BY Child", parent)
				.Rows.Cast<System.Data.DataRow>().Select(r => Converter.CastToString(r[0])));
		}

		[Fact]
		public void TheLineItemsTabListsTheSurchargesAndDiscountsByDisplayMode()
		{
			var s = WebSession.Update(2, "tbLineItems");
			Assert.Contains("Surcharge and Discount Line Items", s.Text);
			// Matched as a pattern because the option text goes on after the "(" with more detail.
			Assert.Matches("<option value=\"5\"[^>]*>SUR - Late payment surcharge - LATESUR \\(", s.Html);
			Assert.Matches("<option value=\"4\"[^>]*>DISC - Senior citizen discount - SENIORDISC \\(", s.Html);

			Mode(s, DisplayMode.LinkedInactive);
			Assert.Contains("No Surcharge or Discount Line Items", s.Text);
			Assert.DoesNotContain("SUR - Late payment surcharge", s.Html);
			// After the post, the dropdown still holds the LinkedInactive option exactly once.
			Assert.Single(Regex.Matches(s.Html, ">LinkedInactive</option>").Cast<Match>());
			Assert.Contains("SUR - Late payment surcharge", Mode(s, DisplayMode.All).Html);
		}

		[Fact]
		public void ChildrenMovedToADiscountAreLinkedAndChildrenMovedBackAreUnlinkedOnSave()
		{
			var s = Links(WebSession.Update(2, "tbLineItems"), 4);
			Assert.Contains("<b>SENIORDISC</b>", s.Html);
			// Mark looks up the row index of keys 2 and 6 in the grid and adds both to its "sel"
			// field before the move is posted.
			s.Mark("grdNonDiscountedLineItem", "sel", 2, 6).Post("OnClickMoveRight", "", "btnRightShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,2,6", Children(4));

			// Each round reopens the links through Links, so the marks are taken from the grid as
			// it now stands.
			Links(s, 4).Mark("grdDiscounted", "sel", 6).Post("OnClickMoveLeft", "", "btnLeftShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,2", Children(4));

			// A link added and another removed in one save: both are stored.
			Links(s, 4).Mark("grdNonDiscountedLineItem", "sel", 6).Post("OnClickMoveRight", "", "btnRightShift");
			// Moves in both directions before a single save.
			s.Mark("grdDiscounted", "sel", 2).Post("OnClickMoveLeft", "", "btnLeftShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,6", Children(4));
		}

		[Fact]
		public void ADisplayModeChangeWithPendingMovesAsksAndOnlyYesSavesThem()
		{
			var s = Links(WebSession.Update(2, "tbLineItems"), 5);
			s.Mark("grdNonDiscountedLineItem", "sel", 6).Post("OnClickMoveRight", "", "btnRightShift");
			Mode(s, DisplayMode.All);
			Assert.Contains("Do you want to save the updates.", s.Text);
			// "No" discards the pending move: the links stay "1,2" and 6 is back in the unlinked
			// grid.
			s.Answer("No");
			Assert.Equal("1,2", Children(5));
			// The lazy single-line match limits the check to that grid's own table.
			Assert.Contains("data-key=\"6\"", Regex.Match(s.Html, "id=\"grdNonDiscountedLineItem\">.*?</table>", RegexOptions.Singleline).Value);

			s.Mark("grdNonDiscountedLineItem", "sel", 6).Post("OnClickMoveRight", "", "btnRightShift");
			Mode(s, DisplayMode.LinkedActive);
			// "Yes" stores the move before the mode changes, so 6 shows in the linked grid and in
			// the database.
			s.Answer("Yes");
			Assert.Equal("1,2,6", Children(5));
			Assert.Contains("data-key=\"6\"", Regex.Match(s.Html, "id=\"grdDiscounted\">.*?</table>", RegexOptions.Singleline).Value);
		}
	}
}
