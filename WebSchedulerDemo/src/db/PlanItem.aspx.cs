/*
 * Edits one plan item through a form. Page_Load rebuilds the row on every request: a fresh row in
 * a new in-memory table when no id is given, or the row read by id. On the first request it copies
 * the row into the inputs. SaveButton_Click runs after Page_Load in the same request, copies the
 * inputs back into that row, writes the table through the table adapter and returns the browser to
 * default.aspx.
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
    public class PlanItem : System.Web.UI.Page
    {
        PlanDataSet.PlanItemDataTable table;
        PlanDataSet.PlanItemRow row;

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Label IDLabel;
        protected TextBox NameText;
        protected CheckBox BusyCheck;
        protected CheckBox ImportantCheck;
        protected TextBox DateBeginText;
        protected TextBox DateEndText;
        protected DropDownList ColorDropList;
        protected Button SaveButton;

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // An id of the literal text "null" hands the request to default.aspx without reading
            // or writing any data.
            if (Request["id"] == "null") Server.Transfer("default.aspx"); // no change

            if (String.IsNullOrEmpty(Request["id"])) // new item
            {
                // Adding the new row to a fresh table leaves it in the Added state, so the table
                // adapter's Update inserts it on save.
                table = new PlanDataSet.PlanItemDataTable();
                row = table.NewPlanItemRow();
                // initialize variables
                row.DateBegin = JScriptTools.GetDate(long.Parse(Request["dt"])); // get date time from query string
                row.DateEnd = row.DateBegin.AddDays(1);
                row.Project_ID = int.Parse(Request["row"]); // row ID in query string
                row.Name = "New item";
                row.Busy = false;
                row.Important = false;
                table.AddPlanItemRow(row);
                IDLabel.Text = "New item";
            }
            else // edit item
            {
                int id = Int32.Parse(Request["id"]); // item ID in query string

                using (PlanItemTableAdapter adapter = new PlanItemTableAdapter())
                {
                    // read row
                    table = adapter.GetDataByID(id);
                    // The query by ID returns one row; an item that is gone leads back to the
                    // planner.
                    if (table.Rows.Count == 0) Response.Redirect("default.aspx");
                    row = table[0];
                }

                IDLabel.Text = id.ToString(); // display ID
            }

            // Filling inputs only on the first request keeps the values the user typed on
            // postback, so SaveButton_Click reads them.
            if (!IsPostBack)
            {
                NameText.Text = row.Name; // initialize input
                DateBeginText.Text = row.DateBegin.ToString();
                DateEndText.Text = row.DateEnd.ToString();
                ImportantCheck.Checked = row.Important;
                BusyCheck.Checked = row.Busy;
                if (row.IsColorNull()) ColorDropList.SelectedIndex = 0; else ColorDropList.SelectedValue = row.Color;
            }
        }

        protected void SaveButton_Click(object sender, EventArgs e)
        {
            row.Name = NameText.Text;
            row.DateBegin = DateTime.Parse(DateBeginText.Text);
            row.DateEnd = DateTime.Parse(DateEndText.Text);
            row.Important = ImportantCheck.Checked;
            row.Busy = BusyCheck.Checked;
            // List entry 0 stands for no color and clears the column; any other entry stores its
            // value.
            if (ColorDropList.SelectedIndex == 0)
                row.SetColorNull();
            else
                row.Color = ColorDropList.SelectedValue;

            using (PlanItemTableAdapter adapter = new PlanItemTableAdapter())
            {
                adapter.Update(table);
            }

            Response.Redirect("default.aspx"); // redirect to resources page
        }
    }
}
