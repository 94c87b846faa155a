<%@ Page Language="C#" %>
<%@ Import Namespace="PrivoTra.Web" %>

<script runat="server">
    protected void Menu_Command(object sender, ActionEventArgs e)
    {
        Result.Text = "The server received Command " + e.Name + " (" + e.Argument + ").";
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        Updated.Text = (ScriptManager1.IsInAsyncPostBack ? "Partial update " : "Page rendered ") + DateTime.Now.ToString("HH:mm:ss.fff");
    }
</script>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Menus in an UpdatePanel</title>
</head>
<body style="font-family: Tahoma; font-size: 8pt">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Menus in an UpdatePanel</h3>
        <p>Inside an UpdatePanel a server event is sent by a partial postback.</p>
        <asp:UpdatePanel ID="Panel" runat="server">
            <ContentTemplate>
                <asp:Panel ID="Target" runat="server" style="border: 1px solid gray; padding: 20px; width: 300px">Right-click here</asp:Panel>
                <go:ContextMenuBox ID="PanelMenu" runat="server" LinkedControlID="Target" OnCommand="Menu_Command">
                    <Items>
                        <go:MenuActionItem Text="Context command" CommandName="context" CommandArgument="1" />
                        <go:MenuActionItem Text="Script" OnClientAction="document.getElementById('Target').innerHTML='Script ran'" />
                    </Items>
                </go:ContextMenuBox>
                <go:MenuBox ID="PanelBar" runat="server" Horizontal="true" Width="300px" BackColor="#ACC8F6" OnCommand="Menu_Command">
                    <Items>
                        <go:MenuActionItem Text="Bar command" CommandName="bar" CommandArgument="2" />
                    </Items>
                </go:MenuBox>
                <p><asp:Label ID="Result" runat="server" /></p>
                <p><asp:Label ID="Updated" runat="server" /> <asp:Button ID="Refresh" runat="server" Text="Partial update" /></p>
            </ContentTemplate>
            <Triggers>
                <%-- A ContextMenuBox renders no element, so the AJAX script learns from this trigger that its postback is partial. --%>
                <asp:AsyncPostBackTrigger ControlID="PanelMenu" />
            </Triggers>
        </asp:UpdatePanel>
    </form>
</body>
</html>
