/*
 * Holds the plan in memory as a typed data set of two tables, projects and plan items, whose rows
 * are read and written through typed properties. The constructor builds both tables and links them
 * by two relations: a project's Parent_ID to another project's Project_ID, and an item's
 * Project_ID to its project. Each table class overrides the row factory, the row type and the
 * instance factory. As a result, rows that DataTable creates, arrays it returns and copies it
 * makes all use the typed classes.
 */
using System;
using System.Collections;
using System.Data;

namespace WebSchedulerDemo
{
    /// <summary>
    /// Typed data set of the plan: the project tree and the items planned on its projects.
    /// The XML pages read and write it as a whole file; the database pages fill its tables
    /// through the table adapters.
    /// </summary>
    public class PlanDataSet : DataSet
    {
        /// <summary>
        /// Assigned only in the constructor; the relations built there refer to their columns.
        /// </summary>
        ProjectsDataTable tableProjects;
        PlanItemDataTable tablePlanItem;

        /// <summary>
        /// Builds both tables and their relations. Deleting a project deletes its items, so the
        /// file never holds items pointing at a missing project.
        /// </summary>
        public PlanDataSet()
        {
            DataSetName = "PlanDataSet";
            tableProjects = new ProjectsDataTable();
            tablePlanItem = new PlanItemDataTable();
            // Both tables must belong to the set before the relations are added, because
            // Relations.Add fails for a table outside it.
            Tables.Add(tableProjects);
            Tables.Add(tablePlanItem);
            // Relations.Add also puts a foreign key constraint on the child column, so a Parent_ID
            // that is not null must name an existing project. Under the default delete rule,
            // deleting a project also deletes its sub-projects, and theirs in turn.
            Relations.Add("FK_Projects_Projects", tableProjects.Project_IDColumn, tableProjects.Parent_IDColumn);
            Relations.Add("FK_Projects_PlanItem", tableProjects.Project_IDColumn, tablePlanItem.Project_IDColumn);
        }

        /// <summary>
        /// Projects of the plan.
        /// </summary>
        public ProjectsDataTable Projects
        {
            get { return tableProjects; }
        }

        /// <summary>
        /// Items of the plan.
        /// </summary>
        public PlanItemDataTable PlanItem
        {
            get { return tablePlanItem; }
        }

        /// <summary>
        /// Table of projects; a project with a null Parent_ID is a root project.
        /// </summary>
        public class ProjectsDataTable : DataTable, IEnumerable
        {
            DataColumn columnProject_ID;
            DataColumn columnParent_ID;

            public ProjectsDataTable()
                : base("Projects")
            {
                // AutoIncrement gives rows added in memory the IDs 1, 2, 3 and so on. Rows written
                // through the table adapter get the ID that the database returns instead.
                columnProject_ID = Columns.Add("Project_ID", typeof(int));
                columnProject_ID.AutoIncrement = true;
                columnProject_ID.AutoIncrementSeed = 1;
                // Parent_ID accepts DBNull; the foreign key check skips it.
                columnParent_ID = Columns.Add("Parent_ID", typeof(int));
                Columns.Add("Name", typeof(string));
                Columns.Add("Description", typeof(string));
                Columns.Add("Color", typeof(string));
                Columns.Add("Expanded", typeof(bool));
                // The primary key is what Rows.Find in FindByProject_ID searches. Adding a second
                // row with an ID already present fails with a constraint error.
                PrimaryKey = new DataColumn[] { columnProject_ID };
            }

            internal DataColumn Project_IDColumn { get { return columnProject_ID; } }
            internal DataColumn Parent_IDColumn { get { return columnParent_ID; } }

            /// <summary>
            /// Gets a row by its position in Rows, not by its Project_ID; use FindByProject_ID to
            /// look a row up by ID.
            /// </summary>
            public ProjectsRow this[int index]
            {
                get { return (ProjectsRow)Rows[index]; }
            }

            public ProjectsRow NewProjectsRow()
            {
                // NewRow goes through NewRowFromBuilder, so the cast holds. The row stays detached
                // until it is passed to AddProjectsRow.
                return (ProjectsRow)NewRow();
            }

            public void AddProjectsRow(ProjectsRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The project with the given ID, or null.
            /// </summary>
            public ProjectsRow FindByProject_ID(int project_ID)
            {
                // With no matching key, Find returns null, and the cast passes the null on.
                return (ProjectsRow)Rows.Find(project_ID);
            }

            /// <summary>
            /// DataTable does not implement IEnumerable itself, so this lets a page run foreach
            /// over the table directly. Each item comes as an object and must be cast to
            /// ProjectsRow.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            /// <summary>
            /// Called when the table is cloned or copied, so a copy is again a ProjectsDataTable.
            /// </summary>
            protected override DataTable CreateInstance()
            {
                return new ProjectsDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new ProjectsRow(builder);
            }

            /// <summary>
            /// DataTable uses this type to create the row arrays it returns, such as the array from
            /// GetChildRows, so the cast in GetProjectsRows succeeds.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(ProjectsRow);
            }
        }

