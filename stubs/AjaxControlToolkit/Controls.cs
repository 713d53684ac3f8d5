// Stand-in for the AjaxControlToolkit library, which no registry here serves: plain controls
// that the pages declare and never call, so they hold no members and render nothing.
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ToolkitScriptManager : Control
    {
    }

    public class CalendarExtender : Control
    {
    }

    public class MaskedEditExtender : Control
    {
    }
}
