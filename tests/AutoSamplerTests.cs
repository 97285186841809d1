/*
 * Drives the DSC autosampler node and the multi-sample instrument against a DscDeviceStandIn, then
 * checks the commands it received, the node's properties and the instrument log. Each test
 * connects an instrument, reaches its device through Stand or builds the device first, publishes
 * statuses through it and calls the node. Refusals are armed with Fail on a command key, a result
 * and an error code before the call that should meet them. Pan and lid moves are told apart only
 * by their command keys, and Moves folds them into a compact trace. Lid commands are awaited with
 * Eventually, so OpenLid is handed the number of lid moves already expected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupportComms;
using CalroVex.MercuryDeviceSupport;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Jobs 18 to 20: the autosamplers and the multi-sample instrument.</summary>
    public class AutoSamplerTests
    {
        /// <summary>
        /// These keys are matched against the Key of each received command by Moves, OpenLid and
        /// the counts, so a key that does not match makes those checks see zero moves.
        /// </summary>
        private const string MovePan = "MercuryCmdASMovePanAction";
        private const string MoveLid = "MercuryCmdASMoveLidAction";

        /// <summary>
        /// The cast throws InvalidCastException when the instrument's autosampler is not a
        /// DSCASNode; the multi-sample node is also passed to OpenLid as a DSCASNode.
        /// </summary>
        private static DSCASNode AutoSampler(DSCInstrument instrument)
        {
            return (DSCASNode)instrument.AutoSampler;
        }

        /// <summary>Waits for the lid moves made so far to reach the instrument, then opens the lid.</summary>
        private static void OpenLid(DSCASNode autoSampler, DscDeviceStandIn device, int movesSoFar)
        {
            // Waiting first for the earlier lid moves means the second count can only be reached
            // by this opening; after LoadSample, for example, movesSoFar is 1 (the close), so the
            // lid is set once that close arrives and the wait ends at 2.
            Eventually(() => Count(device, MoveLid) == movesSoFar, "lid moves");
            // Setting the property is what sends the lid command, as the count rising by one
            // shows.
            autoSampler.LidStatus = MercuryMoveLidState.Open;
            Eventually(() => Count(device, MoveLid) == movesSoFar + 1, "lid opened");
        }

        private static string Moves(DscDeviceStandIn device)
        {
            // Keeps received order and skips every other command; a pan moved from 3 to 500 and
            // then a lid close gives "3>500 lid:Close".
            return string.Join(" ", device.Received.Where(c => c.Key == MovePan || c.Key == MoveLid)
                .Select(c => c.Key == MovePan ? c.Values["FromLocation"] + ">" + c.Values["ToLocation"] : "lid:" + c.Values["MoveLid"]));
        }

        [Fact]
        public void SamplesAndReferenceAreLoadedAndUnloaded()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var autoSampler = AutoSampler(instrument);
            // The published status is the only source of the return locations 7 and 8 that the
            // unloads use below.
            device.Publish(new MercuryASStatus { TrayPresent = true, SampleReturnLocation = 7, ReferenceReturnLocation = 8, LidStatus = MercuryMoveLidState.Open });
            Assert.Equal(MercuryMoveLidState.Open, autoSampler.LidStatus);
            Assert.Equal(7, autoSampler.SampleReturnLocation);
            Assert.Equal(8, autoSampler.ReferenceReturnLocation);

            Assert.True(autoSampler.LoadSample(3));
            OpenLid(autoSampler, device, 1);
            Assert.True(autoSampler.UnloadSample());
            // Three lid moves so far: the close after the load, the opening, and the close after
            // the unload.
            OpenLid(autoSampler, device, 3);
            Assert.True(autoSampler.LoadReference(4));
            OpenLid(autoSampler, device, 5);
            var done = new ManualResetEventSlim();
            var result = false;
            // UnloadReference reports through a callback as well as its return value; the test
            // waits up to 5000 ms for that callback and then requires it to have reported true.
            Assert.True(autoSampler.UnloadReference(ok => { result = ok; done.Set(); }));
            Assert.True(done.Wait(5000));

            Assert.True(result);
            // Seven lid moves: a close after each of the four pan moves and the three openings
            // between them.
            Eventually(() => Count(device, MoveLid) == 7, "lid closed");
            // Each unload goes back to the published return location, 7 for the sample and 8 for
            // the reference, and every pan move is followed by a lid close.
            Assert.Equal("3>500 lid:Close lid:Open 500>7 lid:Close lid:Open 4>501 lid:Close lid:Open 501>8 lid:Close", Moves(device));
        }

        [Fact]
        public void ReturnLocationZeroOnlyClosesTheLidAndRefusedMovesKeepItOpen()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var autoSampler = AutoSampler(instrument);
            // No status is published in this test, so both return locations are left at zero.
            OpenLid(autoSampler, device, 0);

            Assert.True(autoSampler.UnloadSample());
            // With return location zero, unloading sends no pan move, only a close, which makes
            // two lid moves with the earlier opening.
            Eventually(() => autoSampler.LidStatus == MercuryMoveLidState.Close && Count(device, MoveLid) == 2, "lid closed");
            OpenLid(autoSampler, device, 2);
            // From here on every pan move is refused with error code 310.
            device.Fail(MovePan, InstrumentCommandResult.Failed, 310);
            Assert.False(autoSampler.LoadSample(3));
            Assert.False(autoSampler.LoadReference(3));

            Assert.Equal(MercuryMoveLidState.Open, autoSampler.LidStatus);
            // Both refused loads still sent their pan move, and neither closed the lid, which
            // stays Open.
            Assert.Equal(2, Count(device, MovePan));
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Cannot send close lid command"));
        }

        [Fact]
        public void RefusedLidMoveGoesBack()
        {
            var instrument = Connect();
            Stand(instrument).Fail(MoveLid, InstrumentCommandResult.Failed, 1);
            var autoSampler = AutoSampler(instrument);

            // The refused command does not change the value read back straight away; the node goes
            // back to Close only after the refusal arrives.
            autoSampler.LidStatus = MercuryMoveLidState.Open;

            Assert.Equal(MercuryMoveLidState.Open, autoSampler.LidStatus);
            Eventually(() => autoSampler.LidStatus == MercuryMoveLidState.Close, "lid reverted");
        }

        [Fact]
        public void ResetHomesEachAxisThenClearsThePanStatusAndClosesTheLid()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var autoSampler = AutoSampler(instrument);
            OpenLid(autoSampler, device, 0);
            var results = new List<bool>();

            // Callbacks add under a lock because they may run on a thread other than the test's.
            autoSampler.Reset(ok => { lock (results) { results.Add(ok); } });
            Eventually(() => { lock (results) { return results.Count == 1; } }, "reset");
            // The second reset is refused on its first homing command.
            device.Fail("MercuryCmdASSingleAxisResetHomeAction", InstrumentCommandResult.Failed, 1);
            autoSampler.Reset(ok => { lock (results) { results.Add(ok); } });
            Eventually(() => { lock (results) { return results.Count == 2; } }, "refused reset");

            Assert.Equal(new[] { true, false }, results);
            var homed = device.Received.Where(c => c.Key == "MercuryCmdASSingleAxisResetHomeAction").Select(c => c.Values["MotorResetHome"]);
            // The first reset homes Z, X, Y and Grip in that order; the refused reset sends only
            // Z, so a refusal stops the sequence at the first axis.
            Assert.Equal(new object[] { MotorSelection.Z, MotorSelection.X, MotorSelection.Y, MotorSelection.Grip, MotorSelection.Z }, homed);
            // Only the successful reset sent the command with this id.
            Assert.Equal(1, device.Received.Count(c => c.Id == 0x0101200F));
            Assert.Equal(MercuryMoveLidState.Close, autoSampler.LidStatus);
        }

        [Fact]
        public void StatusesAreKeptAndTheHeartbeatSaysWhetherToContinueOnError()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var autoSampler = AutoSampler(instrument);
            // These objects are later compared by reference, so the node must keep the published
            // instances rather than copies.
            var service = new DscASamplerServiceStatus();
            var status = new MercuryASStatus { TrayPresent = true };

            device.Publish(service);
            device.Publish(status);
            Assert.False(autoSampler.ContinueSequenceOnError);
            // ContinueSequenceOnError is false until this heartbeat arrives and true after it.
            device.Publish(new MercuryHeartbeatStatus { Id = 0x01022002, Reserved3 = 0x0C });

            Assert.Same(service, autoSampler.ServiceStatus);
            Assert.Same(status, autoSampler.AsStatus);
            Assert.True(autoSampler.TrayPresent);
            Assert.True(autoSampler.ContinueSequenceOnError);
        }

        [Fact]
        public void ManufacturingDefaultsBecomeTheUserCalibration()
        {
            // The device is built before the instrument so that its calibration sets are filled
            // before connecting, when the node first reads the Active set.
            var device = new DscDeviceStandIn();
            var old = new AutoSamplerPositionData();
            var defaults = new AutoSamplerPositionData();
            device.CalibrationPoints[CalibrationSet.Active] = old;
            device.CalibrationPoints[CalibrationSet.ManufacturingDefaults] = defaults;
            var autoSampler = AutoSampler(Connected(new DSCInstrument(device)));
            Assert.Same(old, autoSampler.UserCalibrationPoints);

            Assert.True(autoSampler.ApplyMfgDefaultsToUserCalibration());

            Assert.Same(defaults, autoSampler.UserCalibrationPoints);
            var given = new AutoSamplerPositionData();
            var givenMulti = new DscMultiSampleAutoSamplerPositionData();
            // Which user points are replaced depends on the argument's type: plain position data
            // or multi-sample position data.
            Assert.True(autoSampler.ApplyCalPointsToUserCalibration(given));
            Assert.True(autoSampler.ApplyCalPointsToUserCalibration(givenMulti));
            Assert.Same(given, autoSampler.UserCalibrationPoints);
            Assert.Same(givenMulti, autoSampler.UserMultiSampleCalibrationPoints);
        }

        [Fact]
        public void ActiveCalFlashCompletionRereadsTheUserPoints()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var points = new AutoSamplerPositionData();
            device.CalibrationPoints[CalibrationSet.Active] = points;

            // Completing the action with this id makes the node read the Active set again, now
            // holding points.
            device.CompleteAction(0x01012012);

            Assert.Same(points, AutoSampler(instrument).UserCalibrationPoints);
        }

        [Fact]
        public void RefusedCalibrationStepsAnswerFalse()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var autoSampler = AutoSampler(instrument);

            // The armed failure answers the get of stored calibrations, so applying the defaults
            // fails before anything is set.
            device.Fail("MercuryAutoSamplerGetStoredCalibrations", InstrumentCommandResult.Failed, 1);
            Assert.False(autoSampler.ApplyMfgDefaultsToUserCalibration());
            device.Fail("MercuryAutoSamplerSetStoredCalibrations", InstrumentCommandResult.Failed, 1);
            device.Fail("DscMultiSampleAutoSamplerSetStoredCalibrations", InstrumentCommandResult.Failed, 1);
            Assert.False(autoSampler.ApplyCalPointsToUserCalibration(new AutoSamplerPositionData()));
            Assert.False(autoSampler.ApplyCalPointsToUserCalibration(new DscMultiSampleAutoSamplerPositionData()));
            // Armed outcomes stay in effect until replaced, so both set commands are turned back
            // to Success here and the next two failures can only come from
            // MercuryAutoSamplerSetActiveCalFlash.
            device.Fail("MercuryAutoSamplerSetStoredCalibrations", InstrumentCommandResult.Success, 0);
            device.Fail("DscMultiSampleAutoSamplerSetStoredCalibrations", InstrumentCommandResult.Success, 0);
            device.Fail("MercuryAutoSamplerSetActiveCalFlash", InstrumentCommandResult.Failed, 1);
            Assert.False(autoSampler.ApplyCalPointsToUserCalibration(new AutoSamplerPositionData()));
            Assert.False(autoSampler.ApplyCalPointsToUserCalibration(new DscMultiSampleAutoSamplerPositionData()));

            var log = string.Join("\n", instrument.Log.Lines);
            // Each log line belongs to one refused step: the get, the plain set, the multi-sample
            // set and the active cal flash.
            Assert.Contains("Failed to get the Mfg defaults", log);
            Assert.Contains("Failed to set the Mfg defaults to the instrument", log);
            Assert.Contains("Failed to set the autosampler cal multisample points", log);
            Assert.Contains("Failed to set the Mfg defaults to the instruments", log);
        }

        private static DSCMultiSampleInstrument MultiSample(out DscDeviceStandIn device)
        {
            device = new DscDeviceStandIn();
            var instrument = Connected(new DSCMultiSampleInstrument(device));
            // The extended status supplies return locations 11, 12 and 13 for samples A to C and
            // 14 for the reference, read back by the first multi-sample test.
            device.Publish(new DscASExtendedStatus { SampleAReturnLocation = 11, SampleBReturnLocation = 12, SampleCReturnLocation = 13, RefReturnLocation = 14 });
            return instrument;
        }

        [Fact]
        public void MultiSampleInstrumentLoadsAndUnloadsSamples()
        {
            DscDeviceStandIn device;
            var instrument = MultiSample(out device);
            var autoSampler = Assert.IsType<DSCMultiSampleASNode>(instrument.AutoSampler);
            Assert.Equal(11, autoSampler.SampleReturnLocation);
            Assert.Equal(12, autoSampler.SampleBReturnLocation);
            Assert.Equal(13, autoSampler.SampleCReturnLocation);
            Assert.Equal(14, autoSampler.ReferenceReturnLocation);
            OpenLid(autoSampler, device, 0);

            // With 0 as the second location the trace shows 521>12, a move back to sample B's
            // return location, while 1, 3 and 4 move to 520, 522 and 519.
            Assert.True(autoSampler.LoadSamples(1, 0, 3, 4));
            OpenLid(autoSampler, device, 2);
            // UnloadAllSamples moves the three sample positions back to 11, 12 and 13 and leaves
            // the reference where it is.
            Assert.True(autoSampler.UnloadAllSamples());
            OpenLid(autoSampler, device, 4);
            Assert.True(autoSampler.LoadPan(5, 521, true));
            OpenLid(autoSampler, device, 6);
            Assert.True(autoSampler.UnloadPan(521, 5));
            Eventually(() => Count(device, MoveLid) == 8, "lid closed");

            // Every multi-move ends with a single lid close, and each starts after the lid was
            // opened by OpenLid.
            Assert.Equal("lid:Open 1>520 521>12 3>522 4>519 lid:Close lid:Open 520>11 521>12 522>13 lid:Close lid:Open 5>521 lid:Close lid:Open 521>5 lid:Close", Moves(device));
        }

        [Fact]
        public void MultiSampleMovesTolerateMissingPans()
        {
            DscDeviceStandIn device;
            var autoSampler = (DSCMultiSampleASNode)MultiSample(out device).AutoSampler;

            device.Fail(MovePan, InstrumentCommandResult.Failed, 310);
            // Error code 310 still lets LoadPan, UnloadPan and LoadReference answer true.
            Assert.True(autoSampler.LoadPan(1, 520, false));
            Assert.True(autoSampler.UnloadPan(520, 1));
            Assert.True(autoSampler.LoadReference(1));
            device.Fail(MovePan, InstrumentCommandResult.Failed, 303);
            // Code 303 is accepted only by UnloadReference; the three calls below answer false
            // with it.
            Assert.True(autoSampler.UnloadReference());
            Assert.False(autoSampler.LoadPan(1, 520, false));
            Assert.False(autoSampler.UnloadPan(520, 1));
            Assert.False(autoSampler.LoadReference(1));
            device.Fail(MovePan, InstrumentCommandResult.Failed, 308);
            // Code 308 is also accepted by UnloadReference, but code 1 is not.
            Assert.True(autoSampler.UnloadReference());
            device.Fail(MovePan, InstrumentCommandResult.Failed, 1);
            Assert.False(autoSampler.UnloadReference());
            var before = Count(device, MovePan);
            Assert.False(autoSampler.LoadSamples(1, 2, 3, 4));
            Assert.False(autoSampler.UnloadAllSamples());
            // LoadSamples and UnloadAllSamples each stop after their first refused pan move, so
            // together they add only two moves.
            Assert.Equal(before + 2, Count(device, MovePan));
        }

        [Fact]
        public void MultiSampleInstrumentUsesTheMultiSampleSignals()
        {
            DscDeviceStandIn device;
            var instrument = MultiSample(out device);
            var cortex = (DSCCortexNode)instrument.DscCortex;

            Assert.True(instrument.IsMultiSample);
            Assert.Equal(SignalLists.FundamentalMultiListCommon, cortex.GetBasicSignals());
            Assert.Equal(SignalLists.MsExtendedSignalsCommon, cortex.GetExtendedSignals());
            Assert.Equal(SignalLists.MsModulatedBasicSignals, cortex.GetModulatedBasicSignals());
            Assert.Equal(SignalLists.MsModulatedExtendedSignals, cortex.GetModulatedExtendedSignals());
            Assert.Equal((int)DSCSignalIds.TzcTemperature, instrument.GetTemperatureEnum());
            Assert.Equal(SignalLists.MsManufacturingSignals, instrument.MfgSignals);
            // A StandardRamp procedure on the multi-sample instrument takes its signal section
            // from the multi-sample fundamental list.
            Assert.Equal(SignalLists.FundamentalMultiListCommon, instrument.GetProcedureOfType(MercuryProcedureType.StandardRamp, 400, -90).SignalSection);
        }
    }
}
