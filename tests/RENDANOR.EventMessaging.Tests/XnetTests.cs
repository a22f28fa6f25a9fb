/*
 * Builds one frame definition holding three signals that differ in byte order, sign and type. It
 * then checks that XnetSerializer round-trips the frame through an XML file and that XnetFile
 * finds frames by id and decodes payloads into scaled signal values.
 */
using System.Collections.Generic;
using System.Linq;
using RENDANOR.EventMessaging.GenericSubscriber;
using Xunit;

namespace RENDANOR.EventMessaging.Tests
{
    public class XnetTests
    {
        private static List<XnetFrame> Frames()
        {
            var signals = new XnetSignalList();
            // Intel, unsigned, 12 bits from bit 4, scaled 0.5 + 10.
            signals.AddSignal("Speed", 0, "", 0, 1, 0, 0, 0, 12, 0.5, 10, 4, "km/h");
            // Motorola, signed, 16 bits with the least significant bit at bit 24 (byte 3).
            signals.AddSignal("Torque", 1, "", 0, 0, 0, 0, 0, 16, 1, 0, 24, "Nm");
            // IEEE float in bytes 4..7, Intel.
            signals.AddSignal("Temp", 0, "", 0, 2, 0, 0, 0, 32, 1, 0, 32, "C");
            var frames = new XnetFrameList();
            // Frame 0x100 with an 8-byte length, built from the three signals above.
            frames.AddFrame(signals.GetList(), "Engine", "", 0, new byte[8], 0x100, 8, false, 0, 0.1);
            return frames.GetList();
        }

        [Fact]
        public void SerializerRoundTripsFrames()
        {
            using (var folder = new TempFolder())
            {
                XnetSerializer.SerializeAsXml(Frames(), folder.File("frames.xml"));
                List<XnetFrame> frames = XnetSerializer.DeserializeFromXml(folder.File("frames.xml"));
                Assert.Equal("Engine", frames[0].NameShort);
                Assert.Equal(0x100u, frames[0].ID);
                XnetSignal torque = frames[0].GetSignalByName("Torque");
                Assert.Equal(new object[] { 1u, 0u, 16u, 24u, "Nm" }, new object[] { torque.ByteOrder, torque.DataType, torque.NumberOfBits, torque.StartBit, torque.Unit });
            }
        }

        [Fact]
        public void XnetFileDecodesIntelMotorolaSignedAndScaledSignals()
        {
            var file = new XnetFile();
            file.AddContent(Frames());
            // BitConverter uses the machine's byte order, which on little-endian hosts matches
            // Temp's Intel layout.
            byte[] temp = System.BitConverter.GetBytes(21.5f);
            // Speed raw 0x123 in bits 4..15; Torque -2 (0xFFFE) big-endian in bytes 2..3.
            byte[] payload = { 0x30, 0x12, 0xFF, 0xFE, temp[0], temp[1], temp[2], temp[3] };
            Assert.True(file.ContainsFrame(0x100));
            Assert.False(file.ContainsFrame(0x101));
            Assert.Equal("Engine", file.GetFrameName(0x100));
            // Bytes 0x30 and 0x12 read little-endian give 0x1230; dropping the low 4 bits leaves
            // 0x123 = 291, and 291 * 0.5 + 10 = 155.5.
            Assert.Equal(0x123 * 0.5 + 10, file.GetSignalValue(0x100, "Speed", payload));
            // 0xFFFE read as a signed 16-bit value is -2; a scale of 1 and an offset of 0 leave it
            // unchanged.
            Assert.Equal(-2, file.GetSignalValue(0x100, "Torque", payload));
            // Signals come back in the order they were added, so index 2 is Temp.
            Assert.Equal(new[] { "Speed", "Torque", "Temp" }, file.GetSignalsAndValues(0x100, payload).Select(p => p.Key));
            Assert.Equal(21.5, file.GetSignalsAndValues(0x100, payload)[2].Value);
            // An unknown frame id gives null rather than an empty list.
            Assert.Null(file.GetSignalsAndValues(0x7, payload));
        }
    }
}
