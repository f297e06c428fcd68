<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galviro.SharePoint.UI.Config, Galviro.SharePoint.UI" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<html>
<head><title>Configuration values</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="lblInfo" runat="server" />
        <SharePoint:SPGridView ID="gvItems" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Category" HeaderText="Category" />
                <asp:BoundField DataField="Key" HeaderText="Key" />
                <asp:BoundField DataField="Value" HeaderText="Value" />
                <asp:HyperLinkField DataNavigateUrlFields="EditUrl" DataTextField="EditName" />
            </Columns>
        </SharePoint:SPGridView>
        <a href="Edit.aspx">New value</a>
    </form>
</body>
</html>
