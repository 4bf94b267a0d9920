// Stand-in for the Welririx framework (not the maker's code): one empty public type per namespace the billing files import, so every using resolves.
// No type here is named like a namespace; the names are unique across the framework.

namespace Welririx.UI.Web.Controls { public static class NamespaceMarker_UI_Web_Controls { } }
namespace Welririx.UI.Web.Events { public static class NamespaceMarker_UI_Web_Events { } }
namespace Welririx.Common { public static class NamespaceMarker_Common { } }
namespace Welririx.Common.BusinessComponents { public static class NamespaceMarker_Common_BusinessComponents { } }
namespace Welririx.Search { public static class NamespaceMarker_Search { } }
namespace Welririx.Core.Security { public static class NamespaceMarker_Core_Security { } }
namespace Welririx.Core.Security.Common { public static class NamespaceMarker_Core_Security_Common { } }
namespace Welririx.Core.Logging.LogLayer { public static class NamespaceMarker_Core_Logging_LogLayer { } }
namespace Welririx.Core.CoreComponentsInterfaces { public static class NamespaceMarker_Core_CoreComponentsInterfaces { } }
namespace Welririx.BillingDue { public static class NamespaceMarker_BillingDue { } }
namespace Welririx.BillingAlert { public static class NamespaceMarker_BillingAlert { } }
namespace Welririx.UI { public static class NamespaceMarker_UI { } }
namespace Welririx.UI.Web.Services { public static class NamespaceMarker_UI_Web_Services { } }
namespace Welririx.UI.Web.Lookup { public static class NamespaceMarker_UI_Web_Lookup { } }
namespace Welririx.UI.Web.EventsOld { public static class NamespaceMarker_UI_Web_EventsOld { } }
namespace Welririx.UI.Web.Applet { public static class NamespaceMarker_UI_Web_Applet { } }
namespace Welririx.Core.Search { public static class NamespaceMarker_Core_Search { } }
namespace Welririx.Core.Resource { public static class NamespaceMarker_Core_Resource { } }
namespace Welririx.Core.Query { public static class NamespaceMarker_Core_Query { } }
namespace Welririx.Core.Query.Operators { public static class NamespaceMarker_Core_Query_Operators { } }
namespace Welririx.Core.Lookup { public static class NamespaceMarker_Core_Lookup { } }
namespace Welririx.Core.Integrator { public static class NamespaceMarker_Core_Integrator { } }
namespace Welririx.Core.FormBuilder { public static class NamespaceMarker_Core_FormBuilder { } }
namespace Welririx.Core.Fees { public static class NamespaceMarker_Core_Fees { } }
namespace Welririx.Core.Exceptions { public static class NamespaceMarker_Core_Exceptions { } }
namespace Welririx.Core.Component { public static class NamespaceMarker_Core_Component { } }
namespace Welririx.Core.ClientServer { public static class NamespaceMarker_Core_ClientServer { } }
namespace Welririx.Core.Server { public static class NamespaceMarker_Core_Server { } }
namespace Welririx.Core.WebControls { public static class NamespaceMarker_Core_WebControls { } }
namespace Welririx.Collections { public static class NamespaceMarker_Collections { } }
namespace Welririx.Applet { public static class NamespaceMarker_Applet { } }
namespace Welririx.UI.Security { public static class NamespaceMarker_UI_Security { } }
namespace Welririx.UI.FaultTolerance { public static class NamespaceMarker_UI_FaultTolerance { } }
namespace Welririx.UI.Web.Applications { public static class NamespaceMarker_UI_Web_Applications { } }
namespace Search { public static class NamespaceMarker_GlobalSearch { } }
