<%@ Page Language="C#" Inherits="Monitoring_Web_Site.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Login</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Monitoring</h1>
    <p>Administrator password:
      <asp:TextBox ID="txtLogin" runat="server" TextMode="Password" />
      <asp:Button ID="btnLogin" runat="server" Text="Log in" /></p>
  </form>
</body>
</html>
