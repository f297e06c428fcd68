<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galviro.SharePoint.UI.Layouts.Galviro.SharePoint.UI.Edit, Galviro.SharePoint.UI" %>
<html>
<head><title>Edit a configuration value</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblInfo" runat="server" />
        <p>Target: <asp:DropDownList ID="ddlTarget" runat="server"><asp:ListItem Text="Farm" Value="Farm" /></asp:DropDownList></p>
        <p>Key: <asp:TextBox ID="tbKey" runat="server" /></p>
        <p>Value: <asp:TextBox ID="tbSetValue" runat="server" TextMode="MultiLine" /></p>
        <asp:Button ID="btnSave" runat="server" Text="Save" />
        <asp:Button ID="btnDelete" runat="server" Text="Delete" />
        <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
    </form>
</body>
</html>
