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
		/// <summary>Opens bill type 2 for update and clicks its line items tab.</summary>
		static WebSession LineItemsTab()
		{
			var s = WebSession.Start();
			s.Add("trBillType$action", "2").Post("OnClickBillTypesContextMenu", "Update Bill Type Setup", "trBillType");
			var tab = Regex.Match(s.Html, "data-rule=\"(\\w+)\" data-source=\"([^\"]*)\" data-arg=\"tbLineItems\"");
			s.Add(tab.Groups[2].Value + "$tab", "tbLineItems").Post(tab.Groups[1].Value, "tbLineItems", tab.Groups[2].Value);
			return s;
		}

		/// <summary>Picks a surcharge or discount line in the tab and opens its linked line items.</summary>
		static WebSession Links(WebSession s, int parent)
		{
			s.Set("dpSurDisc", parent.ToString()).Post("OnClickLinkedSurchargeDiscountDropDrown", "", "btnLineItemSetupLink");
			Assert.Contains("ManageBillTypeLineItem.aspx", s.Url);
			return s;
		}

		/// <summary>Ticks the rows of a grid by their BillTypeLineItemSetupKey.</summary>
		static WebSession Pick(WebSession s, string grid, params int[] keys)
		{
			string table = Regex.Match(s.Html, "<table class=\"wx-grid\" id=\"" + grid + "\">.*?</table>", RegexOptions.Singleline).Value;
			foreach (int key in keys)
				s.Add(grid + "$sel", Regex.Match(table, "data-row=\"(\\d+)\" data-key=\"" + key + "\"").Groups[1].Value);
			return s;
		}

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
			var s = LineItemsTab();
			Assert.Contains("Surcharge and Discount Line Items", s.Text);
			Assert.Matches("<option value=\"5\"[^>]*>SUR - Late payment surcharge - LATESUR \\(", s.Html);
			Assert.Matches("<option value=\"4\"[^>]*>DISC - Senior citizen discount - SENIORDISC \\(", s.Html);

			Mode(s, DisplayMode.LinkedInactive);
			Assert.Contains("No Surcharge or Discount Line Items", s.Text);
			Assert.DoesNotContain("SUR - Late payment surcharge", s.Html);
			Assert.Single(Regex.Matches(s.Html, ">LinkedInactive</option>").Cast<Match>());
			Assert.Contains("SUR - Late payment surcharge", Mode(s, DisplayMode.All).Html);
		}

		[Fact]
		public void ChildrenMovedToADiscountAreLinkedAndChildrenMovedBackAreUnlinkedOnSave()
		{
			var s = Links(LineItemsTab(), 4);
			Assert.Contains("<b>SENIORDISC</b>", s.Html);
			Pick(s, "grdNonDiscountedLineItem", 2, 6).Post("OnClickMoveRight", "", "btnRightShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,2,6", Children(4));

			Pick(Links(s, 4), "grdDiscounted", 6).Post("OnClickMoveLeft", "", "btnLeftShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,2", Children(4));

			// A link added and another removed in one save: both are stored.
			Pick(Links(s, 4), "grdNonDiscountedLineItem", 6).Post("OnClickMoveRight", "", "btnRightShift");
			Pick(s, "grdDiscounted", 2).Post("OnClickMoveLeft", "", "btnLeftShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("1,6", Children(4));
		}

		[Fact]
		public void ADisplayModeChangeWithPendingMovesAsksAndOnlyYesSavesThem()
		{
			var s = Links(LineItemsTab(), 5);
			Pick(s, "grdNonDiscountedLineItem", 6).Post("OnClickMoveRight", "", "btnRightShift");
			Mode(s, DisplayMode.All);
			Assert.Contains("Do you want to save the updates.", s.Text);
			s.Answer("No");
			Assert.Equal("1,2", Children(5));
			Assert.Contains("data-key=\"6\"", Regex.Match(s.Html, "id=\"grdNonDiscountedLineItem\">.*?</table>", RegexOptions.Singleline).Value);

			Pick(s, "grdNonDiscountedLineItem", 6).Post("OnClickMoveRight", "", "btnRightShift");
			Mode(s, DisplayMode.LinkedActive);
			s.Answer("Yes");
			Assert.Equal("1,2,6", Children(5));
			Assert.Contains("data-key=\"6\"", Regex.Match(s.Html, "id=\"grdDiscounted\">.*?</table>", RegexOptions.Singleline).Value);
		}
	}
}
