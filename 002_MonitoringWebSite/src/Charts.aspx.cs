/*
 * Two pages draw stacked-column charts from the monitoring XML log. UserCharts shows, for one
 * chosen nick, the time spent in each application, and GlobalCharts shows the total activity time
 * for each nick. Page_Load points XmlDataSource1 at the log file on every request, and on first
 * load it also fills in the filter defaults. The filter button builds an XPath from the date, time
 * and user fields and stores it in XmlDataSource1.XPath. CreateChart then calls CreateDataSet,
 * which runs that same XPath against the data source's document, so the XPath must be set before
 * CreateChart runs. CreateDataSet folds the matching launch records into one DataTable row per
 * key, and CreateChart turns each row into chart points.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using WebChart;
using System.Drawing;

namespace Monitoring_Web_Site
{
	/// <summary>
	/// Charts one user's started applications over a time window, with one column per executable
	/// file name. Activity minutes are stacked under the remaining running minutes.
	/// </summary>
	public class UserCharts : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.Image Image3;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.Label Label8;
		protected System.Web.UI.WebControls.DropDownList listChannels;
		protected System.Web.UI.WebControls.Image Image6;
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
    /// <summary>
    /// Its XPath property carries the current filter from btnFilter_Click to CreateDataSet. Its
    /// DataFile is reassigned on every request.
    /// </summary>
    protected System.Web.UI.WebControls.XmlDataSource XmlDataSource1;
    /// <summary>
    /// Receives the chart series, a width and a title built from the filter fields. It is redrawn
    /// after each filter click.
    /// </summary>
    protected WebChart.ChartControl ChartControl2;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender2;
    protected AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager1;

    /// <summary>
    /// The DataFile assignment happens before the postback test, so the data source is ready when
    /// btnFilter_Click fires later in the same request.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
      // Put user code to initialize the page here
      XmlDataSource1.DataFile = Server.MapPath(".") + @"\Monitoring\Monitoring.Xml";
      // First load only: this collects the Nick attribute of every child of the root, so each
      // child is expected to carry one. The list is sorted before the duplicate check, so the
      // drop-down comes out alphabetical with each name once.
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
        // The default window is the whole current day by the server clock, 00:00 to 23:59. Dates
        // use the yyyy-MM-dd form that the XPath filter expects.
        Date1.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Date2.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Time1.Text = "00:00";
        Time2.Text = "23:59";
      }
    }

    protected void btnFilter_Click(object sender, System.EventArgs e)
    {
      // The filter strips '-', 'T' and ':' from the record's Time and keeps the first 14
      // characters, yyyyMMddHHmmss. It strips the same characters from date + 'T' + time + ':00'.
      // XPath 1.0 compares these with >= and <= as numbers, so an end time of 23:59 gives a bound
      // ending in 235900. Only LaunchApplication records with Started='true' and the selected Nick
      // match.
      string xPath = "/ClientMonitoring/LaunchApplication[substring(translate(@Time,'-T:',''),1,14) >= translate(concat({0},'T',{1},':00'),'-T:','')" +
        " and substring(translate(@Time,'-T:',''),1,14) <= translate(concat({2},'T',{3},':00'),'-T:','') and @Started='true' and @Nick={4}]";
      // Every field passes through XPathLiteral, so quotes typed into a value stay part of the
      // string instead of ending the literal. The chart title repeats the raw inputs.
      XmlDataSource1.XPath = string.Format(xPath, XPathLiteral(Date1.Text), XPathLiteral(Time1.Text), XPathLiteral(Date2.Text), XPathLiteral(Time2.Text), XPathLiteral(listUsers.Text));
      ChartControl2.ChartTitle.Text = listUsers.Text + " " + Date1.Text + " " +  Time1.Text + " - " + Date2.Text + " " + Time2.Text;
      CreateChart();
    }

    /// <summary>
    /// XPath 1.0 string literals have no escape syntax, so the value is wrapped in single quotes if
    /// it has no apostrophe, or in double quotes if it has no double quote. Otherwise it becomes a
    /// concat() that emits each apostrophe as a double-quoted piece: a'b"c becomes
    /// concat('a',"'",'b"c').
    /// </summary>
    private static string XPathLiteral(string value)
    {
      if (value.IndexOf('\'') < 0) return "'" + value + "'";
      if (value.IndexOf('"') < 0) return "\"" + value + "\"";
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    /// <summary>
    /// Turns each aggregated row into one labelled point in each of two series that share the
    /// file-name labels, then sizes and redraws the chart.
    /// </summary>
    private void CreateChart()
    {
      System.TimeSpan timeSummary;
      System.TimeSpan timeActivity; 
      System.Data.DataSet ds;
      
      ds = CreateDataSet();

      WebChart.StackedColumnChart chartSummary = new StackedColumnChart();
      WebChart.StackedColumnChart chartActivity = new StackedColumnChart();
      // Set point options
      chartSummary.Fill.Color = Color.FromArgb(50, Color.Yellow);
      chartSummary.Shadow.Visible = true;
      chartSummary.Legend = "Total application running time";
      
      chartActivity.Fill.Color = Color.FromArgb(50, Color.Red);
      chartActivity.Shadow.Visible = true;
      chartActivity.MaxColumnWidth = 15;
      chartActivity.Legend = "Activity in application";

      // calculate chart width (20 points minimum and 815 it's
      // chart libray max width)

      int i;

      // Adds 815 pixels of width for each started block of 20 rows. Anything from 0 to 19 rows
      // gives 815; 45 rows give 45/20 + 1 = 3 blocks, so 2445.
      i = ds.Tables[0].Rows.Count/20 + 1;
      ChartControl2.Width = 815*i;

      foreach (System.Data.DataRow row in ds.Tables[0].Rows)
      {
        timeSummary = (System.TimeSpan)row["SummaryTime"];
        timeActivity = (System.TimeSpan)row["ActivityTime"];
        // Create points
        // X - value: minutes
        // chart max scale is 32767 now, so we must choose sacles correctly
        chartActivity.Data.Add(new ChartPoint(row["ApplicationPath"].ToString(),  Convert.ToSingle((int)timeActivity.TotalMinutes)));
        // The upper segment is total minus activity, both truncated to whole minutes by the int
        // cast. With 90.5 total minutes and 30 activity minutes, the points are 30 and 60, which
        // stack to a column of 90.
        chartSummary.Data.Add(new ChartPoint(row["ApplicationPath"].ToString(), Convert.ToSingle((int)(timeSummary.TotalMinutes - timeActivity.TotalMinutes))));
      }
      
      ChartControl2.Charts.Add(chartActivity);      
      ChartControl2.Charts.Add(chartSummary);
      ChartControl2.RedrawChart();
    }
        
    /// <summary>
    /// Runs the XPath stored by btnFilter_Click against the data source's document and sums the
    /// durations per executable file name into one table. CreateChart reads that table by column
    /// name.
    /// </summary>
    private System.Data.DataSet CreateDataSet()
    {
      System.Data.DataSet dsSource = new System.Data.DataSet();
      System.Xml.XmlDocument  xmlDoc = XmlDataSource1.GetXmlDocument();
      System.Data.DataTable dtTable = dsSource.Tables.Add("Table");
      dtTable.Columns.Add("ApplicationPath");
      dtTable.Columns.Add("SummaryTime", typeof(System.TimeSpan));
      dtTable.Columns.Add("ActivityTime", typeof(System.TimeSpan));

      System.String applicationPath;
      foreach (XmlNode nd in xmlDoc.SelectNodes(XmlDataSource1.XPath))
      {
        // GetFileName drops the directory, so launches of the same executable from different
        // folders merge into one row.
        applicationPath = System.IO.Path.GetFileName(nd.Attributes["ApplicationPath"].Value);
        // Records with an empty file name or an empty FinishTime are not counted. Because &
        // evaluates both sides, FinishTime is read even when the name is empty.
        if (applicationPath !="" & nd.Attributes["FinishTime"].Value != "")
        {
          // Single quotes are doubled because that is how DataTable.Select expressions escape them
          // inside a string literal.
          System.Data.DataRow[] dataRows = dsSource.Tables[0].Select("ApplicationPath='" + applicationPath.Replace("'", "''") + "'");
          // On the first record for a file, the summary is FinishTime minus Time, and the activity
          // starts at zero unless the record carries a non-empty ActivityTime.
          if (dataRows.Length == 0)
          {
            System.TimeSpan timeSummary = System.Convert.ToDateTime(nd.Attributes["FinishTime"].Value) - System.Convert.ToDateTime(nd.Attributes["Time"].Value);
            System.Data.DataRow dataRow = dsSource.Tables[0].NewRow();
            dataRow["ApplicationPath"] = applicationPath;
            dataRow["SummaryTime"] = timeSummary;
            dataRow["ActivityTime"] = System.TimeSpan.Zero;
            if (nd.Attributes["ActivityTime"].Value != "")
            {
              dataRow["ActivityTime"] = nd.Attributes["ActivityTime"].Value;
            }
            dsSource.Tables[0].Rows.Add(dataRow);
          }
          else
          {
            // For later records of the same file, this launch's duration is added to the stored
            // summary.
            System.TimeSpan timeSummary = (System.TimeSpan)dataRows[0]["SummaryTime"];
            timeSummary = timeSummary  + (System.Convert.ToDateTime(nd.Attributes["FinishTime"].Value) - System.Convert.ToDateTime(nd.Attributes["Time"].Value)); 
            dataRows[0]["SummaryTime"] = timeSummary;
            // Activity is accumulated in its own try block. A missing or unparsable ActivityTime
            // leaves the stored activity unchanged, even though the summary above already includes
            // this launch.
            try
            {
              System.TimeSpan timeActivity = (System.TimeSpan)dataRows[0]["ActivityTime"];
              timeActivity =  timeActivity + TimeSpan.Parse(nd.Attributes["ActivityTime"].Value);
              dataRows[0]["ActivityTime"] = timeActivity;
            }
            catch
            {
            }
          }
        }
      }
      return dsSource;
    }
  }

	/// <summary>
	/// Charts total activity time per nick across all users' started launches in the window, as one
	/// series with no user selector.
	/// </summary>
	public class GlobalCharts : System.Web.UI.Page
  {
    protected System.Web.UI.WebControls.Label Label1;
    protected System.Web.UI.WebControls.Image Image3;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.DropDownList listChannels;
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
    protected System.Web.UI.WebControls.XmlDataSource XmlDataSource1;
    protected WebChart.ChartControl ChartControl2;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender1;
    protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
    protected AjaxControlToolkit.MaskedEditExtender MaskedEditExtender2;
    protected AjaxControlToolkit.ToolkitScriptManager ToolkitScriptManager1;

    protected void Page_Load(object sender, System.EventArgs e)
    {
      // Put user code to initialize the page here
      XmlDataSource1.DataFile = Server.MapPath(".") + @"\Monitoring\Monitoring.Xml";
      // Only the date and time defaults are filled here, since this page has no user list.
      if (!IsPostBack)
      {
        Date1.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Date2.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
        Time1.Text = "00:00";
        Time2.Text = "23:59";
      }
    }

    protected void btnFilter_Click(object sender, System.EventArgs e)
    {
      // Uses the same time window and Started test as UserCharts but without the Nick condition,
      // so only four literals are formatted in.
      string xPath = "/ClientMonitoring/LaunchApplication[substring(translate(@Time,'-T:',''),1,14) >= translate(concat({0},'T',{1},':00'),'-T:','')" +
        " and substring(translate(@Time,'-T:',''),1,14) <= translate(concat({2},'T',{3},':00'),'-T:','') and @Started='true']";
      XmlDataSource1.XPath = string.Format(xPath, XPathLiteral(Date1.Text), XPathLiteral(Time1.Text), XPathLiteral(Date2.Text), XPathLiteral(Time2.Text));
      ChartControl2.ChartTitle.Text = Date1.Text + " " +  Time1.Text + " - " + Date2.Text + " " + Time2.Text;
      CreateChart();
    }

    private static string XPathLiteral(string value)
    {
      if (value.IndexOf('\'') < 0) return "'" + value + "'";
      if (value.IndexOf('"') < 0) return "\"" + value + "\"";
      return "concat('" + value.Replace("'", "',\"'\",'") + "')";
    }

    /// <summary>
    /// Builds a single series with one point per nick, in whole minutes of activity, using the same
    /// width rule as the per-user chart.
    /// </summary>
    private void CreateChart()
    {
      System.TimeSpan timeActivity; 
      System.Data.DataSet ds;
      
      ds = CreateDataSet();

      WebChart.StackedColumnChart chartActivity = new StackedColumnChart();
      // Set point options
      
      chartActivity.Fill.Color = Color.FromArgb(50, Color.Yellow);
      chartActivity.Shadow.Visible = true;
      chartActivity.MaxColumnWidth = 15;
      chartActivity.Legend = "Activity time";

      // calculate chart width (20 points minimum and 815 it's
      // chart libray max width)

      int i;

      i = ds.Tables[0].Rows.Count/20 + 1;
      ChartControl2.Width = 815*i;

      foreach (System.Data.DataRow row in ds.Tables[0].Rows)
      {
        timeActivity = (System.TimeSpan)row["ActivityTime"];
        // Create points
        // X - value: minutes
        // chart max scale is 32767 now, so we must choose sacles correctly
        chartActivity.Data.Add(new ChartPoint(row["Nick"].ToString(), Convert.ToSingle((int)timeActivity.TotalMinutes)));
      }
      
      ChartControl2.Charts.Add(chartActivity);      
      ChartControl2.RedrawChart();
    }
    
    /// <summary>
    /// Sums ActivityTime per nick over the nodes the stored XPath selects. Records with an empty
    /// Nick or an empty ActivityTime add nothing.
    /// </summary>
    private System.Data.DataSet CreateDataSet()
    {
      System.Data.DataSet dsSource = new System.Data.DataSet();
      System.Xml.XmlDocument  xmlDoc = XmlDataSource1.GetXmlDocument();
      System.Data.DataTable dtTable = dsSource.Tables.Add("Table");
      dtTable.Columns.Add("Nick");
      dtTable.Columns.Add("ActivityTime", typeof(System.TimeSpan));

      System.String Nick;
      foreach (XmlNode nd in xmlDoc.SelectNodes(XmlDataSource1.XPath))
      {
        Nick = nd.Attributes["Nick"].Value;
        if (Nick !="")
        {
          // The lookup runs before the ActivityTime test, with apostrophes doubled for Select
          // syntax.
          System.Data.DataRow[] dataRows = dsSource.Tables[0].Select("Nick='" + Nick.Replace("'", "''") + "'");
          if (nd.Attributes["ActivityTime"].Value != "")
          {
            if (dataRows.Length == 0)
            {
              System.Data.DataRow dataRow = dsSource.Tables[0].NewRow();
              dataRow["Nick"] = nd.Attributes["Nick"].Value;
              dataRow["ActivityTime"] = nd.Attributes["ActivityTime"].Value;
              dsSource.Tables[0].Rows.Add(dataRow);
            }
            else
            {
              // For a repeat nick, this record's parsed ActivityTime is added to the stored total.
              System.TimeSpan timeActivity = (System.TimeSpan)dataRows[0]["ActivityTime"];
              timeActivity =  timeActivity + TimeSpan.Parse(nd.Attributes["ActivityTime"].Value);
              dataRows[0]["ActivityTime"] = timeActivity;
            }
          }
        }
      }
      return dsSource;
    } 
	}
}
