/*
 * Checks the procedure templates that the DSC instrument builds from a procedure type plus a high
 * and a low temperature. It covers which class is returned, the segment order, the signal section,
 * and how the temperatures are narrowed by the connected cell, cooler and pressure gas. An
 * instrument created with new DSCInstrument() and never connected keeps the requested 600 end
 * temperature, while instruments built with Connect narrow it. Calibration and verification
 * templates are also built straight from an instrument, and their start and end temperatures
 * follow the cooling device in the most recently published FEP settings status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Calibrations;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.MDSC;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Mfg;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Definitions;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Job 2: procedure templates.</summary>
    public class ProcedureTests
    {
        /// <summary>
        /// Returns the temperature of the first equilibrate segment. First throws when there is
        /// none, so the helper is only used on templates expected to contain one.
        /// </summary>
        private static float Equilibrate(IMercuryProcedure procedure)
        {
            return procedure.OfType<MercuryEquilibrateSegment>().First().EquilibrateTemperature;
        }

        /// <summary>
        /// Returns the end temperature of the first ramp segment. First throws when the template
        /// has no ramp.
        /// </summary>
        private static float FinalTemperature(IMercuryProcedure procedure)
        {
            return procedure.OfType<MercuryRampSegment>().First().FinalTemperature;
        }

        [Fact]
        public void StandardRampHasEquilibrateRampAndCortexBasicSignals()
        {
            var instrument = new DSCInstrument();

            // The arguments are the type, then the high temperature 400, then the low temperature
            // -90. The equilibrate segment goes to the low value, and the ramp at 10 degrees per
            // minute ends at the high value.
            var procedure = instrument.GetProcedureOfType(MercuryProcedureType.StandardRamp, 400, -90);

            var segments = procedure.ToList();
            Assert.Equal(2, segments.Count);
            Assert.Equal(-90f, ((MercuryEquilibrateSegment)segments[0]).EquilibrateTemperature);
            var ramp = (MercuryRampSegment)segments[1];
            Assert.Equal(10f, ramp.DegreesPerMinute);
            Assert.Equal(400f, ramp.FinalTemperature);
            Assert.Equal(SignalLists.FundamentalListCommon, procedure.SignalSection);
        }

        [Fact]
        public void EachProcedureTypeGivesItsTemplate()
        {
            // Both temperature verification types map to one class, as do both temperature
            // calibration types, so the map has more keys than distinct classes.
            var expected = new Dictionary<MercuryProcedureType, Type>
            {
                { MercuryProcedureType.MdscStandard, typeof(DSCStandardCustomMDSCProcedure) },
                { MercuryProcedureType.StandardStandard, typeof(DSCStandardCustomProcedure) },
                { MercuryProcedureType.StandardCellCondition, typeof(DSCCellConditioningStandardProcedure) },
                { MercuryProcedureType.StandardCyclic, typeof(DSCCyclicStandardProcedure) },
                { MercuryProcedureType.ManufacturingBaseline, typeof(DSCMfgBaselineStandardProcedure) },
                { MercuryProcedureType.ManufacturingStabilization, typeof(DSCMfgStabilizationProcedure) },
                { MercuryProcedureType.StandardTZero, typeof(DSCTzeroStandardVerificationProcedure) },
                { MercuryProcedureType.StandardIsothermal, typeof(DSCIsothermalStandardProcedure) },
                { MercuryProcedureType.StandardRamp, typeof(DSCRampStandardProcedure) },
                { MercuryProcedureType.StandardHeatCoolHeat, typeof(DSCHeatCoolHeatStandardProcedure) },
                { MercuryProcedureType.TemperatureVerification, typeof(DSCTempStandardVerificationProcedure) },
                { MercuryProcedureType.StandardTempVerificationQT500, typeof(DSCTempStandardVerificationProcedure) },
                { MercuryProcedureType.CalTZero, typeof(DSCTZeroCalibrationProcedure) },
                { MercuryProcedureType.CalT1, typeof(DSCT1CalibrationProcedure) },
                { MercuryProcedureType.TemperatureCalibration, typeof(DSCTempCalibrationProcedure) },
                { MercuryProcedureType.TemperatureCalibrationQT500, typeof(DSCTempCalibrationProcedure) },
                { MercuryProcedureType.CalDirectCp, typeof(DSCDirectCpCalibrationProcedure) },
                { MercuryProcedureType.CalRevCp, typeof(DSCRevCpCalibrationProcedure) },
                { MercuryProcedureType.MdscConventional, typeof(DSCConventionalMdscProcedure) },
                { MercuryProcedureType.MdscHeatingOnly, typeof(DSCHeatOnlyMdscProcedure) },
                { MercuryProcedureType.MdscQiMdsc, typeof(DSCQuasiIsothermalMdscProcedure) },
                { MercuryProcedureType.CommandSetProcedure, typeof(DSCCmdSetProcedureAction) }
            };
            var instrument = Connect(Cell, "CellType", CellTypes.DscStandard);

            foreach (var pair in expected)
            {
                var procedure = instrument.GetProcedureOfType(pair.Key, 500, -90);
                Assert.IsType(pair.Value, procedure);
            }

            // The cyclic template's segment ids must match this sequence exactly, repeats
            // included, and the reversing Cp calibration's signal section must begin with 76 then
            // 299.
            Assert.Equal(new uint[] { 1, 9, 2, 3, 2, 9, 10 }, instrument.GetProcedureOfType(MercuryProcedureType.StandardCyclic, 500, -90).Select(s => s.Id));
            Assert.Equal(new[] { 76, 299 }, instrument.GetProcedureOfType(MercuryProcedureType.CalRevCp, 500, -90).SignalSection.Take(2));
            // This constructor form, with true as its first argument, yields an event segment set
            // to ON.
            Assert.Equal(OnOffEnum.ON, new DSCCellConditioningStandardProcedure(true, 75f, 120f, false).OfType<MercuryEvent1Segment>().First().OnOff);
        }

        [Fact]
        public void TemperatureLimitsAreNarrowedByCellCoolerAndGas()
        {
            // Every call requests -90 to 600. A pressure cell moves the start to 50 and the end to
            // 400, argon on a pressure cell ends at 350, IntraCooler starts at 50, RcsPlus ends at
            // 400, and the unconnected instrument keeps 600.
            var pressure = Connect(Cell, "CellType", CellTypes.DscPressure);
            var pressureArgon = Connect(Cell, "CellType", CellTypes.DscPressure, Gas, "PressureGasType", DscPressureGasTypesEnum.Argon);
            var intraCooler = Connect(Cooler, "CoolerType", MercuryCoolerTypeEnum.IntraCooler);
            var rcsPlus = Connect(Cooler, "CoolerType", MercuryCoolerTypeEnum.RcsPlus);
            var unconnected = new DSCInstrument();

            var ramp = pressure.GetProcedureOfType(MercuryProcedureType.StandardRamp, 600, -90);
            Assert.Equal(50f, Equilibrate(ramp));
            Assert.Equal(400f, FinalTemperature(ramp));
            Assert.Equal(350f, FinalTemperature(pressureArgon.GetProcedureOfType(MercuryProcedureType.StandardRamp, 600, -90)));
            Assert.Equal(50f, Equilibrate(intraCooler.GetProcedureOfType(MercuryProcedureType.StandardRamp, 600, -90)));
            Assert.Equal(400f, FinalTemperature(rcsPlus.GetProcedureOfType(MercuryProcedureType.StandardRamp, 600, -90)));
            Assert.Equal(600f, FinalTemperature(unconnected.GetProcedureOfType(MercuryProcedureType.StandardRamp, 600, -90)));
        }

        [Fact]
        public void TzeroVerificationStartsTwoRampRatesAboveTheHeatingTemperature()
        {
            var standard = Connect(Cell, "CellType", CellTypes.DscStandard);
            var pressure = Connect(Cell, "CellType", CellTypes.DscPressure);

            // With a low of -90, the standard cell starts at -50 and the pressure cell at 90. Both
            // are 40 above the start they would otherwise get: -90 for standard, and the 50 floor
            // that a pressure cell imposes.
            Assert.Equal(-50f, Equilibrate(standard.GetProcedureOfType(MercuryProcedureType.StandardTZero, 400, -90)));
            Assert.Equal(90f, Equilibrate(pressure.GetProcedureOfType(MercuryProcedureType.StandardTZero, 400, -90)));
        }

        [Fact]
        public void ModulatedProceduresAddModulatedBasicSignalsAndCommandSetKeepsItsSignals()
        {
            var instrument = new DSCInstrument();

            // The modulated template's signal section is the common fundamental list followed by
            // the modulated basic signals in that order, while the command set procedure gets an
            // empty section.
            var mdsc = instrument.GetProcedureOfType(MercuryProcedureType.MdscConventional, 400, -90);
            var commandSet = instrument.GetProcedureOfType(MercuryProcedureType.CommandSetProcedure, 400, -90);

            Assert.Equal(SignalLists.FundamentalListCommon.Concat(SignalLists.ModulatedBasicSignals), mdsc.SignalSection);
            Assert.Empty(commandSet.SignalSection);
        }

        [Fact]
        public void UnknownProcedureTypeIsRefused()
        {
            var instrument = new DSCInstrument();

            // 999 cast to the enum matches no known type, so the factory must throw
            // UnknownProcedureTypeException rather than return a template.
            Assert.Throws<UnknownProcedureTypeException>(() => instrument.GetProcedureOfType((MercuryProcedureType)999, 400, -90));
        }

        [Fact]
        public void CalibrationsTakeTheirTemperaturesFromTheCoolingDevice()
        {
            var instrument = Connect();

            // Build order matters. The first template is created before any settings status is
            // published, the next three after a None cooling device, and the last after
            // var90Transcat, so each constructor reads the cooling device current at the moment it
            // runs.
            var defaults = new DSCTZeroCalibrationProcedure(instrument);
            Stand(instrument).Publish(new DSCFEPSettingsStatus { CoolingDevice = DSCFEPSettingsStatus.CoolingDeviceEnum.None });
            var ambient = new DSCT1CalibrationProcedure(instrument);
            var revCp = new DSCRevCpCalibrationProcedure(instrument);
            var verification = new DSCTzeroStandardVerificationProcedure(instrument);
            Stand(instrument).Publish(new DSCFEPSettingsStatus { CoolingDevice = DSCFEPSettingsStatus.CoolingDeviceEnum.var90Transcat });
            var transcat = new DSCTzeroStandardVerificationProcedure(instrument);

            // With no status, T-zero runs -90 to 400. With None, T1 and reversing Cp start at 25
            // and end at 725, while verification starts at -50. With var90Transcat, verification
            // starts at 25, ends at 725 and ramps at 20 degrees per minute.
            Assert.Equal(-90f, Equilibrate(defaults));
            Assert.Equal(400f, FinalTemperature(defaults));
            Assert.Equal(25f, Equilibrate(ambient));
            Assert.Equal(725f, FinalTemperature(ambient));
            Assert.Equal(725f, FinalTemperature(revCp));
            Assert.Equal(-50f, Equilibrate(verification));
            Assert.Equal(25f, Equilibrate(transcat));
            Assert.Equal(725f, FinalTemperature(transcat));
            Assert.Equal(20f, transcat.OfType<MercuryRampSegment>().First().DegreesPerMinute);
        }

        [Fact]
        public void MultiSampleCalibrationsUseTheMultiSampleSignalScheme()
        {
            var instrument = new DSCInstrument();

            // Passing true selects the multi-sample form. Reversing Cp gets exactly these six
            // signal ids, in this order, and the temperature calibration includes the multi-sample
            // calibration mode signal while leaving out the plain temperature signal.
            var revCp = new DSCRevCpCalibrationProcedure(instrument, true);
            var temperature = new DSCTempCalibrationProcedure(true);

            Assert.Equal(new[] { 448, 449, 450, 514, 515, 516 }, revCp.SignalSection);
            Assert.Contains((int)RouteSignalEnum.IDX412_MS_CAL_MODE_TS, temperature.SignalSection);
            Assert.DoesNotContain((int)RouteSignalEnum.IDX87_TS_TEMP, temperature.SignalSection);
        }
    }
}
