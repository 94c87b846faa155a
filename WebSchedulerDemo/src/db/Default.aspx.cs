using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing;
using PrivoTra.Web;
using PrivoTra.Web.Schedulers;
using WebSchedulerDemo.PlanDataSetTableAdapters;

namespace WebSchedulerDemo.db
{
    /// <summary>
    /// Page that shows the project tree and its items in a scheduler and writes every change
    /// straight back to the database through the table adapters.
    /// </summary>
    public class Default : System.Web.UI.Page
    {
        PlanDataSet.ProjectsDataTable projectsTable;
        PlanDataSet.PlanItemDataTable itemsTable;

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Scheduler Sch;
        protected Label ErrorLabel;
        protected ContextMenuBox ResourcesMenu;
        protected ContextMenuBox ItemMenu;
        protected ContextMenuBox BodyMenu;

        /// <summary>
        /// Both tables are reloaded from the database on every request, postbacks included, so the
        /// lookups by ID below always search fresh data rather than anything kept in view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            using (ProjectsTableAdapter adapter = new ProjectsTableAdapter())
            {
                // read data store in database
                projectsTable = adapter.GetData();
            }

            using (PlanItemTableAdapter adapter = new PlanItemTableAdapter())
            {
                // read data store in database
                itemsTable = adapter.GetData();
            }

            // Scheduler rows and items are built only on the first request; on postbacks the
            // control keeps them itself, and adding them again would duplicate every row.
            if (!IsPostBack)
            {
                ResourceRow rr, pr;

                // create resource rows
                foreach (PlanDataSet.ProjectsRow rec in projectsTable)
                {
                    rr = createRow(rec);
                    if (rec.IsParent_IDNull()) Sch.Rows.Add(rr); // add row to collection
                    else
                    {
                        // The parent is looked up by its ResourceID, so a parent must come before
                        // its children in the table order; otherwise the lookup returns nothing
                        // and adding the child fails.
                        pr = Sch.Rows[rec.Parent_ID.ToString()];
                        pr.ChildRows.Add(rr); // add child row to parent
                    }
                }

                // create items
                foreach (PlanDataSet.PlanItemRow item in itemsTable)
                    createItem(item);
            }
        }

        // handle customer actions from popup menu
        protected void Sch_Action(object sender, ActionEventArgs e)
        {
            // Each case that needs a clicked row or item checks it first, because the same menus
            // can fire while nothing is under the pointer.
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
                        PlanDataSet.PlanItemRow planItemRow = findPlanItem(Sch.ClickedItem);
                        // Flipping the flag changes only the marker images in DisplayText, which
                        // createItem builds, so the old item is removed and rebuilt from the data
                        // row rather than edited in place.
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
            // ResourceID holds the Project_ID as text, so the value must parse as an integer; the
            // result is null when no project has that ID.
            return projectsTable.FindByProject_ID(int.Parse(row.ResourceID));
        }

