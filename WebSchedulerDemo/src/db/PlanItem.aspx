<%@ Page Language="C#" AutoEventWireup="true" Inherits="WebSchedulerDemo.db.PlanItem" %>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Item</title>
</head>
<body style="font-family: Tahoma; font-size: 8pt">
    <form id="form1" runat="server">
        <h3>Item</h3>
        <table>
            <tr><td>ID:</td><td><asp:Label ID="IDLabel" runat="server" /></td></tr>
            <tr><td>Name:</td><td><asp:TextBox ID="NameText" runat="server" Width="300px" /></td></tr>
            <tr><td>Begin:</td><td><asp:TextBox ID="DateBeginText" runat="server" /></td></tr>
            <tr><td>End:</td><td><asp:TextBox ID="DateEndText" runat="server" /></td></tr>
            <tr><td></td><td><asp:CheckBox ID="BusyCheck" runat="server" Text="Busy" /></td></tr>
            <tr><td></td><td><asp:CheckBox ID="ImportantCheck" runat="server" Text="Important" /></td></tr>
            <tr><td>Colour:</td><td>
                <asp:DropDownList ID="ColorDropList" runat="server">
                    <asp:ListItem Value="" Text="No colour" />
                    <asp:ListItem Value="#FFC0C0" Text="Red" />
                    <asp:ListItem Value="#C0FFC0" Text="Green" />
                    <asp:ListItem Value="#C0C0FF" Text="Blue" />
                    <asp:ListItem Value="#FFFFC0" Text="Yellow" />
                    <asp:ListItem Value="#FFE0C0" Text="Orange" />
                </asp:DropDownList></td></tr>
        </table>
        <asp:Button ID="SaveButton" runat="server" Text="Save" OnClick="SaveButton_Click" />
        <a href="default.aspx">Back</a>
    </form>
</body>
</html>
