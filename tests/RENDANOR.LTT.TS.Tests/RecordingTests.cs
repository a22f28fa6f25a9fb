/*
 * Integration tests for LTT result recording. The constructor points LTT_CONFIG_DIR at a fresh
 * temp folder, reloads the main config, and saves it there with its own DataLogs path and project
 * name. Each test writes a recording config naming three measurements, then drives ResultProcessor
 * with simulated TestStand contexts. The first test checks what reaches the operator display, the
 * CSV file, a local MySQL database and an MDF4 file. The second checks the record filters, the
 * per-interval tracker and a fresh session after cleanup. Dispose clears the variable and reloads
 * the config before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MySqlConnector;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.LTT.Config;
using Vector.Mdf4LibDotNet;
using Xunit;

namespace RENDANOR.LTT.TS.Tests
{
    public class RecordingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ltt_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A short unique project name; it becomes part of the database name, so each run writes to
        /// its own database.
        /// </summary>
        private readonly string project = "T" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public RecordingTests()
        {
            Directory.CreateDirectory(folder);
            // This is set before LoadMainConfig(true) so the reload reads from the temp folder.
            Environment.SetEnvironmentVariable("LTT_CONFIG_DIR", folder);
            GlobalConfig.LoadMainConfig(true);
            GlobalConfig.MainConfig.Paths.DataLogsBasePath = Path.Combine(folder, "DataLogs");
            GlobalConfig.MainConfig.LttSettings.ProjectName = project;
            GlobalConfig.SaveMainConfig();
        }

        private void Recording(LttDataRecordingConfig.RecordingOutputTypeEnum outputs, double intervalSeconds)
        {
            // The decimal separator is a comma, so 12.5 appears as 12,5 in the CSV.
            var config = new LttDataRecordingConfig { RecordingOutputType = outputs, DecimalSeparator = ",", RecordingIntervalSeconds = intervalSeconds };
            config.Measurements.Add(new MeasurementConfig { ID = 1, Name = "SupplyVoltage" });
            config.Measurements.Add(new MeasurementConfig { ID = 2, Name = "Temperature", DutType = "Pump" });
            // Only SupplyVoltage (no DUT type) and Temperature (Pump) apply to the Pump unit used
            // below; Pressure belongs to Valve.
            config.Measurements.Add(new MeasurementConfig { ID = 3, Name = "Pressure", DutType = "Valve" });
            using (var writer = new StreamWriter(Path.Combine(folder, "DataRecordingConfig.xml")))
            {
                new XmlSerializer(typeof(LttDataRecordingConfig)).Serialize(writer, config);
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LTT_CONFIG_DIR", null);
            GlobalConfig.LoadMainConfig(true);
            Directory.Delete(folder, true);
        }

        private static SequenceContextNode Evaluated(string signal, double measured)
        {
            // GELE with limits 1 to 30, so 12.5 passes and 45 fails.
            SequenceContextNode context = Steps.Ltt(signal, "GELE", measured, 1, 30);
            new ResultProcessor().EvaluateLttStepStatus(context);
            return context;
        }

        [Fact]
        public void ResultsAreRecordedToCsvDatabaseAndMdfOncePerInterval()
        {
            // The 3600 s interval keeps a measurement from being recorded twice within the test,
            // except where ProcessAllResults is set.
            Recording(LttDataRecordingConfig.RecordingOutputTypeEnum.CSV | LttDataRecordingConfig.RecordingOutputTypeEnum.DATABASE | LttDataRecordingConfig.RecordingOutputTypeEnum.MDF, 3600);
            var processor = new ResultProcessor();
            processor.InitializeMeasurementRecording("P1", "O1", "Pump", "D1");

            SequenceContextNode voltage = Evaluated("SupplyVoltage", 12.5);
            voltage.Set("Step.dynCol_Gear", 3.0);
            processor.ProcessResult(voltage, voltage.Step);
            // The same measurement again within the interval is expected to add no row.
            processor.ProcessResult(voltage, voltage.Step);
            SequenceContextNode temperature = Evaluated("Temperature", 45);
            temperature.Set("Step.dynCol_Speed", 1500.0);
            temperature.Set("Step.dynCol_Ambient", 21.5);
            processor.ProcessResult(temperature, temperature.Step);
            // Pressure is configured for Valve, not Pump, so this result is not recorded.
            SequenceContextNode unconfigured = Evaluated("Pressure", 2);
            processor.ProcessResult(unconfigured, unconfigured.Step);
            // The NoLog step type keeps this result out of every output.
            SequenceContextNode noLog = Steps.Ltt("SupplyVoltage", "GELE", 5, 1, 30, "DynamicLttLimitTestNoLog");
            new ResultProcessor().EvaluateLttStepStatus(noLog);
            processor.ProcessResult(noLog, noLog.Step);
            SequenceContextNode skipped = Evaluated("Temperature", 20);
            ((StepNode)skipped.Step).RunMode = "Skip";
            processor.ProcessResult(skipped, skipped.Step);
            SequenceContextNode tccChange = Evaluated("SupplyVoltage", 13.5);
            tccChange.Set("LTT.Station.TccChange", true);
            // With ProcessAllResults set, SupplyVoltage is recorded a second time despite the
            // interval, and it is also posted to the display.
            tccChange.Set("LTT.Station.ProcessAllResults", true);
            processor.ProcessResult(tccChange, tccChange.Step);
            SequenceContextNode forced = Evaluated("Pressure", 3);
            // This call bypasses the configuration, so Pressure is recorded with measurement ID 0.
            processor.ProcessResultIgnoreConfig(forced, forced.Step);
            processor.CleanupMeasurementRecording();

            // The failing temperature and the ProcessAll result reach the operator display.
            var posted = ((ThreadNode)temperature.Thread).Posted.Concat(((ThreadNode)tccChange.Thread).Posted).ToList();
            Assert.Equal(2, posted.Count);
            Assert.All(posted, p => Assert.Equal(UIMessageCodes.UIMsg_UserMessageBase + 20, p.Item1));
            Assert.Equal(2.0, posted[0].Item2);
            Assert.Equal("TestResult", posted[0].Item3);
            var failed = (TestResult)posted[0].Item4;
            Assert.True(failed.Failed);
            Assert.Equal(45, failed.NumericResult);
            // A passing result without ProcessAllResults posts nothing.
            Assert.Empty(((ThreadNode)voltage.Thread).Posted);

            string[] csv = File.ReadAllLines(Path.Combine(folder, "DataLogs", "P1", "O1", "Pump_D1.csv"));
            // One header plus four rows: 12.5, 45, 13.5 and the forced Pressure 3.
            Assert.Equal(5, csv.Length);
            Assert.StartsWith("Time;MeasurementID;Measurement;Value;Text;Status;Index;", csv[0]);
            // Steps with other dynamic columns keep every field under its header.
            Assert.EndsWith(";ErrorNumber;DynamicColumns", csv[0]);
            Assert.All(csv, line => Assert.Equal(csv[0].Split(';').Length, line.Split(';').Length));
            Assert.EndsWith(";Gear=3", csv[1]);
            // Several dynamic columns are joined by '|', and numbers use the comma separator.
            Assert.EndsWith(";Speed=1500|Ambient=21,5", csv[2]);
            Assert.Contains(";1;SupplyVoltage;12,5;;Passed;3;", csv[1]);
            Assert.Contains(";2;Temperature;45;;Failed;", csv[2]);
            Assert.Contains(";1;SupplyVoltage;13,5;", csv[3]);
            Assert.Contains(";0;Pressure;3;", csv[4]);

            // Expects a MySQL server on localhost; the database is dropped after the check so runs
            // do not pile up databases.
            var connection = new MySqlConnectionStringBuilder { Server = "localhost", UserID = "ltt", Password = "ltt", Database = "LttMeas_" + Environment.MachineName + "_" + project };
            using (var db = new MySqlConnection(connection.ConnectionString))
            {
                db.Open();
                var rows = new List<string>();
                using (var reader = new MySqlCommand("SELECT c.dut_name, m.name, m.value, m.status FROM measurement m JOIN container c ON c.id = m.container_id ORDER BY m.id", db).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", reader.GetString(0), reader.GetString(1), reader.GetDouble(2), reader.GetString(3)));
                    }
                }
                // The database gets the same four results as the CSV, in insert order.
                Assert.Equal(new[] { "D1|SupplyVoltage|12.5|Passed", "D1|Temperature|45|Failed", "D1|SupplyVoltage|13.5|Passed", "D1|Pressure|3|Passed" }, rows);
                new MySqlCommand("DROP DATABASE `" + connection.Database + "`", db).ExecuteNonQuery();
            }

            using (var library = new VMdf4Lib())
            using (IFileManager manager = library.GetFileManager())
            using (IFile file = manager.OpenFile(Path.Combine(folder, "DataLogs", "P1", "O1", "Pump_D1.mf4")))
            {
                // The MDF file holds one channel group per recorded measurement; the forced
                // Pressure result gets none.
                Assert.Equal(new[] { "SupplyVoltage", "Temperature" }, Enumerable.Range(0, (int)file.GetChannelGroupCount()).Select(i => file.GetChannelGroup((ulong)i).GetAcquisitionName()));
                IChannelGroup group = file.GetChannelGroup(0);
                // Reads up to 10 values; the group holds the two SupplyVoltage results.
                Assert.Equal(new[] { 12.5, 13.5 }, group.CreateDataPointer().MultiReadPhysValueDouble(group.GetChannelSet().GetChannelByName("SupplyVoltage"), 10));
                Assert.Equal("Measurement ID 1", group.GetComment().GetText());
            }
        }

        [Fact]
        public void RecordsFollowTheFiltersAndTheIntervals()
        {
            // A 0.3 s interval lets the tracker reset within the test.
            Recording(LttDataRecordingConfig.RecordingOutputTypeEnum.CSV, 0.3);
            LttDataRecordingConfig config = GlobalConfig.LoadDataRecordingConfig();
            // The ignore flag bypasses the filters, as the RecordingActive checks below show.
            Func<SequenceContextNode, bool, MeasurementRecordSetFactory> factory = (c, ignore) => new MeasurementRecordSetFactory(config, c, new TestResult(c, c.Step), ignore);

            SequenceContextNode voltage = Evaluated("SupplyVoltage", 12);
            Assert.NotNull(factory(voltage, false).GetRecord());
            voltage.Set("LTT.Station.RecordingActive", false);
            // Setting RecordingActive to false suppresses the record unless ignore is true.
            Assert.Null(factory(voltage, false).GetRecord());
            Assert.NotNull(factory(voltage, true).GetRecord());
            SequenceContextNode otherDut = Evaluated("Pressure", 1);
            // Pressure is configured for Valve, so no record is made.
            Assert.Null(factory(otherDut, false).GetRecord());

            var tracker = new RecordTracker(config);
            MeasurementRecordSetFactory first = factory(Evaluated("Temperature", 20), false);
            tracker.CheckForTrackerReset(first);
            Assert.True(tracker.CanResultDataBePersisted(first));
            tracker.SetResultAlreadyPersistedInCurrentInterval(first);
            Assert.False(tracker.CanResultDataBePersisted(first));
            // Only Temperature was marked, so SupplyVoltage can still be persisted in the same
            // interval.
            Assert.True(tracker.CanResultDataBePersisted(factory(voltage, false)));
            System.Threading.Thread.Sleep(400);
            tracker.CheckForTrackerReset(first);
            // 400 ms exceeds the 0.3 s interval, so the reset clears the mark.
            Assert.True(tracker.CanResultDataBePersisted(first));

            var processor = new ResultProcessor();
            SequenceContextNode failing = Evaluated("Temperature", 99);
            // With no recording initialized, processing is expected to throw, yet the failing
            // result is still posted to the display exactly once.
            Assert.ThrowsAny<Exception>(() => processor.ProcessResult(failing, failing.Step));
            Assert.Single(((ThreadNode)failing.Thread).Posted);

            // The next unit after a cleanup is recorded once, to its own outputs.
            processor.InitializeMeasurementRecording("P1", "O1", "Pump", "D1");
            processor.CleanupMeasurementRecording();
            processor.InitializeMeasurementRecording("P1", "O1", "Pump", "D2");
            SequenceContextNode next = Evaluated("SupplyVoltage", 12);
            processor.ProcessResult(next, next.Step);
            processor.CleanupMeasurementRecording();
            // The file holds the header plus the one result; the D1 session, cleaned up without
            // results, does not affect D2's file.
            Assert.Equal(2, File.ReadAllLines(Path.Combine(folder, "DataLogs", "P1", "O1", "Pump_D2.csv")).Length);
        }
    }
}
