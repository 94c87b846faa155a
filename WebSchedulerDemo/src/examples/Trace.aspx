<%@ Page Language="C#" %>
<%@ Import Namespace="PrivoTra.Web" %>

<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        WebTools.TraceLine("Page_Load: postback={0}, callback={1}", IsPostBack, IsCallback);
    }

    protected void Menu_Command(object sender, ActionEventArgs e)
    {
        WebTools.TraceIndent();
        WebTools.TraceLine("Command \"{0}\" <{1}>", e.Name, e.Argument);
        WebTools.TraceUnindent();
    }
</script>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>WebTools.Trace example</title>
</head>
<body style="font-family: Tahoma; font-size: 8pt">
    <form id="form1" runat="server">
        <h3>WebTools.Trace</h3>
        <p>Server code writes with WebTools.Trace; the text shows in the box at the bottom right, after the page loads and after each callback.</p>
        <go:MenuBox ID="Menu" runat="server" Horizontal="true" Width="300px" BackColor="#ACC8F6" OnCommand="Menu_Command">
            <Items>
                <go:MenuActionItem Text="Trace on the server" CommandName="trace" CommandArgument="C:\temp" />
            </Items>
        </go:MenuBox>
    </form>
</body>
</html>
