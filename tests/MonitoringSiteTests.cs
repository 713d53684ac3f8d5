using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The monitoring site as the README starts it: the stand-in server's files copied in where
    /// the site has none, then the start script.
    /// </summary>
    public class MonitoringSite : Site
    {
        public MonitoringSite() : base("cp -rn stubs/MonitoringServer/. 002_MonitoringWebSite/src/ && exec ./start-site.sh 002_MonitoringWebSite/src")
        {
        }

        public string LogIn(string password)
        {
            return PostBack("Default.aspx", Get("Default.aspx"), "btnLogin", new Dictionary<string, string> { { "txtLogin", password } });
        }

        /// <summary>
        /// Opens a filter page, sets its fields and clicks btnFilter.
        /// </summary>
        public string Filter(string path, Dictionary<string, string> fields)
        {
            return PostBack(path, Get(path), "btnFilter", fields);
        }
    }

    [CollectionDefinition("Monitoring site")]
    public class MonitoringSiteCollection : ICollectionFixture<MonitoringSite>
    {
    }

    [Collection("Monitoring site")]
    public class MonitoringSiteTests
    {
        private readonly MonitoringSite site;

        public MonitoringSiteTests(MonitoringSite site)
        {
            this.site = site;
        }

        [Fact]
        public void RightPasswordReachesTheLinksAndAWrongOneTheMessage()
        {
            string home = site.LogIn("change-me");
            Assert.Contains("<a href=\"HistorySMS.aspx\">", home);
            Assert.Contains("<a href=\"GlobalCharts.aspx\">", home);
            Assert.DoesNotContain("password was wrong", home);

            home = site.LogIn("guess");
            Assert.Contains("password was wrong", home);
            Assert.Contains("<a href=\"Default.aspx\">", home);
            Assert.DoesNotContain("HistorySMS.aspx", home);
        }

        [Fact]
        public void SettingsPagesShowTheConfiguration()
        {
            string mainMenu = site.Get("MainMenu.aspx");
            Assert.Contains("<span id=\"lblStatus\">Enabled</span>", mainMenu);
            Assert.Contains("<span id=\"lblInterval\">5 min.</span>", mainMenu);
            Assert.Contains("<span id=\"lblStatus\">Disabled</span>", site.Get("Status.aspx"));
        }

        [Fact]
        public void ServerLogListsItsEntries()
        {
            List<string[]> rows = Site.Rows(site.Get("ServerLog.aspx"), "gvLog");
            Assert.Equal(5, rows.Count);
            Assert.Equal(new[] { "2026-12-01T08:00:00", "Server started" }, rows[0]);
            Assert.Equal(new[] { "2026-12-01T18:00:00", "Screenshots saved: 96" }, rows[4]);
        }

        [Fact]
        public void HistoryPagesWithoutTheServersDataSendToNoData()
        {
            string folder = Path.Combine(Site.Root, "002_MonitoringWebSite/src/");
            File.Move(folder + "ServerChatHistory.xml", folder + "ServerChatHistory.xml.away");
            File.Move(folder + "Monitoring/Monitoring.Xml", folder + "Monitoring/Monitoring.Xml.away");
            try
            {
                foreach (string page in new[] { "ChannelHistory.aspx", "HistoryCCS.aspx", "HistoryMessage.aspx", "HistorySMS.aspx" })
                    Assert.Contains("has recorded no data yet", site.Get(page));
            }
            finally
            {
                File.Move(folder + "ServerChatHistory.xml.away", folder + "ServerChatHistory.xml");
                File.Move(folder + "Monitoring/Monitoring.Xml.away", folder + "Monitoring/Monitoring.Xml");
            }
        }
    }
}
