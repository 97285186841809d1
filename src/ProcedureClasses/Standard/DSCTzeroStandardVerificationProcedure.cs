/*
 * Builds a non-calibration Tzero verification DSC procedure of equilibrate, isotherm, ramp and
 * isotherm, all added by SetupProcedure. One constructor reads the instrument's
 * DSCFEPSettingsStatus state item and picks temperature limits from its cooling device. The other
 * takes every value from the caller. Both pass the instrument to the base class along with
 * isMultiSample.
 */
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard
{
    public class DSCTzeroStandardVerificationProcedure : DSCCmdSetProcedureAction
    {
        #region construction
        public DSCTzeroStandardVerificationProcedure(IMercuryInstrument instrument, bool isMultiSample = false) :
            base(instrument, isMultiSample)
        {
            // These values are kept when the state item is null, and they equal the default case
            // below.
            float rampRate = 20f;
            float lowerTemperature = -50f;
            float upperTemperature = 400f;
            float isothermalTime = 10f;
            // The direct cast throws InvalidCastException if the stored item is of another type,
            // while a null result skips the switch entirely.
            var fepSettings = (DSCFEPSettingsStatus)instrument.GetStateItem("DSCFEPSettingsStatus");
            if (fepSettings != null)
            {
                switch (fepSettings.CoolingDevice)
                {
                    // The three Transcat devices shift the range upward: equilibrate at 25, then
                    // ramp at 20 to 725.
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var90Transcat):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125Transcat):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125HybridTranscat):
                        rampRate = 20f;
                        lowerTemperature = 25f;
                        upperTemperature = 725f;
                        isothermalTime = 10f;
                        break;
                    // The water-cooled devices start lowest: equilibrate at -90, then ramp at 20
                    // to 400.
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var90Watercooled):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125Watercooled):
                        rampRate = 20f;
                        lowerTemperature = -90f;
                        upperTemperature = 400f;
                        isothermalTime = 10f;
                        break;
                    // Any other device value falls back to the same numbers as the initial values,
                    // -50 to 400.
                    default:
                        rampRate = 20f;
                        lowerTemperature = -50f;
                        upperTemperature = 400f;
                        isothermalTime = 10f;
                        break;
                }
            }
            // Rate and isotherm time are 20 and 10 on every path, so only the two temperatures
            // vary.
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime);

        }
        public DSCTzeroStandardVerificationProcedure(
            IMercuryInstrument instrument, float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, bool isMultiSample = false)
            : base(instrument, isMultiSample)
        {
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime);
        }
        /// <summary>
        /// Uses the same isothermalTime for both holds, so the upper temperature is held exactly as
        /// long as the lower one.
        /// </summary>
        private void SetupProcedure(float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime)
        {
            Add(new MercuryEquilibrateSegment() { EquilibrateTemperature = lowerTemperature });
            Add(new MercuryIsothermalSegment() { IsothermTime = isothermalTime });
            Add(new MercuryRampSegment() { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });
            Add(new MercuryIsothermalSegment() { IsothermTime = isothermalTime });
        }
        #endregion construction

        #region public: properties
        public override bool IsCalibration
        {
            get { return false; }
        }

        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCTzeroStandardVerificationProcedure; }
        }
        #endregion // properties
    }
}
