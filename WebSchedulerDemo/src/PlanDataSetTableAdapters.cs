using System;
using System.Configuration;
using System.Data;
using Npgsql;
using NpgsqlTypes;

namespace WebSchedulerDemo.PlanDataSetTableAdapters
{
    /// <summary>
    /// What both table adapters share: a connection to the planner database and a data adapter
    /// whose commands the derived adapter sets. The adapter opens and closes the connection for
    /// each call.
    /// </summary>
    public abstract class PlanTableAdapter<TTable> : IDisposable where TTable : DataTable, new()
    {
        protected readonly NpgsqlConnection connection;
        protected readonly NpgsqlDataAdapter adapter = new NpgsqlDataAdapter();

        protected PlanTableAdapter()
        {
            connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PlannerConnectionString"].ConnectionString);
        }

        /// <summary>
        /// Adds the parameter of the key column, read from the row's original version.
        /// </summary>
        protected static void addKey(NpgsqlCommand command, string column)
        {
            command.Parameters.Add(new NpgsqlParameter(column, NpgsqlDbType.Integer, 0, column, ParameterDirection.Input, false, 0, 0, DataRowVersion.Original, null));
        }

        /// <summary>
        /// All rows that the select command gives.
        /// </summary>
        public TTable GetData()
        {
            TTable table = new TTable();
            adapter.Fill(table);
            return table;
        }

        /// <summary>
        /// The rows of the select whose key column holds the ID; the table is empty when there is none.
        /// </summary>
        protected TTable getDataByKey(string select, string key, int id)
        {
            NpgsqlCommand command = new NpgsqlCommand(select + " WHERE \"" + key + "\" = @" + key, connection);
            command.Parameters.AddWithValue(key, id);
            adapter.SelectCommand = command;
            return GetData();
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the table.
        /// </summary>
        public int Update(TTable table)
        {
            return adapter.Update(table);
        }

        public void Dispose()
        {
            adapter.Dispose();
            connection.Dispose();
        }
    }

    /// <summary>
    /// Reads and writes the "Projects" table of the planner database.
    /// </summary>
    public class ProjectsTableAdapter : PlanTableAdapter<PlanDataSet.ProjectsDataTable>
    {
        const string select = "SELECT \"Project_ID\", \"Parent_ID\", \"Name\", \"Description\", \"Color\", \"Expanded\" FROM \"Projects\"";

        public ProjectsTableAdapter()
        {
            // Ordered by ID, so a parent comes before the sub-projects added after it.
            adapter.SelectCommand = new NpgsqlCommand(select + " ORDER BY \"Project_ID\"", connection);

            // The database assigns the ID; RETURNING copies it into the inserted row.
            adapter.InsertCommand = new NpgsqlCommand(
                "INSERT INTO \"Projects\" (\"Parent_ID\", \"Name\", \"Description\", \"Color\", \"Expanded\") VALUES (@Parent_ID, @Name, @Description, @Color, @Expanded) RETURNING \"Project_ID\"", connection);
            addValues(adapter.InsertCommand);
            adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;

            adapter.UpdateCommand = new NpgsqlCommand(
                "UPDATE \"Projects\" SET \"Parent_ID\" = @Parent_ID, \"Name\" = @Name, \"Description\" = @Description, \"Color\" = @Color, \"Expanded\" = @Expanded WHERE \"Project_ID\" = @Project_ID", connection);
            addValues(adapter.UpdateCommand);
            addKey(adapter.UpdateCommand, "Project_ID");

            adapter.DeleteCommand = new NpgsqlCommand("DELETE FROM \"Projects\" WHERE \"Project_ID\" = @Project_ID", connection);
            addKey(adapter.DeleteCommand, "Project_ID");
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
        /// The project with the given ID; the table is empty when there is none.
        /// </summary>
        public PlanDataSet.ProjectsDataTable GetDataByID(int id)
        {
            return getDataByKey(select, "Project_ID", id);
        }

        /// <summary>
        /// Writes one row.
        /// </summary>
        public int Update(PlanDataSet.ProjectsRow row)
        {
            return adapter.Update(new DataRow[] { row });
        }
    }

    /// <summary>
    /// Reads and writes the "PlanItem" table of the planner database.
    /// </summary>
    public class PlanItemTableAdapter : PlanTableAdapter<PlanDataSet.PlanItemDataTable>
    {
        const string select = "SELECT \"PlanItem_ID\", \"Project_ID\", \"Name\", \"DateBegin\", \"DateEnd\", \"Color\", \"Busy\", \"Important\" FROM \"PlanItem\"";

        public PlanItemTableAdapter()
        {
            adapter.SelectCommand = new NpgsqlCommand(select + " ORDER BY \"PlanItem_ID\"", connection);

            adapter.InsertCommand = new NpgsqlCommand(
                "INSERT INTO \"PlanItem\" (\"Project_ID\", \"Name\", \"DateBegin\", \"DateEnd\", \"Color\", \"Busy\", \"Important\") VALUES (@Project_ID, @Name, @DateBegin, @DateEnd, @Color, @Busy, @Important) RETURNING \"PlanItem_ID\"", connection);
            addValues(adapter.InsertCommand);
            adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.FirstReturnedRecord;

            adapter.UpdateCommand = new NpgsqlCommand(
                "UPDATE \"PlanItem\" SET \"Project_ID\" = @Project_ID, \"Name\" = @Name, \"DateBegin\" = @DateBegin, \"DateEnd\" = @DateEnd, \"Color\" = @Color, \"Busy\" = @Busy, \"Important\" = @Important WHERE \"PlanItem_ID\" = @PlanItem_ID", connection);
            addValues(adapter.UpdateCommand);
            addKey(adapter.UpdateCommand, "PlanItem_ID");

            adapter.DeleteCommand = new NpgsqlCommand("DELETE FROM \"PlanItem\" WHERE \"PlanItem_ID\" = @PlanItem_ID", connection);
            addKey(adapter.DeleteCommand, "PlanItem_ID");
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
        /// The item with the given ID; the table is empty when there is none.
        /// </summary>
        public PlanDataSet.PlanItemDataTable GetDataByID(int id)
        {
            return getDataByKey(select, "PlanItem_ID", id);
        }
    }
}
