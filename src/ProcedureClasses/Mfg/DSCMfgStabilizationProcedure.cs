/*
 * Builds a non-calibration DSC procedure whose constructor adds equilibrate, data ON, isotherm,
 * ramp and a second isotherm. Unlike the baseline procedure, it adds no data-OFF segment and no
 * repeat segment.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Mfg
{
    public class DSCMfgStabilizationProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Chains to the full constructor with -90, 5, 20 and 400, so both isotherm segments get
        /// the same hold time of 5.
        /// </summary>
        public DSCMfgStabilizationProcedure(bool isMultiSample = false) :
        this(-90f, 5f, 20f, 400f, isMultiSample)
        {
        }
        public DSCMfgStabilizationProcedure(
            float equilTemp, float isoTime, float rampRate, float finalTemp, bool isMultiSample = false) :
                base(isMultiSample)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = equilTemp });
            Add(new MercuryDataOnOffSegment() { OnOff = OnOffEnum.ON });
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
            Add(new MercuryRampSegment() { DegreesPerMinute = rampRate, FinalTemperature = finalTemp });
            // No MercuryDataOnOffSegment with OFF follows the ON segment added earlier in this
            // constructor.
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
        }

        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCMfgStabilization; }
        }
    }
}
