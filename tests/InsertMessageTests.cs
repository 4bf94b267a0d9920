/*
 * Exercises the Inserts and Messages tabs of bill type 6 by posting rules through WebSession, then
 * reloads the affected rows through the billing components to check what was stored. Row finds
 * rows in the page HTML and yields two values: the grid row index used in pick, sel and del
 * fields, and the record key passed as a rule argument. Refusals are checked against the localized
 * DuplicateRecord and DateMismatch texts read by Str. The static constructor points Str at the
 * Strings.resx in the Resources folder next to the script folder.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.UI.Web;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// Inserts and messages of a bill type (J28–J32), through the Update window's Inserts and Messages tabs
	/// of bill type 6 (PERMITS), each test with its own rows (names made unique per test).
	/// </summary>
	public class InsertMessageTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so every test gets its own eight hex digit
		/// suffix and its rows on the shared bill type stay apart.
		/// </summary>
		readonly string m_Id = Guid.NewGuid().ToString("N").Substring(0, 8);

		static InsertMessageTests()
		{
			StringResources.ResxPath = Path.Combine(WebSession.ScriptFolder(), "..", "Resources", "Strings.resx");
		}

		static string Str(string id) { return ServerApplication.Strings.LoadLocalString(id); }

		/// <summary>Index and key of the grid row showing text.</summary>
		static Match Row(WebSession s, string text)
		{
			// Matches the first row opening whose cells, before that row's closing tr, contain the
			// escaped text. Group 1 is the data-row index and group 2 the data-key, so a row with
			// data-row 2 and data-key 57 holding the text gives 2 and 57. Singleline lets the scan
			// cross line breaks, and the negative lookahead keeps a match inside one row.
			return Regex.Match(s.Html, "data-row=\"(\\d+)\" data-key=\"(\\d+)\"[^>]*>(?:(?!</tr>).)*?" + Regex.Escape(text), RegexOptions.Singleline);
		}

		/// <summary>
		/// Fills a new insert with order 4 and effective date 2025-01-01 and saves it. The caller
		/// checks whether the save was refused.
		/// </summary>
		static void AddInsert(WebSession s, string type, string expire = "")
		{
			s.Post("OnAddBillTypeInsert", "", "grdBillTypeInserts");
			s.Set("ebInsertType", type).Set("ebInsertOrder", "4").Set("ebEffectiveDate", "2025-01-01").Set("ebExpireDate", expire);
			s.Post("OnSaveBillTypeInsertSetup", "", "btnSave");
		}

		/// <summary>From the message window: opens the lookup, adds an entry and picks it.</summary>
		static void PickNewMessage(WebSession s, string code)
		{
			s.Post("OnMessageSearchPopup", "", "ebMessageText");
			// A new lookup entry is added through the grid's new-row fields with the text "Text "
			// plus the code. It is then found by that code and picked with its key.
			s.Set("sGrid$new$Messages.Code", code).Set("sGrid$new$Messages.Text", "Text " + code).Post("OnAddMessage", "", "sGrid");
			var row = Row(s, code);
			s.Add("sGrid$pick", row.Groups[1].Value).Post("SelectRecord", row.Groups[2].Value, "sGrid");
		}

		static void AddMessage(WebSession s, string code)
		{
			s.Post("OnAddBillTypeMessage", "", "grdBillTypeMessages");
			PickNewMessage(s, code);
			s.Set("ebEffectiveDate", "2025-01-01").Set("ebPrintOrder", "3").Post("OnSaveBillTypeMessagesSetup", "", "btnSave");
		}

		[Fact]
		public void InsertIsAddedWithItsFormulaRefusedAsDuplicateOrMisdatedAndEdited()
		{
			var s = WebSession.Update(6, "tbInserts");
			s.Post("OnAddBillTypeInsert", "", "grdBillTypeInserts");
			s.Set("ebInsertType", "Flyer " + m_Id).Set("ebEffectiveDate", "2025-01-01").Set("ebFormula", "Insert For New Accounts");
			// The typed formula name is resolved before saving, so the list row shows it and the
			// stored insert refers to it.
			s.Post("OnChangeConditionFormula", "", "ebFormula");
			s.Post("OnSaveBillTypeInsertSetup", "", "btnSave");
			Assert.Contains("UpdateBillTypeInformation", s.Url);
			// The columns are type, effective date, an empty expire date, order 0 since none was
			// set, and the formula name.
			Assert.Matches("Flyer " + m_Id + "</td><td>2025-01-01</td><td></td><td>0</td><td>Insert For New Accounts<", s.Html);

			// The same type again is refused as a duplicate and the window stays open. The next
			// post therefore edits that window: an expire date of 2024-12-31, before the
			// 2025-01-01 effective date, is refused as a date mismatch.
			AddInsert(s, "Flyer " + m_Id);
			Assert.Contains(Str("DuplicateRecord"), s.Text);
			s.Set("ebInsertType", "Other " + m_Id).Set("ebExpireDate", "2024-12-31").Post("OnSaveBillTypeInsertSetup", "", "btnSave");
			Assert.Contains(Str("DateMismatch"), s.Text);
			s.Post("OnCloseWindow", "", "btnClose");
			Assert.DoesNotContain("Other " + m_Id, s.Html);

			string key = Row(s, "Flyer " + m_Id).Groups[2].Value;
			s.Post("OnChangeBillTypeInsert", key, "grdBillTypeInserts");
			// On edit the insert type box is disabled, so only order and comments change.
			Assert.Matches("name=\"ebInsertType\"[^>]* disabled", s.Html);
			s.Set("ebInsertOrder", "7").Set("HTMLComments", "Edited").Post("OnSaveBillTypeInsertSetup", "", "btnSave");
			// Switches to the site database before loading the insert through its component and
			// comparing type, order, comments and formula key.
			WebSession.UseSiteDatabase();
			var insert = new BillTypeInsertSetup { BillTypeInsertSetupKey = int.Parse(key) };
			Assert.True(insert.LoadByKey().IsSuccess);
			Assert.Equal(new object[] { "Flyer " + m_Id, 7, "Edited", 109 }, new object[] { insert.InsertType, insert.InsertOrder, insert.Comments, insert.ConditionalFormula.HandlerKey });

			// A user without the modify and add rights of inserts sees Save disabled.
			WebSession.Denying("8429,8430", () =>
			{
				// The page is opened again inside the denial, so both the edit window and the add
				// window are built without those rights.
				s = WebSession.Update(6, "tbInserts");
				s.Post("OnChangeBillTypeInsert", key, "grdBillTypeInserts");
				Assert.Contains("id=\"btnSave\" disabled", s.Html);
				s.Post("OnCloseWindow", "", "btnClose");
				s.Post("OnAddBillTypeInsert", "", "grdBillTypeInserts");
				Assert.Contains("id=\"btnSave\" disabled", s.Html);
			});
		}

		[Fact]
		public void InsertDeletedIsGone()
		{
			var s = WebSession.Update(6, "tbInserts");
			AddInsert(s, "Gone " + m_Id);
			var row = Row(s, "Gone " + m_Id);
			// The delete field's full posted name is built from the grid's present field by
			// swapping $present for $del. That field carries the row index, while the rule
			// argument is the key.
			s.Add(s.Name("grdBillTypeInserts$present").Replace("$present", "$del"), row.Groups[1].Value).Post("OnDeleteBillTypeInsert", row.Groups[2].Value, "grdBillTypeInserts");
			Assert.DoesNotContain("Gone " + m_Id, s.Html);
			WebSession.UseSiteDatabase();
			Assert.True(new BillTypeInsertSetup { BillTypeInsertSetupKey = int.Parse(row.Groups[2].Value) }.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void MessagePickedInTheLookupIsAddedRefusedAsDuplicateOrMisdatedAndEdited()
		{
			var s = WebSession.Update(6, "tbMessages");
			s.Post("OnAddBillTypeMessage", "", "grdBillTypeMessages");
			PickNewMessage(s, "M" + m_Id);
			Assert.Contains("value=\"Text M" + m_Id + "\"", s.Html);
			Assert.Matches("name=\"ebMessageCode\"[^>]*value=\"M" + m_Id + "\"", s.Html);
			s.Post("OnBillTypeMessagesConditionFormulaPopup", "", "ebFormula");
			s.Add("grdFormula$sel", Row(s, "Print When Past Due").Groups[1].Value).Post("OnNavigationSelect", "", "btnSelect");
			s.Set("ebEffectiveDate", "2025-01-01").Set("ebPrintOrder", "3").Post("OnSaveBillTypeMessagesSetup", "", "btnSave");
			Assert.Matches("Text M" + m_Id + "</td><td>2025-01-01</td><td></td><td>3</td><td>Print When Past Due<", s.Html);

			s.Post("OnAddBillTypeMessage", "", "grdBillTypeMessages");
			s.Post("OnMessageSearchPopup", "", "ebMessageText");
			var pick = Row(s, "M" + m_Id);
			s.Add("sGrid$pick", pick.Groups[1].Value).Post("SelectRecord", pick.Groups[2].Value, "sGrid");
			// The same message picked again is refused as a duplicate even with a different
			// effective date. Then an effective date in 2031, after the 2030 expiry, is refused.
			s.Set("ebEffectiveDate", "2025-06-01").Post("OnSaveBillTypeMessagesSetup", "", "btnSave");
			Assert.Contains(Str("DuplicateRecord"), s.Text);
			s.Set("ebEffectiveDate", "2031-01-01").Set("ebExpireDate", "2030-01-01").Post("OnSaveBillTypeMessagesSetup", "", "btnSave");
			Assert.Contains(Str("DateMismatch"), s.Text);
			s.Post("OnCloseWindow", "", "btnClose");

			string key = Row(s, "Text M" + m_Id).Groups[2].Value;
			s.Post("OnChangeBillTypeMessage", key, "grdBillTypeMessages");
			// On edit the message code box is disabled but still shows the picked code.
			Assert.Matches("name=\"ebMessageCode\"[^>]* disabled[^>]*value=\"M" + m_Id + "\"", s.Html);
			s.Set("ebPrintOrder", "8").Set("ebExpireDate", "2030-01-01").Post("OnSaveBillTypeMessagesSetup", "", "btnSave");
			WebSession.UseSiteDatabase();
			var message = new BillTypeMessagesSetup { BillTypeMessagesSetupKey = int.Parse(key) };
			Assert.True(message.LoadByKey().IsSuccess);
			Assert.Equal(new object[] { "M" + m_Id, 8, new DateTime(2030, 1, 1), 108 },
				new object[] { message.Message.Code, message.PrintOrder, message.ExpireDate, message.ConditionFormula.HandlerKey });
		}

		[Fact]
		public void MessageDeletedIsGone()
		{
			var s = WebSession.Update(6, "tbMessages");
			AddMessage(s, "D" + m_Id);
			var row = Row(s, "Text D" + m_Id);
			s.Add(s.Name("grdBillTypeMessages$present").Replace("$present", "$del"), row.Groups[1].Value).Post("OnDeleteBillTypeMessage", row.Groups[2].Value, "grdBillTypeMessages");
			Assert.DoesNotContain("Text D" + m_Id, s.Html);
			WebSession.UseSiteDatabase();
			Assert.True(new BillTypeMessagesSetup { BillTypeMessagesSetupKey = int.Parse(row.Groups[2].Value) }.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void LookupEntriesAreAddedEditedAndDeleted()
		{
			var s = WebSession.Update(6, "tbMessages");
			s.Post("OnAddBillTypeMessage", "", "grdBillTypeMessages");
			s.Post("OnMessageSearchPopup", "", "ebMessageText");
			foreach (var code in new[] { "A" + m_Id, "B" + m_Id })
				s.Set("sGrid$new$Messages.Code", code).Set("sGrid$new$Messages.Text", "Text " + code).Post("OnAddMessage", "", "sGrid");
			var a = Row(s, "A" + m_Id);
			// Editing opens the grid's edit row by index, and the edit rule takes the entry's key.
			// Deleting B likewise posts its index and its key.
			s.Post("__gridedit", a.Groups[1].Value, "sGrid");
			s.Set("sGrid$edit$Messages.Text", "Edited A").Post("OnEditMessage", a.Groups[2].Value, "sGrid");
			var b = Row(s, "B" + m_Id);
			s.Add("sGrid$del", b.Groups[1].Value).Post("OnDeleteMessage", b.Groups[2].Value, "sGrid");
			Assert.DoesNotContain("B" + m_Id, s.Html);
			WebSession.UseSiteDatabase();
			var messages = new Messages { MessagesKey = int.Parse(a.Groups[2].Value) };
			Assert.True(messages.LoadByKey().IsSuccess);
			// The edit leaves the code unchanged and replaces only the text.
			Assert.Equal("A" + m_Id + "|Edited A", messages.Code + "|" + messages.Text);
			Assert.True(new Messages { MessagesKey = int.Parse(b.Groups[2].Value) }.LoadByKey().IsNoDataFound);
		}
	}
}
