/*
 * Shows chat history read from ServerChatHistory.xml, sending the user to NoData.aspx when that
 * file is missing. On the first request the page fills a drop-down with the distinct channel names
 * and sets a default range covering the whole current day. The filter button then builds an XPath
 * expression from the chosen channel and range and assigns it to XmlDataSource2, which selects the
 * matching Channel messages. As each grid row is bound, "`~" markers in the message column become
 * HTML line breaks.
 */
using System;

using System.Collections;

using System.Web;
using System.Web.UI;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.IO;

namespace Monitoring_Web_Site
{
    public partial class ChannelHistory : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // This check runs on every request, postbacks included, so the page never reads a file
            // that is absent.
            if (!File.Exists(Server.MapPath("ServerChatHistory.xml")))
            {
                Response.Redirect("NoData.aspx");
                return;
            }

            // The list and default values are filled only on the first request, so a postback
            // keeps the user's selected channel and typed dates and times.
            if (!IsPostBack)
            {
                //Fill in the channel list
                ArrayList chanels = new ArrayList();
                XmlDocument doc = new XmlDocument();
                doc.Load(Server.MapPath("ServerChatHistory.xml"));
                
                XmlNodeList nodes = doc.SelectNodes("History/ChannelMessages/*");
                chanels.Clear();
                foreach (XmlNode node in nodes)
                {
                    XmlNode channelNode = node.SelectSingleNode("@ChannelName");
                    chanels.Add(channelNode.InnerText);
                }

                // Sorting puts repeated names next to each other, and the FindByText check below
                // keeps only the first copy, so the names A, B, A end up as A, B.
                chanels.Sort();
                listChannels.Items.Clear();

                foreach (string channel in chanels)
                {
                    if (listChannels.Items.FindByText(channel) == null)
                    {
                        listChannels.Items.Add(channel);
                    }
                }

                //Setting default values
                Date1.Text = DateTime.Now.ToString("yyyy-MM-dd");
                Date2.Text = DateTime.Now.ToString("yyyy-MM-dd");
                Time1.Text = "00:00";
                Time2.Text = "23:59";
            }
        }

        protected void btnFilter_Click(object sender, EventArgs e)
        {
            // translate removes '-', 'T' and ':', so the bound "YYYY-MM-DDThh:mm" plus the ":00"
            // appended below becomes "YYYYMMDDhhmmss". The first 14 characters of @Time are
            // reduced the same way, so the two digit strings can be compared.
            XmlDataSource2.XPath =
                String.Format(
                    "/History/ChannelMessages/Channel" +
                    "[" +
                    "substring(translate(@Time,'-T:',''),1,14) >= translate({0},'-T:','')" + 
                    " and " + 
                    "substring(translate(@Time,'-T:',''),1,14) <= translate({1},'-T:','')" +
                    " and " + 
                    "@ChannelName={2}" + 
                    "]"
                    ,
                    XPathLiteral(Date1.Text + "T" + Time1.Text + ":00"),
                    XPathLiteral(Date2.Text + "T" + Time2.Text + ":00"),
                    XPathLiteral(listChannels.Text)
                );

        }

        /// <summary>
        /// Wraps the value in single quotes, or in double quotes when it holds an apostrophe. When
        /// it holds both, it splits the value at each apostrophe inside concat, so a'b"c becomes
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null)
                value = String.Empty;
            if (!value.Contains("'"))
                return "'" + value + "'";
            if (!value.Contains("\""))
                return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Any value that Convert.ToDateTime cannot parse gives "-" instead of an exception. Parsed
        /// values come out in 24-hour format.
        /// </summary>
        protected string GetCustomDateValue(string date)
        {
            string result;
            try
            {
                result = Convert.ToDateTime(date).ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch
            {
                result = "-";
            }
            return result;
        }
    
        protected void gvDetails_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            
                // The text is decoded first, then re-encoded after the markers become newlines, so
                // message content is shown as text. Only the inserted br tags act as markup.
                string text = HttpUtility.HtmlDecode(e.Row.Cells[2].Text);
                text = text.Replace("`~", System.Environment.NewLine);
                text = HttpUtility.HtmlEncode(text);
                e.Row.Cells[2].Text = text.Replace(System.Environment.NewLine, "<br>");
        }
    }
}
