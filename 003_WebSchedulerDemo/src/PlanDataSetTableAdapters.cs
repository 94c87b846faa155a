using System;
using System.Configuration;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace WebSchedulerDemo.PlanDataSetTableAdapters
{
    /// <summary>
    /// Reads and writes the "Projects" table of the planner database.
    /// </summary>
    public class ProjectsTableAdapter : IDisposable
    {
        NpgsqlConnection connection;
        NpgsqlDataAdapter adapter;

        /// <summary>
        /// Opens nothing yet; the adapter opens and closes the connection for each call.
        /// </summary>
        public ProjectsTableAdapter()
        {
            connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PlannerConnectionString"].ConnectionString);
            adapter = new NpgsqlDataAdapter();

            // Ordered by ID, so a parent comes before the sub-projects added after it.
            adapter.SelectCommand = new NpgsqlCommand(
                "SELECT \"Project_ID\", \"Parent_ID\", \"Name\", \"Description\", \"Color\", \"Expanded\" FROM \"Projects\" ORDER BY \"Project_ID\"", connection);

            // The database assigns the ID; RETURNING copies it into the inserted row.
            adapter.InsertCommand = new NpgsqlCommand(
                "INSERT INTO \"Projects\" (\"Parent_ID\", \"Name\", \"Description\", \"Color\", \"Expanded\") VALUES (@Parent_ID, @Name, @Description, @Color, @Expanded) RETURNING \"Project_ID\"", connection);
            addValues(adapter.InsertCommand);
            adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;

            adapter.UpdateCommand = new NpgsqlCommand(
                "UPDATE \"Projects\" SET \"Parent_ID\" = @Parent_ID, \"Name\" = @Name, \"Description\" = @Description, \"Color\" = @Color, \"Expanded\" = @Expanded WHERE \"Project_ID\" = @Project_ID", connection);
            addValues(adapter.UpdateCommand);
            adapter.UpdateCommand.Parameters.Add(new NpgsqlParameter("Project_ID", NpgsqlDbType.Integer, 0, "Project_ID", ParameterDirection.Input, false, 0, 0, DataRowVersion.Original, null));

            adapter.DeleteCommand = new NpgsqlCommand("DELETE FROM \"Projects\" WHERE \"Project_ID\" = @Project_ID", connection);
            adapter.DeleteCommand.Parameters.Add(new NpgsqlParameter("Project_ID", NpgsqlDbType.Integer, 0, "Project_ID", ParameterDirection.Input, false, 0, 0, DataRowVersion.Original, null));
        }

        private static void addValues(NpgsqlCommand command)
        {
            command.Parameters.Add(new NpgsqlParameter("Parent_ID", NpgsqlDbType.Integer, 0, "Parent_ID"));
            command.Parameters.Add(new NpgsqlParameter("Name", NpgsqlDbType.Varchar, 0, "Name"));
            command.Parameters.Add(new NpgsqlParameter("Description", NpgsqlDbType.Varchar, 0, "Description"));
            command.Parameters.Add(new NpgsqlParameter("Color", NpgsqlDbType.Varchar, 0, "Color"));
            command.Parameters.Add(new NpgsqlParameter("Expanded", NpgsqlDbType.Boolean, 0, "Expanded"));
        }

        /// <summary>
        /// All projects.
        /// </summary>
        public PlanDataSet.ProjectsDataTable GetData()
        {
            PlanDataSet.ProjectsDataTable table = new PlanDataSet.ProjectsDataTable();
            adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// The project with the given ID; the table is empty when there is none.
        /// </summary>
        public PlanDataSet.ProjectsDataTable GetDataByID(int id)
        {
            NpgsqlCommand command = new NpgsqlCommand(
                "SELECT \"Project_ID\", \"Parent_ID\", \"Name\", \"Description\", \"Color\", \"Expanded\" FROM \"Projects\" WHERE \"Project_ID\" = @Project_ID", connection);
            command.Parameters.AddWithValue("Project_ID", id);
            adapter.SelectCommand = command;
            return GetData();
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table.
        /// </summary>
        public int Update(PlanDataSet.ProjectsDataTable table)
        {
            return adapter.Update(table);
        }

        /// <summary>
        /// Writes one row.
        /// </summary>
        public int Update(PlanDataSet.ProjectsRow row)
        {
            return adapter.Update(new DataRow[] { row });
        }

        public void Dispose()
        {
            adapter.Dispose();
            connection.Dispose();
        }
    }

    /// <summary>
    /// Reads and writes the "PlanItem" table of the planner database.
    /// </summary>
    public class PlanItemTableAdapter : IDisposable
    {
        NpgsqlConnection connection;
        NpgsqlDataAdapter adapter;

        public PlanItemTableAdapter()
        {
            connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PlannerConnectionString"].ConnectionString);
            adapter = new NpgsqlDataAdapter();

            adapter.SelectCommand = new NpgsqlCommand(
                "SELECT \"PlanItem_ID\", \"Project_ID\", \"Name\", \"DateBegin\", \"DateEnd\", \"Color\", \"Busy\", \"Important\" FROM \"PlanItem\" ORDER BY \"PlanItem_ID\"", connection);

            adapter.InsertCommand = new NpgsqlCommand(
                "INSERT INTO \"PlanItem\" (\"Project_ID\", \"Name\", \"DateBegin\", \"DateEnd\", \"Color\", \"Busy\", \"Important\") VALUES (@Project_ID, @Name, @DateBegin, @DateEnd, @Color, @Busy, @Important) RETURNING \"PlanItem_ID\"", connection);
            addValues(adapter.InsertCommand);
            adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;

            adapter.UpdateCommand = new NpgsqlCommand(
                "UPDATE \"PlanItem\" SET \"Project_ID\" = @Project_ID, \"Name\" = @Name, \"DateBegin\" = @DateBegin, \"DateEnd\" = @DateEnd, \"Color\" = @Color, \"Busy\" = @Busy, \"Important\" = @Important WHERE \"PlanItem_ID\" = @PlanItem_ID", connection);
            addValues(adapter.UpdateCommand);
            adapter.UpdateCommand.Parameters.Add(new NpgsqlParameter("PlanItem_ID", NpgsqlDbType.Integer, 0, "PlanItem_ID", ParameterDirection.Input, false, 0, 0, DataRowVersion.Original, null));

            adapter.DeleteCommand = new NpgsqlCommand("DELETE FROM \"PlanItem\" WHERE \"PlanItem_ID\" = @PlanItem_ID", connection);
            adapter.DeleteCommand.Parameters.Add(new NpgsqlParameter("PlanItem_ID", NpgsqlDbType.Integer, 0, "PlanItem_ID", ParameterDirection.Input, false, 0, 0, DataRowVersion.Original, null));
        }

        private static void addValues(NpgsqlCommand command)
        {
            command.Parameters.Add(new NpgsqlParameter("Project_ID", NpgsqlDbType.Integer, 0, "Project_ID"));
            command.Parameters.Add(new NpgsqlParameter("Name", NpgsqlDbType.Varchar, 0, "Name"));
            command.Parameters.Add(new NpgsqlParameter("DateBegin", NpgsqlDbType.Timestamp, 0, "DateBegin"));
            command.Parameters.Add(new NpgsqlParameter("DateEnd", NpgsqlDbType.Timestamp, 0, "DateEnd"));
            command.Parameters.Add(new NpgsqlParameter("Color", NpgsqlDbType.Varchar, 0, "Color"));
            command.Parameters.Add(new NpgsqlParameter("Busy", NpgsqlDbType.Boolean, 0, "Busy"));
            command.Parameters.Add(new NpgsqlParameter("Important", NpgsqlDbType.Boolean, 0, "Important"));
        }

        /// <summary>
        /// All items.
        /// </summary>
        public PlanDataSet.PlanItemDataTable GetData()
        {
            PlanDataSet.PlanItemDataTable table = new PlanDataSet.PlanItemDataTable();
            adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// The item with the given ID; the table is empty when there is none.
        /// </summary>
        public PlanDataSet.PlanItemDataTable GetDataByID(int id)
        {
            NpgsqlCommand command = new NpgsqlCommand(
                "SELECT \"PlanItem_ID\", \"Project_ID\", \"Name\", \"DateBegin\", \"DateEnd\", \"Color\", \"Busy\", \"Important\" FROM \"PlanItem\" WHERE \"PlanItem_ID\" = @PlanItem_ID", connection);
            command.Parameters.AddWithValue("PlanItem_ID", id);
            adapter.SelectCommand = command;
            return GetData();
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table.
        /// </summary>
        public int Update(PlanDataSet.PlanItemDataTable table)
        {
            return adapter.Update(table);
        }

        public void Dispose()
        {
            adapter.Dispose();
            connection.Dispose();
        }
    }
}
