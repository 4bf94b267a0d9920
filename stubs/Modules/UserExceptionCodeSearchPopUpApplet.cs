// Stand-in for the maker's Welririx.Core.BatchProcessing module (not the maker's code): the user exception code search popup.
using Welririx.Core;
using Welririx.Search;

namespace Welririx.Core.BatchProcessing
{
    /// <summary>
    /// Lists the user exception codes of the database on the framework's default search page (grid "sGrid", cells
    /// "UserExceptionCode.&lt;Column&gt;"); picking a row closes it with the grid's GridState (SearchApplet.SelectRecord).
    /// </summary>
    public class UserExceptionCodeSearchPopUpApplet : SearchApplet
    {
        protected override Result SetDefaultValues()
        {
            Result res = base.SetDefaultValues();
            res += CompList.Add(new UserExceptionCode { User = CurrentUser }, "UserExceptionCode");
            return res;
        }

        /// <summary>Opens the search, every code listed (the bill type key does not filter).</summary>
        public Result InitView(int billTypeKey) { return InitView(true, true); }
    }
}
