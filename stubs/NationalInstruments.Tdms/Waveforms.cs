// Stand-in for National Instruments' TDMS .NET library (namespace NationalInstruments): the
// waveform types that RENDANOR.TDMS.Writer uses, written from its calls.
using System;
using System.Collections.Generic;

namespace NationalInstruments
{
    /// <summary>
    /// Keeps samples in a list that grows through Append, with optional irregular timing that must
    /// match the sample count.
    /// </summary>
    public class AnalogWaveform<T>
    {
        internal readonly List<T> Samples;

        /// <summary>
        /// Unlike the library's AnalogWaveform, which creates sampleCount samples, this stub only
        /// reserves capacity, so SampleCount is zero until Append adds values.
        /// </summary>
        public AnalogWaveform(int sampleCount)
        {
            Samples = new List<T>(sampleCount);
        }

        private WaveformTiming timing;

        /// <summary>Irregular timing needs one time stamp per sample.</summary>
        public WaveformTiming Timing
        {
            get => timing;
            set
            {
                if (value != null && value.TimeStamps.Length != SampleCount)
                {
                    throw new ArgumentException("The number of time stamps does not match the number of samples.");
                }
                timing = value;
            }
        }

        public WaveformScaleMode ScaleMode { get; set; } = WaveformScaleMode.None;

        public string ChannelName { get; set; }

        public int SampleCount => Samples.Count;

        public void Append(T[] values)
        {
            if (values != null)
            {
                Samples.AddRange(values);
            }
        }

        public T[] GetRawData() => Samples.ToArray();
    }

    public class WaveformTiming
    {
        public DateTime[] TimeStamps { get; private set; }

        public static WaveformTiming CreateWithIrregularInterval(DateTime[] timeStamps)
        {
            return new WaveformTiming { TimeStamps = (DateTime[])timeStamps.Clone() };
        }
    }

    /// <summary>None is one shared instance: callers compare scale modes by reference.</summary>
    public class WaveformScaleMode
    {
        public static readonly WaveformScaleMode None = new WaveformScaleMode(false, 1, 0);

        private WaveformScaleMode(bool isLinear, double gain, double offset)
        {
            IsLinear = isLinear;
            Gain = gain;
            Offset = offset;
        }

        public bool IsLinear { get; }
        public double Gain { get; }
        public double Offset { get; }

        public static WaveformScaleMode CreateLinearMode(double gain, double offset)
        {
            return new WaveformScaleMode(true, gain, offset);
        }

        /// <summary>Scaled value: gain * raw + offset.</summary>
        public double Scale(double raw) => IsLinear ? Gain * raw + Offset : raw;
    }

    public struct PrecisionDateTime
    {
        public PrecisionDateTime(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; }

        public override string ToString() => DateTime.ToString("o");
    }
}
