/*
 * Writes records as text lines to the file of their container. Initialize sets the base folder,
 * CreateTestContainer creates or empties a file, and WriteMeasurement appends to it, adding the
 * header first when the file is missing or empty. Line, Format and Text turn values into fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RENDANOR.LTT.MesDat.ObjectModel;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// One CSV file per test container, at &lt;location&gt;/&lt;ProjectID&gt;/&lt;TestOrderID&gt;/
    /// &lt;DutType&gt;_&lt;DutName&gt;.csv: a header line, written once, then a line per record.
    /// The step's dynamic columns, which differ between steps, share the last field as
    /// name=value pairs separated by '|'. Numbers use the decimal separator; fields are
    /// separated by ';' (',' when the decimal separator is ';').
    /// </summary>
    public class MesDatCsvModel : IMesDatModel
    {
        private string basePath;

        public string DecimalSeparator { get; set; } = ".";

        /// <summary>
        /// Keeps numbers from being split: with decimal separator ',' fields use ';', and with ';'
        /// they use ','.
        /// </summary>
        private string FieldSeparator => DecimalSeparator == ";" ? "," : ";";

        public void Initialize(string location, ModelDirection direction)
        {
            basePath = location;
            Directory.CreateDirectory(location);
        }

        public string GetPath(TestContainerSpec spec)
        {
            return Path.Combine(basePath, spec.ProjectID, spec.TestOrderID, spec.DutType + "_" + spec.DutName + ".csv");
        }

        public void CreateTestContainer(TestContainerSpec spec, bool overwrite)
        {
            string path = GetPath(spec);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Emptying the file rather than deleting it makes the next WriteMeasurement write the
            // header again.
            if (overwrite || !File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
        }

        public void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            string path = GetPath(spec);
            var text = new StringBuilder();
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                // Header names come from this record's column keys, so later records are expected
                // to carry the same columns in the same order.
                text.AppendLine(Line(new object[] { "Time", "MeasurementID", "Measurement", "Value", "Text", "Status" }.Concat(record.Columns.Select(c => c.Key)).Concat(new[] { "DynamicColumns" })));
            }
            // The dynamic columns are joined into one field, such as Gain=2,5|Mode=A when the
            // decimal separator is ','; Format quotes that field if it holds the field separator.
            text.AppendLine(Line(new object[] { record.Time, record.MeasurementID, record.MeasurementName, record.Value, record.Text, record.Status }.Concat(record.Columns.Select(c => c.Value))
                .Concat(new[] { string.Join("|", record.DynamicColumns.Select(c => c.Key + "=" + Text(c.Value))) })));
            File.AppendAllText(path, text.ToString());
        }

        private string Line(IEnumerable<object> values)
        {
            return string.Join(FieldSeparator, values.Select(Format));
        }

        private string Format(object value)
        {
            string text = Text(value);
            // A field holding the separator or a quote is quoted and its quotes doubled: a"b
            // becomes "a""b".
            return text.Contains(FieldSeparator) || text.Contains("\"") ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
        }

        private string Text(object value)
        {
            if (value is DateTime time)
            {
                return time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            }
            if (value is double || value is float)
            {
                // The round-trip format keeps every digit; 2.5 with separator ',' becomes 2,5.
                return Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture).Replace(".", DecimalSeparator);
            }
            // Null becomes an empty field.
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        public void Dispose()
        {
        }
    }
}
