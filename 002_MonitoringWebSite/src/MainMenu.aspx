<%@ Page Language="C#" Inherits="Monitoring_Web_Site.WebForm13" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Screenshots</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Screenshots</h1>
    <p>Status: <asp:Label ID="lblStatus" runat="server" /></p>
    <p>Interval: <asp:Label ID="lblInterval" runat="server" /></p>
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
