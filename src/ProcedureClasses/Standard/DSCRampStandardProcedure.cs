/*
 * Builds a non-calibration ramp DSC procedure. The constructor adds one equilibrate segment at
 * startingTemp and one ramp segment at rampRate to finalTemp.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCRampStandardProcedure : DSCCmdSetProcedureAction
    {
        #region construction
        /// <summary>
        /// The defaults trace as equilibrate at 35, then ramp at 10 to 400.
        /// </summary>
        public DSCRampStandardProcedure(bool isMultiSample = false)
            : this(35f, 10f, 400f, isMultiSample)
        {
        }
        public DSCRampStandardProcedure(
            float startingTemp, float rampRate, float finalTemp, bool isMultiSample = false)
            : base(isMultiSample)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = startingTemp });
            Add(new MercuryRampSegment() { DegreesPerMinute = rampRate, FinalTemperature = finalTemp });
        }
        #endregion construction

        #region properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCRampStandardProcedure; } //equilibrate, ramp
        }

        #endregion // properties

    }
}
