namespace WebSchedulerDemo.xml
{
  public partial class Project
  {
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label IDLabel;
    protected System.Web.UI.WebControls.TextBox NameText;
    protected System.Web.UI.WebControls.TextBox DescriptionText;
    protected System.Web.UI.WebControls.DropDownList ColorDropList;
    protected System.Web.UI.WebControls.Button SaveButton;
  }
}
