/*
 * Edits the name, description and color of one project. Page_Load reads the project by the id in
 * the query string on every request and fills the inputs only on the first one. SaveButton_Click
 * runs later in the same postback, writes the inputs into that row, saves it through the table
 * adapter and returns to default.aspx.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PrivoTra.Web;
using WebSchedulerDemo.PlanDataSetTableAdapters;

namespace WebSchedulerDemo.db
{
    public class Project : System.Web.UI.Page
    {
        PlanDataSet.ProjectsRow row;

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Label IDLabel;
        protected TextBox NameText;
        protected TextBox DescriptionText;
        protected DropDownList ColorDropList;
        protected Button SaveButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // id must be present and an integer; a project that is gone leads back to the planner.
            int id = Int32.Parse(Request["id"]); // get record id from URL

            using (ProjectsTableAdapter adapter = new ProjectsTableAdapter())
            {
                PlanDataSet.ProjectsDataTable table = adapter.GetDataByID(id);
                if (table.Rows.Count == 0) Response.Redirect("default.aspx");
                row = table[0];
            }

            IDLabel.Text = id.ToString();

            // Skipping this on postback keeps the user's typed values for SaveButton_Click.
            if (!IsPostBack)
            {
                NameText.Text = row.Name;
                DescriptionText.Text = row.Description;
                if (row.IsColorNull()) ColorDropList.SelectedIndex = 0; else ColorDropList.SelectedValue = row.Color;
            }
        }

        protected void SaveButton_Click(object sender, EventArgs e)
        {
            row.Name = NameText.Text;
            row.Description = DescriptionText.Text;
            // Index 0 of the color list means no color and sets the column to null.
            if (ColorDropList.SelectedIndex == 0)
                row.SetColorNull();
            else
                row.Color = ColorDropList.SelectedValue;

            using (ProjectsTableAdapter adapter = new ProjectsTableAdapter())
            {
                // Only this one row is written, not a whole table.
                adapter.Update(row);
            }

            Response.Redirect("default.aspx"); // redirect to resources page
        }
    }
}
