/*
 * Checks the line items tab of the bill type update page and the association, pay order, print
 * order and calculation order pages it opens. Apart from the read of bill type 2, each test builds
 * its own bill type and principal line item setups through the billing components and links them
 * with Associate. It keeps the returned BillTypeLineItemSetupKeys to mark rows and read stored
 * columns. Page checks look only inside one grid's table, cut out of the HTML by Grid, so text
 * elsewhere on the page cannot satisfy them.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// J18–J24 through the line items tab of a bill type opened for update. J18 reads seeded bill type 2
	/// (RESWATER: seven current lines, METERRENT expired); the others use a bill type and line item setups
	/// of their own (Utility family, codes with a unique prefix), made through the billing components.
	/// </summary>
	public class LineItemTests
	{
		/// <summary>A current Utility principal line item setup (oneOff: 0 normal, 3 discount).</summary>
		static LineItemSetup NewSetup(string code, int oneOff = 0)
		{
			// Switches to the site database before the setup is added through its component.
			WebSession.UseSiteDatabase();
			// The setup is dated a year back so that it is current. oneOff is cast straight to
			// LineItemSetupOneOffOption; only 0 and 3 are used here.
			var setup = new LineItemSetup { Code = code, Description = code + " charge", EffectiveDate = DateTime.Today.AddYears(-1),
				TypeIndicator = LineItemSetupTypeIndicator.Principal, OneOffTypeIndicator = (LineItemSetupOneOffOption)oneOff, BillingFamily = BillingFamily.Utility };
			Assert.True(setup.Add().IsSuccess);
			return setup;
		}

		/// <summary>The BillTypeLineItemSetupKeys of the setups, associated to the bill type in that order.</summary>
		static int[] Associate(int billType, params LineItemSetup[] setups)
		{
			// Each link is passed as one boxed string of bill type, setup key and N. For example,
			// bill type 40 with setup 7 gives "40,7,N".
			var links = Array.ConvertAll(setups, l => (object)(billType + "," + l.LineItemSetupKey + ",N"));
			Assert.True(new BillTypeLineItemSetup().AddBillTypeLineItemSetup(links).IsSuccess);
			// The keys are read back per bill type and setup pair, so the result keeps the order
			// of the setups passed in.
			return Array.ConvertAll(setups, l => Converter.CastToInt(Database.Scalar(
				"SELECT BillTypeLineItemSetupKey FROM BillTypeLineItemSetup WHERE BillTypeKey = @p0 AND LineItemSetupKey = @p1", billType, l.LineItemSetupKey)));
		}

		/// <summary>
		/// Returns the link column as a string. The removal check expects an empty string once
		/// BillTypeKey has been cleared.
		/// </summary>
		static string Column(string column, int billTypeLineItemSetup)
		{
			return Converter.CastToString(Database.Scalar("SELECT " + column + " FROM BillTypeLineItemSetup WHERE BillTypeLineItemSetupKey = @p0", billTypeLineItemSetup));
		}

		static string Grid(WebSession s, string grid)
		{
			// The id only has to end with the grid name, so a prefixed control id still matches.
			// The lazy match stops at the first closing table tag and yields an empty string when
			// the grid is absent.
			return Regex.Match(s.Html, "<table class=\"wx-grid\" id=\"[^\"]*" + grid + "\">.*?</table>", RegexOptions.Singleline).Value;
		}

		[Fact]
		public void TheTabListsTheCurrentLineItemsAndTheToggleTheExpiredOnes()
		{
			var s = WebSession.Update(2, "tbLineItems");
			string grid = Grid(s, "gdBillLineItems");
			foreach (string code in new[] { "WATER", "SEWER", "CONNECT", "SENIORDISC", "LATESUR", "PENALTY", "EARLYDISC" }) Assert.Contains(">" + code + "<", grid);
			Assert.DoesNotContain("METERRENT", grid);
			Assert.Contains("btnDefinePayOrder", s.Html);

			// The toggle lists only expired lines, renames itself, and hides the pay order button
			// and the add row. Toggling again restores the current list.
			s.Post("OnShowExpiredLineItems", "", "lblExpiredLineItems");
			grid = Grid(s, "gdBillLineItems");
			Assert.Contains(">METERRENT<", grid);
			Assert.DoesNotContain(">WATER<", grid);
			Assert.Contains("Show Non Expired Line Items", s.Text);
			Assert.DoesNotContain("btnDefinePayOrder", s.Html);
			Assert.DoesNotContain("wx-addrow", grid);

			s.Post("OnShowExpiredLineItems", "", "lblExpiredLineItems");
			Assert.Contains(">WATER<", Grid(s, "gdBillLineItems"));
			Assert.Contains("Show Expired Line Items", s.Text);
		}

		[Fact]
		public void TwoSetupsAssociatedAreListedAndSaveWithoutASelectionIsRefused()
		{
			int billType = WebSession.NewBillType(WebSession.NewName("LITEST"), -365);
			string prefix = WebSession.NewName("LA");
			var a = NewSetup(prefix + "A"); var b = NewSetup(prefix + "B");
			var s = WebSession.Update(billType, "tbLineItems");
			s.Post("OnClickBillTypePayOrder", "", "btnDefinePayOrder");
			Assert.Contains("This bill type has no line item setups.", s.Text);

			s.Post("OnAssociateLineItemSetup", "", "gdBillLineItems");
			Assert.Contains("BillTypeLineItemsAssociation.aspx", s.Url);
			s.Set("ebCode", prefix).Post("OnSearchLineItemSetupForBillType", "", "btnSearch");
			s.Post("OnAssociateLineItemSetupToBillType", "", "btnSave");
			Assert.Contains("No line item setup is selected.", s.Text);
			Assert.Contains("BillTypeLineItemsAssociation.aspx", s.Url);

			// Mark sets the sel column of the row holding each setup key. The second call is
			// chained into the save, so both rows go in one post.
			s.Mark("grdLIneItemSetup", "sel", a.LineItemSetupKey);
			s.Mark("grdLIneItemSetup", "sel", b.LineItemSetupKey).Post("OnAssociateLineItemSetupToBillType", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Contains(">" + a.Code + "<", Grid(s, "gdBillLineItems"));
			Assert.Contains(">" + b.Code + "<", Grid(s, "gdBillLineItems"));
			Assert.Contains(">NON_EXPIRED_LINE_ITEM</option>", s.Html);
			Assert.Equal(2, Converter.CastToInt(Database.Scalar("SELECT COUNT(*) FROM BillTypeLineItemSetup WHERE BillTypeKey = @p0", billType)));
		}

		[Fact]
		public void RemovingAsksFirstAndIsRefusedForLinkedLineItems()
		{
			int billType = WebSession.NewBillType(WebSession.NewName("LITEST"), -365);
			string prefix = WebSession.NewName("LR");
			// DISC is a discount setup and becomes the parent of CHILD below. FREE has no link, so
			// it is the only one that may be removed.
			int[] keys = Associate(billType, NewSetup(prefix + "DISC", 3), NewSetup(prefix + "CHILD"), NewSetup(prefix + "FREE"));
			Assert.True(new BillTypeLineItem().AddBillTypeLineItemSetupChildKey(keys[0], new ArrayList { keys[1] }).IsSuccess);
			var s = WebSession.Update(billType, "tbLineItems");

			// Removal asks first: No keeps the link, while Yes clears its BillTypeKey and drops it
			// from the grid.
			s.Mark("gdBillLineItems", "del", keys[2]).Post("OnDeleteLineItemSetup", "", "gdBillLineItems");
			Assert.Contains("Do you want to remove it from the bill type?", s.Text);
			s.Answer("No");
			Assert.Contains(">" + prefix + "FREE<", Grid(s, "gdBillLineItems"));
			Assert.Equal(billType.ToString(), Column("BillTypeKey", keys[2]));

			s.Mark("gdBillLineItems", "del", keys[2]).Post("OnDeleteLineItemSetup", "", "gdBillLineItems");
			s.Answer("Yes");
			Assert.DoesNotContain(prefix + "FREE", Grid(s, "gdBillLineItems"));
			Assert.Equal("", Column("BillTypeKey", keys[2]));

			// The parent and the child are each refused with their own message, and both stay on
			// the bill type.
			s.Mark("gdBillLineItems", "del", keys[0]).Post("OnDeleteLineItemSetup", "", "gdBillLineItems");
			Assert.Contains("linked as a parent", s.Text);
			s.Mark("gdBillLineItems", "del", keys[1]).Post("OnDeleteLineItemSetup", "", "gdBillLineItems");
			Assert.Contains("linked as a child", s.Text);
			Assert.Contains(">" + prefix + "CHILD<", Grid(s, "gdBillLineItems"));
			Assert.Equal(billType.ToString(), Column("BillTypeKey", keys[0]));
			Assert.Equal(billType.ToString(), Column("BillTypeKey", keys[1]));
		}

		[Fact]
		public void ALineItemDescriptionEditedFromTheListIsStored()
		{
			int billType = WebSession.NewBillType(WebSession.NewName("LITEST"), -365);
			var setup = NewSetup(WebSession.NewName("LE"));
			int[] keys = Associate(billType, setup);
			var s = WebSession.Update(billType, "tbLineItems");

			// The pick link opens the setup's own edit page. Saving there returns to the update
			// page with the new description.
			s.Mark("gdBillLineItems", "pick", keys[0]).Post("OnClickLineItemEditLink", "", "gdBillLineItems");
			Assert.Contains("ManageLineItem.aspx", s.Url);
			Assert.Equal(setup.Code, s.Fields["ebCode"][0]);
			s.Set("ebDescription", "Edited from the bill type").Post("OnClickSave", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Contains(">Edited from the bill type<", Grid(s, "gdBillLineItems"));
			Assert.Equal("Edited from the bill type", Converter.CastToString(
				Database.Scalar("SELECT Description FROM LineItemSetup WHERE LineItemSetupKey = @p0", setup.LineItemSetupKey)));
		}

		[Fact]
		public void APayOrderReversedIsStored()
		{
			int billType = WebSession.NewBillType(WebSession.NewName("LITEST"), -365);
			string prefix = WebSession.NewName("LP");
			int[] keys = Associate(billType, NewSetup(prefix + "A"), NewSetup(prefix + "B"));
			var s = WebSession.Update(billType, "tbLineItems");
			s.Post("OnClickBillTypePayOrder", "", "btnDefinePayOrder");
			Assert.Contains("BillTypeLineItemPayOrder.aspx", s.Url);
			// rows A principal, A penalty, B principal, B penalty: the last row is moved up to row 0, then to 1, then to 2
			for (int top = 0; top < 3; top++)
				for (int i = 3; i > top; i--) s.Post("__gridmove", i + ":up", "grdPayOrder");
			// Traced: [A principal, A penalty, B principal, B penalty] becomes [B penalty, A
			// principal, A penalty, B principal], then [B penalty, B principal, A principal, A
			// penalty], then [B penalty, B principal, A penalty, A principal]. Numbered from 1 by
			// position, this stores 4 and 3 for A and 2 and 1 for B.
			s.Post("OnClickSave", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			Assert.Equal("4,3", Column("PrincipalPayOrder", keys[0]) + "," + Column("PenaltyPayOrder", keys[0]));
			Assert.Equal("2,1", Column("PrincipalPayOrder", keys[1]) + "," + Column("PenaltyPayOrder", keys[1]));
		}

		[Theory]
		[InlineData("OnClickBillTypePrintOrder", "btnDefinePrintOrder", "PrintOrder")]
		[InlineData("OnClickBillTypeCalculationOrder", "btnDefineCalculationOrder", "CalculationOrder")]
		public void AnOrderMovedRightLeftAndClearedIsStored(string rule, string button, string column)
		{
			int billType = WebSession.NewBillType(WebSession.NewName("LITEST"), -365);
			string prefix = WebSession.NewName("LO");
			int[] keys = Associate(billType, NewSetup(prefix + "A"), NewSetup(prefix + "B"), NewSetup(prefix + "C"));
			var s = WebSession.Update(billType, "tbLineItems");
			s.Post(rule, "", button);
			Assert.Contains("BillTypeLineItemPrintOrder.aspx", s.Url);
			// C is moved right first, then A and B together, which builds the order C, A, B in
			// grdPrintOrder.
			s.Mark("grdLineItem", "sel", keys[2]).Post("OnClickMoveRight", "", "btnRightShift");
			s.Mark("grdLineItem", "sel", keys[0]);
			s.Mark("grdLineItem", "sel", keys[1]).Post("OnClickMoveRight", "", "btnRightShift");
			// Stored as C, A, B and opened again: moving A left leaves C before B.
			s.Post("OnClickSave", "", "btnSave");
			s.Post(rule, "", button);
			s.Mark("grdPrintOrder", "sel", keys[0]).Post("OnClickMoveLeft", "", "btnLeftShift");
			s.Post("OnClickSave", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			// With C first and B second, A, which was moved out of the order, stores 0. The
			// expected text therefore reads A, B, C as 0, 2, 1.
			Assert.Equal("0,2,1", Column(column, keys[0]) + "," + Column(column, keys[1]) + "," + Column(column, keys[2]));

			s.Post(rule, "", button);
			// Clearing empties the order grid, and saving then stores 0 for every linked setup.
			s.Post("OnClickClear", "", "btnClear");
			Assert.DoesNotContain(prefix, Grid(s, "grdPrintOrder"));
			s.Post("OnClickSave", "", "btnSave");
			Assert.Equal("0,0,0", Column(column, keys[0]) + "," + Column(column, keys[1]) + "," + Column(column, keys[2]));
		}
	}
}
