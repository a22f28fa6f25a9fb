namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationOverview
{
    /// <summary>
    /// The cells of an overview file. Columns 0 and 1 hold the error number and text, the others
    /// one station each. Values are trimmed when set, since cells are written with "; ".
    /// </summary>
    public class TestStationOverviewCsvData
    {
        private readonly string[,] _values;

        public TestStationOverviewCsvData(int numOfRows, int numOfColumns)
        {
            _values = new string[numOfRows, numOfColumns];
        }

        public int NumOfRows => _values.GetLength(0);
        public int NumOfColumns => _values.GetLength(1);
        public int NumOfStations => NumOfColumns - 2;

        public string GetValue(int row, int column) => _values[row, column];

        public void SetValue(int row, int column, string value) => _values[row, column] = value?.Trim();
    }
}
