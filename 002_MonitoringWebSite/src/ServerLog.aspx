<%@ Page Language="C#" Inherits="Monitoring_Web_Site.WebForm18" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Server log</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Server log</h1>
    <asp:XmlDataSource ID="XmlDataSource1" runat="server" DataFile="ServerLog.xml" />
    <asp:GridView ID="gvLog" runat="server" DataSourceID="XmlDataSource1" AutoGenerateColumns="true" />
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
