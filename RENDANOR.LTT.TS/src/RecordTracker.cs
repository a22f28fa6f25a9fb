using RENDANOR.LTT.Config;
using System;
using System.Collections.Generic;

namespace RENDANOR.LTT.TS
{
    /// <summary>
    /// Within the current interval each result (step and signal) is recorded once. A new interval
    /// starts when the configured one has run out or the station reports a TCC change.
    /// </summary>
    public class RecordTracker
    {
        private readonly TimeSpan interval;
        private readonly HashSet<string> persisted = new HashSet<string>();
        private DateTime intervalStart = DateTime.Now;

        public RecordTracker(LttDataRecordingConfig config)
        {
            interval = TimeSpan.FromSeconds(config.RecordingIntervalSeconds);
        }

        private static string Key(MeasurementRecordSetFactory factory) => factory.StepId + "|" + factory.Signal;

        public void CheckForTrackerReset(MeasurementRecordSetFactory factory)
        {
            if (factory.TccChange || DateTime.Now - intervalStart >= interval)
            {
                persisted.Clear();
                intervalStart = DateTime.Now;
            }
        }

        public bool CanResultDataBePersisted(MeasurementRecordSetFactory factory) => !persisted.Contains(Key(factory));

        public void SetResultAlreadyPersistedInCurrentInterval(MeasurementRecordSetFactory factory) => persisted.Add(Key(factory));
    }
}
