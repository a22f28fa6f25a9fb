/*
 * Stores records in a MariaDB or MySQL database over one connection opened by Initialize, which
 * must run before any other call. Each record becomes one measurement row tied to its container
 * row; a container's id is looked up once and then cached. All values go in as command parameters,
 * null as SQL NULL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MySqlConnector;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// Records to a MariaDB/MySQL database: table container (one row per test container) and table
    /// measurement (one row per record, its further columns as "name=value" lines).
    /// </summary>
    public class MesDatDbModel : IMesDatModel
    {
        private readonly MySqlConnectionStringBuilder connectionString;
        /// <summary>
        /// Container ids by project, test order, DUT type and DUT name joined with line breaks;
        /// filled by ContainerId.
        /// </summary>
        private readonly Dictionary<string, long> containerIds = new Dictionary<string, long>();
        private MySqlConnection connection;

        public MesDatDbModel(string server, string user, string password)
        {
            connectionString = new MySqlConnectionStringBuilder { Server = server, UserID = user, Password = password };
        }

        public string DecimalSeparator { get; set; } = ".";

        /// <summary>
        /// Creates the database named location, and its tables, where they are missing.
        /// </summary>
        public void Initialize(string location, ModelDirection direction)
        {
            connection = new MySqlConnection(connectionString.ConnectionString);
            connection.Open();
            // Backticks in the name are doubled so it stays one quoted identifier: my`db becomes
            // `my``db`.
            Execute("CREATE DATABASE IF NOT EXISTS `" + location.Replace("`", "``") + "`");
            connection.ChangeDatabase(location);
            // The unique key lets INSERT IGNORE in CreateTestContainer skip a container row that
            // already exists.
            Execute("CREATE TABLE IF NOT EXISTS container (id BIGINT AUTO_INCREMENT PRIMARY KEY, project_id VARCHAR(255), test_order_id VARCHAR(255), dut_type VARCHAR(255), dut_name VARCHAR(255), UNIQUE KEY (project_id, test_order_id, dut_type, dut_name))");
            Execute("CREATE TABLE IF NOT EXISTS measurement (id BIGINT AUTO_INCREMENT PRIMARY KEY, container_id BIGINT NOT NULL, measurement_id INT UNSIGNED, name VARCHAR(255), time DATETIME(3), value DOUBLE NULL, text TEXT NULL, status VARCHAR(32), columns TEXT)");
        }

        public void CreateTestContainer(TestContainerSpec spec, bool overwrite)
        {
            Execute("INSERT IGNORE INTO container (project_id, test_order_id, dut_type, dut_name) VALUES (@project, @order, @type, @name)", Container(spec));
        }

        public void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            // Station, step and dynamic columns share one text value, one name=value per line; a
            // double 2.5 with separator ',' is stored as 2,5.
            string columns = string.Join("\n", record.Columns.Concat(record.DynamicColumns).Select(c => c.Key + "=" + Format(c.Value)));
            // record.Value goes in as a DOUBLE parameter, so the decimal separator does not affect
            // it.
            Execute("INSERT INTO measurement (container_id, measurement_id, name, time, value, text, status, columns) VALUES (@container, @id, @name, @time, @value, @text, @status, @columns)",
                ("@container", ContainerId(spec)), ("@id", record.MeasurementID), ("@name", record.MeasurementName), ("@time", record.Time),
                ("@value", record.Value), ("@text", record.Text), ("@status", record.Status), ("@columns", columns));
        }

        private (string, object)[] Container(TestContainerSpec spec) =>
            new (string, object)[] { ("@project", spec.ProjectID), ("@order", spec.TestOrderID), ("@type", spec.DutType), ("@name", spec.DutName) };

        private long ContainerId(TestContainerSpec spec)
        {
            string key = string.Join("\n", spec.ProjectID, spec.TestOrderID, spec.DutType, spec.DutName);
            // Only the first record of a container costs extra round trips: it inserts the row if
            // missing and reads its id.
            if (!containerIds.TryGetValue(key, out long id))
            {
                CreateTestContainer(spec, false);
                using (MySqlCommand command = Command("SELECT id FROM container WHERE project_id = @project AND test_order_id = @order AND dut_type = @type AND dut_name = @name", Container(spec)))
                {
                    containerIds[key] = id = Convert.ToInt64(command.ExecuteScalar());
                }
            }
            return id;
        }

        /// <summary>
        /// Only double values use the decimal separator; a null value gives an empty string.
        /// </summary>
        private string Format(object value) =>
            value is double number ? number.ToString("R", CultureInfo.InvariantCulture).Replace(".", DecimalSeparator) : Convert.ToString(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses the connection from Initialize; the caller disposes the command.
        /// </summary>
        private MySqlCommand Command(string sql, params (string Name, object Value)[] parameters)
        {
            var command = new MySqlCommand(sql, connection);
            foreach (var parameter in parameters)
            {
                // Null becomes DBNull.Value so the column is written as SQL NULL.
                command.Parameters.AddWithValue(parameter.Name, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        private void Execute(string sql, params (string Name, object Value)[] parameters)
        {
            using (MySqlCommand command = Command(sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            // Clearing the field lets Dispose run more than once.
            connection?.Dispose();
            connection = null;
        }
    }
}
