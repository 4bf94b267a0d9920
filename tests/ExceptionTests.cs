using System;
using System.Text.RegularExpressions;
using Welririx.Core;
using Welririx.Core.Data;
using Xunit;

namespace Welririx.Billing.Tests
{
	/// <summary>
	/// The bill type's batch-process exceptions (job J27), through the exceptions tab of the Update page. Each test works on
	/// a bill type of its own, opened for update by posting the tree's menu rule; codes come from the stand-in's seed
	/// (1 ZEROBILL, 2 HIGHBILL validation; 4 NOREADING, 5 ESTREADING calculation).
	/// </summary>
	[Collection("Database")]
	public class ExceptionTests
	{
		const string Grid = "tbExceptions_c_grdBillExceptions";

		/// <summary>A new bill type opened for update on the exceptions tab; with codes, those are added through the popup.</summary>
		static WebSession Open(out int key, params string[] codes)
		{
			var s = WebSession.Start();
			WebSession.UseSiteDatabase();
			var bt = new BillType { Name = "EXC" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper(), Description = "Exception test",
				BillingFamily = BillingFamily.Utility, EffectiveDate = DateTime.Today.AddDays(-10) };
			bt.Add().Assert();
			key = bt.BillTypeKey;
			s.Add("trBillType$action", key.ToString()).Post("OnClickBillTypesContextMenu", "Update Bill Type Setup", "trBillType");
			s.Add("tbBillInfo$tab", "tbExceptions").Post("swap_ExceptionSection", "tbExceptions", "tbBillInfo");
			Assert.Contains("Batch Process Exceptions", s.Text);
			foreach (string code in codes)
			{
				s.Post("OnAddUserExceptionCode", "", "btnAddUserExceptionCode");
				Assert.Contains("Welririx.Search.axd", s.Url);
				s.Add("sGrid$pick", Row(s, code).ToString()).Post("SelectRecord", "", "sGrid");
				Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			}
			return s;
		}

		/// <summary>Index of the grid row showing that text, -1 when none does.</summary>
		static int Row(WebSession s, string text)
		{
			var m = Regex.Match(s.Html, "<tr data-row=\"(\\d+)\"[^>]*>(?:(?!</tr>).)*<td>" + Regex.Escape(text) + "</td>", RegexOptions.Singleline);
			return m.Success ? int.Parse(m.Groups[1].Value) : -1;
		}

		/// <summary>Stored severity of the code on the bill type, null when the code is not on it.</summary>
		static object Severity(int key, string code)
		{
			return Database.Scalar("SELECT b.SeverityLevel FROM BatchProcessException b JOIN UserExceptionCode u ON u.UserExceptionCodeKey = b.UserExceptionCodeKey"
				+ " WHERE b.Process = @p0 AND u.Code = @p1", key, code);
		}

		static void SetProceedTo(WebSession s, string code, string level)
		{
			s.Post("__gridedit", Row(s, code).ToString(), Grid);
			s.Set(Grid + "$edit$SeverityLevel", level).Post("OnChangeBatchProcessException", "", Grid);
		}

		static void Delete(WebSession s, string code, string answer)
		{
			s.Add(Grid + "$del", Row(s, code).ToString()).Post("OnDeleteBatchProcessException", "", Grid);
			Assert.Contains("Do you want to remove this exception from the bill type?", s.Text);
			s.Answer(answer);
		}

		[Fact]
		public void AddedCodeIsListedAndStoredAsNotify()
		{
			int key;
			var s = Open(out key, "NEGBAL");
			Assert.True(Row(s, "NEGBAL") >= 0, s.Html);
			Assert.Contains("Account has a credit balance", s.Text);
			Assert.Equal(1, Converter.CastToInt(Severity(key, "NEGBAL")));
		}

		[Fact]
		public void ProceedToChangeIsStoredAndListed()
		{
			int key;
			var s = Open(out key, "ZEROBILL");
			SetProceedTo(s, "ZEROBILL", "Warning3");
			Assert.Equal(3, Converter.CastToInt(Severity(key, "ZEROBILL")));
			Assert.True(Row(s, "Warning3") >= 0, s.Html);
		}

		[Fact]
		public void RemovalAsksNoKeepsYesRemoves()
		{
			int key;
			var s = Open(out key, "HIGHBILL");
			Delete(s, "HIGHBILL", "No");
			Assert.True(Row(s, "HIGHBILL") >= 0, s.Html);
			Assert.NotNull(Severity(key, "HIGHBILL"));
			Delete(s, "HIGHBILL", "Yes");
			Assert.Equal(-1, Row(s, "HIGHBILL"));
			Assert.Null(Severity(key, "HIGHBILL"));
		}

		[Theory]
		[InlineData("Warning3", "only allowed for validation exceptions")]
		[InlineData("None", "Select a severity level")]
		public void RefusedProceedToKeepsTheStoredLevel(string level, string message)
		{
			int key;
			var s = Open(out key, "NOREADING");
			SetProceedTo(s, "NOREADING", level);
			Assert.Contains(message, s.Text);
			Assert.Equal(1, Converter.CastToInt(Severity(key, "NOREADING")));
		}

		[Fact]
		public void ExceptionWithUserExceptionsIsNotRemoved()
		{
			int key;
			var s = Open(out key, "ESTREADING");
			Database.Execute("INSERT INTO UserException (BatchProcessExceptionKey, Message) SELECT BatchProcessExceptionKey, 'raised' FROM BatchProcessException"
				+ " WHERE Process = @p0", key);
			s.Add(Grid + "$del", Row(s, "ESTREADING").ToString()).Post("OnDeleteBatchProcessException", "", Grid);
			Assert.Contains("linked to user exceptions and cannot be removed", s.Text);
			Assert.True(Row(s, "ESTREADING") >= 0, s.Html);
			Assert.NotNull(Severity(key, "ESTREADING"));
		}
	}
}
