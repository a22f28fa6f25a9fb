/*
 * Checks the test station overview: a CSV round trip through TestStationOverviewFileManager, save
 * paths built from the configured base path and file patterns, cell trimming in
 * TestStationOverviewCsvData, and parsing of dates and tags. Station and ErrorRow build the view
 * models and dynamic error rows that the export takes; ScannerTests reuses Station. One test
 * writes to GlobalConfig and reloads it at the end. Tests in this assembly run one after another.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using RENDANOR.Common;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using RENDANOR.LTT.ViewModels.Advanced;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationOverview;
using RENDANOR.LTT.ViewModels.TestStation;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENDANOR.LTT.ViewModels.Dialogs.Tests
{
    public class OverviewTests
    {
        /// <summary>
        /// Gives a station with the passed ids, DUT type "Pump", axis "X" and time "12 h / 40", so
        /// the imports can compare against these fixed values.
        /// </summary>
        public static TestStationViewModel Station(int index, string project, string order, string cable, string dut)
        {
            var station = new TestStationViewModel { TestStationDisplayIndex = index, ProjectId = project, TestOrderId = order, CableId = cable, VibrationAxis = "X", CombinedTimeAndCycles = "12 h / 40" };
            station.DutType.Name = "Pump";
            station.DUT.Name = dut;
            return station;
        }

        /// <summary>
        /// Builds one overview row. The ExpandoObject is used as a dictionary so that keys with
        /// spaces and dots, such as "Error No.", can be set.
        /// </summary>
        private static ExpandoObject ErrorRow(int number, string text, params int[] counts)
        {
            var row = new ExpandoObject();
            var cells = (IDictionary<string, object>)row;
            cells["Error No."] = number;
            cells["Error Text"] = text;
            // Adds one "TestStation_i" cell per count, counted from 0: ErrorRow(57, "Overheat", 2,
            // 0) gives TestStation_0 with total 2 and TestStation_1 with total 0.
            for (int i = 0; i < counts.Length; i++)
            {
                var error = new DutErrorViewModel(text, "", true);
                error.DutError.ErrorTotalCount = counts[i];
                cells["TestStation_" + i] = error;
            }
            return row;
        }

        [Fact]
        public void ExportedOverviewImportsBack()
        {
            // GetTempFileName creates an empty file, and Export then writes into it.
            string file = Path.GetTempFileName();
            var stations = new List<TestStationViewModel> { Station(3, "P1", "O1", "CA1", "DUT1"), Station(7, "P1", "O2", "", "DUT2") };
            stations[0].LastTempErrReset = new DateTime(2024, 2, 29, 13, 14, 15);
            // Two stations and three rows. Error 60 counts 0 for both stations, so it is the row
            // the import is expected to drop.
            var errors = new DynRecord { ErrorRow(57, "Overheat", 2, 0), ErrorRow(12, "Short@E_SHORT", 0, 5), ErrorRow(60, "Never", 0, 0) };
            new TestStationOverviewFileManager("Alpha").Export(stations, errors, file);

            // Starts with an empty project name, so "Alpha" can only come from the file.
            var imported = new TestStationOverviewFileManager("");
            imported.Import(file);
            // Deleted before the asserts, so a failing assert does not leave the file behind.
            File.Delete(file);
            Assert.Equal("Alpha", imported.ProjectName);
            Assert.Equal(new[] { 3, 7 }, imported.TestStations.Select(s => s.TestStationDisplayIndex));
            Assert.Equal(new[] { "O1", "O2" }, imported.TestStations.Select(s => s.TestOrderId));
            Assert.Equal(new[] { "CA1", "" }, imported.TestStations.Select(s => s.CableId));
            Assert.Equal("Pump", imported.TestStations[1].DutType.Name);
            Assert.Equal("DUT2", imported.TestStations[1].DUT.Name);
            Assert.Equal("12 h / 40", imported.TestStations[0].CombinedTimeAndCycles);
            Assert.Equal(stations[0].LastTempErrReset, imported.TestStations[0].LastTempErrReset);
            // Station 7 never had a reset time set, so it comes back as DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, imported.TestStations[1].LastTempErrReset);

            List<DutErrorViewModel> first = imported.TestStations[0].DutErrorData.ToList();
            // Error 12 counts 0 at this station but 5 at the other, and is kept. Only rows that
            // are zero at every station, such as 60, are left out.
            Assert.Equal(new[] { 57, 12 }, first.Select(e => e.ErrorNumber));
            // The test expects enabled to follow a nonzero count at this station: 57 has 2 and is
            // on, 12 has 0 and is off.
            Assert.Equal(new[] { true, false }, first.Select(e => e.ErrorEnabled));
            Assert.Equal(new[] { 2, 0 }, first.Select(e => e.ErrorCount));
            // "Short@E_SHORT" splits at '@' into description and C# error text. A text without '@'
            // takes the error number as its C# text, giving "57".
            Assert.Equal(new[] { "Short", "E_SHORT" }, new[] { first[1].Description, first[1].CSharpErrorText });
            Assert.Equal("57", first[0].CSharpErrorText);
            Assert.Equal(5, imported.TestStations[1].DutErrorDataLookup[12].ErrorTotalCount);
            // An imported count fills both the total and the temporary count.
            Assert.Equal(5, imported.TestStations[1].DutErrorDataLookup[12].DutError.ErrorTempCount);
            Assert.False(imported.TestStations[1].DutErrorDataLookup.ContainsKey(60));
        }

        [Fact]
        public void SavePathsComeFromTheConfiguredBasePathAndPatterns()
        {
            // These settings are global, so the last line reloads the main config for the tests
            // that follow.
            GlobalConfig.MainConfig.Paths.ErrorOverviewBasePath = "/data/<ProjectID>";
            GlobalConfig.MainConfig.Paths.TemporaryErrorOverviewFilePattern = "<TestOrderID>_<DutType>_tmp.csv";
            GlobalConfig.MainConfig.Paths.GlobalErrorOverviewFilePattern = "<TestOrderID>.csv";
            // The null entry is skipped. The first two stations share project P1 and order O1, so
            // they give one path. <ProjectID> in the base path is filled in for each station.
            var stations = new List<TestStationViewModel> { Station(1, "P1", "O1", "", "D1"), null, Station(2, "P1", "O1", "", "D2"), Station(3, "P2", "O3", "", "D3") };
            var manager = new TestStationOverviewFileManager("Alpha");
            Assert.Equal(new[] { "/data/P1/O1_Pump_tmp.csv", "/data/P2/O3_Pump_tmp.csv" }, manager.GetSavePathsForTemporaryOverview(stations));
            Assert.Equal(new[] { "/data/P1/O1.csv", "/data/P2/O3.csv" }, manager.GetSavePathsForGlobalOverview(stations));
            GlobalConfig.LoadMainConfig(true);
        }

        [Fact]
        public void CsvCellsAreTrimmedAndStationsFollowTheColumns()
        {
            // With the arguments (2, 5), the test expects 3 stations.
            var data = new TestStationOverviewCsvData(2, 5);
            data.SetValue(1, 4, " 17 ");
            Assert.Equal("17", data.GetValue(1, 4));
            Assert.Equal(3, data.NumOfStations);
        }

        [Fact]
        public void DatesAndTagsAreReadAndResolved()
        {
            var reset = new TestStationViewModel { LastTempErrReset = new DateTime(2023, 12, 1, 8, 5, 9) };
            Assert.Equal(reset.LastTempErrReset, Utils.ParseDateAndTime(reset.LastTempErrResetString));
            // The reset string may hold a line break; with a space in its place it still parses to
            // the same time.
            Assert.Equal(reset.LastTempErrReset, Utils.ParseDateAndTime(reset.LastTempErrResetString.Replace('\n', ' ')));
            // Empty or unparseable text gives DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, Utils.ParseDateAndTime(""));
            Assert.Equal(DateTime.MinValue, Utils.ParseDateAndTime("yesterday"));

            var data = new VariableResolverData { ProjectID = "P", TestOrderID = "O", DutType = "T", DutName = null };
            // The null DutName resolves to empty, which leaves "T_", and the unknown tag <date> is
            // kept as written.
            Assert.Equal("P/O/T_/<date>", new VariableResolver().Resolve("<ProjectID>/<TestOrderID>/<DutType>_<DutName>/<date>", data));
        }
    }
}
