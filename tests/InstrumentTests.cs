/*
 * Tests the DSCInstrument as a whole. It covers signal name and id conversion, real-time signal
 * lists by user level and accessory, pan types and fixed facts, the checks that decide whether a
 * run may start, and the segment factory. Run checks go through the Refusal helper, which turns a
 * failed ValidateInstrumentCanRun into its CanRunString so each case can assert the exact reason.
 * Most cases build their own connected instrument with scripted answers or published statuses, so
 * they share no state.
 */
using System.Linq;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupport.TrayAndPans;
using CalroVex.ThermalResources.Properties;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Jobs 3 to 6: signals, pans and facts, can-run, segment factory.</summary>
    public class InstrumentTests
    {
        /// <summary>
        /// Signal names and ids must convert both ways, and the instrument reports which signals
        /// hold temperature, control temperature and weight.
        /// </summary>
        [Fact]
        public void SignalNamesAndIdsConvertBothWays()
        {
            var instrument = new DSCInstrument();

            Assert.Contains("HeatFlow", instrument.GetSupportedSignalNames());
            Assert.Equal((int)DSCSignalIds.HeatFlow, instrument.SignalNameToId("HeatFlow"));
            Assert.Equal("HeatFlow", instrument.SignalIdToName((int)DSCSignalIds.HeatFlow));
            Assert.Equal("TzcTemperature", instrument.GetSignalEnumToString((int)DSCSignalIds.TzcTemperature));
            Assert.Equal((int)DSCSignalIds.Temperature, instrument.GetTemperatureEnum());
            Assert.Equal((int)DSCSignalIds.TzcTemperatureSetpoint, instrument.GetControlTemperatureEnum());
            // -1 is the weight signal result this instrument is expected to give, since it reports
            // no weight signal.
            Assert.Equal(-1, instrument.GetWeightEnum());
            Assert.Equal(SignalLists.ManufacturingSignals, instrument.MfgSignals);
        }

        /// <summary>
        /// Real-time signal lists change with the user level and with the connected cell, heat
        /// flow, PCA and cooler.
        /// </summary>
        [Fact]
        public void RealTimeSignalsFollowUserLevelAndAccessories()
        {
            var standard = Connect(Cell, "CellType", CellTypes.DscStandard);
            // This instrument adds a pressure cell, T4P heat flow, an enabled PCA and an LqnPlus
            // cooler, so the accessory signals appear.
            var accessories = Connect(Cell, "CellType", CellTypes.DscPressure, HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4P,
                                      PcaEnabled, "IsEnabled", true, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus);

            // Advanced sees the full list, Operator a restricted one, and Restricted is used with
            // the accessory instrument.
            var all = standard.GetRealTimeSignalList(ApplicationUserLevel.Advanced);
            var restricted = standard.GetRealTimeSignalList(ApplicationUserLevel.Operator);
            var withAccessories = accessories.GetRealTimeSignalList(ApplicationUserLevel.Restricted);

            // Unknown and the ferro result signal are left out even at the highest level.
            Assert.DoesNotContain((int)DSCSignalIds.Unknown, all);
            Assert.DoesNotContain((int)DSCSignalIds.FerroIsothermalArearResult, all);
            Assert.Contains((int)DSCSignalIds.PressureCellStatus, all);
            // At Operator level the testing and heater power signals are shown, but not sample
            // temperature or PCA pressure.
            Assert.Contains((int)DSCSignalIds.TestingGdmFlowPathReading, restricted);
            Assert.Contains((int)DSCSignalIds.ReferenceSideHeaterPower, restricted);
            Assert.DoesNotContain((int)DSCSignalIds.SampleTemperature, restricted);
            Assert.DoesNotContain((int)DSCSignalIds.PCAInletPressure, restricted);
            // At Restricted level the testing signals are hidden, while the accessory signals are
            // added.
            Assert.DoesNotContain((int)DSCSignalIds.TestingGdmFlowPathReading, withAccessories);
            Assert.DoesNotContain((int)DSCSignalIds.ReferenceSideHeaterPower, withAccessories);
            Assert.Contains((int)DSCSignalIds.SampleTemperature, withAccessories);
            Assert.Contains((int)DSCSignalIds.PCAOutletPressure, withAccessories);
            Assert.Contains((int)DSCSignalIds.StateOfSecondStageCooler, withAccessories);
            Assert.Contains((int)DSCSignalIds.PressureCellStatus, withAccessories);
            // A standard setup has no accessory signals, and the full setup adds four.
            Assert.Empty(standard.GetAccessoryBasedSignals());
            Assert.Equal(new[] { 219, 220, 600, 601 }, accessories.GetAccessoryBasedSignals());
        }

        /// <summary>
        /// Checks the pan list, the default pan, the pan number range, tare support and the idle
        /// and GDM defaults.
        /// </summary>
        [Fact]
        public void PansAndInstrumentFacts()
        {
            // The standby temperature answer is set to 35 so that the idle temperature check can
            // trace its source.
            var instrument = Connect("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 35f);

            // The list holds exactly 19 pan types.
            Assert.Equal(19, instrument.PanTypesList.Count);
            Assert.Equal(Resources.HighVolume, instrument.PanTypesList.Single(p => p.PanType == MercuryPanTypesEnum.HighVolume).Name);
            Assert.Equal(MercuryPanTypesEnum.TzeroAluminum, instrument.GetDefaultPanType().PanType);
            Assert.Equal((int)MercuryPanTypesEnum.Gold, instrument.MercuryPanToInstrumentId(new MercuryPanType(MercuryPanTypesEnum.Gold, "")));
            // Pan numbers range from 0 to 54 inclusive.
            Assert.Equal(0, instrument.MinPanNumber);
            Assert.Equal(54, instrument.MaxPanNumber);
            Assert.False(instrument.CanTare);
            // The idle temperature equals the FEP standby temperature read at connect, 35.
            Assert.Equal(35f, instrument.GetIdleTemperature());
            Assert.Equal(50f, instrument.GetDefaultGdmFlow());
        }

        /// <summary>
        /// A high-volume pan cannot run in T4P heat flow, which gives a reason, but it can run in
        /// T4.
        /// </summary>
        [Fact]
        public void HighVolumePansCannotRunInT4P()
        {
            var t4p = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4P);
            var t4 = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4);

            string reason;
            Assert.False(t4p.CanRunPanType(MercuryPanTypesEnum.HighVolume, out reason));
            Assert.Equal(Resources.HighVolumePanTypeNotValidInT4PHeatFlow, reason);
            Assert.True(t4p.CanRunPanType(MercuryPanTypesEnum.TzeroAluminum, out reason));
            Assert.True(t4.CanRunPanType(MercuryPanTypesEnum.HighVolume, out reason));
        }

        /// <summary>
        /// Returns null when the run check passes and the refusal text otherwise, so each case
        /// asserts one exact reason.
        /// </summary>
        private static string Refusal(DSCInstrument instrument)
        {
            return instrument.ValidateInstrumentCanRun() ? null : instrument.CanRunString;
        }

        /// <summary>
        /// Answer triples for T4 heat flow and a standard cell, shared by cases that must pass the
        /// heat flow and cell checks.
        /// </summary>
        private static readonly object[] T4Standard = { HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cell, "CellType", CellTypes.DscStandard };

        /// <summary>
        /// With T4 and a standard cell, both the check and the CanRun property allow a run.
        /// </summary>
        [Fact]
        public void CanRunWhenNothingPreventsIt()
        {
            var instrument = Connect(T4Standard);

            Assert.True(instrument.ValidateInstrumentCanRun());
            Assert.True(instrument.CanRun);
        }

        [Fact]
        public void NodesMustBeReadyAndOnline()
        {
            var notReady = Connect(T4Standard);
            // Publishing a heartbeat with Ready false is expected to make the refusal name the GDM
            // as not ready.
            Stand(notReady).Publish(new MercuryHeartbeatStatus { Id = 0x01023002, Ready = false });
            // Device builds the device without connecting, so a node can be removed before the
            // instrument first sees it.
            var device = Device(T4Standard);
            device.Nodes.Remove(MercuryNodeRole.GDM);
            var gdmOffline = Connected(new DSCInstrument(device));
            // This instrument uses the parameterless constructor, and its device loses the FEP
            // before Connected runs.
            var fepOffline = new DSCInstrument();
            Stand(fepOffline).Nodes.Remove(MercuryNodeRole.FEP);
            Connected(fepOffline);

            Assert.Equal("GDM " + Resources.NotReady, Refusal(notReady));
            Assert.False(notReady.CanRun);
            Assert.Equal("GDM " + Resources.Offline, Refusal(gdmOffline));
            // With the FEP offline, the refusal is the missing autosampler tray message.
            Assert.Equal(Resources.AutosamplerTrayIsMissing, Refusal(fepOffline));
        }

        /// <summary>
        /// Each pair of incompatible cooler, cell, heat flow and PCA settings gives its own
        /// refusal.
        /// </summary>
        [Fact]
        public void CoolerCellAndHeatFlowMustAgree()
        {
            Assert.Equal(Resources.QuenchCoolerNotCompatible, Refusal(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cooler, "CoolerType", MercuryCoolerTypeEnum.QuenchCooler)));
            Assert.Equal(Resources.PressureCellOnlyCompatibleInT1HeatFlow, Refusal(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cell, "CellType", CellTypes.DscPressure)));
            Assert.Equal(Resources.PCANotCompatiblePressure, Refusal(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1, Cell, "CellType", CellTypes.DscPressure, PcaEnabled, "IsEnabled", true)));
            Assert.Equal(Resources.PCANotCompatibleT1, Refusal(Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1, PcaEnabled, "IsEnabled", true)));
        }

        /// <summary>
        /// With an LqnPlus cooler, the liquid nitrogen pump must have a filled tank, be online and
        /// be ready. It must also not be used with a pressure cell or the PCA.
        /// </summary>
        [Fact]
        public void LiquidNitrogenPumpMustBeFilledOnlineAndReady()
        {
            // No tank level is published for this instrument, and it is refused with the empty
            // tank reason.
            var empty = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus);
            var device = Device(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus);
            device.Nodes.Remove(MercuryNodeRole.LN2P);
            var offline = Connected(new DSCInstrument(device));
            var notReady = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus);
            var pressure = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T1, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus, Cell, "CellType", CellTypes.DscPressure);
            var pca = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cooler, "CoolerType", MercuryCoolerTypeEnum.LqnPlus, PcaEnabled, "IsEnabled", true);
            // The tray is published as present and the tank at 50 percent, so the earlier checks
            // pass and the reason under test can show.
            foreach (var instrument in new[] { offline, notReady, pressure, pca })
            {
                Stand(instrument).Publish(new MercuryASStatus { TrayPresent = true });
                Stand(instrument).Publish(new DSCLNPStatus { TankLevelPercent = 50 });
            }

            // A heartbeat with Ready false is expected to make the pump report as not ready.
            Stand(notReady).Publish(new MercuryHeartbeatStatus { Id = 0x0102A002, Ready = false });

            Assert.Equal(Resources.LiquidNitrogenTankEmpty, Refusal(empty));
            Assert.Equal(Resources.LN2POffline, Refusal(offline));
            Assert.Equal(Resources.LN2PNotReady, Refusal(notReady));
            Assert.Equal(Resources.PressureCellAndLN2PIncompatible, Refusal(pressure));
            Assert.Equal(Resources.PCANotCompatibleLN2P, Refusal(pca));
        }

        /// <summary>
        /// Starting a run needs the tray to be present and the Cortex not to be running already.
        /// </summary>
        [Fact]
        public void TrayMustBePresentAndCortexIdle()
        {
            // Built through Device and Connected with no tray status published, this instrument
            // reports the tray as missing.
            var noTray = Connected(new DSCInstrument(Device(T4Standard)));
            var busy = Connect(T4Standard);
            Stand(busy).Publish(new MercuryProgressStatus { ProgressMode = MercuryProgressMode.Running });

            Assert.Equal(Resources.AutosamplerTrayIsMissing, Refusal(noTray));
            // While running, the refusal is the progress mode text, Running.
            Assert.Equal("Running", Refusal(busy));
        }

        /// <summary>
        /// An air cool segment is refused on a pressure cell, and allowed on a standard cell.
        /// </summary>
        [Fact]
        public void AirCoolCannotRunOnAPressureCell()
        {
            var pressure = Connect(Cell, "CellType", CellTypes.DscPressure);
            var standard = Connect(Cell, "CellType", CellTypes.DscStandard);

            string reason;
            Assert.False(pressure.CanRunSegment(new MercuryAirCoolSegment(), out reason));
            Assert.Equal(Resources.AirCoolNotSupportedOnPressureCell, reason);
            Assert.True(pressure.CanRunSegment(new MercuryRampSegment(), out reason));
            Assert.True(standard.CanRunSegment(new MercuryAirCoolSegment(), out reason));
            // Modulated mode is accepted on a standard cell.
            Assert.True(standard.CanRunMode(MercuryTestMode.Modulated, out reason));
        }

        /// <summary>
        /// Known DSC segment ids create DSC segment types, and any other id falls back to the base
        /// segment.
        /// </summary>
        [Fact]
        public void SegmentFactoryCreatesDscSegmentsElseTheBaseOnes()
        {
            var instrument = new DSCInstrument();

            Assert.IsType<DSCCmdFEPEquilibrateSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.EQUILIBRATE));
            Assert.IsType<DSCCmdFEPIsothermalSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.ISOTHERMAL));
            Assert.IsType<DSCCmdFEPRampSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.RAMP));
            Assert.IsType<DSCCmdFEPInitialTemperatureSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.INITIALTEMP));
            Assert.IsType<DSCCmdFEPJumpSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.JUMP));
            Assert.IsType<DSCCmdFEPModulateTemperatureSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.MODULATEDTEMPERATURE));
            Assert.IsType<DSCCmdFEPStepSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.STEP));
            Assert.IsType<DSCCmdFEPIncrementSegment>(instrument.CreateSegmentForId((uint)DscSpecificSegmentId.INCREMENT));
            // A base segment's own id makes the factory return that same base type.
            Assert.IsType<MercuryDataOnOffSegment>(instrument.CreateSegmentForId(new MercuryDataOnOffSegment().Id));
        }

        /// <summary>
        /// A sent procedure comes back from the Cortex rebuilt with DSC segment types and its
        /// original values.
        /// </summary>
        [Fact]
        public void ProcedureHandedBackIsRebuiltWithDscSegments()
        {
            var instrument = Connect();
            // The procedure is a ramp from -20 at 5 per minute up to 300, which the assertions
            // below read back.
            Assert.Equal(InstrumentCommandResultSuccess, instrument.SendCommand(new DSCRampStandardProcedure(-20, 5, 300)).Result);

            var procedure = ((DSCCortexNode)instrument.DscCortex).GetInitialProcedure().ToList();

            // Element 0 is the equilibrate at -20, and element 1 is the ramp with its rate and
            // final temperature.
            Assert.Equal(-20f, Assert.IsType<DSCCmdFEPEquilibrateSegment>(procedure[0]).EquilibrateTemperature);
            var ramp = Assert.IsType<DSCCmdFEPRampSegment>(procedure[1]);
            Assert.Equal(5f, ramp.DegreesPerMinute);
            Assert.Equal(300f, ramp.FinalTemperature);
        }

        /// <summary>
        /// The qualified name is needed because this file does not import MercuryDeviceSupport.
        /// </summary>
        private const MercuryDeviceSupport.InstrumentCommandResult InstrumentCommandResultSuccess = MercuryDeviceSupport.InstrumentCommandResult.Success;
    }
}
