using System.Collections.Generic;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The four history pages, filtered over the stand-in server's data: records of several
    /// users interleaved in time, on 2026-12-01 and 2026-12-02.
    /// </summary>
    [Collection("Monitoring site")]
    public class HistoryPageTests
    {
        private readonly MonitoringSite site;

        public HistoryPageTests(MonitoringSite site)
        {
            this.site = site;
        }

        private static Dictionary<string, string> Range(string from, string to)
        {
            return new Dictionary<string, string>
            {
                { "Date1", from.Substring(0, 10) }, { "Time1", from.Substring(11) },
                { "Date2", to.Substring(0, 10) }, { "Time2", to.Substring(11) }
            };
        }

        [Fact]
        public void ChannelHistoryListsTheChannelsMessagesInTheRangeWithLineBreaks()
        {
            Dictionary<string, string> filter = Range("2026-12-01 09:30", "2026-12-01 23:59");
            filter["listChannels"] = "general";
            List<string[]> rows = Site.Rows(site.Filter("ChannelHistory.aspx", filter), "gvDetails");
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "bob", "2026-12-01 10:15:00", "Stand-up at eleven:<br>room 4<br>bring the figures" }, rows[0]);
            Assert.Equal(new[] { "carol", "2026-12-01 16:45:00", "Leaving early today" }, rows[1]);
        }

        [Fact]
        public void ApplicationHistoryListsTheUsersRecordsInTheRange()
        {
            Dictionary<string, string> filter = Range("2026-12-01 10:00", "2026-12-01 23:59");
            filter["listUsers"] = "alice";
            List<string[]> rows = Site.Rows(site.Filter("HistoryCCS.aspx", filter), "gvDetails");
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "2026-12-01 10:05:00", "alice", @"C:\Program Files\Office\excel.exe", "2026-12-01T10:35:00", "00:10:00" }, rows[0]);
            Assert.Equal("2026-12-01 11:00:00", rows[1][0]);
            Assert.Equal("2026-12-01 13:00:00", rows[2][0]);
        }

        [Fact]
        public void MessageBoxHistoryShowsTheConversationInTheRangeAsPlainText()
        {
            Dictionary<string, string> filter = Range("2026-12-01 00:00", "2026-12-01 23:59");
            filter["listUsers"] = "bob";
            filter["listUsers2"] = "alice";
            List<string[]> rows = Site.Rows(site.Filter("HistoryMessage.aspx", filter), "gvDetails");
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "alice", "2026-12-01 10:20:00", "Please send me the report by noon." }, rows[0]);
            Assert.Equal(new[] { "bob", "2026-12-01 11:05:00", "Sent, see your inbox." }, rows[1]);
            // RTF's escapes \'e9 and \'3c: the plain text, HTML-encoded.
            Assert.Equal("Caf&#233; at one? Budget &lt; 40.", rows[2][2]);
        }

        [Fact]
        public void SmsHistoryListsTheUsersMessagesInTheRangeWithLineBreaks()
        {
            Dictionary<string, string> filter = Range("2026-12-01 09:00", "2026-12-01 23:59");
            filter["listUsers"] = "alice";
            List<string[]> rows = Site.Rows(site.Filter("HistorySMS.aspx", filter), "gvDetails");
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "alice", "2026-12-01 09:20:00", "Running late" }, rows[0]);
            Assert.Equal(new[] { "alice", "2026-12-01 13:10:00", "Meeting moved:<br>now at 3 pm" }, rows[1]);
        }
    }
}
