/*
 * Checks that each conversion kind turns the same raw record values into the expected physical
 * values after a file round trip. Every numeric conversion channel is a 16-bit unsigned integer at
 * byte 0, sharing the bytes written through raw. Every text conversion channel is a UTF-8 VLSD
 * channel at byte 2, like key. So one raw write and one key write per record feed all of them.
 * After reading back, the test checks stored conversion metadata, then that a malformed formula is
 * rejected with an error code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace Vector.Mdf4LibDotNet.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// Covers table hits, range edges and 10, which lies outside most tables.
        /// </summary>
        private static readonly long[] Raw = { 0, 1, 2, 5, 10 };
        /// <summary>
        /// Repeats a and includes c and z, which only some text tables know, so both defaults and
        /// pass-through are exercised.
        /// </summary>
        private static readonly string[] Keys = { "a", "b", "c", "a", "z" };

        [Fact]
        public void EveryConversionComputesPhysicalFromRawValues()
        {
            using (var mdf = new Mdf())
            {
                // Linear arguments are factor then offset: (2, 1) gives 2·X + 1, so raw 5 becomes
                // 11.
                var numeric = new Dictionary<string, Func<IFactory, IConversion>>
                {
                    ["identity"] = f => f.CreateIdentityConversion(),
                    ["linear"] = f => f.CreateLinearConversion(2, 1, null),
                    ["rational"] = f => f.CreateRationalConversion(new double[] { 1, 0, 0, 0, 0, 1 }, ConversionType.eRational, null),
                    ["polynomial"] = f => f.CreateRationalConversion(new double[] { -1, 0, 0, -1, 0, 0 }, ConversionType.ePolynomial, null),
                    ["algebraic"] = f => f.CreateAlgebraicConversion("sqrt(X) * 2 + 1", null),
                    ["interpolated"] = f => f.CreateValue2ValueConversion(new[] { new Value2Value(0, 0), new Value2Value(10, 100) }, true, null),
                    ["nearest"] = f => f.CreateValue2ValueConversion(new[] { new Value2Value(0, 0), new Value2Value(10, 100) }, false, null),
                    ["ranges"] = f => f.CreateValueRange2ValueConversion(new[] { new ValueRange2Value(0, 4, 1), new ValueRange2Value(5, 9, 2) }, -1, null),
                    ["status"] = f => f.CreateStatusStringTableConversion(new[] { new Value2Text(5, "five") }, f.CreateLinearConversion(2, 0, null)),
                    ["partial"] = f => f.CreatePartialConversion(new[] { new ValueRange2TextOrConversion(0, 1, "small"), new ValueRange2TextOrConversion(2, 5, f.CreateLinearConversion(10, 0, null)) }, new TextOrConversion("big")),
                    ["texts"] = f => f.CreateValue2TextConversion(new[] { new Value2Text(1, "one"), new Value2Text(2, "two") }, "many"),
                    ["rangeTexts"] = f => f.CreateValueRange2TextConversion(new[] { new ValueRange2Text(0, 1, "low"), new ValueRange2Text(2, 9, "mid") }, "high"),
                };
                var text = new Dictionary<string, Func<IFactory, IConversion>>
                {
                    ["text2value"] = f => f.CreateText2ValueConversion(new[] { new Text2Value("a", 1), new Text2Value("b", 2) }, -1, null),
                    ["text2text"] = f => f.CreateText2TextConversion(new[] { new Text2Text("a", "A"), new Text2Text("c", "C") }, null),
                };
                using (IFile file = mdf.Create("conversions.mf4"))
                using (IFactory factory = file.GetFactory())
                {
                    IChannelGroup group = file.CreateChannelGroup("G", null, null);
                    IChannel raw = group.CreateDataChannel("raw", 0, 16, ChannelDataType.eInteger_Unsigned_LE);
                    IChannel key = group.CreateVLSDChannel("key", 2, ChannelDataType.eString_UTF8);
                    foreach (var c in numeric)
                    {
                        group.CreateDataChannel(c.Key, 0, 16, ChannelDataType.eInteger_Unsigned_LE, null, null, c.Value(factory));
                    }
                    foreach (var c in text)
                    {
                        group.CreateVLSDChannel(c.Key, 2, ChannelDataType.eString_UTF8, null, null, c.Value(factory), null, ChannelFlags.eFlagUnspecified, 0);
                    }
                    using (IDataWriter writer = group.CreateDataWriter())
                    {
                        for (int i = 0; i < Raw.Length; i++)
                        {
                            writer.WriteRawValueInt64(raw, Raw[i]);
                            writer.WriteRawValueByteArray(key, Encoding.UTF8.GetBytes(Keys[i]));
                            writer.WriteRecord();
                        }
                    }
                }

                using (IFile file = mdf.Manager.OpenFile(mdf["conversions.mf4"]))
                {
                    IChannelGroup group = file.GetChannelGroup(0);
                    // Each call starts a fresh data pointer and asks for up to 10 values; only
                    // five records exist, so five come back.
                    Func<string, double[]> phys = name => group.CreateDataPointer().MultiReadPhysValueDouble(group.GetChannelSet().GetChannelByName(name), 10);
                    Func<string, string[]> texts = name => group.CreateDataPointer().MultiReadPhysValueString(group.GetChannelSet().GetChannelByName(name), 10);
                    Assert.Equal(new double[] { 0, 1, 2, 5, 10 }, phys("identity"));
                    Assert.Equal(new double[] { 1, 3, 5, 11, 21 }, phys("linear"));
                    // Coefficients {1,0,0,0,0,1} reduce the rational to X² / 1, so raw 5 gives 25.
                    Assert.Equal(new double[] { 0, 1, 4, 25, 100 }, phys("rational"));
                    // These polynomial coefficients make the result equal the raw value.
                    Assert.Equal(new double[] { 0, 1, 2, 5, 10 }, phys("polynomial"));
                    Assert.Equal(new[] { 1, 3, 1 + 2 * Math.Sqrt(2), 1 + 2 * Math.Sqrt(5), 1 + 2 * Math.Sqrt(10) }, phys("algebraic"));
                    Assert.Equal(new double[] { 0, 10, 20, 50, 100 }, phys("interpolated"));
                    // Raw 2 is nearer to key 0, and raw 5, equally far from both keys, also maps
                    // to 0; only raw 10 reaches 100.
                    Assert.Equal(new double[] { 0, 0, 0, 0, 100 }, phys("nearest"));
                    // Ranges include both ends: 4 falls in [0, 4] and gives 1, 5 falls in [5, 9]
                    // and gives 2, and 10 falls in neither, so the default -1 applies.
                    Assert.Equal(new double[] { 1, 1, 1, 2, -1 }, phys("ranges"));
                    // The numeric read applies only the nested linear part, so raw 5 gives 10.
                    Assert.Equal(new double[] { 0, 2, 4, 10, 20 }, phys("status"));
                    // The table is matched on the raw value: raw 5 gives five, while no physical
                    // value (0, 2, 4, 10, 20) equals 5.
                    Assert.Equal(new[] { "0", "2", "4", "five", "20" }, texts("status"));
                    // Raw 0 and 1 hit the text range, raw 2 and 5 go through the nested 10·X
                    // conversion, and raw 10 falls to the default text.
                    Assert.Equal(new[] { "small", "small", "20", "50", "big" }, texts("partial"));
                    Assert.Equal(new[] { "many", "one", "two", "many", "many" }, texts("texts"));
                    Assert.Equal(new[] { "low", "low", "mid", "mid", "high" }, texts("rangeTexts"));
                    // Key a gives 1 and b gives 2; c and z are unmatched and get the default -1.
                    Assert.Equal(new double[] { 1, 2, -1, 1, -1 }, phys("text2value"));
                    // With a null default, the unmatched keys b and z come back unchanged.
                    Assert.Equal(new[] { "A", "b", "C", "A", "z" }, texts("text2text"));

                    IConversion partial = group.GetChannelSet().GetChannelByName("partial").GetConversion();
                    Assert.True(partial.IsPartialConversion());
                    Assert.Equal("big", partial.GetTableDefaultValueTextOrConversion().text);
                    // Stored parameters come back as offset then factor, so
                    // CreateLinearConversion(10, 0) reads as {0, 10}.
                    Assert.Equal(new[] { 0.0, 10.0 }, partial.GetTableEntriesValueRange2TextOrConversion(2)[1].result.conversion.GetParameterValues());
                    IConversion status = group.GetChannelSet().GetChannelByName("status").GetConversion();
                    Assert.Equal(ConversionType.eValue2Text, status.GetStatusStringTableType());
                    Assert.Equal("five", status.GetStatusStringTableEntriesValue2Text(5)[0].result);
                    Assert.Equal("sqrt(X) * 2 + 1", group.GetChannelSet().GetChannelByName("algebraic").GetConversion().GetFormulaText(SyntaxVersion.eSyntaxVersionMDF4));
                    Assert.Equal(-1, group.GetChannelSet().GetChannelByName("ranges").GetConversion().GetTableDefaultValueDouble());
                    // Inverting 2·X + 1 gives 0.5·X − 0.5, returned offset first as {-0.5, 0.5}.
                    Assert.Equal(new[] { -0.5, 0.5 }, group.GetChannelSet().GetChannelByName("linear").GetConversion().GetInverse().GetParameterValues());
                }

                // Starts at success, so the assertion below shows that the failing call set the
                // code.
                ErrorCode errorCode = ErrorCode.eSuccess;
                using (IFile file = mdf.Create("bad.mf4"))
                {
                    // With the ref error-code overload, an unparsable formula yields null rather
                    // than a conversion.
                    Assert.Null(file.GetFactory().CreateAlgebraicConversion("X +* 2", SyntaxVersion.eSyntaxVersionMDF4, null, null, null, ref errorCode));
                    Assert.Equal(ErrorCode.eInvalidArgument, errorCode);
                }
            }
        }
    }
}
