/*
 * Checks what connecting a DSCInstrument does. A DscDeviceStandIn is given scripted answers, the
 * instrument is connected through it, and the tests assert what the instrument reports afterwards.
 * The four cases cover values copied into the Cortex, FEP, LNP, PCA and autosampler nodes, nodes
 * the device does not have, and loading or resetting the settings file. Settings loading finishes
 * after Connected returns, so those tests poll with Eventually instead of asserting at once.
 */
using System;
using System.IO;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupportComms;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Job 1: connect and initialise.</summary>
    public class ConnectTests
    {
        /// <summary>
        /// Connects once with an answer for every value the nodes read on connect, then reads each
        /// one back from its node, so a lost or crossed value fails here.
        /// </summary>
        [Fact]
        public void ConnectedNodesReadTheirValuesFromTheInstrument()
        {
            // Answers are keyed by command key and field name, so each Answer call below scripts
            // one field of one reply.
            var device = new DscDeviceStandIn();
            // Every answer is a value other than the type's default, so the assertion can tell a
            // value read from the device from one left unset.
            device.Answer("DSCCmdGetHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T4);
            device.Answer("DSCCmdGetLicensedHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T4P);
            device.Answer("DSCCmdGetLidTypeCommand", "LidType", MercuryLidTypeEnum.Tzero);
            device.Answer("DSCCmdGetExothermDownCommand", "ExothermDirection", MercuryExothermDirectionEnum.ExoDown);
            device.Answer("DSCCmdGetSecondaryPurgeOnWhenLidIsOpenCommand", "SecondaryPurgeWhenLidOpen", MercurySecondaryPurgeWhenLidOpenEnum.On);
            device.Answer("DSCCmdGetLeaveCoolerOnBetweenRunsCommand", "LeaveCoolerOnBetweenRuns", MercuryLeaveCoolerOnBetweenRunsEnum.On);
            device.Answer("DSCCmdGetTurnCoolerOffIfEndInError", "TurnCoolerOff", true);
            device.Answer("DSCCmdGetT1CorrectionMethod", "Mode", T1CorrectionModeEnum.Advanced);
            device.Answer("DSCCmdGetWaitForCoolerReadiness", "WaitForCooler", true);
            device.Answer("DSCCmdGetPressureGasTypeCommand", "PressureGasType", DscPressureGasTypesEnum.Helium);
            device.Answer("DSCCmdGetCameraEnabled", "CameraIsEnabled", true);
            device.Answer("DSCCmdGetFEPCoolerTypeCommand", "CoolerType", MercuryCoolerTypeEnum.RCSLN2);
            device.Answer("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 42f);
            device.Answer("DSCCmdGetFEPFWRevCommand", "Rev", 7u);
            // The four cell-info answers share one command key, so a single reply must fill the
            // FEP's cell type, serial number, thermocouple and heater thermocouple.
            device.Answer("DSCCmdGetFEPCellInfoCommand", "CellType", CellTypes.DscPressure);
            device.Answer("DSCCmdGetFEPCellInfoCommand", "CellSerialNumber", "SN-1");
            device.Answer("DSCCmdGetFEPCellInfoCommand", "ThermocoupleType", ThermocoupleType.TypeK);
            device.Answer("DSCCmdGetFEPCellInfoCommand", "HeaterTcType", ThermocoupleType.TypeT);
            // The auto-fill reply carries two fields, the flag and the trigger percentage, and
            // both are checked on the LNP node.
            device.Answer("DSCCmdLNPGetAutoFillCommand", "AutoFill", true);
            device.Answer("DSCCmdLNPGetAutoFillCommand", "Percentage", 30f);
            device.Answer("DSCCmdLNPGetPreventRunBelowPercentage", "PreventRunBelow5Percent", true);
            device.Answer("DSCCmdPCAGetEnabledAction", "IsEnabled", true);
            device.Answer("DSCCmdPCAGetToggleShutterAction", "ShutterOpen", true);
            device.Answer("DSCCmdPCAGetUseThirdPartyAction", "UseThirdParty", true);
            // These objects are kept so the later Assert.Same checks can prove the autosampler
            // holds these exact instances, not copies.
            var points = new AutoSamplerPositionData();
            var multiPoints = new DscMultiSampleAutoSamplerPositionData();
            // Only the Active calibration set is filled, and that is the set the autosampler is
            // expected to expose.
            device.CalibrationPoints[CalibrationSet.Active] = points;
            device.MultiSampleCalibrationPoints[CalibrationSet.Active] = multiPoints;

            // Connected returns the same instrument after connecting, so the node checks below run
            // against state that is already loaded.
            var instrument = Connected(new DSCInstrument(device));

            // DscCortex is cast to DSCCortexNode because the Cortex-only settings are read from
            // that concrete type.
            var cortex = (DSCCortexNode)instrument.DscCortex;
            Assert.Equal(MercuryHeatFlowType.T4, cortex.HeatFlowType);
            Assert.Equal(MercuryHeatFlowType.T4P, cortex.LicensedHeatFlowType);
            Assert.Equal(MercuryLidTypeEnum.Tzero, cortex.LidType);
            Assert.Equal(MercuryExothermDirectionEnum.ExoDown, cortex.ExothermDirection);
            Assert.Equal(MercurySecondaryPurgeWhenLidOpenEnum.On, cortex.SecondaryPurgeWhenLidOpen);
            Assert.Equal(MercuryLeaveCoolerOnBetweenRunsEnum.On, cortex.LeaveCoolerOnBetweenRuns);
            Assert.True(cortex.TurnOffCoolerOnExperimentEndInError);
            Assert.Equal(T1CorrectionModeEnum.Advanced, cortex.T1CorrectionMode);
            Assert.True(cortex.WaitForCoolerReadiness);
            Assert.Equal(DscPressureGasTypesEnum.Helium, cortex.SelectedPressureCellGasType);
            Assert.True(cortex.CameraEnabled);
            var fep = instrument.DscFEP;
            Assert.Equal(MercuryCoolerTypeEnum.RCSLN2, fep.CoolerType);
            Assert.Equal(42f, fep.StandbyTemperature);
            // The device answered 7u; comparing with the int 7 checks the revision value, not its
            // type.
            Assert.Equal(7, fep.FirmwareRev);
            Assert.Equal(CellTypes.DscPressure, fep.CellType);
            Assert.Equal("SN-1", fep.CellSerialNumber);
            Assert.Equal(ThermocoupleType.TypeK, fep.ThermocoupleSelection);
            Assert.Equal(ThermocoupleType.TypeT, fep.HeaterTcType);
            Assert.True(instrument.LNP.AutoFillEnabled);
            Assert.Equal(30f, instrument.LNP.AutoFillTriggerPercent);
            Assert.True(instrument.LNP.PreventRunIfLessThan5Percent);
            Assert.True(instrument.PCA.IsEnabled);
            Assert.True(instrument.PCA.IsShutterOpen);
            Assert.True(instrument.PCA.UseThirdPartyPCA);
            // The cast to IDSCAutoSampler gives access to the user calibration point properties.
            var autoSampler = (IDSCAutoSampler)instrument.AutoSampler;
            Assert.Same(points, autoSampler.UserCalibrationPoints);
            Assert.Same(multiPoints, autoSampler.UserMultiSampleCalibrationPoints);
        }

        /// <summary>
        /// Removing a node from the device before connecting must leave that node offline and stop
        /// its reads, while other nodes connect as usual.
        /// </summary>
        [Fact]
        public void NodesTheInstrumentLacksStayOffline()
        {
            var device = new DscDeviceStandIn();
            // LN2P is taken out before the instrument is built, so the connect never sees the
            // node.
            device.Nodes.Remove(MercuryNodeRole.LN2P);

            var instrument = Connected(new DSCInstrument(device));

            Assert.False(instrument.LNP.IsOnline);
            // A count of zero shows the connect skipped the LNP auto-fill read rather than sending
            // it and failing.
            Assert.Equal(0, Count(device, "DSCCmdLNPGetAutoFillCommand"));
            // PCA stays online, which shows that only the missing node was affected.
            Assert.True(instrument.PCA.IsOnline);
        }

        /// <summary>
        /// A settings file held by the device is read back into instrument.Settings during connect.
        /// </summary>
        [Fact]
        public void SettingsFileOnTheInstrumentIsLoadedOnConnect()
        {
            // Data and MinMfgStabilizeRuns are set to values a fresh default would not have, so
            // the check proves the file was loaded.
            var written = new DSCInstrumentSettings { Data = 21, MinMfgStabilizeRuns = 3 };
            var stream = new MemoryStream();
            // The settings are serialised with WriteToBinary into memory, and the bytes become the
            // file the device serves.
            written.WriteToBinary(new BinaryWriter(stream), 0);
            var device = new DscDeviceStandIn { SettingsFile = stream.ToArray() };

            var instrument = Connected(new DSCInstrument(device));

            // Loading finishes after Connected returns, so the test polls for Data until it
            // reaches 21, then checks the second field once.
            Eventually(() => ((DSCInstrumentSettings)instrument.Settings).Data == 21, "settings loaded");
            Assert.Equal(3, ((DSCInstrumentSettings)instrument.Settings).MinMfgStabilizeRuns);
        }

        /// <summary>
        /// With no settings file on the device, connect must replace the instrument's Settings with
        /// a new default object.
        /// </summary>
        [Fact]
        public void WithoutSettingsFileTheSettingsAreFreshDefaults()
        {
            // The parameterless constructor is used here, and no settings file is scripted.
            var instrument = new DSCInstrument();
            var changed = new DSCInstrumentSettings { Data = 99 };
            // A changed settings object is put in place first, so the test can detect when connect
            // swaps it out.
            instrument.Settings = changed;

            Connected(instrument);

            // Reference inequality is the signal that the replacement happened, because the new
            // object is a different instance.
            Eventually(() => !ReferenceEquals(instrument.Settings, changed), "settings replaced");
            // 7 is the Data value this test expects in fresh defaults, and it differs from the 99
            // that was set, so a kept old object fails.
            Assert.Equal(7, ((DSCInstrumentSettings)instrument.Settings).Data);
        }
    }
}
