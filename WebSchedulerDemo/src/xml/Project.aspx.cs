/*
 * Edits the name, description and color of one project stored in the planner's XML file under
 * App_Data. Page_Load reloads the file and finds the row on every request, and SaveButton_Click
 * writes the edited row back.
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
  public partial class Project : Page
  {
    PlanDataSet ds;
    String fileName;
    PlanDataSet.ProjectsRow row;

    protected void Page_Load(object sender, EventArgs e)
    {
      Response.Cache.SetCacheability(HttpCacheability.NoCache);
      ds=new PlanDataSet();
      fileName=MapPath("../App_Data/ProjectsPlanner.xml");
      if (System.IO.File.Exists(fileName)) ds.ReadXml(fileName);

      // The id must be present and numeric; int.Parse throws otherwise. A project that is gone
      // leads back to the planner.
      int id=int.Parse(Request["id"]);
      row=ds.Projects.FindByProject_ID(id);
      if (row==null) Response.Redirect("default.aspx");

      IDLabel.Text=id.ToString();
      // The form is filled only on the first load, so that posted edits survive until
      // SaveButton_Click.
      if (!IsPostBack)
      {
        NameText.Text=row.Name;
        DescriptionText.Text=row.Description;
        if (row.IsColorNull())
          ColorDropList.SelectedIndex=0;
        else
          ColorDropList.SelectedValue=row.Color;
      }
    }

    protected void SaveButton_Click(object sender, EventArgs e)
    {
      row.Name=NameText.Text;
      row.Description=DescriptionText.Text;
      // Index 0 in the color list clears the color.
      if (ColorDropList.SelectedIndex==0)
        row.SetColorNull();
      else
        row.Color=ColorDropList.SelectedValue;
      // The whole data set, item rows included, is written back to the same file.
      ds.WriteXml(fileName);

      Response.Redirect("default.aspx");
    }
  }
}
