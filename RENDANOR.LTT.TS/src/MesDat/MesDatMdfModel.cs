/*
 * Writes records as MDF files through the MDF library. Initialize keeps the base folder and opens
 * the library's file manager. CreateTestContainer closes any open file and starts a new one, with
 * a group for each measurement the spec lists. WriteMeasurement then adds a time and value sample
 * to the group of the record's measurement, so only one file is written at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RENDANOR.LTT.MesDat.ObjectModel;
using Vector.Mdf4LibDotNet;

namespace RENDANOR.LTT.MesDat
{
    /// <summary>
    /// One MDF file per test container, at &lt;location&gt;/&lt;ProjectID&gt;/&lt;TestOrderID&gt;/
    /// &lt;DutType&gt;_&lt;DutName&gt;.mf4, with a channel group per measurement (named after it, its
    /// ID in the comment) holding a time channel (seconds since the container was created) and a
    /// value channel. The file is complete once the model is disposed.
    /// </summary>
    public class MesDatMdfModel : IMesDatModel
    {
        /// <summary>
        /// The library objects of one channel group, kept so they can be written to and released.
        /// </summary>
        private class Group
        {
            public IChannelGroup ChannelGroup;
            public IChannel Time, Value;
            public IDataWriter Writer;
        }

        /// <summary>
        /// Keyed by measurement ID and cleared by CloseFile, so it describes only the open file.
        /// </summary>
        private readonly Dictionary<uint, Group> groups = new Dictionary<uint, Group>();
        private string basePath;
        private VMdf4Lib library;
        private IFileManager manager;
        private IFile file;
        private IFactory factory;
        private DateTime start;

        public string DecimalSeparator { get; set; } = ".";

        public void Initialize(string location, ModelDirection direction)
        {
            basePath = location;
            library = new VMdf4Lib();
            manager = library.GetFileManager();
        }

        public string GetPath(TestContainerSpec spec)
        {
            return Path.Combine(basePath, spec.ProjectID, spec.TestOrderID, spec.DutType + "_" + spec.DutName + ".mf4");
        }

        public void CreateTestContainer(TestContainerSpec spec, bool overwrite)
        {
            // Finishes and releases the previous container's file first, so records written
            // afterwards go only to this one.
            CloseFile();
            string path = GetPath(spec);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            ErrorCode errorCode = ErrorCode.eSuccess;
            file = manager.CreateFile(path, 410, ref errorCode, 0u, true, "RENDANOR.LTT.TS");
            if (errorCode != ErrorCode.eSuccess)
            {
                // A failed create stops here, before any group is set up.
                throw new IOException("Cannot create " + path + ": " + errorCode);
            }
            file.SetCommentTextAndFields("LTT measurements of " + spec.DutType + " " + spec.DutName, null, null, spec.ProjectID, spec.TestOrderID, null);
            factory = file.GetFactory();
            foreach (Measurement measurement in spec.Measurements)
            {
                var group = new Group { ChannelGroup = file.CreateChannelGroup(measurement.Name, null, factory.CreateComment("Measurement ID " + measurement.ID)) };
                group.Time = group.ChannelGroup.CreateMasterChannel("time", 0, 64, ChannelDataType.eReal_LE);
                group.Value = group.ChannelGroup.CreateDataChannel(measurement.Name, 8);
                group.Writer = group.ChannelGroup.CreateDataWriter();
                groups[measurement.ID] = group;
            }
            // Taken after the groups exist; the time channel holds seconds since then, so a record
            // 2.5 s later is written as 2.5.
            start = DateTime.Now;
        }

        /// <summary>
        /// Records of measurements the container does not hold are left out.
        /// </summary>
        public void WriteMeasurement(TestContainerSpec spec, MeasurementRecordSet record)
        {
            // The record goes to the file of the last created container, whatever spec is passed.
            if (groups.TryGetValue(record.MeasurementID, out Group group))
            {
                group.Writer.WriteRawValueDouble(group.Time, (record.Time - start).TotalSeconds);
                // A text-only record, which has no value, is written as NaN so the time sample
                // still has a partner.
                group.Writer.WriteRawValueDouble(group.Value, record.Value ?? double.NaN);
                group.Writer.WriteRecord();
            }
        }

        private void CloseFile()
        {
            // Each group's writer and channels are released before the group, and all of them
            // before the factory and the file.
            foreach (Group group in groups.Values)
            {
                group.Writer.Dispose();
                group.Time.Dispose();
                group.Value.Dispose();
                group.ChannelGroup.Dispose();
            }
            groups.Clear();
            factory?.Dispose();
            file?.Dispose();
            factory = null;
            file = null;
        }

        public void Dispose()
        {
            // Closing the file before the manager and library releases objects in the reverse
            // order of their creation.
            CloseFile();
            manager?.Dispose();
            library?.Dispose();
            manager = null;
            library = null;
        }
    }
}
