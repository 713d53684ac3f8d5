<%@ Page Language="C#" Inherits="Monitoring_Web_Site.ChannelHistory" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>Monitoring - Channel history</title>
</head>
<body>
  <form id="form1" runat="server">
    <h1>Channel history</h1>
    <p>Channel: <asp:DropDownList ID="listChannels" runat="server" /></p>
    <p>From <asp:TextBox ID="Date1" runat="server" /> <asp:TextBox ID="Time1" runat="server" />
      to <asp:TextBox ID="Date2" runat="server" /> <asp:TextBox ID="Time2" runat="server" />
      (yyyy-MM-dd HH:mm)
      <asp:Button ID="btnFilter" runat="server" Text="Filter" OnClick="btnFilter_Click" /></p>
    <asp:XmlDataSource ID="XmlDataSource2" runat="server" DataFile="ServerChatHistory.xml" XPath="/History/ChannelMessages/Channel" />
    <asp:GridView ID="gvDetails" runat="server" DataSourceID="XmlDataSource2" AutoGenerateColumns="false" OnRowDataBound="gvDetails_RowDataBound">
      <Columns>
        <asp:BoundField DataField="Nick" HeaderText="Who" />
        <asp:TemplateField HeaderText="Time">
          <ItemTemplate><%# GetCustomDateValue(Eval("Time").ToString()) %></ItemTemplate>
        </asp:TemplateField>
        <asp:BoundField DataField="Message" HeaderText="Message" />
      </Columns>
    </asp:GridView>
    <p><a href="Home.aspx">Home</a></p>
  </form>
</body>
</html>
