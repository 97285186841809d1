/*
 * Tests DSCInstrumentSettings copying and change notification. Changed builds a settings object
 * with ten values set, which is then written to a binary stream and read back, or cloned, and
 * AssertSame compares the two copies member by member. Further tests check that CopyFrom rejects
 * null and non-settings arguments with different exception types, and that setters raise
 * PropertyChanged with each property's name in the order the properties were set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalroVex.InstrumentMercuryDSC;
using Xunit;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Job 8: DSCInstrumentSettings.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// Every value here differs from the others, so if write and read handle two members in
        /// different orders, the round trip shows a mismatch.
        /// </summary>
        private static DSCInstrumentSettings Changed()
        {
            return new DSCInstrumentSettings
            {
                AutoSamplerEnabled = false,
                Data = 3,
                MinMfgStabilizeRuns = 5,
                MaxMfgStabilizationRuns = 9,
                MfgStabilizationThresholdDeltaTnVLowIso = 1.5f,
                MfgStabilizationThresholdDeltaTnVRamp = 2.5f,
                MfgStabilizationThresholdDeltaTnVHighIso = 3.5f,
                MfgStabilizationThresholdDeltaT0nVLowIso = 4.5f,
                MfgStabilizationThresholdDeltaT0nVRamp = 5.5f,
                MfgStabilizationThresholdDeltaT0nVHighIso = 6.5f
            };
        }

        /// <summary>
        /// Only these ten members are compared, so a member missing from this list goes unchecked
        /// by both round-trip tests.
        /// </summary>
        private static void AssertSame(DSCInstrumentSettings expected, DSCInstrumentSettings actual)
        {
            Assert.Equal(expected.AutoSamplerEnabled, actual.AutoSamplerEnabled);
            Assert.Equal(expected.Data, actual.Data);
            Assert.Equal(expected.MinMfgStabilizeRuns, actual.MinMfgStabilizeRuns);
            Assert.Equal(expected.MaxMfgStabilizationRuns, actual.MaxMfgStabilizationRuns);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaTnVLowIso, actual.MfgStabilizationThresholdDeltaTnVLowIso);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaTnVRamp, actual.MfgStabilizationThresholdDeltaTnVRamp);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaTnVHighIso, actual.MfgStabilizationThresholdDeltaTnVHighIso);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaT0nVLowIso, actual.MfgStabilizationThresholdDeltaT0nVLowIso);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaT0nVRamp, actual.MfgStabilizationThresholdDeltaT0nVRamp);
            Assert.Equal(expected.MfgStabilizationThresholdDeltaT0nVHighIso, actual.MfgStabilizationThresholdDeltaT0nVHighIso);
        }

        [Fact]
        public void BinaryWriteReadsBackEqual()
        {
            var written = Changed();
            var stream = new MemoryStream();
            written.WriteToBinary(new BinaryWriter(stream), 0);
            // Rewinds the stream so the reader starts at the first written byte instead of at the
            // end.
            stream.Position = 0;

            var read = new DSCInstrumentSettings();
            read.ReadFromBinary(new BinaryReader(stream), 0);

            AssertSame(written, read);
        }

        [Fact]
        public void CloneCopiesEveryValue()
        {
            var original = Changed();

            // Clone returns object, so the result is cast back before comparing.
            AssertSame(original, (DSCInstrumentSettings)original.Clone());
        }

        [Fact]
        public void CopyFromRefusesNullAndOtherTypes()
        {
            var settings = new DSCInstrumentSettings();

            Assert.Throws<ArgumentNullException>(() => settings.CopyFrom(null));
            // Assert.Throws needs the exact type, so this passes only if a string gives
            // ArgumentException itself and not a subclass.
            Assert.Throws<ArgumentException>(() => settings.CopyFrom("not settings"));
        }

        [Fact]
        public void SettingAPropertyRaisesPropertyChangedWithItsName()
        {
            var settings = new DSCInstrumentSettings();
            var names = new List<string>();
            settings.PropertyChanged += (sender, e) => names.Add(e.PropertyName);

            settings.AutoSamplerEnabled = false;
            settings.MfgStabilizationThresholdDeltaT0nVRamp = 1f;

            // Sequence equality checks count and order: exactly one event per assignment, in
            // assignment order.
            Assert.Equal(new[] { "AutoSamplerEnabled", "MfgStabilizationThresholdDeltaT0nVRamp" }, names);
        }
    }
}
