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
			key = WebSession.NewBillType(WebSession.NewName("EXC"));
			var s = WebSession.Update(key, "tbExceptions");
			Assert.Contains("Batch Process Exceptions", s.Text);
			foreach (string code in codes)
			{
				s.Post("OnAddUserExceptionCode", "", "btnAddUserExceptionCode");
				Assert.Contains("Welririx.Search.axd", s.Url);
				s.Add("sGrid$pick", s.Row(code).ToString()).Post("SelectRecord", "", "sGrid");
				Assert.Contains("UpdateBillTypeInformation.aspx", s.Url);
			}
			return s;
		}

		/// <summary>Stored severity of the code on the bill type, null when the code is not on it.</summary>
		static object Severity(int key, string code)
		{
			return Database.Scalar("SELECT b.SeverityLevel FROM BatchProcessException b JOIN UserExceptionCode u ON u.UserExceptionCodeKey = b.UserExceptionCodeKey"
				+ " WHERE b.Process = @p0 AND u.Code = @p1", key, code);
		}

		static void SetProceedTo(WebSession s, string code, string level)
		{
			s.Post("__gridedit", s.Row(code).ToString(), Grid);
			s.Set(Grid + "$edit$SeverityLevel", level).Post("OnChangeBatchProcessException", "", Grid);
		}

		static void Delete(WebSession s, string code, string answer)
		{
			s.Add(Grid + "$del", s.Row(code).ToString()).Post("OnDeleteBatchProcessException", "", Grid);
			Assert.Contains("Do you want to remove this exception from the bill type?", s.Text);
			s.Answer(answer);
		}

		[Fact]
		public void AddedCodeIsListedAndStoredAsNotify()
		{
			int key;
			var s = Open(out key, "NEGBAL");
			Assert.True(s.Row("NEGBAL") >= 0, s.Html);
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
			Assert.True(s.Row("Warning3") >= 0, s.Html);
		}

		[Fact]
		public void RemovalAsksNoKeepsYesRemoves()
		{
			int key;
			var s = Open(out key, "HIGHBILL");
			Delete(s, "HIGHBILL", "No");
			Assert.True(s.Row("HIGHBILL") >= 0, s.Html);
			Assert.NotNull(Severity(key, "HIGHBILL"));
			Delete(s, "HIGHBILL", "Yes");
			Assert.Equal(-1, s.Row("HIGHBILL"));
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
			s.Add(Grid + "$del", s.Row("ESTREADING").ToString()).Post("OnDeleteBatchProcessException", "", Grid);
			Assert.Contains("linked to user exceptions and cannot be removed", s.Text);
			Assert.True(s.Row("ESTREADING") >= 0, s.Html);
			Assert.NotNull(Severity(key, "ESTREADING"));
		}
	}
}
