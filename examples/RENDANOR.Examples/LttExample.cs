/*
 * Sets up a configuration in the given folder, runs two limit-step evaluations through a
 * ResultProcessor and lists the log files that remain. The LTT_CONFIG_DIR variable is set before
 * the main config loads. The log path is then redirected under the folder and saved, and
 * DataRecordingConfig.xml is written before the processor is created. LimitStep builds each step
 * context in memory with the limit, signal and measured value. Each context is then evaluated,
 * processed and checked for messages posted to its thread, and cleanup runs before the DataLogs
 * folder is listed.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using MySqlConnector;
using NationalInstruments.TestStand.Interop.API;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.TS;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Does TestStand's part for the LTT module: evaluates a DynamicLttLimitTest step and records a
    /// few results to CSV and MDF files (and the database, when its server answers).
    /// </summary>
    public static class LttExample
    {
        public static void Run(string folder)
        {
            Directory.CreateDirectory(folder);
            // GetFullPath makes a relative folder absolute before it goes into the environment and
            // the log path.
            Environment.SetEnvironmentVariable("LTT_CONFIG_DIR", Path.GetFullPath(folder));
            GlobalConfig.LoadMainConfig(true);
            GlobalConfig.MainConfig.Paths.DataLogsBasePath = Path.Combine(Path.GetFullPath(folder), "DataLogs");
            GlobalConfig.SaveMainConfig();
            var config = new LttDataRecordingConfig { RecordingOutputType = LttDataRecordingConfig.RecordingOutputTypeEnum.CSV | LttDataRecordingConfig.RecordingOutputTypeEnum.MDF };
            config.Measurements.Add(new MeasurementConfig { ID = 1, Name = "SupplyVoltage" });
            // DatabaseAnswers reads DbSettings from MainConfig, so it has to come after
            // LoadMainConfig.
            if (DatabaseAnswers())
            {
                config.RecordingOutputType |= LttDataRecordingConfig.RecordingOutputTypeEnum.DATABASE;
            }
            using (var writer = new StreamWriter(Path.Combine(folder, "DataRecordingConfig.xml")))
            {
                new XmlSerializer(typeof(LttDataRecordingConfig)).Serialize(writer, config);
            }

            var processor = new ResultProcessor();
            processor.InitializeMeasurementRecording("P100", "TO1", "Pump", "DUT7");
            // 12.1 lies inside the 11..14 V limits set in LimitStep and 15.8 lies above them, so
            // one value falls inside and one outside.
            foreach (double voltage in new[] { 12.1, 15.8 })
            {
                SequenceContextNode context = LimitStep(voltage);
                // Each step has its own dynamic columns (step properties named dynCol_...).
                ((StepNode)context.Step).Set(voltage < 14 ? "dynCol_Ambient" : "dynCol_Speed", voltage < 14 ? 21.5 : 1500.0);
                processor.EvaluateLttStepStatus(context);
                Console.WriteLine($"SupplyVoltage {voltage} V within 11..14 V: {context.Step.ResultStatus}");
                processor.ProcessResultIgnoreConfig(context, context.Step);
                foreach (var posted in ((ThreadNode)context.Thread).Posted)
                {
                    Console.WriteLine($"  posted to the operator display: {posted.Item1} {posted.Item4}");
                }
            }
            processor.CleanupMeasurementRecording();
            Console.WriteLine("recorded to " + config.RecordingOutputType + ":");
            // Directory.GetFiles throws DirectoryNotFoundException if nothing created DataLogs
            // under the folder.
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "DataLogs"), "*", SearchOption.AllDirectories))
            {
                Console.WriteLine("  " + file);
            }
            if (config.HasOutputTypeSet(LttDataRecordingConfig.RecordingOutputTypeEnum.DATABASE))
            {
                Console.WriteLine("  database LttMeas_" + Environment.MachineName + "_" + GlobalConfig.MainConfig.LttSettings.ProjectName + " on " + GlobalConfig.MainConfig.DbSettings.ConfigDbServer);
            }
        }

        private static bool DatabaseAnswers()
        {
            DbSettings db = GlobalConfig.MainConfig.DbSettings;
            try
            {
                // The 3-second timeout bounds how long an absent server can stall the run, and the
                // using block closes the connection even on the return inside it.
                using (var connection = new MySqlConnection(new MySqlConnectionStringBuilder { Server = db.ConfigDbServer, UserID = db.ConfigDbUser, Password = db.ConfigDbPass, ConnectionTimeout = 3 }.ConnectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (MySqlException)
            {
                // Only MySqlException counts as no answer, so any other exception from building or
                // opening the connection reaches the caller.
                return false;
            }
        }

        /// <summary>
        /// A context as TestStand's sequence builds it for an LTT limit step.
        /// </summary>
        private static SequenceContextNode LimitStep(double measured)
        {
            var step = new StepNode("Check supply", "DynamicLttLimitTest", "MainSequence");
            foreach (string name in new[] { "Result.String", "Result.Units", "LimitStepData.Signal", "LimitStepData.Limit", "LimitStepData.DutType", "LimitStepData.LimitData.StringVal" })
            {
                step.Set(name, "");
            }
            step.Set("Result.Numeric", 0.0);
            // DataSource names Locals.Supply, which the context below sets to the measured
            // voltage.
            step.Set("LimitStepData.DataSource", "Locals.Supply");
            // Comparator GELE goes with NumVal1 11 and NumVal2 14, the bounds that the console
            // line in Run reports as 11..14 V.
            step.Set("LimitStepData.Comparator", "GELE");
            step.Set("LimitStepData.LimitData.DataType", 0.0);
            // The signal, limit and DUT type names carry embedded double quotes, unlike Unit,
            // which is the bare V.
            step.Set("LimitStepData.LimitData.SignalName", "\"SupplyVoltage\"");
            step.Set("LimitStepData.LimitData.LimitName", "\"Supply\"");
            step.Set("LimitStepData.LimitData.DutType", "\"Pump\"");
            step.Set("LimitStepData.LimitData.Unit", "V");
            step.Set("LimitStepData.LimitData.NumVal1", 11.0);
            step.Set("LimitStepData.LimitData.NumVal2", 14.0);
            var context = new SequenceContextNode(step);
            context.Set("Locals.Supply", measured);
            // The socket index is stored as a double, 0.0, like the other numeric properties here.
            context.Set("Runstate.TestSockets.MyIndex", 0.0);
            context.Set("LTT.Station.RecordingActive", true);
            return context;
        }
    }
}
