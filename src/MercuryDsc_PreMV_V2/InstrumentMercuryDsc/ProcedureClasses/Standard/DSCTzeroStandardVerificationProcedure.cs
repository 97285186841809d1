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
            float lowerTemperature = 20f;
            float upperTemperature = -50f;
            float rampRate = 400f;
            float isothermalTime = 10f;
            var fepSettings = (DSCFEPSettingsStatus)instrument.GetStateItem("DSCFEPSettingsStatus");
            if (fepSettings != null)
            {
                switch (fepSettings.CoolingDevice)
                {
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var90Transcat):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125Transcat):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125HybridTranscat):
                        lowerTemperature = 20f;
                        upperTemperature = 25f;
                        rampRate = 725f;
                        isothermalTime = 10f;
                        break;
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var90Watercooled):
                    case (DSCFEPSettingsStatus.CoolingDeviceEnum.var125Watercooled):
                        lowerTemperature = 20f;
                        upperTemperature = -90f;
                        rampRate = 400f;
                        isothermalTime = 10f;
                        break;
                    default:
                        lowerTemperature = 20f;
                        upperTemperature = -50f;
                        rampRate = 400f;
                        isothermalTime = 10f;
                        break;
                }
            }
            SetupProcedure(lowerTemperature, upperTemperature, rampRate, isothermalTime);

        }
        public DSCTzeroStandardVerificationProcedure(
            IMercuryInstrument instrument, float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, bool isMultiSample = false)
            : base(instrument, isMultiSample)
        {
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime);
        }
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
