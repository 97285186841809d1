/*
 * Builds a non-calibration temperature verification DSC procedure: equilibrate at the lower
 * temperature, then ramp to the upper temperature.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCTempStandardVerificationProcedure : DSCCmdSetProcedureAction
    {
        #region construction
        /// <summary>
        /// The defaults trace as equilibrate at 105, then ramp at 10 to 185; the argument order is
        /// rate, lower, then upper.
        /// </summary>
        public DSCTempStandardVerificationProcedure(bool isMultiSample = false)
            : this(10f, 105f, 185f, isMultiSample)
        {
        }
        public DSCTempStandardVerificationProcedure(
            float rampRate, float lowerTemperature, float upperTemperature, bool isMultiSample = false)
            : base(isMultiSample)
        {
            // lowerTemperature is used only as the equilibrate target, while the ramp gets just a
            // rate and an end value.
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = lowerTemperature });
            Add(new MercuryRampSegment() { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });
        }
        #endregion construction

        #region public: properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCTempStandardVerificationProcedure; }
        }
        #endregion // properties



    }
}