        // create scheduler row from dataset and format it
        private ResourceRow createRow(PlanDataSet.ProjectsRow rec)
        {
            // Texts[0] holds the name and Texts[1] the description; saveRow reads them back by
            // these positions.
            ResourceRow resourceRow = new ResourceRow(new string[] { rec.Name, rec.Description });

            resourceRow.ResourceID = rec.Project_ID.ToString(); // set reference

            // Only root rows show a yellow summary bar that covers the union of their items' time
            // spans.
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

        // store scheduler row in db
        private bool saveRow(ResourceRow resourceRow)
        {
            PlanDataSet.ProjectsRow planRow = findRow(resourceRow);

            if (planRow != null)
            {
                planRow.Name = resourceRow.Texts[0];
                planRow.Description = resourceRow.Texts[1];
                // An empty back colour is stored as a null Color, which createRow treats as having
                // no colour.
                if (resourceRow.BodyStyle.BackColor.IsEmpty)
                    planRow.SetColorNull();
                else
                    planRow.Color = System.Drawing.ColorTranslator.ToHtml(resourceRow.BodyStyle.BackColor);
                planRow.Expanded = resourceRow.Expanded;
            }

            bool result = true;

            try
            {
                using (ProjectsTableAdapter adapter = new ProjectsTableAdapter())
                {
                    // The whole table is sent, so rows marked deleted or added elsewhere are
                    // written here as well as the row just edited.
                    adapter.Update(projectsTable);
                }
            }
            catch (Exception ex)
            {
                ErrorLabel.Text = ex.Message;
                result = false;
            }


            Sch.RefreshClientControl();

            return result;
        }

        // change resource color
        private void setResourceColor(ResourceRow resourceRow, string colorName)
        {
            resourceRow.BodyStyle.BackColor = ColorTranslator.FromHtml(colorName);
            resourceRow.HeaderStyle.BackColor = ColorTranslator.FromHtml(colorName);
            saveRow(resourceRow); // store in dB
        }

        // delete resource row from scheduler and data set
        private void deleteResource(ResourceRow row)
        {
            PlanDataSet.ProjectsRow rec = findRow(row);
            // The row is only marked deleted; it leaves the scheduler only after the database
            // accepts the change.
            rec.Delete(); // delete in dataset
            if (saveRow(row)) // save in db
            {
                if (row.Parent != null) // remove row from collection
                    row.Parent.ChildRows.Remove(row);
                else
                    Sch.Rows.Remove(row);
            }
        }

        // add sub or root resource row to scheduler and data set
        private void addResource(ResourceRow parent)
        {
            // create dataset resource
            PlanDataSet.ProjectsRow rec = projectsTable.NewProjectsRow();
            rec.Name = "New project";
            rec.Description = "";
            rec.Expanded = true;
            // A new child takes its Parent_ID from the parent's data row, so createRow sees it as
            // a child and gives it no summary bar.
            if (parent != null) rec.Parent_ID = findRow(parent).Project_ID;
            projectsTable.AddProjectsRow(rec);


            // create scheduler row
            ResourceRow newRow = createRow(rec);
            // add scheduler row
            if (parent != null) parent.ChildRows.Add(newRow);
            else Sch.Rows.Add(newRow);
            // The ID of a new row is assigned when the database update runs, so ResourceID is
            // copied again afterwards; before this it holds the temporary ID the table gave the
            // unsaved row.
            saveRow(newRow); // for set database row id (Project_ID)
            newRow.ResourceID = rec.Project_ID.ToString();
        }

        //----------------------------- Scheduler items--------------------------------

        // find item dataset row
        private PlanDataSet.PlanItemRow findPlanItem(SchedulerItem it)
        {
            // ItemID holds PlanItem_ID as text and must parse as an integer; the result is null
            // when no item matches.
            return itemsTable.FindByPlanItem_ID(int.Parse(it.ItemID));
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
            // Important puts its image in front of the busy image, giving "important busy |", or
            // shows it on its own when the item is not busy.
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

        // store scheduler item in db
        private bool saveItem(SchedulerItem schedulerItem)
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

            bool result = true;

            try
            {
                using (PlanItemTableAdapter adapter = new PlanItemTableAdapter())
                {
                    // When the row was deleted, the update removes it from the database; rec is
                    // then null and the field copy above is skipped.
                    adapter.Update(itemsTable);
                }
            }
            catch (Exception ex)
            {
                ErrorLabel.Text = ex.Message;
                result = false;
            }

            Sch.RefreshClientControl();

            return result;
        }

        // change item color
        private void setItemColor(SchedulerItem it, string colorName)
        {
            it.Style.BackColor = ColorTranslator.FromHtml(colorName);
            saveItem(it); // save in db
        }

        // add item to scheduler and data set
        private void addItem(int nDays)
        {
            PlanDataSet.PlanItemRow rec = itemsTable.NewPlanItemRow();
            rec.Name = "New item";
            rec.Project_ID = Int32.Parse(Sch.ClickedRow.ResourceID); // not yet saved row, parse ID
            rec.DateBegin = Sch.ClickedDateTime;
            rec.DateEnd = Sch.ClickedDateTime.AddDays(nDays);
            rec.Busy = false;
            rec.Important = false;
            itemsTable.AddPlanItemRow(rec); // add to data set

            SchedulerItem it = createItem(rec); // create scheduler item
            saveItem(it); // save in db
            // As in addResource, the saved ID replaces the temporary one, so later lookups by
            // ItemID find the stored row.
            it.ItemID = rec.PlanItem_ID.ToString();
        }

        // remove item from scheduler and data set
        private void deleteItem()
        {
            findPlanItem(Sch.ClickedItem).Delete(); // delete in data set
            // The data row is deleted first so that saving sends the delete; the item leaves the
            // scheduler only after the database accepts it.
            if (saveItem(Sch.ClickedItem)) // save in db
                Sch.ClickedItem.Row.Items.Remove(Sch.ClickedItem); // remove from scheduler row
        }

        /// <summary>
        /// On callbacks the label text is pushed to the client by script, because the page itself
        /// is not rendered again.
        /// </summary>
        protected void Sch_CallbackScript(object sender, CallbackScriptEventArgs e)
        {
            e.ClientScript.AppendFormat("document.getElementById('{0}').innerHTML={1};",
                    ErrorLabel.ClientID, JScriptTools.QuoteString(ErrorLabel.Text));
        }
    }
}
