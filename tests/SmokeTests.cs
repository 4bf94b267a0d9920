using Xunit;

namespace Welririx.Billing.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void OrderModeKeepsWhatItIsGiven()
		{
			var mode = new BillTypeOrderMode(5, "PRINTORDER", "t");
			Assert.Equal("PRINTORDER", mode.ColumnName);
		}
	}
}
