<%@ Page Language="C#" %>
<%@ Register TagPrefix="bip" Namespace="BetterImageProcessor" Assembly="BetterImageProcessor" %>
<!DOCTYPE html>
<html>
<head runat="server">
  <title>BetterImageProcessor example</title>
</head>
<body>
  <form id="form1" runat="server">
    <h2>BetterImage</h2>
    <p>The sample image as it is:
      <asp:Image ID="imgOriginal" runat="server" ImageUrl="~/sample.png" /></p>
    <p>80 pixels wide, grayscale:
      <bip:BetterImage ID="imgGrayscale" runat="server" ImageUrl="~/sample.png" MaxWidth="80" Grayscale="true" /></p>
    <p>40 pixels high, sepia, with a copyright, a save name, cached:
      <bip:BetterImage ID="imgSepia" runat="server" ImageUrl="~/sample.png" MaxHeight="40" Sepia="true" Copyright="(c) Example" CopyrightSize="9" SaveName="sepia.png" CacheOutput="true" /></p>
    <p>Encrypted src, negative, inside 100 by 30:
      <bip:BetterImage ID="imgEncrypted" runat="server" ImageUrl="~/sample.png" EncryptSrc="true" Negative="true" MaxWidth="100" MaxHeight="30" /></p>
    <p>Leech protected, brighter, more contrast:
      <bip:BetterImage ID="imgLeech" runat="server" ImageUrl="~/sample.png" LeechProtect="true" Brightness="0.2" Contrast="1.5" /></p>
    <p>Quantized, resized with high quality:
      <bip:BetterImage ID="imgQuantized" runat="server" ImageUrl="~/sample.png" Quantize="true" MaxWidth="120" ResizingQuality="HighQuality" DisableRightClick="true" /></p>

    <h2>BetterImageButton</h2>
    <bip:BetterImageButton ID="btnImage" runat="server" ImageUrl="~/sample.png" MaxWidth="40" Negative="true" />

    <h2>ImageLink</h2>
    <bip:ImageLink ID="lnkImage" runat="server" NavigateUrl="~/sample.png" Text="Open the sample image" WindowTitle="Sample's image" />

    <h2>BetterImageLink</h2>
    <bip:BetterImageLink ID="lnkBetterImage" runat="server" ImageUrl="~/sample.png" ThumbWidth="40" MaxWidth="320" MaxHeight="240" Grayscale="true" WindowTitle="Enlarged" AutoClose="false" />

    <h2>SaveElementScroll</h2>
    <asp:Panel ID="scrollPanel" runat="server" Height="100px" Width="300px" ScrollBars="Vertical">
      <% for (int i = 1; i <= 50; i++) { %><div>Line <%= i %></div><% } %>
    </asp:Panel>
    <bip:SaveElementScroll ID="saveScroll" runat="server" TargetControl="scrollPanel" />
    <asp:Button ID="btnPostBack" runat="server" Text="Post back" />

    <h2>ScrollCellIntoView</h2>
    <div style="height:100px;width:300px;overflow:auto">
      <table id="longTable">
        <% for (int i = 0; i < 50; i++) { %><tr><td>Cell <%= i %></td></tr><% } %>
      </table>
    </div>
    <bip:ScrollCellIntoView ID="scrollCell" runat="server" TableControl="longTable" CellIndex="40" />
  </form>
</body>
</html>
