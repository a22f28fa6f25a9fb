using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RENDANOR.Common;
using RENDANOR.LTT.Model.EF;

namespace RENDANOR.LTT.ViewModels.TestStation
{
    /// <summary>
    /// One test station: what runs on it and its error counters.
    /// </summary>
    public class TestStationViewModel
    {
        private string _cableId = string.Empty;

        public int TestStationIndex { get; set; }
        public int TestStationDisplayIndex { get; set; }
        public string ProjectId { get; set; }
        public string TestOrderId { get; set; }

        public string CableId
        {
            get => _cableId;
            set => _cableId = value ?? string.Empty;
        }

        public string VibrationAxis { get; set; }
        public DutType DutType { get; } = new DutType();
        public DUT DUT { get; } = new DUT();
        public long Cycles { get; set; }
        public string CombinedTimeAndCycles { get; set; }
        public TestOrderViewModel ActiveTestOrder { get; } = new TestOrderViewModel();

        /// <summary>
        /// When the temporary error counters were last reset; DateTime.MinValue: never.
        /// </summary>
        public DateTime LastTempErrReset { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Date and time on two lines; empty when never reset.
        /// </summary>
        public string LastTempErrResetString => LastTempErrReset == DateTime.MinValue ? string.Empty
            : LastTempErrReset.ToString(Utils.DateFormat, System.Globalization.CultureInfo.InvariantCulture) + "\n" + LastTempErrReset.ToString(Utils.TimeFormat, System.Globalization.CultureInfo.InvariantCulture);

        public ObservableCollection<DutErrorViewModel> DutErrorData { get; set; } = new ObservableCollection<DutErrorViewModel>();
        public Dictionary<int, DutErrorViewModel> DutErrorDataLookup { get; set; } = new Dictionary<int, DutErrorViewModel>();
    }
}
