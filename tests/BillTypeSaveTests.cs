/*
 * Drives the bill type Add, Update and View pages through WebSession the way a browser would: open
 * a page from the tree menu, fill boxes, switch tabs and post a rule, then check the URL, the HTML
 * and the stored columns. Create and Menu set up each test, and Key and Column read results
 * straight from the BillType tables. Each test creates its own bill type under a fresh name,
 * except the View test, which also reads the record with key 2.
 */
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Add, view and update a bill type (jobs J4, J5, J6, J9, J16 fields, J17) through the Add/Update pages, opened by
	/// posting the tree's menu rule behind the licence check. Each test uses bill types of its own (unique names).
	/// </summary>
	[Collection("Database")]
	public class BillTypeSaveTests
	{
		static string NewName() { return WebSession.NewName("BT"); }

		/// <summary>
		/// The node is a billing family for the Create menu and a bill type key for the Update and
		/// View menus; UseSiteDatabase is called after the page opens and before the session is
		/// handed back.
		/// </summary>
		static WebSession Menu(string menu, int node)
		{
			var s = WebSession.Menu(menu, node);
			WebSession.UseSiteDatabase();
			return s;
		}

		/// <summary>Creates a current Utility bill type through the Add page; returns its key.</summary>
		static int Create(string name, string description = "Created")
		{
			// A successful save goes on to ManageBillType.aspx, so the URL check confirms the save
			// went through before the key is looked up.
			var s = Menu("Create Bill Type Setup", (int)BillingFamily.Utility);
			s.Set("ebBillType", name).Set("ebDesc", description).Set("ebEffectiveDate", DateTime.Today.ToString("yyyy-MM-dd")).Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("ManageBillType.aspx", s.Url);
			return Key(name);
		}

		/// <summary>
		/// MAX picks the newest row when several share the name; a name with no row gives 0, which
		/// the validation test relies on.
		/// </summary>
		static int Key(string name) { return Converter.CastToInt(Database.Scalar("SELECT MAX(BillTypeKey) FROM BillType WHERE BillType = @p0", name)); }
		/// <summary>
		/// Table and column are spliced into the SQL text and only the key is a parameter, so
		/// callers pass literal names.
		/// </summary>
		static object Column(string table, string column, int key) { return Database.Scalar("SELECT " + column + " FROM " + table + " WHERE BillTypeKey = @p0", key); }

		[Fact]
		public void CreatedBillTypeIsStoredAndListed()
		{
			string name = NewName();
			int key = Create(name, "Created through the page");
			Assert.Equal(DateTime.Today, Converter.CastToDateTime(Column("BillType", "EffectiveDate", key)));
			Assert.Equal((long)BillingFamily.Utility, Convert.ToInt64(Column("BillType", "BillingFamily", key)));
			var types = new BillTypeCollection();
			// Option 3 limits the load to current versions; the new type is effective today, so it
			// is found by its name.
			types.LoadBillTypes(name, 3).Assert();
			Assert.Equal("Created through the page", ((BillType)types[0]).Description);
		}

		[Fact]
		public void DetailsTabFillsTheDropDownsAndAChangedFieldIsStored()
		{
			int key = Create(NewName());
			var s = Menu("Update Bill Type Setup", key);
			// The Update page must render the payment and readings drop-downs with their options
			// filled before anything is posted.
			Assert.Contains("<option value=\"ReadDate\">By read date</option>", s.Html);
			// Changing the rule posts its own event and shows the rule's explanation without
			// saving.
			s.Set("ddPaymentApplicationRule", "ProRata").Post("OnChangePaymentApplicationRule", "", "ddPaymentApplicationRule");
			Assert.Contains("A payment is spread over the open charges in proportion to their balances.", s.Html);
			s.Set("ddBilledReadings", "ReadDate").Check("chkPayDepositFirst", true).Set("ebDesc", "Changed").Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("ManageBillType.aspx", s.Url);
			Assert.Equal("Changed", Column("BillType", "Description", key));
			// The drop-down choices are stored as integers, so the test compares numbers, not the
			// option text.
			Assert.Equal(3L, Convert.ToInt64(Column("BillType", "PaymentApplicationRule", key)));
			Assert.Equal(2L, Convert.ToInt64(Column("BillType", "ReadingsTracked", key)));
			Assert.Equal(1L, Convert.ToInt64(Column("BillType", "PayDepositFirst", key)));
		}

		[Fact]
		public void DelinquencyWriteOffAndCommentFieldsAreStored()
		{
			int key = Create(NewName());
			// Fields on the Delinquency tab and then the Comments tab are set before one save, so
			// values must survive the tab switches.
			var s = Menu("Update Bill Type Setup", key).Tab("tbDelinquency");
			s.Set("ebDueDateDays", "21").Set("ebMinAmount", "2").Set("ebMaxAmount", "40").Set("ebDropBalanceTo", "3.5").Set("ebAdjustmentReason", "Small")
				.Set("ebLiensStatus", "Filed");
			s.Tab("tbComments").Set("HTMLComments", "Quarterly bill").Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("ManageBillType.aspx", s.Url);
			Assert.Equal(21L, Convert.ToInt64(Column("BillType", "DueDateDays", key)));
			Assert.Equal(40m, Convert.ToDecimal(Column("BillType", "MaxAmount", key)));
			Assert.Equal("Filed", Column("BillType", "LiensStatus", key));
			Assert.Equal("Quarterly bill", Column("BillType", "Comments", key));
			Assert.Equal(3.5m, Convert.ToDecimal(Column("BillTypeWriteOff", "DropBalanceTo", key)));
			Assert.Equal("Small", Column("BillTypeWriteOff", "AdjustmentReason", key));

			// Posting the tree's context menu opens a blank Add page in the same session; the
			// empty adjustment reason shows that the last record's values are not carried over.
			s.Add("trBillType$action", ((int)BillingFamily.Utility).ToString()).Post("OnClickBillTypesContextMenu", "Create Bill Type Setup", "trBillType");
			Assert.Equal("", s.Tab("tbDelinquency").Fields[s.Name("ebAdjustmentReason")][0]);
		}

		/// <summary>
		/// Each case is a tab, a box, a bad value and the message expected beside it; an empty tab
		/// means the box sits outside the tabs.
		/// </summary>
		[Theory]
		[InlineData("tbBill", "ebExpireDate", "-5", "The expire date cannot be earlier than the effective date.")]
		[InlineData("tbBill", "ebExpireDate", "0", "The effective date and the expire date cannot be the same.")]
		[InlineData("tbDelinquency", "ebMaxAmount", "1", "The maximum penalty amount cannot be less than the minimum penalty amount.")]
		[InlineData("", "ebBillType", "BAD_NAME", "The bill type name cannot contain %, _, [ or ].")]
		public void AMistakeShowsItsMessageAndSavesNothing(string tab, string box, string value, string message)
		{
			int key = Create(NewName());
			var s = Menu("Update Bill Type Setup", key);
			// Min is set to 5 first, so a max of 1 falls below it.
			if (tab == "tbDelinquency") s.Tab(tab).Set("ebMinAmount", "5");
			// The date cases give a day offset: -5 becomes five days before today's effective
			// date, and 0 becomes today itself.
			if (box == "ebExpireDate") value = DateTime.Today.AddDays(int.Parse(value)).ToString("yyyy-MM-dd");
			s.Set(box, value).Set("ebDesc", "Not saved").Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Contains("<span class=\"validation\" data-for=\"" + s.Name(box) + "\">" + message + "</span>", s.Html);
			// The description stays at Create's default, so the failed save wrote nothing.
			Assert.Equal("Created", Column("BillType", "Description", key));
		}

		[Fact]
		public void AMistakeOnATabNotShownIsShownAtTheTop()
		{
			var s = Menu("Update Bill Type Setup", Create(NewName()));
			// The bad date is set on the Bill tab, but the save is posted while Comments is shown,
			// so the message goes in the top div.
			s.Set("ebExpireDate", DateTime.Today.ToString("yyyy-MM-dd")).Tab("tbComments").Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("<div class=\"validation\">The effective date and the expire date cannot be the same.</div>", s.Html);

			string name = NewName();
			s = Menu("Create Bill Type Setup", (int)BillingFamily.Utility);
			s.Set("ebBillType", name).Set("ebDesc", "No date").Tab("tbComments").Post("OnClickSaveBillType", "", "btnSave");
			// Leaving out the effective date on the Add page fails the same way, and no row is
			// written under that name.
			Assert.Contains("<div class=\"validation\">A value is required.</div>", s.Html);
			Assert.Equal(0, Key(name));
			// Once the tab holding the box is shown again, the message moves to the inline span
			// and the top div disappears.
			s.Tab("tbBill").Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("<span class=\"validation\" data-for=\"", s.Html);
			Assert.DoesNotContain("<div class=\"validation\">", s.Html);
		}

		[Fact]
		public void ADuplicateNameAsksAndYesOverwritesTheExistingRecord()
		{
			string name = NewName();
			int key = Create(name);
			var s = Menu("Create Bill Type Setup", (int)BillingFamily.Utility);
			s.Set("ebBillType", name).Set("ebDesc", "Second").Set("ebEffectiveDate", DateTime.Today.ToString("yyyy-MM-dd")).Post("OnClickSaveBillType", "", "btnSave");
			Assert.Contains("A Current bill type with the same name already exists. Do you want to overwrite it?", s.Text);
			Assert.DoesNotContain("wx-error", s.Html);
			// Answering No keeps the user on the Add page with the existing record unchanged; the
			// save is then posted again to ask a second time.
			s.Answer("No");
			Assert.Contains("AddBillTypeInformation.aspx", s.Url);
			Assert.Equal("Created", Column("BillType", "Description", key));
			s.Post("OnClickSaveBillType", "", "btnSave");
			s.Answer("Yes");
			Assert.Contains("ManageBillType.aspx", s.Url);
			// Yes keeps the original key and leaves one row with that name, so the existing record
			// is overwritten rather than a second one added.
			Assert.Equal(key, Key(name));
			Assert.Equal(1, Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM BillType WHERE BillType = @p0", name)));
			Assert.Equal("Second", Column("BillType", "Description", key));
		}

		[Fact]
		public void ViewOpensReadOnlyAndCloseSavesNothing()
		{
			var s = Menu("View Bill Type Setup", 2);
			Assert.Contains("id=\"btnSave\" disabled", s.Html);
			Assert.Contains("name=\"ebDesc\" id=\"ebDesc\" disabled", s.Html);
			// Boxes inside a tab are named with the tab's prefix, so the check uses the full name.
			Assert.Contains("name=\"tbBill_c_ebEffectiveDate\" id=\"tbBill_c_ebEffectiveDate\" disabled", s.Html);
			s.Tab("tbDelinquency");
			Assert.Contains("name=\"tbDelinquency_c_ebMaxAmount\" id=\"tbDelinquency_c_ebMaxAmount\" disabled", s.Html);
			s.Tab("tbLineItems").Set("ddDisplayMode", "0").Post("OnSelectDisplayMode", "", "ddDisplayMode");
			Assert.Contains("_btnLineItemSetupLink\" disabled", s.Html);
			// The inserts and messages tabs must not show any Add, Edit or Delete button in view
			// mode.
			foreach (string tab in new[] { "tbInserts", "tbMessages" }) Assert.DoesNotMatch(">(Add|Edit|Delete)</button>", s.Tab(tab).Html);
			int key = Create(NewName());
			s = Menu("Update Bill Type Setup", key);
			Assert.DoesNotContain("id=\"btnSave\" disabled", s.Html);
			// Close leaves the page without saving, even after a box was changed.
			s.Set("ebDesc", "Closed").Post("OnCloseBillType", "", "btnClose");
			Assert.Contains("ManageBillType.aspx", s.Url);
			Assert.Equal("Created", Column("BillType", "Description", key));
		}
	}
}
