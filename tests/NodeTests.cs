/*
 * Exercises the FEP, LNP and PCA nodes of a connected DSC instrument against the device that Stand
 * returns. Setters are expected to send a command to that device and keep the new value only when
 * it is accepted. Fail is armed for a command key before a setter runs, so the tests can check
 * that the old value stays and that a message reaches instrument.Log. Published status objects are
 * expected to be copied onto node properties, and Answer followed by CompleteAction drives a
 * re-read of a value. Received is read in order, by Key, Id and Values, to see what each call
 * sent.
 */
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;
using CalroVex.ThermalResources.Properties;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Jobs 15 to 17: the FEP, LNP and PCA nodes.</summary>
    public class NodeTests
    {
        /// <summary>
        /// Command id for the heater control type. GotoStandby is checked by this id rather than by
        /// a key.
        /// </summary>
        private const uint HeaterControl = (uint)DSCMercuryCommandAddressMap.CommandIDs.DSCCmdSetFEPHeaterControlType;

        [Fact]
        public void FepCoolerTypeIsKeptOnSuccessAndRevalidatesCanRun()
        {
            var instrument = Connect(HeatFlow, "HeatFlowType", MercuryHeatFlowType.T4, Cell, "CellType", CellTypes.DscStandard);
            var fep = instrument.DscFEP;

            // A quench cooler with a T4 heat flow and a standard cell makes the instrument report
            // QuenchCoolerNotCompatible as its CanRun string, so the cooler setter re-runs that
            // check after a successful set.
            fep.CoolerType = MercuryCoolerTypeEnum.QuenchCooler;

            Assert.Equal(MercuryCoolerTypeEnum.QuenchCooler, fep.CoolerType);
            Assert.Equal(Resources.QuenchCoolerNotCompatible, instrument.CanRunString);
            // With a failure armed for the cooler command, the RCSLN2 set is refused, QuenchCooler
            // stays, and the log line names the value that was requested.
            Stand(instrument).Fail("DSCCmdSetFEPCoolerTypeCommand", InstrumentCommandResult.Failed, 1);
            fep.CoolerType = MercuryCoolerTypeEnum.RCSLN2;
            Assert.Equal(MercuryCoolerTypeEnum.QuenchCooler, fep.CoolerType);
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Failed to set cooler type to RCSLN2"));
        }

        [Fact]
        public void FepCellInfoIsSentWholeAndKeptOnSuccess()
        {
            var instrument = Connect(Cell, "CellType", CellTypes.DscStandard, Cell, "CellSerialNumber", "A1");
            var fep = instrument.DscFEP;
            var device = Stand(instrument);

            // The slash is expected to be stripped, so "B2/x" is kept as "B2x".
            fep.CellSerialNumber = "B2/x";
            Eventually(() => fep.CellSerialNumber == "B2x", "serial kept");
            fep.ThermocoupleSelection = ThermocoupleType.TypeT;
            Eventually(() => fep.ThermocoupleSelection == ThermocoupleType.TypeT, "thermocouple kept");
            fep.HeaterTcType = ThermocoupleType.TypeK;
            Eventually(() => fep.HeaterTcType == ThermocoupleType.TypeK, "heater thermocouple kept");
            fep.CellType = CellTypes.DscPressure;
            Eventually(() => fep.CellType == CellTypes.DscPressure, "cell type kept");

            // The last cell info command carries all four fields, including those set by earlier
            // calls. Each setter therefore sends the whole cell info with the current values of
            // the other fields, not just the changed one.
            var sent = device.Received.Last(c => c.Key == "DSCCmdSetFEPCellInfoCommand").Values;
            Assert.Equal(CellTypes.DscPressure, sent["CellType"]);
            Assert.Equal("B2x", sent["CellSerialNumber"]);
            Assert.Equal(ThermocoupleType.TypeT, sent["ThermocoupleType"]);
            Assert.Equal(ThermocoupleType.TypeK, sent["HeaterTcType"]);
            // A failed cell info command is logged, and CellType stays at DscPressure instead of
            // taking the requested DscStandard.
            device.Fail("DSCCmdSetFEPCellInfoCommand", InstrumentCommandResult.Failed, 1);
            fep.CellType = CellTypes.DscStandard;
            Eventually(() => instrument.Log.Lines.Any(l => l.Contains("Failed setting the Cell Info command")), "failure logged");
            Assert.Equal(CellTypes.DscPressure, fep.CellType);
        }

        [Fact]
        public void FepStandbyTemperatureAndFirmwareRev()
        {
            // Connect stores an answer of 30 for the standby temperature read, which is the
            // starting value here.
            var instrument = Connect("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 30f);
            var fep = instrument.DscFEP;
            var device = Stand(instrument);

            // The new standby value reads back at once, and exactly one set command must reach the
            // device.
            fep.StandbyTemperature = 45f;
            Assert.Equal(45f, fep.StandbyTemperature);
            Eventually(() => Count(device, "DSCCmdSetFEPStandbyTemperatureCommand") == 1, "standby sent");
            fep.FirmwareRev = 12;
            Assert.Equal(12, fep.FirmwareRev);

            // Both setters fail once. The standby temperature returns to the last accepted 45,
            // checked with Eventually, while the firmware revision reads 12 directly after the
            // failing set to 13.
            device.Fail("DSCCmdSetFEPStandbyTemperatureCommand", InstrumentCommandResult.Failed, 1);
            device.Fail("DSCCmdSetFEPFWRevCommand", InstrumentCommandResult.Failed, 1);
            fep.StandbyTemperature = 60f;
            fep.FirmwareRev = 13;
            Eventually(() => fep.StandbyTemperature == 45f, "standby reverted");
            Assert.Equal(12, fep.FirmwareRev);

            // Two standby sets are made and the first is refused; the later 55 must remain, so a
            // failure of the earlier request must not roll back the newer value.
            RefuseTheFirstOfTwo(device, "DSCCmdSetFEPStandbyTemperatureCommand", () => fep.StandbyTemperature = 50f, () => fep.StandbyTemperature = 55f);
            Assert.Equal(55f, fep.StandbyTemperature);
        }

        [Fact]
        public void FepActionsStatusesAndCompletions()
        {
            var instrument = Connect("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 30f);
            var fep = instrument.DscFEP;
            var device = Stand(instrument);

            // GotoStandby returns true and must send the heater control command, found by its id
            // among everything received.
            Assert.True(fep.GotoStandby());
            Eventually(() => device.Received.Any(c => c.Id == HeaterControl), "heater control sent");
            Assert.True(fep.TurnOffHeaterControl());
            // TurnOffHeaterControl is expected to go out as the general setting command,
            // identified by the id of the most recent received command.
            Assert.Equal((uint)DSCMercuryCommandAddressMap.CommandIDs.DscCmdFepGeneralSetting, device.Received.Last().Id);
            var critical = new DSCFEPCriticalStatus { FlangeTemperature = -12.5f, AtRequestedTemp = true };
            // Publishing a critical status copies the flange temperature (-12.5) and the
            // at-temperature flag onto the node, and keeps the same object as CriticalStatus.
            device.Publish(critical);
            Assert.Equal(-12.5f, fep.FlangeTemperature);
            Assert.True(fep.AtRequestedTemp);
            Assert.Same(critical, fep.CriticalStatus);
            // Completing the standby-temperature-set action makes the node read the standby
            // temperature again, so it picks up the newly answered 33 instead of the 30 it started
            // with.
            device.Answer("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 33f);
            device.CompleteAction((uint)DSCMercuryCommandAddressMap.CommandIDs.DSCStatStandbyTempSet);
            Assert.Equal(33f, fep.StandbyTemperature);
            // Assert.Equal compares the key sequence, so the supported calibrations must be listed
            // as Temperature, Pressure, AdvancedTemperature in exactly this order.
            Assert.Equal(new[] { CalibrationTypes.Temperature, CalibrationTypes.Pressure, CalibrationTypes.AdvancedTemperature }, fep.SupportedCalibrations.Keys);

            // A failure armed on the GenericAction key makes TurnOffHeaterControl return false and
            // log, so the heater-off request goes out under that key.
            device.Fail("GenericAction", InstrumentCommandResult.Failed, 1);
            Assert.False(fep.TurnOffHeaterControl());
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Turn Heater Control Off command Failed"));
        }

        [Fact]
        public void LnpStatusUpdatesTheNode()
        {
            var instrument = Connect();
            // Integer percentages 64 and 20 become the float TankLevel and AutoFillTriggerPercent,
            // and IsPumping and IsFilling become PumpOn and PumpFilling.
            var status = new DSCLNPStatus { TankLevelPercent = 64, AutoFillEnabled = true, AutoFillLevelPercent = 20, IsPumping = true, IsFilling = true };

            Stand(instrument).Publish(status);

            var lnp = (DscLnpNode)instrument.LNP;
            Assert.Same(status, lnp.Status);
            Assert.Equal(64f, lnp.TankLevel);
            Assert.True(lnp.AutoFillEnabled);
            Assert.Equal(20f, lnp.AutoFillTriggerPercent);
            Assert.True(lnp.PumpOn);
            Assert.True(lnp.PumpFilling);
        }

        /// <summary>
        /// Makes eleven requests in a fixed order. Both tests below depend on this order and count,
        /// so adding or moving a call means updating their index checks and expected log lines.
        /// </summary>
        private static void SendEveryLnpCommand(DscLnpNode lnp)
        {
            lnp.SetAutoFill(true, 25f);
            lnp.TurnOnOffPump(true);
            lnp.SetPumpFill(true);
            lnp.SetFullCounts(900);
            lnp.SetEmptyCounts(100);
            lnp.SetTankLevelAsEmpty();
            lnp.SetTankLevelAsFull();
            lnp.SetTankEmptyToDefault();
            lnp.SetTankFullToDefault();
            lnp.InitiateFullCalibration();
            lnp.PreventRunIfLessThan5Percent = true;
        }

        [Fact]
        public void LnpCommandsAndActionsReachTheInstrument()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            var lnp = (DscLnpNode)instrument.LNP;

            SendEveryLnpCommand(lnp);

            // Takes the last eleven received commands, one for each call in SendEveryLnpCommand.
            // Index 0 is therefore the auto-fill set and index 10 the prevent-run set.
            var sent = device.Received.Skip(device.Received.Count - 11).ToList();
            Assert.Equal(25f, sent[0].Values["Percentage"]);
            Assert.Equal(true, sent[0].Values["AutoFill"]);
            Assert.Equal(true, sent[1].Values["PumpOn"]);
            Assert.Equal(true, sent[2].Values["Filling"]);
            Assert.Equal(900, sent[3].Values["Counts"]);
            Assert.Equal(100, sent[4].Values["Counts"]);
            // The five tank-level and calibration calls have no checked values, so they are told
            // apart only by these five ids in call order.
            Assert.Equal(new uint[] { 0x101A005, 0x101A006, 0x101A007, 0x101A008, 0x101A009 }, sent.Skip(5).Take(5).Select(c => c.Id));
            Assert.Equal("DSCCmdLNPSetPreventRunBelowPercentage", sent[10].Key);
            Assert.True(lnp.PreventRunIfLessThan5Percent);
        }

        [Fact]
        public void LnpFailuresAreLogged()
        {
            var instrument = Connect();
            var device = Stand(instrument);
            // Seven keys are armed for eleven calls: the five tank calls are not listed by their
            // own keys, yet a log line is still expected for each of them.
            foreach (var key in new[] { "DSCCmdLNPSetAutoFillCommand", "DSCLNPSetPumpControlCommand", "DSCLNPFillControlCommand", "DSCLNPSetFullCountsCommand",
                                        "DSCLNPSetEmptyCountsCommand", "GenericAction", "DSCCmdLNPSetPreventRunBelowPercentage" })
            {
                device.Fail(key, InstrumentCommandResult.Failed, 1);
            }

            var lnp = (DscLnpNode)instrument.LNP;
            SendEveryLnpCommand(lnp);

            // The prevent-run flag stays false because its set command failed.
            Assert.False(lnp.PreventRunIfLessThan5Percent);
            var log = string.Join("\n", instrument.Log.Lines);
            foreach (var line in new[] { "Failed to set AutoFill", "Failed to set LN2P Pump", "Failed to set Fill Pump", "Set full Counts", "Set Empty Counts",
                                         "Tank Level as Empty", "Tank Level as Full", "Tank Level Empty Default", "Tank Level Full Default",
                                         "full calibration routine", "Failed to set Prevent Run" })
            {
                Assert.Contains(line, log);
            }
        }

        [Fact]
        public void PcaSettingsAreKeptOnlyOnSuccess()
        {
            var instrument = Connect();
            var pca = instrument.PCA;
            // Enabling raises IsAvailable as well as IsEnabled, and the three names must arrive in
            // exactly this order with no others.
            var raised = new List<string>();
            ((DscPCANode)pca).PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            pca.IsEnabled = true;
            pca.UseThirdPartyPCA = true;

            Assert.True(pca.IsEnabled);
            Assert.True(pca.IsAvailable);
            Assert.True(pca.UseThirdPartyPCA);
            Assert.Equal(new[] { "IsEnabled", "IsAvailable", "UseThirdPartyPCA" }, raised);
            // With failures armed for both set actions, both flags stay true, and each log line
            // names the refused value False.
            Stand(instrument).Fail("DSCCmdPCASetEnabledAction", InstrumentCommandResult.Failed, 1);
            Stand(instrument).Fail("DSCCmdPCASetUseThirdPartyAction", InstrumentCommandResult.Failed, 1);
            pca.IsEnabled = false;
            pca.UseThirdPartyPCA = false;
            Assert.True(pca.IsEnabled);
            Assert.True(pca.UseThirdPartyPCA);
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Failed to set PCA Enabled to False"));
            Assert.Contains(instrument.Log.Lines, l => l.Contains("Failed to set PCA UseThirdPartyPCA to False"));
        }

        [Fact]
        public void PcaShutterStatusAndManualInitialise()
        {
            // The stored shutter answer is open (true), so ToggleShutter must send false, the
            // opposite of the state it reads.
            var instrument = Connect("DSCCmdPCAGetToggleShutterAction", "ShutterOpen", true);
            var device = Stand(instrument);
            var pca = instrument.PCA;

            pca.ToggleShutter();
            Assert.Equal(false, device.Received.Last().Values["ShutterOpen"]);
            // The status does not set lamp-ready, yet IsLampReady is expected true along with
            // IsLampOn, and the node reports itself unavailable after this status.
            device.Publish(new DSCPCAStatus { IsAlarmOn = true, IsLampOn = true, IsShutterOpen = false, IsShutterHome = true, IsFrontPanelLocked = true, IsInCalibration = true, IsExposureInFault = true });
            Assert.True(pca.IsAlarmOn && pca.IsLampOn && pca.IsLampReady && pca.IsShutterHome && pca.IsFrontPanelLocked && pca.IsInCalibration && pca.IsExposureInFault);
            Assert.False(pca.IsShutterOpen);
            Assert.False(pca.IsAvailable);

            // ManuallyInitialize reads the enabled and third-party flags from the device. With
            // enabled answered true, the node becomes available.
            device.Answer("DSCCmdPCAGetEnabledAction", "IsEnabled", true);
            device.Answer("DSCCmdPCAGetUseThirdPartyAction", "UseThirdParty", true);
            pca.ManuallyInitialize();
            Assert.True(pca.IsEnabled);
            Assert.True(pca.UseThirdPartyPCA);
            Assert.True(pca.IsAvailable);
        }

        [Fact]
        public void PcaOfflineIsNotAvailable()
        {
            // The device is built by hand and its PCA node removed before the instrument is
            // created. After ManuallyInitialize the enabled answer is still taken, but IsAvailable
            // stays false.
            var device = Device(PcaEnabled, "IsEnabled", true);
            device.Nodes.Remove(MercuryNodeRole.PCA);
            var instrument = Connected(new DSCInstrument(device));

            instrument.PCA.ManuallyInitialize();

            Assert.True(instrument.PCA.IsEnabled);
            Assert.False(instrument.PCA.IsAvailable);
        }
    }
}
