<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
  <title>Monitoring</title>
</head>
<body>
<% if ((string)Session["Logged"] == "true") { %>
  <h1>Monitoring</h1>
  <ul>
    <li><a href="MainMenu.aspx">Screenshots</a></li>
    <li><a href="Status.aspx">Launch applications</a></li>
    <li><a href="ServerLog.aspx">Server log</a></li>
    <li><a href="ChannelHistory.aspx">Channel history</a></li>
    <li><a href="HistoryCCS.aspx">Application history</a></li>
    <li><a href="HistoryMessage.aspx">Message box history</a></li>
    <li><a href="HistorySMS.aspx">SMS history</a></li>
    <li><a href="Charts.aspx">User charts</a></li>
    <li><a href="GlobalCharts.aspx">Global chart</a></li>
  </ul>
<% } else { %>
  <p>The password was wrong.</p>
  <p><a href="Default.aspx">Back to the login</a></p>
<% } %>
</body>
</html>
