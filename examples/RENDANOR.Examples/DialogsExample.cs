/*
 * Builds two station view models and an error table in memory, exports them to overview.csv and
 * prints the result. It then imports that file with the same manager and prints the stations as
 * read back. The table is a DynRecord of ExpandoObject rows whose columns are the error number,
 * its text and one TestStation_<i> cell per station position. Last, five newline-terminated scans
 * go one by one to a scan dialog built on the same stations, which prints its device rows and any
 * error after each.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using RENDANOR.LTT.Model.EF;
using RENDANOR.LTT.ViewModels.Advanced;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationOverview;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationScanner;
using RENDANOR.LTT.ViewModels.Main;
using RENDANOR.LTT.ViewModels.TestStation;

namespace RENDANOR.Examples
{
    /// <summary>
    /// Does the LTT program's part with the dialog view models: exports and re-imports an error
    /// overview, prints where overviews are saved, and scans a few barcodes.
    /// </summary>
    public static class DialogsExample
    {
        public static void Run(string folder)
        {
            Directory.CreateDirectory(folder);
            // The second station has an empty DUT name, and only the first gets a reset time
            // below.
            var stations = new TestStationCollection { Station(1, "CA01", "DUT100"), Station(2, "CA02", "") };
            stations[0].LastTempErrReset = new DateTime(2025, 3, 4, 5, 6, 7);
            // Counts are per station position: 3 and 0 give Overheat a total of 3 at station 0 and
            // 0 at station 1.
            var errors = new DynRecord { ErrorRow(57, "Overheat", 3, 0), ErrorRow(61, "Short circuit@E_SHORT", 0, 1) };
            string file = Path.Combine(folder, "overview.csv");
            var manager = new TestStationOverviewFileManager("Alpha");
            manager.Export(stations, errors, file);
            Console.WriteLine(File.ReadAllText(file));

            // The printed stations come from manager.TestStations, filled from the file just
            // written, not from the original list.
            manager.Import(file);
            foreach (TestStationViewModel station in manager.TestStations)
            {
                Console.WriteLine($"station {station.TestStationDisplayIndex}: {station.ProjectId}/{station.TestOrderId}, cable '{station.CableId}', {station.DutType.Name} '{station.DUT.Name}', reset {station.LastTempErrReset}, errors "
                    + string.Join(", ", station.DutErrorData.Select(e => $"{e.ErrorNumber} {e.Description} x{e.ErrorCount}{(e.ErrorEnabled ? "" : " (disabled)")}")));
            }
            manager.GetSavePathsForTemporaryOverview(stations).ForEach(path => Console.WriteLine("temporary overview: " + path));
            manager.GetSavePathsForGlobalOverview(stations).ForEach(path => Console.WriteLine("global overview: " + path));

            var dialog = new TestStationScanViewModel(stations, new List<ItemListBase<string>>(), new List<ItemListBase<DUT>>());
            // CA02 and DUT7 each come twice, so the output also covers repeated input.
            foreach (string scan in new[] { "ST2\n", "DUT7\n", "CA02\n", "CA02\n", "DUT7\n" })
            {
                dialog.ScanInputText = scan;
                // The text is set first and ScanInputChanged is then called explicitly, once per
                // scan.
                dialog.ScanInputChanged();
                // Trim drops the newline for display, and ErrorText is appended only when it is
                // not empty.
                Console.WriteLine($"scan {scan.Trim(),-5} -> " + string.Join(" | ", dialog.Devices.Select(r => $"{r.Station.Name} {r.Cable.Name} {r.Dut.Name}")) + (dialog.ErrorText != "" ? "   error: " + dialog.ErrorText : ""));
            }
        }

        private static TestStationViewModel Station(int index, string cable, string dut)
        {
            // Index 2 gives test order TO2. DutType and DUT must already exist after construction,
            // since their names are set directly.
            var station = new TestStationViewModel { TestStationDisplayIndex = index, ProjectId = "P100", TestOrderId = "TO" + index, CableId = cable, VibrationAxis = "Z", CombinedTimeAndCycles = "100 h / 2000" };
            station.DutType.Name = "Pump";
            station.DUT.Name = dut;
            return station;
        }

        private static ExpandoObject ErrorRow(int number, string text, params int[] counts)
        {
            var row = new ExpandoObject();
            // The dictionary view allows column names such as Error No., which are not valid
            // member names.
            var cells = (IDictionary<string, object>)row;
            cells["Error No."] = number;
            cells["Error Text"] = text;
            for (int i = 0; i < counts.Length; i++)
            {
                var error = new DutErrorViewModel(text, "", true);
                error.DutError.ErrorTotalCount = counts[i];
                cells["TestStation_" + i] = error;
            }
            return row;
        }
    }
}
