// Stand-in for the maker's correspondence module (not the maker's code): the correspondence setup lookup, a search on the
// framework's default search page over the CorrespondenceProcessSetup rows, closing with the picked setup's key.
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Core.Correspondence
{
    public class CorrespondenceSetupLookupApplet : SearchApplet
    {
        protected override Result SetDefaultValues()
        {
            return CompList.Add(new CorrespondenceProcessSetup(), "CorrespondenceProcessSetup");
        }

        /// <summary>Opens the lookup (searching at once when asked); the two keys the caller passes are not used here.</summary>
        public Result InitView(bool searchOnOpen, int setupKey, int option)
        {
            // The search page closes with its grid; the caller reads the picked setup's key.
            EventDelegate close = CloseDelegate;
            if (close != null)
                CloseDelegate = args => close(args.Length > 0 && args[0] is GridState ? new object[] { ((GridState)args[0]).SelectedKey } : args);
            return InitView(searchOnOpen, true);
        }
    }
}
