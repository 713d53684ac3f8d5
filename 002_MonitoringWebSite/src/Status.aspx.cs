/*
 * Shows whether launch-application monitoring is switched on. On every request it reads the
 * Enabled attribute of /Configuration/Monitoring/LaunchApplications in Configuration.xml into
 * lblStatus.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Monitoring_Web_Site
{
	public class WebForm14 : System.Web.UI.Page
	{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.HtmlControls.HtmlTable TABLE1;
    protected System.Web.UI.WebControls.Image Image1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label lblStatus;
    protected System.Web.UI.WebControls.Image Image2;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.ListBox ListBox1;
    protected System.Web.UI.WebControls.XmlDataSource dsUsers;
    protected void Page_Load(object sender, System.EventArgs e)
    {
      // Put user code to initialize the page here
      System.Xml.XmlDocument doc = new XmlDocument();
      doc.Load(Server.MapPath("Configuration.xml"));
      XmlNode launch = doc.SelectSingleNode("/Configuration/Monitoring/LaunchApplications");
      // A missing attribute or the exact text "false" shows Disabled. Any other value, including
      // "False" or an empty string, shows Enabled, since the comparison is case-sensitive.
      if ((launch.Attributes["Enabled"] == null) || (launch.Attributes["Enabled"].Value == "false"))
        lblStatus.Text = "Disabled";
      else
        lblStatus.Text = "Enabled";
    }
	}
}
