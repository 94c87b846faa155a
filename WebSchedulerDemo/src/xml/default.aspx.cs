using System;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using PrivoTra.Web;
using PrivoTra.Web.Schedulers;

namespace WebSchedulerDemo.xml
{
    /// <summary>
    /// Same planner as the database page, but the whole plan lives in one data file that is read on
    /// every request and rewritten after every change.
    /// </summary>
    public class Default : System.Web.UI.Page
    {
        PlanDataSet ds;
        string fileName;

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Scheduler Sch;
        protected Label ErrorLabel;
        protected LinkButton DefaultDataLink;
        protected ContextMenuBox ResourcesMenu;
        protected ContextMenuBox ItemMenu;
        protected ContextMenuBox BodyMenu;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The label is cleared on each request so a message from an earlier action does not
            // stay.
            ErrorLabel.Text = "";

            // read source data file
            ds = new PlanDataSet();

            fileName = MapPath("../App_Data/ProjectsPlanner.xml");

            // With no file yet the data set stays empty and the first save creates the file.
            if (File.Exists(fileName)) ds.ReadXml(fileName);

            if (!IsPostBack) initializeScheduler();
        }

        // reload data from dataset
        private void initializeScheduler()
        {
            // Clearing first lets this also serve a reload after default data is loaded, without
            // duplicate rows.
            Sch.Rows.Clear();

            ResourceRow rr, pr;

            // create resource rows
            foreach (PlanDataSet.ProjectsRow rec in ds.Projects)
            {
                rr = createRow(rec);
                if (rec.IsParent_IDNull()) Sch.Rows.Add(rr); // add row to collection
                else
                {
                    // Parents must come before their children in the file, or this lookup finds no
                    // row.
                    pr = Sch.Rows[rec.Parent_ID.ToString()];
                    pr.ChildRows.Add(rr); // add child row to parent
                }
            }

            // create items
            foreach (PlanDataSet.PlanItemRow item in ds.PlanItem)
                createItem(item);
        }

        // handle customer actions from popup menu
        protected void Sch_Action(object sender, ActionEventArgs e)
        {
            switch (e.Name)
            {
                case "rescolor": // resource color was changed
                    if (Sch.ClickedRow != null)
                        setResourceColor(Sch.ClickedRow, e.Argument);
                    break;
                case "new_sub_res": // add child resource row
                    if (Sch.ClickedRow != null)
                        addResource(Sch.ClickedRow);
                    break;
                case "new_res": // add parent resource row
                    addResource(null);
                    break;
                case "delete_res": // delete clicked resource
                    if (Sch.ClickedRow != null)
                        deleteResource(Sch.ClickedRow);
                    break;
                case "itemcolor": // color item was changed
                    if (Sch.ClickedItem != null)
                        setItemColor(Sch.ClickedItem, e.Argument);
                    break;
                case "new_item":
                    // add scheduler item
                    if (Sch.ClickedRow != null && Sch.ClickedDateTime != DateTime.MinValue)
                        addItem(int.Parse(e.Argument));
                    break;
                case "delete_item": // delete clicked item
                    if (Sch.ClickedItem != null)
                        deleteItem();
                    break;
                case "item_important": // set item importance
                    if (Sch.ClickedItem != null)
                    {
                        // The item is rebuilt from its data row because the busy and important
                        // images are made only in createItem.
                        PlanDataSet.PlanItemRow planItemRow = findPlanItem(Sch.ClickedItem);
                        planItemRow.Important = !planItemRow.Important; // reverse important
                        Sch.ClickedItem.Row.Items.Remove(Sch.ClickedItem);
                        saveItem(createItem(planItemRow));
                        Sch.RefreshClientControl();
                    }
                    break;
                case "item_busy": // set item busy
                    if (Sch.ClickedItem != null)
                    {
                        PlanDataSet.PlanItemRow planItemRow = findPlanItem(Sch.ClickedItem);
                        planItemRow.Busy = !planItemRow.Busy; // reverse busy
                        Sch.ClickedItem.Row.Items.Remove(Sch.ClickedItem);
                        saveItem(createItem(planItemRow));
                        Sch.RefreshClientControl();
                    }
                    break;
            }
        }

        // expand/collapse was clicked on resource row
        protected void Sch_RowChanged(object sender, ResourceRowChangedEventArgs e)
        {
            saveRow(e.Row);
        }

