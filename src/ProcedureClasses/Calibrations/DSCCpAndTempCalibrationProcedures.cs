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
    #region DSC_CALIBRATION_REV_CP

    /// <summary>
    /// The DSC Reversing Cp Calibration procedure - SafCal - Calibrate Reverse
    /// The calibration consist of a multi-step procedure that is design for instrument precalibration.
    /// The procedure provides precalibrated calibration constants that can then be use
    /// to create instrument/user specific constants when running the RealCal program.
    ///
    /// This procedure is applied to Cp  (Double-reversing Phase Angle) T1 or T4 Pans.
    /// Must be run Calibrate DSC first, T1 then T0, as all calibration constant are required in Calibrate Cp
    /// Instrument must be very stable (temperature and Fo) before performing this Calibration
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCCompRevCpCalibration", DisplayName = "Sp Cp Depreciated", UsageType = MetadataUsageType.UserHiddenCalibration)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCRevCpCalibrationProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DSCRevCpCalibrationProcedure"/> class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="isMultiSample"></param>
        public DSCRevCpCalibrationProcedure(IMercuryInstrument instrument, bool isMultiSample = false) : base(instrument, isMultiSample)
        {
            // Setup defaults temperature settings specific
            // to cooling device attached 
            float rampRate = 2, lowerTemperature = -90, upperTemperature = 400, isothermalTime = 10, 
                  modulationPeriod = 120, modulationAmplitude = 1;

            // The as-cast gives null when the state item is missing or of another type. The
            // procedure then keeps the -90 to 400 defaults declared above.
            var dscSettings = instrument.GetStateItem("DSCFEPSettingsStatus") as DSCFEPSettingsStatus;

            if (dscSettings != null)
            {
                // Cooling devices not listed here also keep the defaults. The device only picks
                // the temperature window. Modulation period 120 s and amplitude 1 are never
                // changed here.
                switch (dscSettings.CoolingDevice)
                {
                    // Devices in this group get an ambient start of 25 and a top of 725. At 2
                    // °C/min the ramp alone takes 700 / 2 = 350 minutes.
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.None:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.SubAmbientBridgeCooler:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.IntracooledSubAmbient2:
                        rampRate = 2;
                        lowerTemperature = 25;
                        upperTemperature = 725;
                        isothermalTime = 10;
                        break;

                    // Devices in this group get a sub-ambient window of -90 to 400. That is a
                    // 490-degree ramp, or 245 minutes at 2 °C/min.
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.FTIntracooled:
                    case DSCFEPSettingsStatus.CoolingDeviceEnum.FTIntracooled2:
                        rampRate = 2;
                        lowerTemperature = -90;
                        upperTemperature = 400;
                        isothermalTime = 10;
                        break;
                }
            }

            // Both constructors funnel into the same builder, so the segment layout and signals
            // are identical for the defaulted and the explicit form.
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime, modulationPeriod, modulationAmplitude, isMultiSample);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DSCRevCpCalibrationProcedure"/> class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="rampRate"></param>
        /// <param name="lowerTemperature"></param>
        /// <param name="upperTemperature"></param>
        /// <param name="isothermalTime"></param>
        /// <param name="modulationPeriod"></param>
        /// <param name="modulationAmplitude"></param>
        /// <param name="isMultiSample"></param>
        public DSCRevCpCalibrationProcedure(IMercuryInstrument instrument, float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, 
                                            float modulationPeriod, float modulationAmplitude, bool isMultiSample = false) : 
            base(instrument, isMultiSample)
        {

            // Values are forwarded as given with no range check. A lowerTemperature above
            // upperTemperature reaches the segments unchanged.
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime, modulationPeriod, modulationAmplitude, isMultiSample);
        }

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return true; }
        }

        /// <summary>
        /// This Method is used to retrieve TemplateType enum 15.
        /// This enum is used to select the procedure to run and identify user/software provided procedures
        /// </summary>
        /// The target demonstrates overridden functionality by this property. 
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.dscCalProcRevCp; }
        }

        /// <summary>
        /// Common setup code for reversing Cp calibration
        /// </summary>
        /// <param name="rampRate">degrees per minute setting for ramp section.</param>
        /// <param name="lowerTemperature">Temperature Value at the beginning of the ramp to leave the furnace to cool and stabilize to room temperature.</param>
        /// <param name="upperTemperature">Temperature Value at the end of the ramp to stabilize the heat process.</param>
        /// <param name="isothermalTime">Time to begin Isothermal.</param>
        /// <param name="modulationPeriod"></param>
        /// <param name="modulationAmplitude"></param>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        void SetupProcedure(float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, float modulationPeriod, float modulationAmplitude, bool isMultiSample = false)
        {
            // Data collection is switched off first so that equilibration and the modulation
            // settling time are not recorded.
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.OFF });
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = lowerTemperature });
            // Modulation is set before the first hold so the sample is already oscillating when
            // recording starts.
            Add(new MercuryModulateTemperatureSegment { ModulationAmplitude = modulationAmplitude, ModulationPeriod = modulationPeriod });
            // Fixed 5-minute settle, independent of isothermalTime and the modulation period. With
            // the 120 s default period that is 2.5 cycles.
            Add(new MercuryIsothermalSegment { IsothermTime = 5.0F });
            // Recording starts only from here. Moving this segment earlier would put the settling
            // data into the run.
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.ON });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });
            // The closing hold reuses isothermalTime, so the hold at the top matches the hold at
            // the bottom.
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime});

            // Set different signal scheme for multi-sample procedures
            if (isMultiSample == false)
            {
                // Single-sample runs get only these two signals and none of the multi-sample
                // progress signals.
                SignalSection.Add((int)RouteSignalEnum.IDX76_CALIBRATE_Cp);  // New/uncommitted instance of CpCAlrev property name/class
                SignalSection.Add((int)RouteSignalEnum.IDX299_FINISH_CAL);   // Raw calibration constant collection destination
            }
            else
            {
                // Multi-sample runs get only progress signals. They are added as start heating,
                // collection, analysis, followed by the matching finish signals.
                SignalSection.Add((int)RouteSignalEnum.IDX448_MS_START_HEATING);         // Set multi-sample progress to heating up
                SignalSection.Add((int)RouteSignalEnum.IDX449_MS_START_DATA_COLLECTION); // Set multi-sample progress to collecting data
                SignalSection.Add((int)RouteSignalEnum.IDX450_MS_START_DATA_ANALYSIS);   // Set multi-sample progress to analyzing data
                SignalSection.Add((int)RouteSignalEnum.IDX514_MS_FINISH_HEATING);        // Set multi-sample progress to finished heating up
                SignalSection.Add((int)RouteSignalEnum.IDX515_MS_FINISH_DATA_COLLECTION);// Set multi-sample progress to finished data collection
                SignalSection.Add((int)RouteSignalEnum.IDX516_MS_FINISH_DATA_ANALYSIS);  // Set multi-sample progress to finished analyzing data
            }
        }
    }

    #endregion DSC_CALIBRATION_REV_CP

    #region DSC_CALIBRATION_DIRECT_CP

    /// <summary>
    /// The DSC Direct Cp Calibration procedure - SafCal - Calibrate Direct(Non-MDSC)
    /// The calibration consist of a multi-step procedure that is design for instrument precalibration.
    /// The procedure provides precalibrated calibration constants that can then be use
    /// to create instrument/user specific constants when running the RealCal program.
    ///
    /// This procedure is applied to Cp  (Double-reversing Phase Angle) T1 or T4 Pans.
    /// Must be run Calibrate DSC first, T1 then T0, as all calibration constant are required in Calibrate Cp
    /// Instrument must be very stable (temperature and Fo) before performing this Calibration
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCCompDirectCpCalibration", DisplayName = "Cp2", UsageType = MetadataUsageType.UserHiddenCalibration)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCDirectCpCalibrationProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DSCDirectCpCalibrationProcedure"/> class.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="rampRate"></param>
        /// <param name="lowerTemperature"></param>
        /// <param name="upperTemperature"></param>
        /// <param name="isothermalTime"></param>
        /// <param name="isMultiSample"></param>
        public DSCDirectCpCalibrationProcedure(IMercuryInstrument instrument, float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, bool isMultiSample = false) : 
            base(instrument, isMultiSample)
        {
            // There is only this explicit constructor. Unlike reversing Cp, there is no default
            // path that reads the cooling device.
            SetupProcedure(rampRate, lowerTemperature, upperTemperature, isothermalTime, isMultiSample);
        }

        /// <summary>
        /// Override to override the isCalibration functionality.
        /// </summary>
        public override bool IsCalibration
        {
            get { return true; }
        }

        /// <summary>
        /// This Method is used to retrieve TemplateType enum 14
        /// </summary>
        /// The target demonstrates overridden functionality by this property. 
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.dscCalProcDirectCp; }
        }

        /// <summary>
        /// Common setup code for direct Cp calibration
        /// </summary>
        /// <param name="rampRate">degrees per minute setting for ramp section.</param>
        /// <param name="lowerTemperature">Temperature Value at the beginning of the ramp to leave the furnace to cool and stabilize to room temperature.</param>
        /// <param name="upperTemperature">Temperature Value at the end of the ramp to stabilize the heat process.</param>
        /// <param name="isothermalTime">Time to begin Isothermal.</param>
        /// <param name="isMultiSample">Is this a multi sample procedure?</param>
        void SetupProcedure(float rampRate, float lowerTemperature, float upperTemperature, float isothermalTime, bool isMultiSample = false)
        {
            // There are no data on/off segments and no modulation here, unlike reversing Cp. The
            // sequence is a plain equilibrate, hold, ramp, hold.
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = lowerTemperature });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime});

            // Set different signal scheme for multi-sample procedures 
            if (isMultiSample == false)
            {
                // Single-sample runs get these two Cp signals and none of the multi-sample
                // progress signals.
                SignalSection.Add((int)RouteSignalEnum.IDX74_CALIBRATE_Cp2);
                SignalSection.Add((int)RouteSignalEnum.IDX85_CP_SE); // Copy raw cal CpCALFo record to the regular one!
            }
            else
            {
                SignalSection.Add((int)RouteSignalEnum.IDX448_MS_START_HEATING);         // Set multi-sample progress to heating up
                SignalSection.Add((int)RouteSignalEnum.IDX449_MS_START_DATA_COLLECTION); // Set multi-sample progress to collecting data
                SignalSection.Add((int)RouteSignalEnum.IDX450_MS_START_DATA_ANALYSIS);   // Set multi-sample progress to analyzing data
                // The finish signals here are Cp-specific, not the generic heating, collection and
                // analysis finishes that reversing Cp sends.
                SignalSection.Add((int)RouteSignalEnum.IDX437_MS_FINISH_CP_CV_CAL);
                SignalSection.Add((int)RouteSignalEnum.IDX440_MS_FINISH_CP_CA_CAL);
                SignalSection.Add((int)RouteSignalEnum.IDX443_MS_FINISH_CP_VALUES);
            }
        }
    }

    #endregion DSC_CALIBRATION_DIRECT_CP

    #region DSC_CALIBRATION_TEMPERATURE

    /// <summary>
    /// Calibration method for temperature calibration. Calibration method must be named "DSCCompTsCalibration"
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCCompTsCalibration", DisplayName = "Ts Temperature", UsageType = MetadataUsageType.UserHiddenCalibration)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCTempCalibrationProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// DSCTempCalibrationProcedure. (Ts temperature calibration uses standard database as of 11/2/19.) 
        /// </summary>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        public DSCTempCalibrationProcedure(bool isMultiSample = false) : this(10, 105.0f, 185, isMultiSample)
        {
        }

        /// <summary>
        /// DSCTempCalibrationProcedure. (Ts temperature calibration uses standard database as of 11/2/19.)
        /// </summary>
        public DSCTempCalibrationProcedure(float rampRate, float lowerTemperature, float upperTemperature, bool isMultiSample = false): base(isMultiSample)  
        {
            // The base is built without an instrument, so the cooling device never affects this
            // window. The parameterless defaults give 105 to 185 at 10 °C/min, an 8-minute ramp
            // with no hold before or after.
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = lowerTemperature });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = upperTemperature });

            // Set different signal scheme for multi-sample procedures
            if (isMultiSample == false)
            {
                // Single-sample runs set the Ts, sapphire, Tn and both save signals in this order.
                // None of the multi-sample flags are sent.
                SignalSection.Add((int)RouteSignalEnum.IDX87_TS_TEMP);           // set Ts new temp
                SignalSection.Add((int)RouteSignalEnum.IDX64_TS_SAPPHIRE);       // Use sapphire disk
                SignalSection.Add((int)RouteSignalEnum.IDX63_TN_MERCURY);        // Set use of Tn from calibration (i.e., Mercury temperature calibration)
                SignalSection.Add((int)RouteSignalEnum.IDX71_SAVE_AT_CAL_E_CAL); // Specify insertion of a raw calibration constant collection
                SignalSection.Add((int)RouteSignalEnum.IDX70_SAVE_AT_CAL_S_RUN); // SafCal sets the start run CalRef signal to generate a non-raw (regular) calibration constant collection
            }
            else
            {
                // Multi-sample runs first switch the Ts sensor mode and set their flags, then send
                // the begin, save and end progress signals.
                SignalSection.Add((int)RouteSignalEnum.IDX412_MS_CAL_MODE_TS);  // Connect Ts sensor back to processor board instead of into safcalboard
                SignalSection.Add((int)RouteSignalEnum.IDX461_MS_SET_SAPP_TS);  // Set multi-sample sapphire flag
                SignalSection.Add((int)RouteSignalEnum.IDX462_MS_SET_TS_INIT);  // Set multi-sample flag to initialize Ts calibration values
                SignalSection.Add((int)RouteSignalEnum.IDX463_MS_SET_TN_TEMP);  // Set multi-sample flag to use ET[ET_T/R_MOVAV_Tn][0] in place of CC[CC_FO_TEMP]
                SignalSection.Add((int)RouteSignalEnum.IDX458_MS_CAL_BEGIN_TS); // Set multi-sample progress to beginning Ts calibration
                SignalSection.Add((int)RouteSignalEnum.IDX459_MS_CAL_TS_SAVE);  // Save raw Ts calibration values
                SignalSection.Add((int)RouteSignalEnum.IDX460_MS_CAL_END_TS);   // Set multi-sample calibration progress to complete
            }
        }

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return true; }
        }

        /// <summary>
        /// This Method is used to retrieve TemplateType enum 12.
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.dscCalProcTs; }
        }
    }

    #endregion DSC_CALIBRATION_TEMPERATURE
}
