/*
 * Builds one TdmsFileDescription through a series of calls. Channel groups, scalings and
 * properties are appended in call order, while file properties are set as a whole. There is one
 * AddProperty overload per value type, each handing its value to the TdmsProperty constructor of
 * that type, so the caller picks the type by the argument it passes.
 */
using System;
using RENDANOR.EventMessaging.GenericSubscriber;
using System.Collections.Generic;

namespace MesSyStreaming.TestStandInterface
{
    public class TdmsFileLvFacade
    {
        private TdmsFileDescription tdmsFileDescription = new TdmsFileDescription();

        /// <summary>
        /// Returns the same instance each time, so calls made after this still change it.
        /// </summary>
        public TdmsFileDescription GetTdmsFileDescription()
        {
            return tdmsFileDescription;
        }


        /// <summary>
        /// The channel list is passed on as given, for example the one
        /// TdmsChannelList.GetTdmsChannels returns.
        /// </summary>
        public void AddChannelGroup(string Name, string Description, List<TdmsChannel> tdmsChannels)
        {
            tdmsFileDescription.ChannelGroups.Add(new TdmsChannelGroup(Name, Description, tdmsChannels));
        }

        public void AddFileProperties(string filePath, string fileType, string Name, string Description, string Title, string Author, long maxFileSizeInMegaByte)
        {
            // A second call replaces the first. maxFileSizeInMegaByte is passed on unconverted,
            // whereas AsciiFileProperties converts its size to bytes.
            tdmsFileDescription.FileProperties = new TdmsFileProperties(filePath, fileType, Name, Description, Title, Author, maxFileSizeInMegaByte);
        }

        public void AddScaling(string ChannelGroupName, string ChannelName, double Gain, double Offset)
        {
            // The group and channel are named by string. Nothing here checks that they match an
            // added group or channel.
            tdmsFileDescription.Scaling.Add(new TdmsChannelScaling(ChannelGroupName, ChannelName, Gain, Offset));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, DateTime PropertyValue)
        {
            // Each overload adds one property for the named group and channel. The overloads below
            // differ only in the value type.
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, bool PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, double PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, float PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, string PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, sbyte PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, short PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, int PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, long PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, byte PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, ushort PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, uint PropertyValue)
        {
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }

        public void AddProperty(string ChannelGroupName, string ChannelName, string PropertyName, ulong PropertyValue)
        {
            // Together the overloads cover signed and unsigned 8- to 64-bit integers, plus float,
            // double, bool, string and DateTime.
            tdmsFileDescription.TdmsProperties.Add(new TdmsProperty(ChannelGroupName, ChannelName, PropertyName, PropertyValue));
        }


    }
}