        // item was moved by drag'n'drop or shortening from edges
        protected void Sch_ItemChanged(object sender, SchedulerItemChangedEventArgs e)
        {
            saveItem(e.Item);
        }

        // find row in dataset
        private PlanDataSet.ProjectsRow findRow(ResourceRow row)
        {
            // ResourceID holds Project_ID as text and must parse as an integer; null when the
            // project is gone.
            return ds.Projects.FindByProject_ID(int.Parse(row.ResourceID));
        }

        // create scheduler row from dataset and format it
        private ResourceRow createRow(PlanDataSet.ProjectsRow rec)
        {
            ResourceRow resourceRow = new ResourceRow(new string[] { rec.Name, rec.Description });

            resourceRow.ResourceID = rec.Project_ID.ToString(); // set reference

            // Only root rows get the yellow summary bar.
            if (rec.IsParent_IDNull()) // format root row
            {
                resourceRow.SumMode = ResourceRowSumMode.AllLevels;
                resourceRow.SumText = "Sum items";
                resourceRow.SumStyle.BackColor = System.Drawing.Color.Yellow;
                resourceRow.SumStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
            }

            if (!rec.IsColorNull())
            {
                resourceRow.BodyStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(rec.Color);
                resourceRow.HeaderStyle.BackColor = System.Drawing.ColorTranslator.FromHtml(rec.Color);
            }

            resourceRow.Expanded = rec.Expanded;

            return resourceRow;
        }

        // store scheduler row in dataset and xml file
        private void saveRow(ResourceRow resourceRow)
        {
            PlanDataSet.ProjectsRow planRow = findRow(resourceRow);

            if (planRow != null)
            {
                planRow.Name = resourceRow.Texts[0];
                planRow.Description = resourceRow.Texts[1];
                if (resourceRow.BodyStyle.BackColor.IsEmpty)
                    planRow.SetColorNull();
                else
                    planRow.Color = System.Drawing.ColorTranslator.ToHtml(resourceRow.BodyStyle.BackColor);
                planRow.Expanded = resourceRow.Expanded;
            }

            // The full data set is written, so deletions and additions made just before this call
            // are saved here too.
            ds.WriteXml(fileName);

            Sch.RefreshClientControl();
        }

        // change resource color
        private void setResourceColor(ResourceRow resourceRow, string colorName)
        {
            resourceRow.BodyStyle.BackColor = ColorTranslator.FromHtml(colorName);
            resourceRow.HeaderStyle.BackColor = ColorTranslator.FromHtml(colorName);
            saveRow(resourceRow); // store in xml file
        }

        // delete resource row from scheduler and data set
        private void deleteResource(ResourceRow row)
        {
            PlanDataSet.ProjectsRow rec = findRow(row);

            // A project with sub-projects is refused with a message, so no child is left pointing
            // to a missing parent.
            if (rec.GetProjectsRows().Length > 0) ErrorLabel.Text = "You can not delete resource row with a children rows.";
            else
            {
                rec.Delete(); // delete in dataset
                // saveRow finds no row for a deleted project and only rewrites the file.
                saveRow(row); // save in xml file
                if (row.Parent != null) row.Parent.ChildRows.Remove(row); // remove row from collection
                else Sch.Rows.Remove(row);
            }
        }

        // add sub or root resource row to scheduler and data set
        private void addResource(ResourceRow parent)
        {
            // create dataset resource
            PlanDataSet.ProjectsRow rec = ds.Projects.NewProjectsRow();
            rec.Name = "New project";
            rec.Description = "";
            rec.Expanded = true;
            if (parent != null) rec.Parent_ID = findRow(parent).Project_ID;
            ds.Projects.AddProjectsRow(rec);


            // create scheduler row
            ResourceRow newRow = createRow(rec);
            // add scheduler row
            if (parent != null) parent.ChildRows.Add(newRow);
            else Sch.Rows.Add(newRow);
            saveRow(newRow);
            // The ID is copied again after saving in the same way as on the database page, so
            // lookups keep finding the row.
            newRow.ResourceID = rec.Project_ID.ToString();
        }

        //----------------------------- Scheduler items--------------------------------

        // find item dataset row
        private PlanDataSet.PlanItemRow findPlanItem(SchedulerItem it)
        {
            return ds.PlanItem.FindByPlanItem_ID(int.Parse(it.ItemID));
        }

