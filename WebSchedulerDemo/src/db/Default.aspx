<%@ Page Language="C#" AutoEventWireup="true" Inherits="WebSchedulerDemo.db.Default" %>

<script runat="server">
    /// <summary>
    /// Opens the planner on the first day of the demo data. Mono cannot compile a DateTime
    /// attribute, so FirstDateTime is set here instead of on the Sch tag; postbacks keep the
    /// window the user paged to.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
        if (!IsPostBack) Sch.FirstDateTime = new DateTime(2025, 6, 2);
        base.OnLoad(e);
    }
</script>

<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Projects planner (database)</title>
</head>
<body style="font-family: Tahoma; font-size: 8pt">
    <form id="form1" runat="server">
        <h3>Projects planner (database)</h3>
        <p>Right-click a project, an item or the empty grid for a menu. <a href="../xml/default.aspx">Same plan in an XML file</a></p>
        <sch:Scheduler ID="Sch" runat="server" Width="1100px" Height="400px" Caption="Projects"
            TimeResolution="OneDay" NumberOfCols="35" CellWidth="24px" ResourcesWidth="300px"
            OnAction="Sch_Action" OnRowChanged="Sch_RowChanged" OnItemChanged="Sch_ItemChanged" OnCallbackScript="Sch_CallbackScript">
            <Columns>
                <sch:ResourceColumn Text="Project" DataIndex="0" ShowTree="true" Width="170px" />
                <sch:ResourceColumn Text="Description" DataIndex="1" Width="130px" />
            </Columns>
            <ResourceListStyle ContextMenuID="ResourcesMenu" />
            <DefaultItemStyle ContextMenuID="ItemMenu" />
            <BodyStyle ContextMenuID="BodyMenu" />
        </sch:Scheduler>
        <asp:Label ID="ErrorLabel" runat="server" ForeColor="Red" EnableViewState="false" />
        <go:ContextMenuBox ID="ResourcesMenu" runat="server">
            <Items>
                <go:MenuActionItem Text="Edit project..." OnClientAction="location.href='Project.aspx?id='+SchObj.clickedRow.resourceID" />
                <go:MenuSeparatorItem />
                <go:MenuActionItem Text="Colour">
                    <SubItems>
                        <go:MenuActionItem Text="No colour" OnClientAction="SchObj.RaiseAction('rescolor','')" />
                        <go:MenuActionItem Text="Red" OnClientAction="SchObj.RaiseAction('rescolor','#FFC0C0')" />
                        <go:MenuActionItem Text="Green" OnClientAction="SchObj.RaiseAction('rescolor','#C0FFC0')" />
                        <go:MenuActionItem Text="Blue" OnClientAction="SchObj.RaiseAction('rescolor','#C0C0FF')" />
                        <go:MenuActionItem Text="Yellow" OnClientAction="SchObj.RaiseAction('rescolor','#FFFFC0')" />
                        <go:MenuActionItem Text="Orange" OnClientAction="SchObj.RaiseAction('rescolor','#FFE0C0')" />
                    </SubItems>
                </go:MenuActionItem>
                <go:MenuActionItem Text="Add sub-project" OnClientAction="SchObj.RaiseAction('new_sub_res','')" />
                <go:MenuActionItem Text="Add project" OnClientAction="SchObj.RaiseAction('new_res','')" />
                <go:MenuSeparatorItem />
                <go:MenuActionItem Text="Delete project" OnClientAction="SchObj.RaiseAction('delete_res','')" />
            </Items>
        </go:ContextMenuBox>
        <go:ContextMenuBox ID="ItemMenu" runat="server">
            <Items>
                <go:MenuActionItem Text="Edit item..." OnClientAction="location.href='PlanItem.aspx?id='+(SchObj.clickedItem?SchObj.clickedItem.itemID:null)" />
                <go:MenuSeparatorItem />
                <go:MenuActionItem Text="Colour">
                    <SubItems>
                        <go:MenuActionItem Text="No colour" OnClientAction="SchObj.RaiseAction('itemcolor','')" />
                        <go:MenuActionItem Text="Red" OnClientAction="SchObj.RaiseAction('itemcolor','#FFC0C0')" />
                        <go:MenuActionItem Text="Green" OnClientAction="SchObj.RaiseAction('itemcolor','#C0FFC0')" />
                        <go:MenuActionItem Text="Blue" OnClientAction="SchObj.RaiseAction('itemcolor','#C0C0FF')" />
                        <go:MenuActionItem Text="Yellow" OnClientAction="SchObj.RaiseAction('itemcolor','#FFFFC0')" />
                        <go:MenuActionItem Text="Orange" OnClientAction="SchObj.RaiseAction('itemcolor','#FFE0C0')" />
                    </SubItems>
                </go:MenuActionItem>
                <go:MenuActionItem Text="Important on/off" ImageUrl="../images/important.gif" OnClientAction="SchObj.RaiseAction('item_important','')" />
                <go:MenuActionItem Text="Busy on/off" ImageUrl="../images/busy.gif" OnClientAction="SchObj.RaiseAction('item_busy','')" />
                <go:MenuSeparatorItem />
                <go:MenuActionItem Text="Delete item" OnClientAction="SchObj.RaiseAction('delete_item','')" />
            </Items>
        </go:ContextMenuBox>
        <go:ContextMenuBox ID="BodyMenu" runat="server">
            <Items>
                <go:MenuActionItem Text="New item..." OnClientAction="location.href='PlanItem.aspx?dt='+SchObj.clickedDateTime+'&row='+SchObj.clickedRow.resourceID" />
                <go:MenuSeparatorItem />
                <go:MenuActionItem Text="Add item of 1 day" OnClientAction="SchObj.RaiseAction('new_item','1')" />
                <go:MenuActionItem Text="Add item of 3 days" OnClientAction="SchObj.RaiseAction('new_item','3')" />
                <go:MenuActionItem Text="Add item of 1 week" OnClientAction="SchObj.RaiseAction('new_item','7')" />
            </Items>
        </go:ContextMenuBox>
    </form>
</body>
</html>
