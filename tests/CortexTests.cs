/*
 * Tests the DSCCortexNode on connected instruments. It covers settings sent to the device,
 * refusals that roll values back, heat flow licensing, procedure modify and read-back, signal
 * lists, filter constants and calibration tables. Some setters are synchronous and can be asserted
 * on the next line. Others are sent in the background and need Eventually polling. Refusals are
 * scripted with device.Fail on a command key, and the effect is read from the node's properties,
 * its PropertyChanged events or the instrument log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP.Segments;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;
using CalroVex.ThermalResources.Properties;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Jobs 9 to 14: the Cortex node.</summary>
    public class CortexTests
    {
        /// <summary>
        /// Wraps the cast that every test needs, because the Cortex-only members live on
        /// DSCCortexNode.
        /// </summary>
        private static DSCCortexNode Cortex(DSCInstrument instrument)
        {
            return (DSCCortexNode)instrument.DscCortex;
        }

        /// <summary>Changes every Cortex setting that is sent in the background.</summary>
        private static void ChangeAsyncSettings(DSCCortexNode cortex)
        {
            // Seven properties are set here, each to a value other than its connect default.
            // RefusedAsyncSettingsGoBackWithPropertyChanged depends on that count when it expects
            // 14 events.
            cortex.SecondaryPurgeWhenLidOpen = MercurySecondaryPurgeWhenLidOpenEnum.On;
            cortex.LeaveCoolerOnBetweenRuns = MercuryLeaveCoolerOnBetweenRunsEnum.On;
            cortex.TurnOffCoolerOnExperimentEndInError = true;
            cortex.T1CorrectionMode = T1CorrectionModeEnum.Standard;
            cortex.WaitForCoolerReadiness = true;
            cortex.SelectedPressureCellGasType = DscPressureGasTypesEnum.Nitrogen;
            cortex.CameraEnabled = true;
        }

        /// <summary>
        /// Writes every Cortex setting, checks that each was sent exactly once, then connects a
        /// second instrument to the same device to prove the device kept the values.
        /// </summary>
        [Fact]
        public void CortexSettingsAreSentAndReadBackByANewInit()
        {
            var instrument = Connect();
            var cortex = Cortex(instrument);
            // The device is taken from the instrument so sends can be counted and the same device
            // reused for the second connect.
            var device = Stand(instrument);

            // Lid type and exotherm direction are set synchronously, so their values can be
            // asserted right after the setter without waiting.
            cortex.LidType = MercuryLidTypeEnum.GlassLid;
            cortex.ExothermDirection = MercuryExothermDirectionEnum.ExoUp;
            ChangeAsyncSettings(cortex);

            Assert.Equal(MercuryLidTypeEnum.GlassLid, cortex.LidType);
            Assert.Equal(MercuryExothermDirectionEnum.ExoUp, cortex.ExothermDirection);
            // The log is joined into one string, and each setting's formatted resource line must
            // appear in it. This shows the setter logged the new value.
            Assert.Contains(string.Format(Resources.SecondaryPurgeWhenLidOpen, MercurySecondaryPurgeWhenLidOpenEnum.On), string.Join("\n", instrument.Log.Lines));
            Assert.Contains(string.Format(Resources.LeaveCoolerOnBetweenRuns, MercuryLeaveCoolerOnBetweenRunsEnum.On), string.Join("\n", instrument.Log.Lines));
            // Every background send is counted until each key has arrived exactly once. A count of
            // two would mean a setting was sent twice.
            Eventually(() => Count(device, "DSCCmdSetCameraEnabled") == 1 && Count(device, "DSCCmdSetSecondaryPurgeOnWhenLidIsOpenCommand") == 1
                             && Count(device, "DSCCmdSetLeaveCoolerOnBetweenRunsCommand") == 1 && Count(device, "DSCCmdSetTurnCoolerOffIfEndInError") == 1
                             && Count(device, "DSCCmdSetT1CorrectionMethod") == 1 && Count(device, "DSCCmdSetWaitForCoolerReadiness") == 1
                             && Count(device, "DSCCmdSetPressureGasTypeCommand") == 1, "settings sent");

            // A new instrument on the same device reads its values on connect, so matching values
            // prove the earlier sets reached the device.
            var again = Cortex(Connected(new DSCInstrument(device)));
            Assert.Equal(MercuryLidTypeEnum.GlassLid, again.LidType);
            Assert.Equal(MercuryExothermDirectionEnum.ExoUp, again.ExothermDirection);
            Assert.Equal(MercurySecondaryPurgeWhenLidOpenEnum.On, again.SecondaryPurgeWhenLidOpen);
            Assert.Equal(MercuryLeaveCoolerOnBetweenRunsEnum.On, again.LeaveCoolerOnBetweenRuns);
            Assert.True(again.TurnOffCoolerOnExperimentEndInError);
            Assert.Equal(T1CorrectionModeEnum.Standard, again.T1CorrectionMode);
            Assert.True(again.WaitForCoolerReadiness);
            Assert.Equal(DscPressureGasTypesEnum.Nitrogen, again.SelectedPressureCellGasType);
            Assert.True(again.CameraEnabled);
        }

        /// <summary>
        /// When the device refuses a synchronous set, the property must keep its old value.
        /// </summary>
        [Fact]
        public void RefusedSyncSettingsAreNotKept()
        {
            var instrument = Connect();
            var cortex = Cortex(instrument);
            // Each Fail call refuses one send of that key, which is enough for the single set
            // below.
            Stand(instrument).Fail("DSCCmdSetLidTypeCommand", InstrumentCommandResult.Failed, 1);
            Stand(instrument).Fail("DSCCmdSetExothermDownCommand", InstrumentCommandResult.Failed, 1);

            cortex.LidType = MercuryLidTypeEnum.GlassLid;
            cortex.ExothermDirection = MercuryExothermDirectionEnum.ExoUp;

            // None is the value after a connect with no scripted answer, so seeing it again shows
            // the refused value was dropped.
            Assert.Equal(MercuryLidTypeEnum.None, cortex.LidType);
            Assert.Equal(MercuryExothermDirectionEnum.None, cortex.ExothermDirection);
        }

        /// <summary>
        /// Background sets that the device refuses must be undone, and the undo must raise
        /// PropertyChanged as well.
        /// </summary>
        [Fact]
        public void RefusedAsyncSettingsGoBackWithPropertyChanged()
        {
            var instrument = Connect();
            var cortex = Cortex(instrument);
            var device = Stand(instrument);
            // All seven keys written by ChangeAsyncSettings are refused once each.
            foreach (var key in new[] { "DSCCmdSetSecondaryPurgeOnWhenLidIsOpenCommand", "DSCCmdSetLeaveCoolerOnBetweenRunsCommand", "DSCCmdSetTurnCoolerOffIfEndInError",
                                        "DSCCmdSetT1CorrectionMethod", "DSCCmdSetWaitForCoolerReadiness", "DSCCmdSetPressureGasTypeCommand", "DSCCmdSetCameraEnabled" })
            {
                device.Fail(key, InstrumentCommandResult.Failed, 1);
            }

            // The list is locked because PropertyChanged may be raised from the background send as
            // well as from the test thread.
            var raised = new List<string>();
            cortex.PropertyChanged += (sender, e) => { lock (raised) { raised.Add(e.PropertyName); } };

            ChangeAsyncSettings(cortex);

            // Fourteen events are expected: seven properties each raise once when set and once
            // when rolled back (7 × 2 = 14).
            Eventually(() => { lock (raised) { return raised.Count == 14; } }, "changes and reverts");
            // Every value returns to its connect default, for example Off, false, None or
            // Unspecified.
            Assert.Equal(MercurySecondaryPurgeWhenLidOpenEnum.Off, cortex.SecondaryPurgeWhenLidOpen);
            Assert.Equal(MercuryLeaveCoolerOnBetweenRunsEnum.Off, cortex.LeaveCoolerOnBetweenRuns);
            Assert.False(cortex.TurnOffCoolerOnExperimentEndInError);
            Assert.Equal(T1CorrectionModeEnum.None, cortex.T1CorrectionMode);
            Assert.False(cortex.WaitForCoolerReadiness);
            Assert.Equal(DscPressureGasTypesEnum.Unspecified, cortex.SelectedPressureCellGasType);
            Assert.False(cortex.CameraEnabled);
        }

        /// <summary>
        /// CoolerOn and Event1On are two views of one state. The setter sends the Event1 command
        /// and the getter reflects it.
        /// </summary>
        [Fact]
        public void CoolerOnGoesThroughEvent1()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var cortex = Cortex(instrument);
            var raised = new List<string>();
            cortex.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // Setting CoolerOn must turn on Event1On and send the Event1 command with Event1On
            // true.
            cortex.CoolerOn = true;
            Assert.True(cortex.Event1On);
            // Single requires exactly one Event1 command so far, so an extra send would fail here.
            Assert.Equal(true, device.Received.Single(c => c.Key == "MercuryCmdSetEvent1Command").Values["Event1On"]);
            // Events are cleared so the next check sees only what the Event1On change raises.
            raised.Clear();
            // Turning Event1On off must read back as CoolerOn false and also raise PropertyChanged
            // for CoolerOn.
            cortex.Event1On = false;

            Assert.False(cortex.CoolerOn);
            Assert.Contains("CoolerOn", raised);

            // A refused Event1 command must leave CoolerOn false instead of taking the requested
            // true.
            device.Fail("MercuryCmdSetEvent1Command", InstrumentCommandResult.Failed, 1);
            cortex.CoolerOn = true;
            Assert.False(cortex.CoolerOn);
        }

        /// <summary>
        /// Heat flow changes are sent only when they stay within the licensed type, and a refused
        /// send falls back.
        /// </summary>
        [Fact]
        public void HeatFlowTypeIsSentWithinTheLicence()
        {
            // The instrument connects at T1, and the licence answer is raised to T4 only after
            // connecting.
            var instrument = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1);
            var device = Stand(instrument);
            device.Answer("DSCCmdGetLicensedHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T4);
            var cortex = Cortex(instrument);
            // GetAuthorizedOptions reads the licence again, and the test waits until T4 has
            // arrived before changing heat flow.
            cortex.GetAuthorizedOptions();
            Eventually(() => cortex.LicensedHeatFlowType == MercuryHeatFlowType.T4, "licence read");

            // Once T4 is licensed, setting T4 is taken at once and later sent with the T4 value.
            cortex.HeatFlowType = MercuryHeatFlowType.T4;

            Assert.Equal(MercuryHeatFlowType.T4, cortex.HeatFlowType);
            Eventually(() => Count(device, "DSCCmdSetHeatFlowTypeCommand") == 1, "heat flow sent");
            Assert.Equal(MercuryHeatFlowType.T4, device.Received.Last(c => c.Key == "DSCCmdSetHeatFlowTypeCommand").Values["HeatFlowType"]);
            // T4P is above the T4 licence, so the setter leaves the value at T4.
            cortex.HeatFlowType = MercuryHeatFlowType.T4P;
            Assert.Equal(MercuryHeatFlowType.T4, cortex.HeatFlowType);

            // A first change to Q2 is refused and a second change to T1 follows, so the final
            // value must be T1.
            RefuseTheFirstOfTwo(device, "DSCCmdSetHeatFlowTypeCommand", () => cortex.HeatFlowType = MercuryHeatFlowType.Q2, () => cortex.HeatFlowType = MercuryHeatFlowType.T1);
            Assert.Equal(MercuryHeatFlowType.T1, cortex.HeatFlowType);
        }

        /// <summary>
        /// With no licence answer at connect, the licence is Q2, and both T4 and T4P are refused
        /// without being sent.
        /// </summary>
        [Fact]
        public void TheLowestLicenceRefusesT4AndT4P()
        {
            var instrument = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1);
            var cortex = Cortex(instrument);

            cortex.HeatFlowType = MercuryHeatFlowType.T4;
            cortex.HeatFlowType = MercuryHeatFlowType.T4P;

            // Q2 is the licence the instrument holds when no licence value was scripted.
            Assert.Equal(MercuryHeatFlowType.Q2, cortex.LicensedHeatFlowType);
            Assert.Equal(MercuryHeatFlowType.T1, cortex.HeatFlowType);
            // A send count of zero shows the refusal happens before anything reaches the device.
            Assert.Equal(0, Count(Stand(instrument), "DSCCmdSetHeatFlowTypeCommand"));
            // Each refused selection writes its own log line, so two attempts give two lines.
            Assert.Equal(2, instrument.Log.Lines.Count(l => l.Contains("Invalid heat flow selection for license")));
        }

        /// <summary>
        /// A background heat flow send that the device refuses must restore the earlier value and
        /// log the failure.
        /// </summary>
        [Fact]
        public void RefusedHeatFlowTypeGoesBack()
        {
            var instrument = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1);
            Stand(instrument).Fail("DSCCmdSetHeatFlowTypeCommand", InstrumentCommandResult.Failed, 1);
            var cortex = Cortex(instrument);

            cortex.HeatFlowType = MercuryHeatFlowType.Q2;

            // The rollback happens after the send fails in the background, so both the value and
            // the log line are polled.
            Eventually(() => cortex.HeatFlowType == MercuryHeatFlowType.T1, "heat flow reverted");
            Eventually(() => instrument.Log.Lines.Any(l => l.Contains("Heat flow failed to set")), "failure logged");
        }

        /// <summary>
        /// ModifyProcedure sends the procedure under a different command id and reports the result
        /// through its callback. Afterwards the procedure can be read back in both sync and
        /// callback form.
        /// </summary>
        [Fact]
        public void ModifiedProcedureIsSentUnderTheModifyIdAndHandedBack()
        {
            // A standard cell is scripted so the modify takes the single-sample path, unlike the
            // multi-sample test below.
            var instrument = Connect(Cell, "CellType", CellTypes.DscStandard);
            var device = Stand(instrument);
            var cortex = Cortex(instrument);
            // The assertions below show that 150 becomes the equilibrate temperature and 30 the
            // isothermal time.
            var procedure = new DSCIsothermalStandardProcedure(150, 30, false);
            // The event lets the test block until the callback has run, with a 5 second limit.
            var completed = new System.Threading.ManualResetEventSlim();
            var succeeded = false;

            Assert.True(cortex.ModifyProcedure(procedure, (ok, command) => { succeeded = ok; completed.Set(); }));
            Assert.True(completed.Wait(5000));

            Assert.True(succeeded);
            // The last send used the id 16842763 and the modify key, which differ from the
            // procedure's own id.
            Assert.Equal(16842763u, device.Received.Last().Id);
            Assert.Equal("DSCCmdModifyProcedureCommand", device.Received.Last().Key);
            // The procedure object gets its own id 0x01010000 back after sending, so the caller's
            // object is left unchanged.
            Eventually(() => procedure.Id == 0x01010000u, "procedure id restored");
            // The sync read-back returns DSC segment types, and the first one is an equilibrate
            // segment at 150.
            var modified = cortex.GetModifiedProcedure().ToList();
            Assert.Equal(150f, Assert.IsType<DSCCmdFEPEquilibrateSegment>(modified[0]).EquilibrateTemperature);
            IMercuryProcedure calledBack = null;
            // The callback form is checked too, by finding the isothermal segment's 30-minute time
            // in the returned procedure.
            cortex.GetModifiedProcedure((ok, p) => { calledBack = p; });
            Eventually(() => calledBack != null, "callback");
            Assert.Equal(30f, calledBack.OfType<MercuryIsothermalSegment>().Single().IsothermTime);
        }

        /// <summary>
        /// A multi-sample cell switches both the modify and the read-back to the multi-sample
        /// command keys.
        /// </summary>
        [Fact]
        public void MultiSampleCellUsesTheMultiSampleProcedureIds()
        {
            var instrument = Connect(Cell, "CellType", CellTypes.MultiSample);
            var device = Stand(instrument);
            var cortex = Cortex(instrument);

            cortex.ModifyProcedure(new DSCRampStandardProcedure(false));
            Eventually(() => Count(device, "DSCCmdModifyMultiSampleProcedureCommand") == 1, "multi-sample modify");
            IMercuryProcedure initial = null;
            cortex.GetInitialProcedure((ok, p) => { initial = p; });

            Eventually(() => initial != null, "initial procedure");
            // Element 1 is a ramp segment, so the initial procedure was rebuilt with DSC segment
            // types.
            Assert.IsType<DSCCmdFEPRampSegment>(initial.ElementAt(1));
            Assert.NotNull(cortex.GetModifiedProcedure());
            // The last command received was the multi-sample get, which shows GetModifiedProcedure
            // chose that key.
            Assert.Equal("DSCCmdGetModifyMultiSampleProcedureCommand", device.Received.Last().Key);
        }

        /// <summary>
        /// Refused procedure reads give null in the sync form and a false result with no procedure
        /// in the callback form.
        /// </summary>
        [Fact]
        public void RefusedProcedureReadsGiveNullAndFalse()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            // Each key is refused twice because each read is done once in sync form and once with
            // a callback.
            device.Fail("DSCCmdGetModifyProcedureCommand", InstrumentCommandResult.Failed, 2);
            device.Fail("DSCCmdGetProcedureAction", InstrumentCommandResult.Failed, 2);
            var cortex = Cortex(instrument);
            var results = new List<bool>();

            Assert.Null(cortex.GetModifiedProcedure());
            Assert.Null(cortex.GetInitialProcedure());
            // ok or p != null is recorded, so a single false per callback proves both that the
            // result failed and that no procedure was returned.
            cortex.GetModifiedProcedure((ok, p) => { lock (results) { results.Add(ok || p != null); } });
            cortex.GetInitialProcedure((ok, p) => { lock (results) { results.Add(ok || p != null); } });

            Eventually(() => { lock (results) { return results.Count == 2; } }, "callbacks");
            Assert.Equal(new[] { false, false }, results);
        }

        /// <summary>
        /// The basic and extended signal lists depend on the connected heat flow type, while the
        /// modulated lists stay the same.
        /// </summary>
        [Fact]
        public void SignalSelectionFollowsTheHeatFlowType()
        {
            var t1 = Cortex(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1));
            var t4 = Cortex(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4));
            var t4p = Cortex(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4P));

            // T4 uses the common basic list alone, and T4P adds one signal to it.
            Assert.Equal(SignalLists.FundamentalListCommon, t4.GetBasicSignals());
            Assert.Equal(SignalLists.FundamentalListCommon.Concat(new[] { 86 }), t4p.GetBasicSignals());
            Assert.Equal(SignalLists.ExtendedSignalsCommon.Concat(new[] { 59, 63 }), t1.GetExtendedSignals());
            Assert.Equal(SignalLists.ExtendedSignalsCommon.Concat(new[] { 58, 64 }), t4.GetExtendedSignals());
            Assert.Equal(SignalLists.ExtendedSignalsCommon.Concat(new[] { 60, 87, 85 }), t4p.GetExtendedSignals());
            Assert.Equal(SignalLists.ModulatedBasicSignals, t1.GetModulatedBasicSignals());
            Assert.Equal(SignalLists.ModulatedExtendedSignals, t1.GetModulatedExtendedSignals());
            // A connected T1 instrument reports both hi-res and DTA as off.
            Assert.False(t1.IsHiResEnabled);
            Assert.False(t1.IsDtaEnabled);
        }

        /// <summary>
        /// Shutter and PCA exposure segments each add the same two signals, and other segments add
        /// none.
        /// </summary>
        [Fact]
        public void ShutterAndExposureSegmentsAddTheirSignals()
        {
            // No connect is needed, because the answer depends only on the segment types passed
            // in.
            var cortex = Cortex(new DSCInstrument());

            Assert.Equal(new[] { 219, 220 }, cortex.GetProcedureSegmentSignals(new List<InstrumentItemSegment> { new MercuryShutterSegment() }));
            Assert.Equal(new[] { 219, 220 }, cortex.GetProcedureSegmentSignals(new List<InstrumentItemSegment> { new MercuryPcaExposureSegment() }));
            Assert.Empty(cortex.GetProcedureSegmentSignals(new List<InstrumentItemSegment> { new MercuryRampSegment() }));
        }

        [Fact]
        public void FilterConstantsAreSetAndRead()
        {
            var instrument = Connect();
            var cortex = Cortex(instrument);

            // A successful set returns true, and the get that follows returns the chosen signal.
            Assert.True(cortex.SetFilterConstants(new DSCCmdSetDeltaTFilterSignalCommand { SelectedSignal = DSCSignalIds.HeatFlow }));
            Assert.Equal(DSCSignalIds.HeatFlow, cortex.GetFilterConstants(DSCSignalIds.HeatFlow).SelectedSignal);
            // The command that reached the device carried the signal in its Signal field.
            Assert.Equal(DSCSignalIds.HeatFlow, Stand(instrument).Received.Last().Values["Signal"]);
        }

        /// <summary>
        /// Refused filter constant commands return false and null, and each writes a log line that
        /// names the signal.
        /// </summary>
        [Fact]
        public void RefusedFilterConstantsGiveFalseNullAndLogLines()
        {
            var instrument = Connect();
            Stand(instrument).Fail("DSCCmdSetDeltaTFilterSignalCommand", InstrumentCommandResult.Failed, 1);
            Stand(instrument).Fail("DSCCmdGetDeltaTFilterSignalCommand", InstrumentCommandResult.Failed, 1);
            var cortex = Cortex(instrument);

            Assert.False(cortex.SetFilterConstants(new DSCCmdSetDeltaTFilterSignalCommand { SelectedSignal = DSCSignalIds.HeatFlow }));
            Assert.Null(cortex.GetFilterConstants(DSCSignalIds.HeatFlow));
            // The log line ends with the enum name, HeatFlow, rather than its number.
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Failed to set the Filter Constants for signal: HeatFlow"));
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Failed to get the Filter Constants for signal: HeatFlow"));
        }

        /// <summary>
        /// Changing the Cortex model to DSCXpressQ20 makes the GDM optional for experiments.
        /// </summary>
        [Fact]
        public void XpressQ20MakesTheGdmOptional()
        {
            var instrument = new DSCInstrument();
            // A new instrument requires the GDM, which gives the baseline before the model change.
            Assert.True(instrument.GDM.RequiredForExperiment);

            Cortex(instrument).Model = MercuryInstrumentModels.DSCXpressQ20;

            Assert.False(instrument.GDM.RequiredForExperiment);
        }

        /// <summary>
        /// GetAuthorizedOptions reads both the heat flow type and the licence again, picking up
        /// answers changed after connect.
        /// </summary>
        [Fact]
        public void AuthorizedOptionsRereadHeatFlowAndLicence()
        {
            var instrument = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1);
            var device = Stand(instrument);
            device.Answer("DSCCmdGetHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T4);
            device.Answer("DSCCmdGetLicensedHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T4P);
            var cortex = Cortex(instrument);

            cortex.GetAuthorizedOptions();

            Eventually(() => cortex.HeatFlowType == MercuryHeatFlowType.T4 && cortex.LicensedHeatFlowType == MercuryHeatFlowType.T4P, "options read");
        }

        /// <summary>
        /// Checks which calibration tables the Cortex supports and that each table's get and set
        /// requests succeed when sent.
        /// </summary>
        [Fact]
        public void CalibrationTableGetsReachTheInstrument()
        {
            var instrument = Connect();
            var cortex = Cortex(instrument);

            // Keys are compared in order, so a change to the order of SupportedCalibrations would
            // fail here.
            Assert.Equal(new[] { CalibrationTypes.T1, CalibrationTypes.HeatCapacity, CalibrationTypes.RevHeatCapacity, CalibrationTypes.TZero, CalibrationTypes.TemperatureCal, CalibrationTypes.CellConstant },
                         cortex.SupportedCalibrations.Keys);
            foreach (var table in cortex.SupportedCalibrations.Values)
            {
                // Each table's GetRequest and SetRequest goes through instrument.SendCommand and
                // must return Success.
                Assert.Equal(InstrumentCommandResult.Success, instrument.SendCommand(table.GetRequest).Result);
                Assert.Equal(InstrumentCommandResult.Success, instrument.SendCommand(table.SetRequest).Result);
            }

            // The loop sends the T1 table's get once, and a total of one shows the connect itself
            // sent no T1 calibration read.
            Assert.Equal(1, Count(Stand(instrument), "DSCCmdGetT1CalibrationCommand"));
        }
    }
}