        // create scheduler item and reformat it
        private SchedulerItem createItem(PlanDataSet.PlanItemRow rec)
        {
            SchedulerItem item = new SchedulerItem();
            item.Text = rec.Name;
            item.DateBegin = rec.DateBegin;
            item.DateEnd = rec.DateEnd;
            item.ItemID = rec.PlanItem_ID.ToString();
            if (!rec.IsColorNull())
                item.Style.BackColor = System.Drawing.ColorTranslator.FromHtml(rec.Color);
            if (rec.Busy) // tag busy
                item.DisplayText = "<img src=../images/busy.gif> |";
            // Important puts its image in front of the busy image, or shows it on its own.
            if (rec.Important) // tag important, occurs when item is moved
            {
                if (!String.IsNullOrEmpty(item.DisplayText)) // when busy tag presents
                    item.DisplayText = "<img src=../images/important.gif>" + item.DisplayText;// add to text
                else
                    item.DisplayText = "<img src=../images/important.gif> |";// create text
            }
            item.Tooltip = item.DateBegin.ToString() + "..." + item.DateEnd.ToString();

            // find clicked row and add item to it collection
            Sch.Rows[rec.Project_ID.ToString()].Items.Add(item);

            return item;
        }

        // store scheduler item in dataset and xml file
        private void saveItem(SchedulerItem schedulerItem)
        {
            PlanDataSet.PlanItemRow rec = findPlanItem(schedulerItem);

            if (rec != null)
            {
                rec.Name = schedulerItem.Text;
                rec.DateBegin = schedulerItem.DateBegin;
                rec.DateEnd = schedulerItem.DateEnd;
                // changes row
                rec.Project_ID = Int32.Parse(schedulerItem.Row.ResourceID);
                if (schedulerItem.Style.BackColor.IsEmpty) rec.SetColorNull();
                else rec.Color = System.Drawing.ColorTranslator.ToHtml(schedulerItem.Style.BackColor);
            }

            ds.WriteXml(fileName);

            Sch.RefreshClientControl();
        }

        // change item color
        private void setItemColor(SchedulerItem it, string colorName)
        {
            it.Style.BackColor = ColorTranslator.FromHtml(colorName);
            saveItem(it); // save in xml file
        }

        // add item to scheduler and data set
        private void addItem(int nDays)
        {
            PlanDataSet.PlanItemRow rec = ds.PlanItem.NewPlanItemRow();
            rec.Name = "New item";
            rec.Project_ID = Int32.Parse(Sch.ClickedRow.ResourceID); // not yet saved row, parse ID
            rec.DateBegin = Sch.ClickedDateTime;
            rec.DateEnd = Sch.ClickedDateTime.AddDays(nDays);
            rec.Busy = false;
            rec.Important = false;
            ds.PlanItem.AddPlanItemRow(rec); // add to data set

            SchedulerItem it = createItem(rec); // create scheduler item
            saveItem(it); // save in xml file
            // The table's ID is copied onto the item so later lookups by ItemID find its row.
            it.ItemID = rec.PlanItem_ID.ToString();
        }

        // remove item from scheduler and data set
        private void deleteItem()
        {
            findPlanItem(Sch.ClickedItem).Delete(); // delete in data set
            // The row is deleted first so the file is written without it; then the item leaves the
            // scheduler.
            saveItem(Sch.ClickedItem); // save in xml file
            Sch.ClickedItem.Row.Items.Remove(Sch.ClickedItem); // remove from scheduler row
        }

        /// <summary>
        /// Replaces the working file with the default plan and rebuilds the scheduler from it.
        /// </summary>
        protected void DefaultDataLink_Click(object sender, EventArgs e)
        {
            string defaultsFileName = MapPath("../App_Data/DefaultsProjectsPlanner.xml");
            // Clearing before the read stops the default rows from merging with the current ones.
            ds.Clear();
            ds.ReadXml(defaultsFileName);
            ds.WriteXml(fileName);

            Sch.Rows.Clear();

            initializeScheduler();
        }

        /// <summary>
        /// On callbacks the error text reaches the page only through this script.
        /// </summary>
        protected void Sch_CallbackScript(object sender, CallbackScriptEventArgs e)
        {
            e.ClientScript.AppendFormat("document.getElementById({0}).innerHTML = {1};",
                JScriptTools.QuoteString(ErrorLabel.ClientID), JScriptTools.QuoteString(ErrorLabel.Text));
        }
    }
}
