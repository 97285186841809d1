/*
 * Defines a non-calibration DSC procedure whose constructor adds no segments of its own, and whose
 * TemplateType reports DSCStandardCustomProcedure.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCStandardCustomProcedure : DSCCmdSetProcedureAction
    {
        #region construction
        /// <summary>
        /// Passes only isMultiSample to the base and adds nothing, so the segment list is not
        /// filled here.
        /// </summary>
        public DSCStandardCustomProcedure(bool isMultiSample = false)
            : base(isMultiSample)
        {
        }

        #endregion construction

        #region properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCStandardCustomProcedure; }
        }

        #endregion // properties

    }
}
