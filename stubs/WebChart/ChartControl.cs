// Stand-in for the WebChart library, which no registry here serves. It draws no picture:
// ChartControl renders its title and, for each chart, the legend and each point's label and
// value as plain HTML, so that the figures a page computed can be read.
using System.Collections.Generic;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace WebChart
{
    public class ChartTitle
    {
        public string Text = string.Empty;
    }

    public class ChartFill
    {
        public Color Color;
    }

    public class ChartShadow
    {
        public bool Visible;
    }

    public class ChartPoint
    {
        public string XValue;
        public float YValue;

        public ChartPoint(string xValue, float yValue)
        {
            XValue = xValue;
            YValue = yValue;
        }
    }

    public class StackedColumnChart
    {
        public ChartFill Fill = new ChartFill();
        public ChartShadow Shadow = new ChartShadow();
        public int MaxColumnWidth;
        public string Legend = string.Empty;
        public List<ChartPoint> Data = new List<ChartPoint>();
    }

    public class ChartControl : WebControl
    {
        public ChartTitle ChartTitle = new ChartTitle();
        public List<StackedColumnChart> Charts = new List<StackedColumnChart>();

        public ChartControl() : base(HtmlTextWriterTag.Div)
        {
        }

        // The real control draws its picture here; this one renders the figures as they stand.
        public void RedrawChart()
        {
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.WriteEncodedText(ChartTitle.Text);
            writer.RenderEndTag();
            foreach (StackedColumnChart chart in Charts)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "chart");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderBeginTag(HtmlTextWriterTag.Caption);
                writer.WriteEncodedText(chart.Legend);
                writer.RenderEndTag();
                foreach (ChartPoint point in chart.Data)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(point.XValue);
                    writer.RenderEndTag();
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    writer.WriteEncodedText(point.YValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
