namespace WebSchedulerDemo.xml
{
  public partial class PlanItem
  {
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label IDLabel;
    protected System.Web.UI.WebControls.TextBox NameText;
    protected System.Web.UI.WebControls.CheckBox BusyCheck;
    protected System.Web.UI.WebControls.CheckBox ImportantCheck;
    protected System.Web.UI.WebControls.TextBox DateBeginText;
    protected System.Web.UI.WebControls.TextBox DateEndText;
    protected System.Web.UI.WebControls.DropDownList ColorDropList;
    protected System.Web.UI.WebControls.Button SaveButton;
  }
}
