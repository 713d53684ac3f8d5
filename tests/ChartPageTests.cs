/*
 * Checks the figures that the two chart pages compute. Each test filters a page and reads its
 * rendered tables back into dictionaries of label to value. Chart finds one table by its caption
 * text and pairs its cells, so whole charts are compared regardless of row order.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The two chart pages over the stand-in server's data; the WebChart stand-in renders each
    /// chart as a table of its legend and its points' labels and values.
    /// </summary>
    [Collection("Monitoring site")]
    public class ChartPageTests
    {
        /// <summary>
        /// Shared by every class in the "Monitoring site" collection, since xUnit passes one
        /// collection fixture to each constructor.
        /// </summary>
        private readonly MonitoringSite site;

        public ChartPageTests(MonitoringSite site)
        {
            this.site = site;
        }

        private static Dictionary<string, string> Chart(string page, string legend)
        {
            Dictionary<string, string> points = new Dictionary<string, string>();
            // The lazy match stops at the first </table> after the caption, so only that chart's
            // rows are read; the legend enters the pattern as written.
            Match chart = Regex.Match(page, "<caption>\\s*" + legend + "\\s*</caption>([\\s\\S]*?)</table>");
            Assert.True(chart.Success, legend);
            foreach (Match point in Regex.Matches(chart.Groups[1].Value, "<td>([^<]*)</td><td>([^<]*)</td>"))
                points[point.Groups[1].Value] = point.Groups[2].Value;
            return points;
        }

        [Fact]
        public void UserChartSumsTheUsersApplicationTimesInTheRange()
        {
            Dictionary<string, string> filter = new Dictionary<string, string>
            {
                { "listUsers", "alice" }, { "Date1", "2026-12-01" }, { "Time1", "00:00" }, { "Date2", "2026-12-01" }, { "Time2", "23:59" }
            };
            string page = site.Filter("Charts.aspx", filter);
            // winword: 60 and 30 minutes running, 40 and 25 active; excel: 30 running, 10 active.
            Assert.Equal(new Dictionary<string, string> { { "winword.exe", "65" }, { "excel.exe", "10" } }, Chart(page, "Activity in application"));
            // These values equal running minus active minutes: winword 90 − 65 = 25 and excel 30 −
            // 10 = 20.
            Assert.Equal(new Dictionary<string, string> { { "winword.exe", "25" }, { "excel.exe", "20" } }, Chart(page, "Total application running time"));
        }

        [Fact]
        public void GlobalChartShowsEachUsersActiveMinutesInTheRange()
        {
            Dictionary<string, string> filter = new Dictionary<string, string>
            {
                { "Date1", "2026-12-01" }, { "Time1", "00:00" }, { "Date2", "2026-12-01" }, { "Time2", "23:59" }
            };
            string page = site.Filter("GlobalCharts.aspx", filter);
            // Alice's 75 is 40 + 25 + 10, her active minutes over both applications.
            Assert.Equal(new Dictionary<string, string> { { "alice", "75" }, { "bob", "25" }, { "carol", "60" } }, Chart(page, "Activity time"));
        }
    }
}
