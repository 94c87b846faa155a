/*
 * Edits one plan item, or creates one, in the planner's XML file under App_Data. Each request,
 * postbacks included, reloads the data set and rebuilds the row in Page_Load, so SaveButton_Click
 * uses the row Page_Load just set. Saving copies the form into it, writes the whole data set back
 * and returns to the planner.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WebSchedulerDemo.xml
{
  public partial class PlanItem : Page
  {
    PlanDataSet ds;
    String fileName;
    PlanDataSet.PlanItemRow row;

    protected void Page_Load(object sender, EventArgs e)
    {
      Response.Cache.SetCacheability(HttpCacheability.NoCache);

      if (Request["id"]=="null") Server.Transfer("default.aspx");

      ds=new PlanDataSet();
      fileName=MapPath("../App_Data/ProjectsPlanner.xml");
      if (System.IO.File.Exists(fileName)) ds.ReadXml(fileName);
      // With no id, a new row is built from the dt and row request values and added to the
      // in-memory table, which is also what happens again on the postback that saves it.
      if (String.IsNullOrEmpty(Request["id"]))
      {
        row=ds.PlanItem.NewPlanItemRow();
        row.DateBegin =PrivoTra.Web.JScriptTools.GetDate(long.Parse(Request["dt"]));
        // A new item therefore spans exactly one day, for example a start at 09:00 gives an end at
        // 09:00 the next day.
        row.DateEnd=row.DateBegin.AddDays(1);
        row.Project_ID=int.Parse(Request["row"]);
        row.Name="New item";
        row.Busy = false;
        row.Important = false;
        ds.PlanItem.AddPlanItemRow(row);
        IDLabel.Text="New item";
      }
      else
      {
        int id=int.Parse(Request["id"]);
        row=ds.PlanItem.FindByPlanItem_ID(id);
        // An item that is gone leads back to the planner.
        if (row==null) Response.Redirect("default.aspx");
        IDLabel.Text=id.ToString();
      }

      // Controls are filled only on the first load, so the values posted back are not overwritten
      // before SaveButton_Click reads them.
      if (!IsPostBack)
      {
        NameText.Text=row.Name;
        DateBeginText.Text=row.DateBegin.ToString();
        DateEndText.Text=row.DateEnd.ToString();
        ImportantCheck.Checked=row.Important;
        BusyCheck.Checked=row.Busy;
        // List entry 0 stands for no color.
        if (row.IsColorNull())
          ColorDropList.SelectedIndex=0;
        else
          ColorDropList.SelectedValue=row.Color;
      }
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
      row.Name=NameText.Text;
      row.DateBegin=DateTime.Parse(DateBeginText.Text);
      row.DateEnd=DateTime.Parse(DateEndText.Text);
      row.Important=ImportantCheck.Checked;
      row.Busy=BusyCheck.Checked;
      if (ColorDropList.SelectedIndex==0)
        row.SetColorNull();
      else
        row.Color=ColorDropList.SelectedValue;
      // WriteXml saves every table in the data set, not just this row.
      ds.WriteXml(fileName);

      Response.Redirect("default.aspx");
    }
  }
}
