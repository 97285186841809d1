/*
 * Builds a fixed segment list for a DSC procedure that is not a calibration. The constructor adds
 * these segments in order: equilibrate, data ON, isotherm, ramp, isotherm, data OFF, and finally a
 * repeat segment.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Mfg
{
    public class DSCMfgBaselineStandardProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// The defaults trace as equilibrate at -90, hold 5, ramp at 20 to 400, then hold 5 again.
        /// </summary>
        public DSCMfgBaselineStandardProcedure(bool isMultiSample = false) :
            this(-90f, 5f, 20f, 400f, isMultiSample)
        {
        }
        public DSCMfgBaselineStandardProcedure(
            float equilTemp, float isoTime, float rampRate, float finalTemp, bool isMultiSample = false) :
                base(isMultiSample)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = equilTemp });
            Add(new MercuryDataOnOffSegment() { OnOff = OnOffEnum.ON });
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
            Add(new MercuryRampSegment() { DegreesPerMinute = rampRate, FinalTemperature = finalTemp });
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
            Add(new MercuryDataOnOffSegment() { OnOff = OnOffEnum.OFF });
            // RepeatIndex 0 and Count 5 are fixed, and no constructor argument changes them.
            Add(new MercuryRepeatSegment() { RepeatIndex = 0, Count = 5 });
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
