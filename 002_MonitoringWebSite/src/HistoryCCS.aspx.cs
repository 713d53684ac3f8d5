/*
 * Lists one user's monitoring records in a grid for a chosen time window. Page_Load sends the
 * visitor to NoData.aspx when the log file is absent. Otherwise, on first load it fills the user
 * list with each distinct Nick and sets the window to the current day. btnFilter_Click writes the
 * filter into XmlDataSource2.XPath. GetCustomDateValue formats date text for display.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;

namespace Monitoring_Web_Site
{
	public class WebForm11 : System.Web.UI.Page
	{
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Image Image3;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.DropDownList listUsers;
    protected System.Web.UI.WebControls.Image Image4;
    protected System.Web.UI.WebControls.Label Label4;
    protected System.Web.UI.WebControls.Label Label5;
    protected System.Web.UI.WebControls.TextBox Date1;
    protected System.Web.UI.WebControls.ImageButton Image1;
    protected System.Web.UI.WebControls.TextBox Time1;
    protected System.Web.UI.WebControls.Label Label6;
    protected System.Web.UI.WebControls.TextBox Date2;
    protected System.Web.UI.WebControls.ImageButton Image2;
    protected System.Web.UI.WebControls.TextBox Time2;
    protected System.Web.UI.WebControls.Button btnFilter;
    protected System.Web.UI.WebControls.GridView gvDetails;
    protected System.Web.UI.WebControls.XmlDataSource XmlDataSource2;
    protected AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender2;
    /// <summary>
    /// DataFile is assigned before the existence check. The return after the redirect keeps the
    /// rest of the method from running.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
      // Put user code to initialize the page here
      XmlDataSource2.DataFile = Server.MapPath(".") + @"\Monitoring\Monitoring.Xml";
      if (!System.IO.File.Exists(Server.MapPath(".") + @"\Monitoring\Monitoring.Xml"))
      {
        Response.Redirect("NoData.aspx");
        return;
      }
      // Reads the Nick of every child of the root, which each child must have. The names are
      // sorted first, so the duplicate check leaves an alphabetical list with each name once.
      if (!IsPostBack)
      {
        System.Collections.ArrayList ar = new System.Collections.ArrayList();
        XmlDocument doc = new XmlDocument();
        doc.Load(Server.MapPath(".") + @"\Monitoring\Monitoring.Xml");
        XmlNodeList nodes = doc.SelectNodes("ClientMonitoring/*");
        XmlNode user;
        foreach (XmlNode node in nodes)
        {
          user = node.SelectSingleNode("@Nick");
          ar.Add(user.InnerText);
        }
        ar.Sort();
        listUsers.Items.Clear();
        foreach (string  name in ar)
        {
          if (listUsers.Items.FindByText(name) == null) listUsers.Items.Add(name);
        }
        Date1.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Date2.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Time1.Text = "00:00";
        Time2.Text = "23:59";
      }
    }

    protected void btnFilter_Click(object sender, System.EventArgs e)
    {
      // Unlike the chart pages, * matches every record type under the root, and there is no
      // Started test. Only the time window and the Nick select rows, compared as 14-digit
      // yyyyMMddHHmmss numbers.
      string xPath = "/ClientMonitoring/*[substring(translate(@Time,'-T:',''),1,14) >= translate(concat({0},'T',{1},':00'),'-T:','')" +
        " and substring(translate(@Time,'-T:',''),1,14) <= translate(concat({2},'T',{3},':00'),'-T:','') and @Nick={4}]";
      // All five values pass through XPathLiteral, so embedded quotes cannot end a literal early.
      XmlDataSource2.XPath = string.Format(xPath, XPathLiteral(Date1.Text), XPathLiteral(Time1.Text), XPathLiteral(Date2.Text), XPathLiteral(Time2.Text), XPathLiteral(listUsers.Text));
    }

    /// <summary>
    /// Picks single quotes, then double quotes, and otherwise builds a concat() with apostrophes in
    /// double-quoted pieces, because XPath 1.0 literals cannot escape quotes.
    /// </summary>
    private static string XPathLiteral(string value)
    {
      if (value.IndexOf('\'') < 0) return "'" + value + "'";
      if (value.IndexOf('"') < 0) return "\"" + value + "\"";
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    /// <summary>
    /// Reparses the text with Convert.ToDateTime under the current culture and rewrites it as
    /// yyyy-MM-dd HH:mm:ss. Empty or unparsable text gives "-".
    /// </summary>
    protected string GetCustomDateValue(string date)
    {
      string result;
      try
      {
        result = System.Convert.ToDateTime(date).ToString("yyyy-MM-dd HH:mm:ss");
      }
      catch
      {
        result = "-";
      }
      return result;
    }
	}
}
