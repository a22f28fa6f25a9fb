/*
 * Writes a test station error overview as a semicolon-delimited text file and reads such a file
 * back into new test station view models. Export writes eleven header rows, each with a label
 * column, a blank column and one column per station, and then one row per error that has at least
 * one nonzero enabled counter. Import parses the file into a TestStationOverviewCsvData grid and
 * reads the project name from its first cell. It then rebuilds TestStations from header rows 1 to
 * 9 and attaches error lists built from row 11 onward, so the layout written by
 * BuildStationDataCsvString must match the indexes the import code reads. GetSavePaths resolves
 * one target file path per station from configured patterns.
 */
using RENDANOR.Common;
using RENDANOR.LTT.Config;
using RENDANOR.LTT.Config.VariableResolver;
using RENDANOR.LTT.Resources;
using RENDANOR.LTT.ViewModels.Advanced;
using RENDANOR.LTT.ViewModels.TestStation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationOverview
{
    public class TestStationOverviewFileManager
    {
        /// <summary>
        /// Set only by an Import whose file exists; it stays null until then.
        /// </summary>
        public string OverViewFilePath { get; private set; }
        public string ProjectName { get; private set; }
        /// <summary>
        /// Filled by Import, which keeps this list instance and clears it on each import; Export
        /// works on its own parameter instead.
        /// </summary>
        public IList<TestStationViewModel> TestStations { get; private set; }

        /// <summary>
        /// Ends every cell, including the last one in a row, so each row has a trailing delimiter.
        /// GetCsvResultData detects ';' from it and drops the resulting extra field when it counts
        /// columns.
        /// </summary>
        private string Delimiter { get; set; } = "; ";

        public TestStationOverviewFileManager(string ProjectName)
        {
            this.ProjectName = ProjectName;
            TestStations = new List<TestStationViewModel>();
        }

        /// <summary>
        /// Overwrites any existing file at FilePath with the header rows and the nonzero error
        /// rows, in the layout that Import expects.
        /// </summary>
        public void Export(IList<TestStationViewModel> TestStations, DynRecord Errors, string FilePath)
        {
            string configStr = BuildCsvString(TestStations, Errors);

            using (StreamWriter outputFile = new StreamWriter(FilePath))
            {
                outputFile.Write(configStr);
                outputFile.Close();
            }
        }        

        /// <summary>
        /// A missing file returns without changing any state. Stations must be created before the
        /// error lists, because CreateDutErrors indexes TestStations by column position.
        /// </summary>
        public void Import(string FilePath)
        {
            if (!File.Exists(FilePath)) return;

            OverViewFilePath = FilePath;

            string content = File.ReadAllText(FilePath);

            TestStationOverviewCsvData data = GetCsvResultData(content);
            // Cell (0, 0) is the project name written at the start of the first header row.
            ProjectName = data.GetValue(0, 0);

            CreateTestStations(data);
            CreateDutErrors(data);
        }

        public List<string> GetSavePathsForTemporaryOverview(IList<TestStationViewModel> TestStations)
        {
            string fileNamePattern = GlobalConfig.MainConfig.Paths.TemporaryErrorOverviewFilePattern;

            return GetSavePaths(TestStations, fileNamePattern);
        }

        public List<string> GetSavePathsForGlobalOverview(IList<TestStationViewModel> TestStations)
        {
            string fileNamePattern = GlobalConfig.MainConfig.Paths.GlobalErrorOverviewFilePattern;

            return GetSavePaths(TestStations, fileNamePattern);
        }

        /// <summary>
        /// Builds one path per non-null station by resolving the configured base folder and the
        /// given file name pattern with that station's project, test order, DUT type and DUT name.
        /// Stations that resolve to the same path yield a single entry because the paths pass
        /// through a HashSet, so the list can be shorter than TestStations.
        /// </summary>
        public List<string> GetSavePaths(IList<TestStationViewModel> TestStations, string filePattern)
        {
            HashSet<string> paths = new HashSet<string>();
            foreach (var ts in TestStations)
            {
                if (ts == null)
                {
                    continue;
                }

                VariableResolverData data = new VariableResolverData()
                {
                    ProjectID = ts.ProjectId,
                    TestOrderID = ts.TestOrderId,
                    DutType = ts.DutType.Name,
                    DutName = ts.DUT.Name,
                };

                VariableResolver resolver = new VariableResolver();
                string tempPath = resolver.Resolve(GlobalConfig.MainConfig.Paths.ErrorOverviewBasePath, data);
                string tempFileName = resolver.Resolve(filePattern, data);
                paths.Add(Path.Combine(tempPath, tempFileName));
            }

            return paths.ToList();
        }
        
        /// <summary>
        /// Header rows come first. The last header row has no closing line break, so each error row
        /// starts with AppendLine and the text ends without a trailing newline.
        /// </summary>
        private string BuildCsvString(IList<TestStationViewModel> TestStations, IList<ExpandoObject> Errors)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Clear();

            stringBuilder = BuildStationDataCsvString(stringBuilder, TestStations);
            stringBuilder = BuildErrorCountersCsvString(stringBuilder, Errors);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Rows where every station cell is blank are skipped, so errors that never occurred, or
        /// that are disabled on all stations, do not appear in the file.
        /// </summary>
        private StringBuilder BuildErrorCountersCsvString(StringBuilder stringBuilder, IList<ExpandoObject> Errors)
        {
            foreach (ExpandoObject errorRow in Errors)
            {
                List<string> rowList = SingleErrorRowToString(errorRow);

                if (RowContainsCountersWithValuesGreaterThanZero(rowList))
                {
                    stringBuilder.AppendLine();

                    foreach (string value in rowList)
                    {
                        stringBuilder.Append(value + Delimiter);
                    }
                }
            }

            return stringBuilder;
        }

        /// <summary>
        /// Expects the members Error No., Error Text and TestStation_0 to TestStation_n-1, where n
        /// is the member count minus two, and each station value must be a DutErrorViewModel. A
        /// station cell is blank when the error is disabled or its count is zero, so number 12 with
        /// enabled counts 3 and 0 gives 12, its text, 3 and an empty cell.
        /// </summary>
        private List<string> SingleErrorRowToString(ExpandoObject errorRow)
        {
            List<string> res = new List<string>();
            res.Add(errorRow.GetExpandoValue("Error No.").ToString());
            res.Add(errorRow.GetExpandoValue("Error Text").ToString());

            for (int i = 0, n = errorRow.Count() - 2; i < n; i++)
            {
                DutErrorViewModel dutError = (DutErrorViewModel)errorRow.GetExpandoValue("TestStation_" + i.ToString());

                if (dutError.ErrorEnabled)
                {
                    res.Add(dutError.ErrorCount > 0 ? dutError.ErrorCount.ToString() : "");
                }
                else
                {
                    res.Add("");
                }
            }

            return res;
        }

        /// <summary>
        /// Writes header rows 0 to 10 in the order CreateTestStations reads them: project name,
        /// display index, project id, test order id, cable id, vibration axis, DUT type, DUT name,
        /// runtime and cycles, last temporary error reset, then the error number and text captions.
        /// Each row starts with a label cell and an empty second cell, so station i lands in column
        /// i + 2.
        /// </summary>
        private StringBuilder BuildStationDataCsvString(StringBuilder stringBuilder, IList<TestStationViewModel> TestStations)
        {
            // Row 0 holds only the project name; its station cells stay empty.
            stringBuilder.Append(ProjectName + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_TEST_STATION + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.TestStationDisplayIndex.ToString() + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_PROJECT_ID + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.ProjectId + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_TESTORDER_ID + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.TestOrderId + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_CABLE_ID + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.CableId + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_VIBRATION_AXIS + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.VibrationAxis + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_DUT_TYPE + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.DutType.Name + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_DUT_NAME + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.DUT.Name + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_RUNTIME_CYCLE_COUNTER + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(station.CombinedTimeAndCycles + Delimiter);
            }
            stringBuilder.AppendLine();

            stringBuilder.Append(Resources.Resources.TXT_TEMP_ERR_COUNT_LAST_RESET + Delimiter + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                // Line breaks inside the reset text become spaces because the importer splits
                // lines on both \n and \r, and a break here would split the row.
                stringBuilder.Append(station.LastTempErrResetString.Replace('\n', ' ') + Delimiter);
            }
            stringBuilder.AppendLine();

            // Row 10 labels the first two columns of the error rows and is left without a closing
            // line break; BuildErrorCountersCsvString adds the break before each error row.
            stringBuilder.Append(Resources.Resources.TXT_ERROR_NUMBER + Delimiter + Resources.Resources.TXT_ERROR_TEXT + Delimiter);
            foreach (TestStationViewModel station in TestStations)
            {
                stringBuilder.Append(Delimiter);
            }

            return stringBuilder;
        }

        /// <summary>
        /// Skips the error number and text cells. Any nonempty station cell counts, because
        /// SingleErrorRowToString leaves zero and disabled counts blank.
        /// </summary>
        private bool RowContainsCountersWithValuesGreaterThanZero(List<string> row)
        {
            for (int i = 2, n = row.Count; i < n; i++)
            {
                if (!string.IsNullOrEmpty(row[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turning \n into \r and dropping empty entries handles \r\n, \n and \r line endings alike
        /// and removes blank lines. At least two lines are required, because the column count comes
        /// from the second line.
        /// </summary>
        private TestStationOverviewCsvData GetCsvResultData(string content)
        {
            content = content.Replace('\n', '\r');
            string[] lines = content.Split(new char[] { '\r' }, StringSplitOptions.RemoveEmptyEntries);
            char separator = ',';
            // The separator is taken from the first line only: a semicolon if it has one (Export
            // writes "; "), else a comma if it has one, otherwise a tab.
            if (lines[0].Contains(";"))
            {
                separator = ';';
            }
            else if (!lines[0].Contains(","))
            {
                separator = '\t';
            }

            int numOfRows = lines.Length;
            // The trailing delimiter leaves one extra field after the last separator, which the
            // minus one drops. For two stations a line like Label; ; 1; 2; splits into five
            // fields, giving four columns: label, blank, station 1 and station 2. Any later line
            // with fewer fields makes values[column] throw IndexOutOfRangeException.
            int numOfColumns = lines[1].Split(separator).Length - 1;
            TestStationOverviewCsvData data = new TestStationOverviewCsvData(numOfRows, numOfColumns);

            for (int row = 0; row < data.NumOfRows; row++)
            {
                string[] values = lines[row].Split(separator);

                for (int column = 0; column < data.NumOfColumns; column++)
                {
                    data.SetValue(row, column, values[column]);
                }
            }

            return data;
        }

        /// <summary>
        /// Requires CreateTestStations to have run on the same data, so that TestStations has an
        /// entry for each station column. Each station gets its own error list and a lookup keyed
        /// by error number.
        /// </summary>
        private void CreateDutErrors(TestStationOverviewCsvData csvResult)
        {
            for (int station = 0; station < csvResult.NumOfStations; station++)
            {
                var dutErrors = GetErrorsForStation(csvResult, station);
                var dutErrorLookup = GetDutErrorDataLookUp(dutErrors);
                TestStations[station].DutErrorData = dutErrors;
                TestStations[station].DutErrorDataLookup = dutErrorLookup;
            }
        }

        /// <summary>
        /// Rebuilds the station list from scratch, one station per station column, reading column
        /// station + 2 of header rows 1 to 9. TestStationIndex is the 1-based column position,
        /// while the display index comes from the file; a non-numeric display index makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        private void CreateTestStations(TestStationOverviewCsvData csvResult)
        {
            TestStations.Clear();
            for (int station = 0; station < csvResult.NumOfStations; station++)
            {
                TestStationViewModel ts = new TestStationViewModel();
                ts.TestStationIndex = station + 1;
                ts.TestStationDisplayIndex = Convert.ToInt32(csvResult.GetValue(1, station + 2));
                ts.ProjectId = csvResult.GetValue(2, station + 2);
                ts.TestOrderId = csvResult.GetValue(3, station + 2);
                ts.CableId = csvResult.GetValue(4, station + 2);
                ts.VibrationAxis = csvResult.GetValue(5, station + 2);
                ts.DutType.Name = csvResult.GetValue(6, station + 2);
                ts.DUT.Name = csvResult.GetValue(7, station + 2);
                // Cycles is zeroed because the file stores only the combined time and cycle text
                // that Export wrote.
                ts.Cycles = 0;
                ts.CombinedTimeAndCycles = csvResult.GetValue(8, station + 2);
                string lastTempErrReset = csvResult.GetValue(9, station + 2);
                ts.LastTempErrReset = Utils.ParseDateAndTime(lastTempErrReset);
                ts.ActiveTestOrder.LeaveConfigMode();
                TestStations.Add(ts);
            }
        }

        private Dictionary<int, DutErrorViewModel> GetDutErrorDataLookUp(ObservableCollection<DutErrorViewModel> errors)
        {
            Dictionary<int, DutErrorViewModel> dict = new Dictionary<int, DutErrorViewModel>();

            foreach (var error in errors)
            {
                // A repeated error number makes Add throw ArgumentException, which aborts the
                // import.
                dict.Add(error.ErrorNumber, error);
            }

            return dict;
        }

        /// <summary>
        /// Column 0 is the error number, column 1 the text and column station + 2 the count. The
        /// text is split at '@': the part before it is the description and the part after it is the
        /// second constructor argument; without '@', the error number text is used instead. The
        /// error is enabled only when the text has no '@' and the number is at least 50, so 60 with
        /// Overheat@X is disabled, 60 with Overheat is enabled, and 40 is always disabled.
        /// </summary>
        private DutErrorViewModel GetError(TestStationOverviewCsvData csvResult, int rowIndex, int station)
        {
            int errorTestStationIndex = station + 2;

            bool errorEnabled = !csvResult.GetValue(rowIndex, 1).Contains('@') && GetValueAsInt(csvResult, rowIndex, 0) >= 50;
            string[] errorText = csvResult.GetValue(rowIndex, 1).Split('@');
            string description = errorText[0];
            string cSharpErrorText = errorText.Length > 1 ? errorText[1] : csvResult.GetValue(rowIndex, 0);

            DutErrorViewModel error = new DutErrorViewModel(description, cSharpErrorText, errorEnabled);
            error.ErrorNumber = GetValueAsInt(csvResult, rowIndex, 0);
            // The imported count serves as both the total and the temporary count.
            error.DutError.ErrorTotalCount = GetValueAsInt(csvResult, rowIndex, errorTestStationIndex);
            error.DutError.ErrorTempCount = error.ErrorTotalCount;
            error.ErrorStateDisabled = true;

            return error;
        }

        /// <summary>
        /// Rows 0 to 10 are the header rows written by BuildStationDataCsvString, so error rows
        /// start at index 11. A file with only header rows gives an empty list, and every station
        /// gets an entry for every error row.
        /// </summary>
        private ObservableCollection<DutErrorViewModel> GetErrorsForStation(TestStationOverviewCsvData csvResult, int station)
        {
            var errors = new ObservableCollection<DutErrorViewModel>();

            for (int errorRowNumber = 11; errorRowNumber < csvResult.NumOfRows; errorRowNumber++)
            {
                errors.Add(GetError(csvResult, errorRowNumber, station));
            }
            return errors;
        }

        /// <summary>
        /// An empty cell reads as 0, which is how Export writes zero and disabled counts. Any other
        /// non-integer text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private int GetValueAsInt(TestStationOverviewCsvData csvResult, int row, int column)
        {
            if (!csvResult.GetValue(row, column).Equals(string.Empty))
            {
                return Convert.ToInt32(csvResult.GetValue(row, column));
            }
            return 0;
        }
    }
}
