/*
 * Builds a non-calibration DSC cell-conditioning procedure from four segments added in order. They
 * are event 1 set from the event1 argument, equilibrate, isotherm, and finally event 1 switched
 * ON.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCCellConditioningStandardProcedure : DSCCmdSetProcedureAction
    {
        #region construction

        /// <summary>
        /// The defaults trace as event 1 OFF, equilibrate at 75, hold 120, then event 1 ON.
        /// </summary>
        public DSCCellConditioningStandardProcedure(bool isMultiSample = false)
            : this(false, 75f, 120f, isMultiSample)
        {
        }
        public DSCCellConditioningStandardProcedure(bool event1, float equilTemp, float isoTime, bool isMultiSample)
            : base(isMultiSample)
        {
            Add(new MercuryEvent1Segment() { OnOff = event1 ? OnOffEnum.ON : OnOffEnum.OFF });
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = equilTemp });
            Add(new MercuryIsothermalSegment() { IsothermTime = isoTime });
            // This last segment is ON whatever event1 was, so passing true gives ON at both ends.
            Add(new MercuryEvent1Segment() { OnOff = OnOffEnum.ON });
        }

        #endregion construction

        #region properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCCellConditioningStandardProcedure; }
        }

        #endregion // properties


    }
}
