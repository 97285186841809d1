using System;
using System.Runtime.Serialization;
using CalroVex.CommonComponents.General.PermissionsCommands.Directives;
using CalroVex.CommonComponents.General.PermissionsCommands.Metadata;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Definitions;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.ProcedureClasses.MDSC
{
    #region DSC_MDSC_METHOD_QUASI_ISOTHERMAL

    /// <summary>
    /// Template for quasi-isothermal MDSC
    /// It is a procedure consisting of a number of MDSC modulations. It also contains a dynamic equilibration and iso segment at the start as well as the TrioData turn
    /// on and off after an initial startup period allows for the sample to reach a steady heat flow
    /// </summary>
    ///
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCQuasiIsothermalMDSC", DisplayName = "Quasi-isothermal MDSC", UsageType = MetadataUsageType.UserMethod)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCQuasiIsothermalMdscProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Standard DSC Quasi-Isothermal MDSC Procedures.
        /// </summary>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        public DSCQuasiIsothermalMdscProcedure(bool isMultiSample = false) : this(0.5F, 60F, 50F, 10F, 1F, 21, isMultiSample)
        {
        }

        /// <summary>
        /// DSC Quasi-Isothermal MDSC Procedures.
        /// </summary>
        public DSCQuasiIsothermalMdscProcedure(float modulationAmplitude, float modulationPeriod, float isothermalTemp, float isothermalTime, float tempIncrement, uint numberOfIncrements, bool isMultiSample) : base(isMultiSample)
        {
            // Data stays off through equilibration and the settling hold. It is recorded only
            // during the isothermalTime hold.
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.OFF });
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = isothermalTemp });
            Add(new MercuryModulateTemperatureSegment { ModulationAmplitude = modulationAmplitude, ModulationPeriod = modulationPeriod });
            // Five modulation periods, converted from seconds to minutes. The default 60 s period
            // gives 5 * 60 / 60 = 5 minutes.
            Add(new MercuryIsothermalSegment {IsothermTime = (5 * modulationPeriod) / 60}); //This delays the data collection to allow the sample to reach steady state heat flow following the equilibration
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.ON });
            Add(new MercuryIsothermalSegment { IsothermTime = isothermalTime });
            // Data is switched off again before the increment, so the temperature step is never
            // recorded.
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.OFF }); //turn off data at end of MDSC
            Add(new MercuryIncrementSegment { IncrementAmount = tempIncrement });
            // RepeatIndex is a fixed position in the segment list built above. Adding or removing
            // a segment earlier in this constructor changes which segment it names.
            Add(new MercuryRepeatSegment { RepeatIndex = 4, Count = numberOfIncrements });
        }

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return false; }
        }

        /// <summary>
        /// This Method is used to retrieve TemplateType enum 19.
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCStandardQuasiIsothermalMDSCProcedure; }
        }
    }

    #endregion DSC_MDSC_METHOD_QUASI_ISOTHERMAL

    #region DSC_MDSC_METHOD_HEAT_ONLY_MDSC

    /// <summary>
    /// Template for heat-only MDSC
    /// It is a procedure consisting of a dynamic equilibration segment at a defined temperature followed by a oscillation modulation for a specified time.
    /// It finishes with ramp from the last equilibration temp to a higher specified temperature.
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCHeatOnlyMDSC", DisplayName = "Heat Only MDSC", UsageType = MetadataUsageType.UserMethod)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCHeatOnlyMdscProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Standard DSC Heat-Only MDSC Procedures.
        /// </summary>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        public DSCHeatOnlyMdscProcedure(bool isMultiSample = false) : this(60F, 3F, 50F, 200F, isMultiSample)
        {
        }

        /// <summary>
        /// DSC Heat-Only MDSC Procedures.
        /// </summary>
        public DSCHeatOnlyMdscProcedure(float modulationPeriod, float rampRate, float startTemp, float finalTemp, bool isMultiSample = false) : base(isMultiSample)
        {
            Add(new MercuryDataOnOffSegment{OnOff = OnOffEnum.OFF});
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = startTemp });
            // This amplitude makes the modulated heating rate swing between zero and twice
            // rampRate, so the sample never cools. The period is in seconds and the rate in
            // °C/min, hence the 60. With the defaults: 3 * 60 / (2π * 60) ≈ 0.477 °C.
            Add(new MercuryModulateTemperatureSegment { ModulationAmplitude = Convert.ToSingle(rampRate * (modulationPeriod / (2 * Math.PI * 60))), ModulationPeriod = modulationPeriod });
            // Five periods in minutes. The 60 s default gives a 5-minute settle before recording.
            Add(new MercuryIsothermalSegment { IsothermTime = (5 * modulationPeriod) / 60 }); //This delays the data collection to allow the sample to reach steady state heat flow following the equilibration                                                                                               
            // Recording covers only the ramp. Data is never switched off at the end of this
            // procedure.
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.ON });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = finalTemp });
        }

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return false; }
        }

        /// <summary>
        ///This Method is used to retrieve TemplateType enum 18
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCStandardHeatOnlyMDSCProcedure; }
        }
    }

    #endregion DSC_MDSC_METHOD_HEAT_ONLY_MDSC

    #region DSC_MDSC_METHOD_CONVENTIONAL

    /// <summary>
    /// Template for conventional MDSC
    /// It is a procedure consisting of a dynamic equilibration segment at a defined temperature followed by a oscillation modulation for a specified time.
    /// It finishes with ramp from the last equilibration temp to a higher specified temperature.
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCConventionalMDSC", DisplayName = "Conventional MDSC", UsageType = MetadataUsageType.UserMethod)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCConventionalMdscProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// Standard DSC Conventional MDSC Procedures.
        /// </summary>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        public DSCConventionalMdscProcedure(bool isMultiSample = false) : this(1, 60, 3, 35, 200, isMultiSample)
        {
        }

        /// <summary>
        /// DSC Conventional MDSC Procedures.
        /// </summary>
        public DSCConventionalMdscProcedure(float modulationAmplitude, float modulationPeriod, float rampRate, float startTemp, float finalTemp, bool isMultiSample = false) : base(isMultiSample)
        {
            // Unlike heat-only, the amplitude is taken as given and not derived from rampRate.
            // With the defaults of 1 °C, 60 s and 3 °C/min, the heating rate dips below zero.
            Add(new MercuryDataOnOffSegment{OnOff = OnOffEnum.OFF});
            Add(new MercuryEquilibrateSegment { EquilibrateTemperature = startTemp });
            Add(new MercuryModulateTemperatureSegment {ModulationAmplitude = modulationAmplitude, ModulationPeriod = modulationPeriod});
            // Five periods in minutes. The 60 s default gives 5 minutes.
            Add(new MercuryIsothermalSegment { IsothermTime = (5 * modulationPeriod) / 60 }); //This delays the data collection to allow the sample to reach steady state heat flow following the equilibration                                                                                               
            Add(new MercuryDataOnOffSegment { OnOff = OnOffEnum.ON });
            Add(new MercuryRampSegment { DegreesPerMinute = rampRate, FinalTemperature = finalTemp });
        }

        /// <summary>
        /// Override to override the isCalibration functionality
        /// </summary>
        public override bool IsCalibration
        {
            get { return false; }
        }

        /// <summary>
        ///This Method is used to retrieve TemplateType enum 17
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            get { return MercuryProcedureType.DSCStandardConventionalMDSCProcedure; }
        }
    }

    #endregion DSC_MDSC_METHOD_CONVENTIONAL

    #region DSC_MDSC_METHOD_STANDARD_CUSTOM

    /// <summary>
    /// Template for custom MDSC.
    /// The user does not create their own procedure inheriting from this.
    /// </summary>
    [DataContract]
    [MercuryMethod(DirectiveName = "DSCCustomMDSC", DisplayName = "Standard Custom MDSC", UsageType = MetadataUsageType.UserMethod)]
    [MercuryInstrumentMethod(MercuryInstrumentModel.QDSC, MercuryInstrumentModel.DSCClassic, MercuryInstrumentModel.DSC2500, MercuryInstrumentModel.DSC25, MercuryInstrumentModel.DSCPlus)]
    public class DSCStandardCustomMDSCProcedure : DSCCmdSetProcedureAction
    {
        /// <summary>
        /// DSC Standard Custom MDSC Procedures.
        /// </summary>
        /// <param name="isMultiSample">Is this a multi-sample or single-sample procedure</param>
        public DSCStandardCustomMDSCProcedure(bool isMultiSample = false) : 
            base(isMultiSample)
        {
        }

        /// <summary>
        /// Property to check IsCalibration values
        /// </summary>
        public override bool IsCalibration
        {
            // No segments or signals are added for this template, so the procedure is empty until
            // segments are added from outside.
            get { return false; }
        }

        /// <summary>
        /// This method returns the templatetype as standard custom
        /// </summary>
        /// The target demonstrates overridden functionality by this property.
        public override MercuryProcedureType TemplateType
        {
            // Since the segment list is empty, this template type is the only thing distinguishing
            // this procedure.
            get { return MercuryProcedureType.DSCStandardCustom; }
        }
    }

    #endregion DSC_MDSC_METHOD_STANDARD_CUSTOM
}
