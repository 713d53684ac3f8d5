<%@ Page Language="C#" Inherits="Monitoring_Web_Site.GlobalCharts" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Global chart</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Activity time of all users</h1>
    <p>From <asp:TextBox ID="Date1" runat="server" /> <asp:TextBox ID="Time1" runat="server" />
      to <asp:TextBox ID="Date2" runat="server" /> <asp:TextBox ID="Time2" runat="server" />
      (yyyy-MM-dd HH:mm)
      <asp:Button ID="btnFilter" runat="server" Text="Show" OnClick="btnFilter_Click" /></p>
    <asp:XmlDataSource ID="XmlDataSource1" runat="server" />
    <web:ChartControl ID="ChartControl2" runat="server" />
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
