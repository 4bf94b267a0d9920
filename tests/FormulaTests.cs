/*
 * Drives the bill type update page and its formula popup through WebSession posts, then checks
 * both the page fields and the stored rows. Each test makes its own bill type and opens it on a
 * tab. It then either picks a formula in the popup, types a formula name into a box, or manages
 * formulas inside the popup. A save counts as accepted when the session leaves
 * UpdateBillTypeInformation.aspx, and the stored values are then read back with Column.
 */
using System;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The bill type's formulas and the shared formula popup (jobs J10, J11, J33), through the pages. Each test works on a
	/// Utility bill type of its own (current, no days set), opened for update by posting the tree's menu rule.
	/// </summary>
	[Collection("Database")]
	public class FormulaTests
	{
		/// <summary>
		/// Returns the key of a bill type made for the calling test, named through
		/// WebSession.NewName from the FRM prefix.
		/// </summary>
		static int NewBillType() { return WebSession.NewBillType(WebSession.NewName("FRM")); }

		static object Column(string column, int key) { return Database.Scalar("SELECT " + column + " FROM BillType WHERE BillTypeKey = @p0", key); }

		/// <summary>
		/// Resolves the control id to its posted field name with s.Name and returns that field's
		/// first value, which is the text the box shows.
		/// </summary>
		static string Value(WebSession s, string id) { return s.Fields[s.Name(id)][0]; }

		/// <summary>
		/// Callers ignore the returned text and check the URL instead, because a refused save stays
		/// on UpdateBillTypeInformation.aspx.
		/// </summary>
		static string Save(WebSession s) { return s.Post("OnClickSaveBillType", "", "btnSave"); }

		/// <summary>
		/// Each row gives the tab that holds the box, the rule that opens the popup from it, the
		/// BillType column it fills, and a seeded formula with its key. For example, Due In 30 Days
		/// picked on tbDelinquency must store 103 in DueDateFormulaKey.
		/// </summary>
		[Theory]
		[InlineData("tbBill", "OnBillTypeConditionFormula", "ebCondition", "ConditionFormulaKey", "Bill When Balance Due", 102)]
		[InlineData("tbBill", "OnBillTypeViewBillImageFormula", "ebViewBillImage", "ViewBillImageFormulaKey", "Standard Bill Image", 106)]
		[InlineData("tbDelinquency", "OnDueDateFormula", "ebDueDate", "DueDateFormulaKey", "Due In 30 Days", 103)]
		[InlineData("tbDelinquency", "OnDelinquentDateFormula", "ebDelinquentDate", "DelinquentDateFormulaKey", "Delinquent 15 Days After Due", 105)]
		public void FormulaPickedInThePopupBecomesTheBillTypesAndIsSaved(string tab, string popupRule, string box, string column, string formula, int formulaKey)
		{
			int key = NewBillType();
			var s = WebSession.Update(key, tab);
			s.Post(popupRule, "", box);
			Assert.Contains("BillTypeConditionFormulaPopup.aspx", s.Url);
			int row = s.Row(formula);
			Assert.True(row >= 0, s.Html);
			// The row index goes into the pick field and the formula key is the double-click's
			// argument. This closes the popup and writes the formula name into the box.
			s.Add("grdFormula$pick", row.ToString()).Post("OnDblClickGrid", formulaKey.ToString(), "grdFormula");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Equal(formula, Value(s, box));
			Save(s);
			Assert.DoesNotContain("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Equal(formulaKey, Converter.CastToInt(Column(column, key)));
		}

		[Theory]
		[InlineData("tbBill", "ebCondition", "OnChangeConditionFormula", "The condition formula is not valid.", "ConditionFormulaKey", "Bill When Balance Due", 102)]
		[InlineData("tbBill", "ebViewBillImage", "OnChangeBillImageFormula", "The view bill formula is not valid.", "ViewBillImageFormulaKey", "Standard Bill Image", 106)]
		[InlineData("tbDelinquency", "ebDueDate", "OnChangeDueDateFormula", "The due date formula is not valid.", "DueDateFormulaKey", "Due In 30 Days", 103)]
		[InlineData("tbDelinquency", "ebDelinquentDate", "OnChangeDelinquentDateFormula", "The delinquency date formula is not valid.", "DelinquentDateFormulaKey", "Delinquent 15 Days After Due", 105)]
		public void TypedFormulaNameIsResolvedAnUnknownOneRefusedAndABlankOneClears(string tab, string box, string rule, string message, string column, string formula, int formulaKey)
		{
			int key = NewBillType();
			var s = WebSession.Update(key, tab);
			// An unknown name gets a validation span whose data-for ends in an underscore and the
			// box id. The message is escaped because it contains a period.
			s.Set(box, "No Such Formula").Post(rule, "", box);
			Assert.Matches("<span class=\"validation\" data-for=\"[^\"]*_" + box + "\">" + Regex.Escape(message) + "</span>", s.Html);

			// The lower-cased name is accepted and shown again in its stored casing, so names are
			// resolved without regard to case.
			s.Set(box, formula.ToLower()).Post(rule, "", box);
			Assert.DoesNotContain("class=\"validation\"", s.Html);
			Assert.Equal(formula, Value(s, box));
			Save(s);
			Assert.Equal(formulaKey, Converter.CastToInt(Column(column, key)));

			s = WebSession.Update(key, tab);
			Assert.Equal(formula, Value(s, box));
			// A single space counts as blank: saving then clears the column to null instead of
			// being refused.
			s.Set(box, " ").Post(rule, "", box);
			Save(s);
			Assert.DoesNotContain("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Null(Column(column, key));
		}

		[Fact]
		public void FormulaAddedEditedAndDeletedThroughThePopup()
		{
			var s = WebSession.Update(NewBillType(), "tbDelinquency");
			s.Post("OnDueDateFormula", "", "ebDueDate");
			string name = "Due On Day " + Guid.NewGuid().ToString("N").Substring(0, 6);

			s.Post("OnClickNewFormula", "", "btnNew");
			s.Set("ebName", name).Set("ebText", "return Bill.BillDate.AddDays(20);").Post("OnClickSave", "", "btnSave");
			Assert.Contains("BillTypeConditionFormulaPopup.aspx", s.Url);
			int row = s.Row(name);
			Assert.True(row >= 0, s.Html);
			// The key is read by display name and WelririxEventKey 2, so the later checks can
			// follow the same EventHandler row after its name changes.
			int formulaKey = Converter.CastToInt(Database.Scalar("SELECT EventHandlerKey FROM EventHandler WHERE HandlerDisplayName = @p0 AND WelririxEventKey = 2", name));

			s.Add("grdFormula$sel", row.ToString()).Post("OnClickEditFormula", "", "grdFormula");
			s.Set("ebName", name + " Edited").Post("OnClickSave", "", "btnSave");
			Assert.Equal(-1, s.Row(name));
			row = s.Row(name + " Edited");
			Assert.True(row >= 0, s.Html);
			Assert.Equal(name + " Edited", Database.Scalar("SELECT HandlerDisplayName FROM EventHandler WHERE EventHandlerKey = @p0", formulaKey));

			// Deleting marks the same row index in both sel and del before posting the rule.
			s.Add("grdFormula$sel", row.ToString()).Add("grdFormula$del", row.ToString()).Post("OnClickDeleteFormula", "", "grdFormula");
			Assert.Equal(-1, s.Row(name + " Edited"));
			Assert.Null(Database.Scalar("SELECT EventHandlerKey FROM EventHandler WHERE EventHandlerKey = @p0", formulaKey));
		}

		[Fact]
		public void FormulaInUseIsNotDeleted()
		{
			int key = NewBillType();
			// The formula is made through the EventHandler component and set as the bill type's
			// condition formula by SQL, so the popup lists a formula that a bill type refers to.
			var formula = new Welririx.Core.EventHandler { WelririxEventKey = 1, HandlerDisplayName = "In Use " + Guid.NewGuid().ToString("N").Substring(0, 6) };
			formula.Add().Assert();
			Database.Execute("UPDATE BillType SET ConditionFormulaKey = @p0 WHERE BillTypeKey = @p1", formula.HandlerKey, key);
			var s = WebSession.Update(key);
			s.Post("OnBillTypeConditionFormula", "", "ebCondition");
			int row = s.Row(formula.HandlerDisplayName);

			s.Add("grdFormula$sel", row.ToString()).Add("grdFormula$del", row.ToString()).Post("OnClickDeleteFormula", "", "grdFormula");
			Assert.Contains("This formula is still in use and cannot be deleted.", s.Text);
			Assert.True(s.Row(formula.HandlerDisplayName) >= 0, s.Html);
			Assert.NotNull(Database.Scalar("SELECT EventHandlerKey FROM EventHandler WHERE EventHandlerKey = @p0", formula.HandlerKey));
		}

		[Fact]
		public void EarlyPaymentTypeLineItemVarianceAndDaysFormulaAreSavedWithTheBillType()
		{
			int key = NewBillType();
			Database.Execute("INSERT INTO BillTypeLineItemSetup (BillTypeKey, LineItemSetupKey, IsDiscount) VALUES (@p0, 10, 'N'), (@p0, 11, 'N')", key);
			var s = WebSession.Update(key);

			// Type 0 hides the line item list, 3 lists EARLYDISC (setup 10), 5 lists DEFPEN (setup
			// 11), and 4 leaves EARLYDISC out. Setup 11 is then picked and saved with type 4.
			s.Set("ddDiscountPenaltyType", "0").Post("OnSelectDiscountPenaltyType", "", "ddDiscountPenaltyType");
			Assert.DoesNotContain("ddbDiscountPenalty", s.Html);
			s.Set("ddDiscountPenaltyType", "3").Post("OnSelectDiscountPenaltyType", "", "ddDiscountPenaltyType");
			Assert.Matches("<option value=\"10\"[^>]*>EARLYDISC</option>", s.Html);
			s.Set("ddDiscountPenaltyType", "5").Post("OnSelectDiscountPenaltyType", "", "ddDiscountPenaltyType");
			Assert.Matches("<option value=\"11\"[^>]*>DEFPEN</option>", s.Html);
			s.Set("ddDiscountPenaltyType", "4").Post("OnSelectDiscountPenaltyType", "", "ddDiscountPenaltyType");
			Assert.DoesNotContain(">EARLYDISC<", s.Html);
			s.Set("ddbDiscountPenalty", "11").Post("OnDiscountPenaltySelected", "", "ddbDiscountPenalty");
			// The variance is set before the date box's rule opens the formula popup. Selecting a
			// marked row there returns its name into ebEarlyPaymentDiscountFormula.
			s.Set("ebEarlyPaymentDiscountVariance", "1.5").Post("OnEarlyPaymentDiscountDateFormula", "", "ebEarlyPaymentDiscountDate");
			s.Add("grdFormula$sel", s.Row("Discount Within 10 Days").ToString()).Post("OnNavigationSelect", "", "btnSelect");
			Assert.Equal("Discount Within 10 Days", Value(s, "ebEarlyPaymentDiscountFormula"));
			Save(s);

			Assert.DoesNotContain("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Equal(4, Converter.CastToInt(Column("DiscountPenaltyType", key)));
			Assert.Equal(11, Converter.CastToInt(Column("DiscountPenaltyLineItemSetupKey", key)));
			Assert.Equal(1.5m, Converter.CastToDecimal(Column("DiscountPenaltyVariance", key)));
			Assert.Equal(107, Converter.CastToInt(Column("DiscountPenaltyDaysFormulaKey", key)));
		}
	}
}
