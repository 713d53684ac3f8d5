<%@ Page Language="C#" Inherits="Monitoring_Web_Site.WebForm14" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Launch applications</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Launch applications</h1>
    <p>Status: <asp:Label ID="lblStatus" runat="server" /></p>
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
