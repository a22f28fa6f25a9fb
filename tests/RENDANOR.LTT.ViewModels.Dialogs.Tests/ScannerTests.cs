/*
 * Checks the station scanner at two levels. The dialog test restores rows from configured
 * stations, takes scans through ScanInputText and ScanInputChanged, reports out-of-order input,
 * and saves the character limit to a temporary config folder. The Scanner test drives the state
 * machine directly and counts its events. Rows renders the dialog's devices as one comparable
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Model.EF;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationConfig.ItemList;
using RENDANOR.LTT.ViewModels.Dialogs.TestStationScanner;
using RENDANOR.LTT.ViewModels.Main;
using Xunit;

namespace RENDANOR.LTT.ViewModels.Dialogs.Tests
{
    public class ScannerTests
    {
        /// <summary>
        /// Writes each row as "station,cable,dut" with "*" after each active item and joins the
        /// rows with " | ", as in "ST3*,CA9*,".
        /// </summary>
        private static string Rows(TestStationScanViewModel dialog) =>
            string.Join(" | ", dialog.Devices.Select(r => $"{r.Station.Name}{(r.Station.IsActive ? "*" : "")},{r.Cable.Name}{(r.Cable.IsActive ? "*" : "")},{r.Dut.Name}{(r.Dut.IsActive ? "*" : "")}"));

        /// <summary>
        /// Does what a keyboard scan would do: set the text, then raise the change handler.
        /// </summary>
        private static void Scan(TestStationScanViewModel dialog, string input)
        {
            dialog.ScanInputText = input;
            dialog.ScanInputChanged();
        }

        [Fact]
        public void ScannerDialogRestoresStationsAndTakesScans()
        {
            // A fresh config folder named in LTT_CONFIG_DIR, so that OnApply writes MainConfig.xml
            // there and not to the shared config.
            string folder = Path.Combine(Path.GetTempPath(), "lttcfg_" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("LTT_CONFIG_DIR", folder);
            GlobalConfig.LoadMainConfig(true);
            // Station 3 has cable "none" and no DUT, and the test expects it to give no row. Its
            // cable CA1 and DUT1 are added to the lists after the existing CA2.
            var stations = new TestStationCollection { OverviewTests.Station(1, "P", "O", "CA1", "DUT1"), OverviewTests.Station(2, "P", "O", "CA2", ""), OverviewTests.Station(3, "P", "O", "none", "") };
            var cables = new List<ItemListBase<string>> { new CableIdItemList("CA2", false) };
            var duts = new List<ItemListBase<DUT>>();
            var dialog = new TestStationScanViewModel(stations, cables, duts);
            Assert.Equal("ST1,CA1,DUT1 | ST2,CA2,", Rows(dialog));
            Assert.Equal(new[] { "CA2", "CA1" }, cables.Select(c => c.ItemName));
            Assert.Equal(new[] { "DUT1" }, duts.Select(d => d.ItemName));

            Scan(dialog, "ST3\n");
            Scan(dialog, "QRCA9 ");
            Assert.Equal("ST1,CA1,DUT1 | ST2,CA2, | ST3*,CA9*,", Rows(dialog));
            // Scanning the known cable CA2 activates station 2. DUT1 then moves from station 1 to
            // station 2, and station 3 stays with CA9.
            Scan(dialog, "CA2 ");
            Scan(dialog, "DUT1 ");
            Assert.Equal("ST1,CA1, | ST2,CA2*,DUT1* | ST3,CA9,", Rows(dialog));
            Assert.Equal(new[] { "CA2", "CA1", "CA9" }, cables.Select(c => c.ItemName));

            Scan(dialog, "ST4 ");
            // A DUT while a cable is expected is refused, and the input is cleared.
            Scan(dialog, "DUT7 ");
            Assert.Equal("'DUT7' is not a cable. Please enter a cable.", dialog.ErrorText);
            Assert.Equal("", dialog.ScanInputText);
            dialog.AbortCurrentScanCommand.Execute(null);
            Assert.True(dialog.ScanAborted);
            Assert.Equal("", dialog.ErrorText);
            // After the abort, station 4 is dropped, so the DUT is again refused and the row count
            // stays 3.
            Scan(dialog, "DUT7 ");
            Assert.Equal("'DUT7' is not expected now. Plese enter a station or a DUT.", dialog.ErrorText);
            Assert.Equal(3, dialog.Devices.Count);

            // With a limit of 3, "XXST1 " is read as ST1.
            dialog.MaxCharacters = 3;
            Scan(dialog, "XXST1 ");
            Scan(dialog, "CA7 ");
            Assert.StartsWith("ST1*,CA7*", Rows(dialog));
            Assert.True(dialog.OnApply());
            // OnApply wrote the new limit into this test's MainConfig.xml.
            Assert.Contains("<ScannerMaxChars>3</ScannerMaxChars>", File.ReadAllText(Path.Combine(folder, "MainConfig.xml")));
            Environment.SetEnvironmentVariable("LTT_CONFIG_DIR", null);
            GlobalConfig.LoadMainConfig(true);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ScannerFollowsItsStateTable()
        {
            // Prefixes "S", "SC" and "D" set which input counts as station, cable or DUT.
            var scanner = new Scanner("S", "SC", "D");
            var added = new List<string>();
            int removed = 0;
            scanner.OnCableAdded += added.Add;
            scanner.OnDutAdded += added.Add;
            scanner.OnItemRemoved += () => removed++;
            // A cable before any station is refused.
            Assert.Throws<InvalidScannerInputException>(() => scanner.AddItem("SC1"));
            scanner.AddItem("S1");
            Assert.Contains("cable", Assert.Throws<InvalidScannerInputException>(() => scanner.AddItem("S2")).Message);
            scanner.AddItem("SC1");
            // The same cable scanned again is accepted, but another cable (SC2) is refused with a
            // message that no longer asks for a cable.
            scanner.AddItem("SC1");
            Assert.DoesNotContain("cable", Assert.Throws<InvalidScannerInputException>(() => scanner.AddItem("SC2")).Message);
            scanner.AddItem("D1");
            scanner.AddItem("S2");
            // SC1 moves to station S2. The test expects one removal, and only one OnCableAdded for
            // SC1 despite three scans.
            scanner.AddItem("SC1");
            Assert.Equal(new[] { "SC1", "D1" }, added);
            Assert.Equal(1, removed);
            Assert.Equal(new[] { "", "SC1" }, scanner.GetResults().Select(r => r.Cable.Name));
            scanner.AddItem("S3");
            // The abort drops the pending S3 and leaves no item active.
            scanner.AbortCurrentScan();
            Assert.Equal(2, scanner.GetResults().Count);
            Assert.False(scanner.GetResults().Any(r => r.Station.IsActive || r.Cable.IsActive));
        }
    }
}
