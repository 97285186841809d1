/*
 * Checks that the DSC instrument's limits object derives its minimum, maximum and service
 * temperatures from the connected cooler, cell, pressure gas, lid, camera and PCA settings, and
 * that it recomputes them when those settings change on the live nodes. Each test builds an
 * instrument with Connect from TestSupport and reads Limits, then changes node properties and
 * checks the new values. Some checks use Eventually instead of a direct assertion. The last test
 * shows that Dispose detaches the limits from later changes, so the values stay as they were when
 * it was called.
 */
using System.Collections.Generic;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentSupport;
using Xunit;
using static CalroVex.InstrumentMercuryDsc.Tests.TestSupport;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Job 7: DSCInstrumentLimits.</summary>
    public class LimitsTests
    {
        [Fact]
        public void LimitsFollowTheCoolerAndAreUpdatedWhenItChanges()
        {
            var instrument = Connect(Cooler, "CoolerType", MercuryCoolerTypeEnum.RCSLN2, Cell, "CellType", CellTypes.DscStandard);
            var limits = (DSCInstrumentLimits)instrument.Limits;
            Assert.Equal(-90f, limits.MinTemperature);
            Assert.Equal(550f, limits.MaxTemperature);
            Assert.Equal(550f, limits.MaxServiceTemperature);
            var raised = new List<string>();
            // Records every raised property name. After the cooler change the test only requires a
            // null name among them, which by the INotifyPropertyChanged convention means any
            // property may have changed.
            limits.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

            // Switching from RCSLN2 to SCALF moves the window from -90..550 to -120..400, and in
            // both cases the service maximum equals the run maximum.
            instrument.DscFEP.CoolerType = MercuryCoolerTypeEnum.SCALF;

            Assert.Equal(-120f, limits.MinTemperature);
            Assert.Equal(400f, limits.MaxTemperature);
            Assert.Equal(400f, limits.MaxServiceTemperature);
            Assert.Contains(null, raised);
        }

        [Fact]
        public void PressureGasLidAndPcaNarrowTheLimits()
        {
            // An ambient cooler with a pressure cell and air gives a minimum of 20 and a run
            // maximum of 550, while the service maximum of 725 sits above the run maximum.
            var instrument = Connect(Cooler, "CoolerType", MercuryCoolerTypeEnum.Ambient, Cell, "CellType", CellTypes.DscPressure,
                                     Gas, "PressureGasType", DscPressureGasTypesEnum.Air);
            var limits = instrument.Limits;
            var cortex = (DSCCortexNode)instrument.DscCortex;
            Assert.Equal(20f, limits.MinTemperature);
            Assert.Equal(550f, limits.MaxTemperature);
            Assert.Equal(725f, limits.MaxServiceTemperature);

            cortex.SelectedPressureCellGasType = DscPressureGasTypesEnum.Hydrogen;
            // Hydrogen lowers the run maximum from 550 to 350; the check uses Eventually instead
            // of an immediate assertion.
            Eventually(() => limits.MaxTemperature == 350f, "hydrogen limit");

            // The glass lid caps the service maximum at 400 as soon as it is set, and enabling the
            // camera afterwards brings it back to 725.
            cortex.LidType = MercuryLidTypeEnum.GlassLid;
            Assert.Equal(400f, limits.MaxServiceTemperature);

            cortex.CameraEnabled = true;
            Eventually(() => limits.MaxServiceTemperature == 725f, "camera lifts the lid limit");

            // Enabling PCA then caps the service maximum at 250, while the minimum stays at 20
            // through every change in this test.
            instrument.PCA.IsEnabled = true;
            Eventually(() => limits.MaxServiceTemperature == 250f, "PCA limit");
            Assert.Equal(20f, limits.MinTemperature);
        }

        [Fact]
        public void DisposeStopsTheUpdates()
        {
            var instrument = Connect(Cooler, "CoolerType", MercuryCoolerTypeEnum.RCSLN2);
            var limits = instrument.Limits;

            // After Dispose, both a cooler change and a PCA change are made, and the test sleeps
            // 100 ms before asserting so any late update has time to appear; the values must still
            // be the RCSLN2 ones.
            limits.Dispose();
            instrument.DscFEP.CoolerType = MercuryCoolerTypeEnum.SCALF;
            instrument.PCA.IsEnabled = true;
            System.Threading.Thread.Sleep(100);

            Assert.Equal(-90f, limits.MinTemperature);
            Assert.Equal(550f, limits.MaxTemperature);
        }
    }
}
