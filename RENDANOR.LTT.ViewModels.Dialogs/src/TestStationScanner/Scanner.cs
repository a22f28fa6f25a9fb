using System;
using System.Collections.Generic;
using System.Linq;

namespace RENDANOR.LTT.ViewModels.Dialogs.TestStationScanner
{
    /// <summary>
    /// The scanning protocol. A station code waits for a cable, which then reserves the station;
    /// a cable that is on a station waits for a DUT, which is then mounted there. Codes are told
    /// apart by their prefixes, the longest matching prefix first. The devices of the last scan
    /// stay active until the next scan starts.
    /// </summary>
    public class Scanner
    {
        private enum Kind { Station, Cable, Dut, Unknown }

        private enum State { Idle, WaitingForCable, WaitingForDut }

        private readonly List<TestStationConfigScanResult> _rows = new List<TestStationConfigScanResult>();
        private State _state = State.Idle;
        private TestStationConfigScanResult _currentRow;
        private bool _currentRowIsNew;

        public static string StationPrefix { get; private set; }
        public static string CablePrefix { get; private set; }
        public static string DutPrefix { get; private set; }

        public event Action<string> OnCableAdded;
        public event Action<string> OnDutAdded;
        public event Action OnItemRemoved;

        public Scanner(string stationPrefix, string cablePrefix, string dutPrefix)
        {
            StationPrefix = stationPrefix;
            CablePrefix = cablePrefix;
            DutPrefix = dutPrefix;
        }

        /// <summary>
        /// The live rows: changes of their devices reach whoever shows them.
        /// </summary>
        public List<TestStationConfigScanResult> GetResults() => _rows;

        /// <summary>
        /// Takes the next scanned code. A code that is not expected now throws
        /// InvalidScannerInputException; its message mentions a cable when a cable is expected.
        /// </summary>
        public void AddItem(string code)
        {
            Kind kind = Classify(code);
            switch (_state)
            {
                case State.WaitingForCable:
                    if (kind != Kind.Cable)
                    {
                        throw new InvalidScannerInputException($"'{code}' is not a cable");
                    }
                    Assign(code, row => row.Cable, OnCableAdded);
                    break;
                case State.WaitingForDut:
                    if (kind != Kind.Dut)
                    {
                        throw new InvalidScannerInputException($"'{code}' is not a DUT");
                    }
                    Assign(code, row => row.Dut, OnDutAdded);
                    break;
                default:
                    TestStationConfigScanResult reserved = _rows.FirstOrDefault(row => row.Cable.Name == code);
                    if (kind == Kind.Station)
                    {
                        DeactivateDevices();
                        _currentRow = _rows.FirstOrDefault(row => row.Station.Name == code);
                        _currentRowIsNew = _currentRow == null;
                        if (_currentRowIsNew)
                        {
                            _currentRow = new TestStationConfigScanResult(code);
                            _rows.Add(_currentRow);
                        }
                        _currentRow.Station.IsActive = true;
                        _state = State.WaitingForCable;
                    }
                    else if (kind == Kind.Cable && reserved != null)
                    {
                        DeactivateDevices();
                        _currentRow = reserved;
                        _currentRowIsNew = false;
                        _currentRow.Cable.IsActive = true;
                        _state = State.WaitingForDut;
                    }
                    else
                    {
                        throw new InvalidScannerInputException($"'{code}' is not expected now");
                    }
                    break;
            }
        }

        /// <summary>
        /// Puts the code on the current row; it leaves the row it was on before.
        /// </summary>
        private void Assign(string code, Func<TestStationConfigScanResult, Device> device, Action<string> added)
        {
            TestStationConfigScanResult previous = _rows.FirstOrDefault(row => device(row).Name == code);
            device(_currentRow).Name = code;
            device(_currentRow).IsActive = true;
            _state = State.Idle;
            if (previous == null)
            {
                added?.Invoke(code);
            }
            else if (previous != _currentRow)
            {
                device(previous).Name = string.Empty;
                OnItemRemoved?.Invoke();
            }
        }

        public void DeactivateAllDevices()
        {
            DeactivateDevices();
            _state = State.Idle;
            _currentRow = null;
        }

        /// <summary>
        /// Drops a station scan that is still waiting for its cable; a row it created goes.
        /// </summary>
        public void AbortCurrentScan()
        {
            bool dropRow = _state == State.WaitingForCable && _currentRowIsNew;
            if (dropRow)
            {
                _rows.Remove(_currentRow);
            }
            DeactivateAllDevices();
            if (dropRow)
            {
                OnItemRemoved?.Invoke();
            }
        }

        private void DeactivateDevices()
        {
            foreach (TestStationConfigScanResult row in _rows)
            {
                row.Station.IsActive = row.Cable.IsActive = row.Dut.IsActive = false;
            }
        }

        private static Kind Classify(string code)
        {
            return new[] { Tuple.Create(StationPrefix, Kind.Station), Tuple.Create(CablePrefix, Kind.Cable), Tuple.Create(DutPrefix, Kind.Dut) }
                .Where(prefix => !string.IsNullOrEmpty(prefix.Item1) && code.StartsWith(prefix.Item1))
                .OrderByDescending(prefix => prefix.Item1.Length)
                .Select(prefix => prefix.Item2)
                .DefaultIfEmpty(Kind.Unknown)
                .First();
        }
    }
}
