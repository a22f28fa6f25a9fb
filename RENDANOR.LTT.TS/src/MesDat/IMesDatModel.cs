using System;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// A store of measurement data: initialized at a location, it holds test containers (one per
    /// project, test order and DUT) to which measurement records are written.
    /// </summary>
    public interface IMesDatModel : IDisposable
    {
        /// <summary>
        /// The decimal separator of numbers the model writes as text.
        /// </summary>
        string DecimalSeparator { get; set; }

        void Initialize(string location, ModelDirection direction);

        void CreateTestContainer(TestContainerSpec spec, bool overwrite);

        void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record);
    }
}
