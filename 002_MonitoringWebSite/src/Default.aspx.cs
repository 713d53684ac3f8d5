/*
 * Login page. On first load it puts keyboard focus in the login box. Every postback is treated as
 * a login attempt, and its text is compared with the AdministratorPassword value in
 * Configuration.xml. The outcome is stored in Session["Logged"] as the string "true" or "false",
 * and the visitor is then always redirected to Home.aspx.
 */
using System;
using System.Text;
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
	public class Login : System.Web.UI.Page
	{
    protected HtmlForm form1;
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.TextBox txtLogin;
    protected System.Web.UI.WebControls.Button btnLogin;
    protected System.Web.UI.HtmlControls.HtmlGenericControl P1;
    protected System.Web.UI.HtmlControls.HtmlGenericControl SPAN1;
    protected System.Web.UI.WebControls.HyperLink HyperLink1;

    /// <summary>
    /// Emits a script that focuses the control on window load. It walks up to the enclosing
    /// HtmlForm because the script addresses the element as document.&lt;form
    /// ClientID&gt;['&lt;control UniqueID&gt;']. The block is registered under the key "SetFocus",
    /// so a page gets only one such block.
    /// </summary>
    public static void DoSetFocus(Control control)
    {
      System.Text.StringBuilder script = new StringBuilder();
      script.Append("\r\n<script language='JavaScript'>\r\n");
      script.Append("<!--\r\n");
      script.Append("function SetFocus()\r\n");
      script.Append("{\r\n");
      script.Append("\tdocument.");

      Control parent = control.Parent;
      while (!(parent is HtmlForm))
      {
        parent = parent.Parent;
      }

      script.Append(parent.ClientID);
      script.Append("['");
      script.Append(control.UniqueID);
      script.Append("'].focus();\r\n");
      script.Append("}\r\n");
      script.Append("window.onload = SetFocus;\r\n");
      script.Append("// -->\r\n");
      script.Append("</script>");
      control.Page.RegisterClientScriptBlock("SetFocus",script.ToString());
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
      // Put user code to initialize the page here
      if (!IsPostBack)
      {
        DoSetFocus(this.txtLogin);
      }
      else
      {
        System.Xml.XmlDocument doc = new XmlDocument();
        doc.Load(Server.MapPath("Configuration.xml"));
        XmlNode pass = doc.SelectSingleNode("/Configuration/Monitoring/AdministratorPassword");

        try
        {
            // Since & evaluates both sides, an element with no text makes FirstChild null and the
            // comparison throws. That case, a missing element, and a non-matching entry all end in
            // the catch with "false".
            if (pass.ChildNodes.Count > 0 & pass.FirstChild.Value == this.txtLogin.Text)
            {
              Session["Logged"]="true";
            }
            else
            {
              throw new Exception();
            }
        }
        catch (Exception)
        {
            Session["Logged"]="false";
        }
        finally
        {
            // The redirect sits in finally so it follows both outcomes.
            Response.Redirect("Home.aspx");
        }
      }
		}
	}
}
