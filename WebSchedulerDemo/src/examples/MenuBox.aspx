<%@ Page Language="C#" %>
<%@ Import Namespace="PrivoTra.Web" %>

<script runat="server">
    protected void Menu_Command(object sender, ActionEventArgs e)
    {
        Result.Text = "The server received Command " + e.Name + " (" + e.Argument + ").";
    }

    // A callback doesn't render the page again, so the label text is sent as script.
    protected void Menu_CallbackScript(object sender, CallbackScriptEventArgs e)
    {
        e.ClientScript.AppendFormat("document.getElementById('{0}').innerHTML={1}",
            Result.ClientID, JScriptTools.QuoteString(Result.Text));
    }
</script>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>MenuBox example</title>
</head>
<body style="font-family: Tahoma; font-size: 8pt">
    <form id="form1" runat="server">
        <h3>MenuBox</h3>
        <p>Menu items run script, open a page, or raise the server Command event.</p>
        <go:MenuBox ID="Menu" runat="server" Horizontal="true" Width="400px" BackColor="#ACC8F6"
            OnCommand="Menu_Command" OnCallbackScript="Menu_CallbackScript">
            <Items>
                <go:MenuActionItem Text="Script">
                    <SubItems>
                        <go:MenuActionItem Text="Say hello" Key="H" OnClientAction="document.getElementById('ScriptOut').innerHTML='Hello from script'" />
                        <go:MenuSeparatorItem />
                        <go:MenuActionItem Text="Disabled" Enabled="false" />
                    </SubItems>
                </go:MenuActionItem>
                <go:MenuActionItem Text="Command">
                    <SubItems>
                        <go:MenuActionItem Text="Command A" CommandName="cmdA" CommandArgument="`~<1>" />
                        <go:MenuActionItem Text="Command B" CommandName="cmdB" CommandArgument="2" />
                    </SubItems>
                </go:MenuActionItem>
                <go:MenuActionItem Text="Open the XML planner" NavigateUrl="~/xml/default.aspx" />
            </Items>
        </go:MenuBox>
        <p>Script output: <span id="ScriptOut"></span></p>
        <p><asp:Label ID="Result" runat="server" /></p>
        <p>Items from Web.sitemap through a SiteMapDataSource:</p>
        <go:MenuBox ID="SiteMenu" runat="server" Horizontal="true" Width="400px" BackColor="#ACC8F6" DataSourceID="SiteMap" />
        <asp:SiteMapDataSource ID="SiteMap" runat="server" ShowStartingNode="false" />
    </form>
</body>
</html>
