using System.Runtime.Serialization;
using CalroVex.CommonComponents.General.PermissionsCommands.Directives;
using CalroVex.CommonComponents.General.PermissionsCommands.Metadata;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Definitions;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.Calibrations
{
    #region DSC_CALIBRATION_T1_COMPLIANCE

    /// <summary>
    /// The DSC T1 Calibration procedure - 
    /// The ramp starts at ambient temperature (set to 25 or 35 degrees according to cooling device) at 20 C/min to 400 degrees (T &lt; 600 degrees) or 725 degrees (T &gt; 600 degrees) at 10 C/min.
    ///
    /// The procedure will take approximately 1 hr to run.
    ///
    /// This procedure is applied to T1 (4-pan). Followed by an isothermal for 10 minutes.
    /// Instrument must be very stable (temperature and Fo) before performing T1 Calibration.
    ///
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCCompT1Calibration", DisplayName = "T-1 Temperature", UsageType = MetadataUsageType.UserCalibrationTemperatureDsc)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCT1CalibrationProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DSCT1CalibrationProcedure"/> class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="isMultiSample"></param>
        public DSCT1CalibrationProcedure(IMercuryInstrument instrument, bool isMultiSample = false) : base(instrument, isMultiSample)
        {
            // Setup defaults temperature settings specific to cooling device attached 
            float rampRate = 20, lowerTemperature = -90, upperTemperature = 400, isothermalTime = 10;
            // The as-cast gives null when the state item is missing or of another type. The -90 to
            // 400 defaults above are then used.
            var dscSettings = instrument.GetStateItem("DSCFEPSettingsStatus") as DSCFEPSettingsStatus;

            if (dscSettings != null)
            {
                // Cooling devices not listed here keep the defaults. The ramp rate of 20 and the
                // hold of 10 are the same in every branch; only the window changes.
                switch (dscSettings.CoolingDevice)
                {
                    // Ambient start: 25 to 725 at 20 °C/min is a 35-minute ramp.
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.None:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.SubAmbientBridgeCooler:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.IntracooledSubAmbient2:
                        rampRate = 20;
                        lowerTemperature = 25;
                        upperTemperature = 725;
                        isothermalTime = 10;
                        break;
                    
                    // Sub-ambient start: -90 to 400 at 20 °C/min is a 24.5-minute ramp.
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.FTIntracooled:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.FTIntracooled2:
                        rampRate = 20;
                        lowerTemperature = -90;
                        upperTemperature = 400;
                        isothermalTime = 10;
                        break;
                }
            }

            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DSCT1CalibrationProcedure"/> class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="rampRate"></param>
        /// <param name="lowerTemperature"></param>
        /// <param name="upperTemperature"></param>
        /// <param name="isothermalTime"></param>
        /// <param name="isMultiSample"></param>
        public DSCT1CalibrationProcedure(IMercuryInstrument instrument, float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, bool isMultiSample = false) : 
            base(instrument, isMultiSample)
        {

            // Values are forwarded with no range check.
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime);
        }     

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return true; }
        }

        /// <summary>
        /// This Method is used to retrive TemplateType enum 11.
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.dscCalProcT1; }
        }

        /// <summary>
        /// Common setup code for T1 calibration
        /// </summary>
        /// <param name="rampRate">degrees per minute setting for ramp section.</param>
        /// <param name="lowerTemperature">Temperature Value at the beginning of the ramp to leave the furnace to cool and stabilize to room temperature.</param>
        /// <param name="upperTemperature">Temperature Value at the end of the ramp to stabilize the heat process.</param>
        /// <param name="isothermalTime">Time to begin Isothermal.</param>
        /// 
        void SetupProcedure(float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime)
        {
            // The sequence is equilibrate, hold, ramp, then a hold of the same length. There are
            // no data on/off segments.
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = lowerTemperature });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime });
            // SetupProcedure takes no isMultiSample, so these three signals are sent for
            // single-sample and multi-sample runs alike.
            SignalSection.Add((int)RouteSignalEnum.IDX98_SETC_NEW_TEMP_INDICATOR_1);  // Uses NEW temperature (instead of OLD)
            SignalSection.Add((int)RouteSignalEnum.IDX63_TN_MERCURY);   // Mercury T1
            SignalSection.Add((int)RouteSignalEnum.IDX31_END_TEMP_SIGNAL);    // Set signal @ end of procedure
        }
    }

    #endregion DSC_CALIBRATION_T1_COMPLIANCE
}
