/*
 * Builds a non-calibration heat-cool-heat DSC procedure. It equilibrates at a start temperature,
 * then adds three ramps that go up, down and up again.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCHeatCoolHeatStandardProcedure : DSCCmdSetProcedureAction
    {
        #region construction

        /// <summary>
        /// The defaults trace as equilibrate at 35, ramp at 10 to 250, ramp at 5 to -90, then ramp
        /// at 10 to 250.
        /// </summary>
        public DSCHeatCoolHeatStandardProcedure(bool isMultiSample = false)
            : this(35f, 10f, 250f, 5f, -90f, isMultiSample)
        {
        }
        public DSCHeatCoolHeatStandardProcedure(
            float startingTemp, float heatingRate, float upperTemp, float coolingRate, float lowerTemp,
            bool isMultiSample = false)
            : base(isMultiSample)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = startingTemp });
            Add(new MercuryRampSegment() { DegreesPerMinute = heatingRate, FinalTemperature = upperTemp });
            // The cooling ramp takes its own rate, and no ordering between lowerTemp and upperTemp
            // is checked here.
            Add(new MercuryRampSegment() { DegreesPerMinute = coolingRate, FinalTemperature = lowerTemp });
            // The second heat reuses heatingRate and upperTemp, so both heating ramps always
            // match.
            Add(new MercuryRampSegment() { DegreesPerMinute = heatingRate, FinalTemperature = upperTemp });
        }
        #endregion construction

        #region properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCHeatCoolHeatStandardRampProcedure; }
        }

        #endregion // properties

    }
}