        /// <summary>
        /// Table of plan items, each on one project.
        /// </summary>
        public class PlanItemDataTable : DataTable, IEnumerable
        {
            DataColumn columnPlanItem_ID;
            DataColumn columnProject_ID;

            public PlanItemDataTable()
                : base("PlanItem")
            {
                columnPlanItem_ID = Columns.Add("PlanItem_ID", typeof(int));
                columnPlanItem_ID.AutoIncrement = true;
                columnPlanItem_ID.AutoIncrementSeed = 1;
                // Child column of FK_Projects_PlanItem: a value that is not null must be the ID of
                // a project in the set.
                columnProject_ID = Columns.Add("Project_ID", typeof(int));
                Columns.Add("Name", typeof(string));
                // Dates are written to the file without a time zone, as the user entered them.
                Columns.Add("DateBegin", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
                Columns.Add("DateEnd", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
                Columns.Add("Color", typeof(string));
                Columns.Add("Busy", typeof(bool));
                Columns.Add("Important", typeof(bool));
                PrimaryKey = new DataColumn[] { columnPlanItem_ID };
            }

            internal DataColumn Project_IDColumn { get { return columnProject_ID; } }

            public PlanItemRow this[int index]
            {
                get { return (PlanItemRow)Rows[index]; }
            }

            public PlanItemRow NewPlanItemRow()
            {
                return (PlanItemRow)NewRow();
            }

            public void AddPlanItemRow(PlanItemRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// The item with the given ID, or null.
            /// </summary>
            public PlanItemRow FindByPlanItem_ID(int planItem_ID)
            {
                // Searches the PlanItem_ID primary key and returns null when no row has that ID.
                return (PlanItemRow)Rows.Find(planItem_ID);
            }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new PlanItemDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new PlanItemRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(PlanItemRow);
            }
        }

        /// <summary>
        /// One project.
        /// </summary>
        public class ProjectsRow : DataRow
        {
            internal ProjectsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int Project_ID
            {
                // Each getter casts the stored value, so it throws an InvalidCastException when
                // the column holds DBNull.
                get { return (int)this["Project_ID"]; }
                set { this["Project_ID"] = value; }
            }

            public int Parent_ID
            {
                // For a root project the value is DBNull and this getter throws; test
                // IsParent_IDNull first.
                get { return (int)this["Parent_ID"]; }
                set { this["Parent_ID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public string Description
            {
                get { return (string)this["Description"]; }
                set { this["Description"] = value; }
            }

            public string Color
            {
                // Color may hold DBNull. Test it with IsColorNull before reading, and use
                // SetColorNull to clear it.
                get { return (string)this["Color"]; }
                set { this["Color"] = value; }
            }

            public bool Expanded
            {
                get { return (bool)this["Expanded"]; }
                set { this["Expanded"] = value; }
            }

            public bool IsParent_IDNull()
            {
                return IsNull("Parent_ID");
            }

            public bool IsColorNull()
            {
                return IsNull("Color");
            }

            public void SetColorNull()
            {
                this["Color"] = DBNull.Value;
            }

            /// <summary>
            /// The sub-projects of this project.
            /// </summary>
            public ProjectsRow[] GetProjectsRows()
            {
                // Follows the self relation to the rows whose Parent_ID equals this Project_ID. It
                // returns only direct sub-projects, or an empty array when there are none.
                return (ProjectsRow[])GetChildRows("FK_Projects_Projects");
            }
        }

        /// <summary>
        /// One plan item.
        /// </summary>
        public class PlanItemRow : DataRow
        {
            internal PlanItemRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int PlanItem_ID
            {
                get { return (int)this["PlanItem_ID"]; }
                set { this["PlanItem_ID"] = value; }
            }

            public int Project_ID
            {
                get { return (int)this["Project_ID"]; }
                set { this["Project_ID"] = value; }
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public DateTime DateBegin
            {
                // Because the column mode is Unspecified, a value set with kind Local or Utc is
                // stored with kind Unspecified and the same clock time.
                get { return (DateTime)this["DateBegin"]; }
                set { this["DateBegin"] = value; }
            }

            public DateTime DateEnd
            {
                get { return (DateTime)this["DateEnd"]; }
                set { this["DateEnd"] = value; }
            }

            public string Color
            {
                get { return (string)this["Color"]; }
                set { this["Color"] = value; }
            }

            public bool Busy
            {
                get { return (bool)this["Busy"]; }
                set { this["Busy"] = value; }
            }

            public bool Important
            {
                get { return (bool)this["Important"]; }
                set { this["Important"] = value; }
            }

            public bool IsColorNull()
            {
                return IsNull("Color");
            }

            public void SetColorNull()
            {
                this["Color"] = DBNull.Value;
            }
        }
    }
}
