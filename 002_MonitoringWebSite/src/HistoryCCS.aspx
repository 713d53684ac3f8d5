<%@ Page Language="C#" Inherits="Monitoring_Web_Site.WebForm11" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Application history</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Application history</h1>
    <p>User: <asp:DropDownList ID="listUsers" runat="server" /></p>
    <p>From <asp:TextBox ID="Date1" runat="server" /> <asp:TextBox ID="Time1" runat="server" />
      to <asp:TextBox ID="Date2" runat="server" /> <asp:TextBox ID="Time2" runat="server" />
      (yyyy-MM-dd HH:mm)
      <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" /></p>
    <asp:XmlDataSource ID="XmlDataSource2" runat="server" XPath="/ClientMonitoring/*" />
    <asp:GridView ID="gvDetails" runat="server" DataSourceID="XmlDataSource2" AutoGenerateColumns="false">
      <Columns>
        <asp:TemplateField HeaderText="Time">
          <ItemTemplate><%# GetCustomDateValue(Eval("Time").ToString()) %></ItemTemplate>
        </asp:TemplateField>
        <asp:BoundField DataField="Nick" HeaderText="User" />
        <asp:BoundField DataField="ApplicationPath" HeaderText="Application" />
        <asp:BoundField DataField="FinishTime" HeaderText="Finish time" />
        <asp:BoundField DataField="ActivityTime" HeaderText="Activity time" />
      </Columns>
    </asp:GridView>
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
