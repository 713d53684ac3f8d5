/*
 * Reads the Screenshots node of Configuration.xml on every load and shows whether screenshots are
 * enabled and at what interval.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;

namespace Monitoring_Web_Site
{
    public partial class WebForm13 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(Server.MapPath("Configuration.xml"));
            XmlNode node = doc.SelectSingleNode("/Configuration/Monitoring/Screenshots");
            // Only a missing attribute or the exact text "false" gives Disabled. Any other value,
            // including "False", shows Enabled.
            if (node.Attributes["Enabled"] == null || node.Attributes["Enabled"].Value == "false")
            {
                lblStatus.Text = "Disabled";
            }
            else
            {
                lblStatus.Text = "Enabled";
            }
            // The interval is shown as stored, with " min." appended, or "-" when the attribute is
            // absent.
            if (node.Attributes["Interval"] == null)
                lblInterval.Text = "-";
            else
                lblInterval.Text = String.Format("{0} min.", node.Attributes["Interval"].Value);
        }
    }
}
