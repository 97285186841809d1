/*
 * Builds a non-calibration isothermal DSC procedure of two segments: equilibrate at startTemp,
 * then hold for isoTime.
 */
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCIsothermalStandardProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// The defaults give equilibrate at 200 and hold 100; the full constructor has no default
        /// for isMultiSample, so callers must pass it.
        /// </summary>
        public DSCIsothermalStandardProcedure(bool isMultiSample = false) : this(200f, 100f, isMultiSample)
        {
        }
        public DSCIsothermalStandardProcedure(float startTemp, float isoTime, bool isMultiSample) : base(isMultiSample)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = startTemp });
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
        }

        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCIsothermalStandardProcedure; }
        }
    }
}
