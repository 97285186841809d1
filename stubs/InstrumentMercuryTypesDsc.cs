// Stand-in for the maker's CalroVex.InstrumentMercuryTypesDsc assembly (not available here): the DSC commands,
// responses, statuses, procedures, segments and enumerations the DSC module sends and reads.
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryTypesDsc
{
    public enum DSCSignalIds
    {
        Unknown = 0,
        Temperature = 3,
        HeatFlow = 6,
        DifferentialSignal = 18,
        TzcTemperature = 30,
        SampleTemperature = 76,
        FlowReadback = 90,
        FlowSetpoint = 94,
        HcvApplied = 99,
        ReferenceSideHeaterPower = 214,
        PCAInletPressure = 219,
        PCAOutletPressure = 220,
        CalibratedHeatFlow = 222,
        GeneratedPower = 224,
        FelAppliedState = 228,
        TestingGdmFlowPathReading = 579,
        StateOfSecondStageCooler = 600,
        PressureCellStatus = 601,
        TzcTemperatureSetpoint = 602,
        FerroIsothermalArearResult = 603
    }

    /// <summary>The ids of the segments the DSC knows; the same ids as the Mercury segments of the same kind.</summary>
    public enum DscSpecificSegmentId : uint
    {
        EQUILIBRATE = 1,
        ISOTHERMAL = 2,
        RAMP = 3,
        INITIALTEMP = 4,
        JUMP = 5,
        MODULATEDTEMPERATURE = 6,
        STEP = 7,
        INCREMENT = 8,
        AIRCOOL_SEG = 12,
        MODULATE_SEG = MODULATEDTEMPERATURE
    }

    public enum MercuryLidTypeEnum
    {
        None,
        Standard,
        Tzero,
        GlassLid
    }

    public enum MercuryExothermDirectionEnum
    {
        None,
        ExoUp,
        ExoDown
    }

    public enum MercurySecondaryPurgeWhenLidOpenEnum
    {
        Off,
        On
    }

    public enum MercuryLeaveCoolerOnBetweenRunsEnum
    {
        Off,
        On
    }

    public enum T1CorrectionModeEnum
    {
        None,
        Standard,
        Advanced
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Definitions
{
    /// <summary>The route signals; each value is the index its name gives.</summary>
    public enum RouteSignalEnum
    {
        IDX30_PAN_T0 = 30,
        IDX31_END_TEMP_SIGNAL = 31,
        IDX63_TN_MERCURY = 63,
        IDX64_TS_SAPPHIRE = 64,
        IDX70_SAVE_AT_CAL_S_RUN = 70,
        IDX71_SAVE_AT_CAL_E_CAL = 71,
        IDX74_CALIBRATE_Cp2 = 74,
        IDX76_CALIBRATE_Cp = 76,
        IDX85_CP_SE = 85,
        IDX87_TS_TEMP = 87,
        IDX95_CALIBRATE_TR_EQ_Tn = 95,
        IDX98_SETC_NEW_TEMP_INDICATOR_1 = 98,
        IDX293_FINISH_T0_CAL = 293,
        IDX299_FINISH_CAL = 299,
        IDX412_MS_CAL_MODE_TS = 412,
        IDX437_MS_FINISH_CP_CV_CAL = 437,
        IDX440_MS_FINISH_CP_CA_CAL = 440,
        IDX443_MS_FINISH_CP_VALUES = 443,
        IDX448_MS_START_HEATING = 448,
        IDX449_MS_START_DATA_COLLECTION = 449,
        IDX450_MS_START_DATA_ANALYSIS = 450,
        IDX458_MS_CAL_BEGIN_TS = 458,
        IDX459_MS_CAL_TS_SAVE = 459,
        IDX460_MS_CAL_END_TS = 460,
        IDX461_MS_SET_SAPP_TS = 461,
        IDX462_MS_SET_TS_INIT = 462,
        IDX463_MS_SET_TN_TEMP = 463,
        IDX514_MS_FINISH_HEATING = 514,
        IDX515_MS_FINISH_DATA_COLLECTION = 515,
        IDX516_MS_FINISH_DATA_ANALYSIS = 516
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands
{
    public enum DSCCommandIds : uint
    {
        SETSOURCEONEGASTYPE = 0x01013001,
        SETSOURCETWOGASTYPE = 0x01013002
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.GDM
{
    public class DSCCmdGDMSetSampleGasInputAction : InstrumentItemBase { }
    public class DSCCmdGDMSetSourceTwoGasTypeAction : InstrumentItemBase { }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX
{
    public enum DscPressureGasTypesEnum
    {
        Unspecified,
        Air,
        Helium,
        Argon,
        Nitrogen,
        CO2,
        Hydrogen,
        Weight
    }

    /// <summary>Sends a procedure to the Cortex; the base of the DSC procedure templates.</summary>
    public class DSCCmdSetProcedureAction : MercuryProcedure
    {
        public DSCCmdSetProcedureAction(bool isMultiSample)
        {
            Id = 0x01010000;
        }

        public DSCCmdSetProcedureAction(IMercuryInstrument instrument, bool isMultiSample)
            : this(isMultiSample)
        {
        }

        public override bool IsCalibration => false;

        public override MercuryProcedureType TemplateType => MercuryProcedureType.CommandSetProcedure;
    }

    /// <summary>The procedure the Cortex holds.</summary>
    public class DSCCmdGetProcedureAction : DSCCmdSetProcedureAction
    {
        public DSCCmdGetProcedureAction(bool isMultiSample)
            : base(isMultiSample)
        {
            Id = 0x01000000;
        }
    }

    /// <summary>The procedure that modifies the running one, single or multi-sample.</summary>
    public class DSCCmdModifyProcedureCommand : DSCCmdSetProcedureAction
    {
        public DSCCmdModifyProcedureCommand(bool isMultiSample)
            : base(isMultiSample)
        {
            Id = isMultiSample ? 16842773u : 16842763u;
        }
    }

    public class DSCCmdGetExothermDownCommand : InstrumentItemBase { }
    public class DSCCmdGetExothermDownResponse : InstrumentItemBase
    {
        public MercuryExothermDirectionEnum ExothermDirection { get; set; }
    }
    public class DSCCmdSetExothermDownCommand : InstrumentItemBase
    {
        public MercuryExothermDirectionEnum ExothermDirection { get; set; }
    }

    public class DSCCmdGetLidTypeCommand : InstrumentItemBase { }
    public class DSCCmdGetLidTypeResponse : InstrumentItemBase
    {
        public MercuryLidTypeEnum LidType { get; set; }
    }
    public class DSCCmdSetLidTypeCommand : InstrumentItemBase
    {
        public MercuryLidTypeEnum LidType { get; set; }
    }

    public class DSCCmdGetSecondaryPurgeOnWhenLidIsOpenCommand : InstrumentItemBase { }
    public class DSCCmdGetSecondaryPurgeOnWhenLidIsOpenResponse : InstrumentItemBase
    {
        public MercurySecondaryPurgeWhenLidOpenEnum SecondaryPurgeWhenLidOpen { get; set; }
    }
    public class DSCCmdSetSecondaryPurgeOnWhenLidIsOpenCommand : InstrumentItemBase
    {
        public MercurySecondaryPurgeWhenLidOpenEnum SecondaryPurgeWhenLidOpen { get; set; }
    }

    public class DSCCmdGetLeaveCoolerOnBetweenRunsCommand : InstrumentItemBase { }
    public class DSCCmdGetLeaveCoolerOnBetweenRunsResponse : InstrumentItemBase
    {
        public MercuryLeaveCoolerOnBetweenRunsEnum LeaveCoolerOnBetweenRuns { get; set; }
    }
    public class DSCCmdSetLeaveCoolerOnBetweenRunsCommand : InstrumentItemBase
    {
        public MercuryLeaveCoolerOnBetweenRunsEnum LeaveCoolerOnBetweenRuns { get; set; }
    }

    public class DSCCmdGetHeatFlowTypeCommand : InstrumentItemBase { }
    public class DSCCmdGetLicensedHeatFlowTypeCommand : InstrumentItemBase { }
    public class DSCCmdGetHeatFlowTypeResponse : InstrumentItemBase
    {
        public MercuryHeatFlowType HeatFlowType { get; set; }
    }
    public class DSCCmdSetHeatFlowTypeCommand : InstrumentItemBase
    {
        public MercuryHeatFlowType HeatFlowType { get; set; }
    }

    public class DSCCmdGetT1CorrectionMethod : InstrumentItemBase { }
    public class DSCCmdGetT1CorrectionMethodResponse : InstrumentItemBase
    {
        public T1CorrectionModeEnum Mode { get; set; }
    }
    public class DSCCmdSetT1CorrectionMethod : InstrumentItemBase
    {
        public T1CorrectionModeEnum Mode { get; set; }
    }

    public class DSCCmdGetCameraEnabled : InstrumentItemBase { }
    public class DSCCmdGetCameraEnabledResponse : InstrumentItemBase
    {
        public bool CameraIsEnabled { get; set; }
    }
    public class DSCCmdSetCameraEnabled : InstrumentItemBase
    {
        public bool CameraIsEnabled { get; set; }
    }

    public class DSCCmdGetWaitForCoolerReadiness : InstrumentItemBase { }
    public class DSCCmdGetWaitForCoolerReadinessResponse : InstrumentItemBase
    {
        public bool WaitForCooler { get; set; }
    }
    public class DSCCmdSetWaitForCoolerReadiness : InstrumentItemBase
    {
        public bool WaitForCooler { get; set; }
    }

    public class DSCCmdGetTurnCoolerOffIfEndInError : InstrumentItemBase { }
    public class DSCCmdGetTurnCoolerOffIfEndInErrorResponse : InstrumentItemBase
    {
        public bool TurnCoolerOff { get; set; }
    }
    public class DSCCmdSetTurnCoolerOffIfEndInError : InstrumentItemBase
    {
        public bool TurnCoolerOff { get; set; }
    }

    public class DSCCmdGetPressureGasTypeCommand : InstrumentItemBase { }
    public class DSCCmdGetPressureGasTypeResponse : InstrumentItemBase
    {
        public DscPressureGasTypesEnum PressureGasType { get; set; }
    }
    public class DSCCmdSetPressureGasTypeCommand : InstrumentItemBase
    {
        public DscPressureGasTypesEnum PressureGasType { get; set; }
    }

    public class DSCCmdGetDeltaTFilterSignalCommand : InstrumentItemBase
    {
        public DSCSignalIds Signal { get; set; }
    }
    public class DSCCmdGetDeltaTFilterSignalResponse : InstrumentItemBase
    {
        public DSCSignalIds SelectedSignal { get; set; }
    }
    public class DSCCmdSetDeltaTFilterSignalCommand : InstrumentItemBase
    {
        public DSCSignalIds SelectedSignal { get; set; }
    }

    // calibration tables
    public class DSCCmdGetTZeroCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetTZeroCalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetTZeroCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetPanFactorsCommand : InstrumentItemBase { }
    public class DSCCmdGetPanFactorsResponse : InstrumentItemBase { }
    public class DSCCmdSetPanFactorsCommand : InstrumentItemBase { }
    public class DSCCmdGetEinsteinConstantsCommand : InstrumentItemBase { }
    public class DSCCmdGetEinsteinConstantsResponse : InstrumentItemBase { }
    public class DSCCmdSetEinsteinConstantsCommand : InstrumentItemBase { }
    public class DSCCmdGetCellConstantCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetCellConstantCalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetCellConstantCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetTemperatureCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetTemperatureCalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetTemperatureCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetT1CalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetT1CalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetT1CalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetECurveCommand : InstrumentItemBase { }
    public class DSCCmdGetECurveResponse : InstrumentItemBase { }
    public class DSCCmdSetECurveCommand : InstrumentItemBase { }
    public class DSCCmdGetHeatCapacityCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetHeatCapacityCalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetHeatCapacityCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetRevHeatCapacityCalibrationCommand : InstrumentItemBase { }
    public class DSCCmdGetRevHeatCapacityCalibrationResponse : InstrumentItemBase { }
    public class DSCCmdSetRevHeatCapacityCalibrationCommand : InstrumentItemBase { }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP
{
    public enum CellTypes
    {
        Unknown,
        DscStandard,
        DscPressure,
        MultiSample,
        TGA
    }

    public enum ThermocoupleType
    {
        TypeE,
        TypeK,
        TypeT
    }

    public static class DSCMercuryCommandAddressMap
    {
        public enum CommandIDs : uint
        {
            DSCCmdSetFEPHeaterControlType = 0x01011010,
            DscCmdFepGeneralSetting = 0x01011011,
            DSCStatStandbyTempSet = 0x01021010
        }
    }

    public class DSCCmdGetFEPCoolerTypeCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPCoolerTypeResponse : InstrumentItemBase
    {
        public MercuryCoolerTypeEnum CoolerType { get; set; }
    }
    public class DSCCmdSetFEPCoolerTypeCommand : InstrumentItemBase
    {
        public MercuryCoolerTypeEnum CoolerType { get; set; }
    }

    public class DSCCmdGetFEPStandbyTemperatureCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPStandbyTemperatureResponse : InstrumentItemBase
    {
        public float StandbyTemp { get; set; }
    }
    public class DSCCmdSetFEPStandbyTemperatureCommand : InstrumentItemBase
    {
        public float StandbyTemp { get; set; }
    }

    public class DSCCmdGetFEPFWRevCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPFWRevResponse : InstrumentItemBase
    {
        public uint Rev { get; set; }
    }
    public class DSCCmdSetFEPFWRevCommand : InstrumentItemBase
    {
        public uint Rev { get; set; }
    }

    public class DSCCmdGetFEPCellInfoCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPCellInfoResponse : InstrumentItemBase
    {
        public CellTypes CellType { get; set; }

        public string CellSerialNumber { get; set; }

        public ThermocoupleType ThermocoupleType { get; set; }

        public ThermocoupleType HeaterTcType { get; set; }
    }
    public class DSCCmdSetFEPCellInfoCommand : InstrumentItemBase
    {
        public CellTypes CellType { get; set; }

        public string CellSerialNumber { get; set; }

        public ThermocoupleType ThermocoupleType { get; set; }

        public ThermocoupleType HeaterTcType { get; set; }
    }

    // calibration tables
    public class DSCCmdGetFEPressureCalCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPressureCalResponse : InstrumentItemBase { }
    public class DSCCmdSetFEPressureCalCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPEcalCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPEcalResponse : InstrumentItemBase { }
    public class DSCCmdSetFEPEcalCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPExtendedEcalCommand : InstrumentItemBase { }
    public class DSCCmdGetFEPExtendedEcalResponse : InstrumentItemBase { }
    public class DSCCmdSetFEPExtendedEcalCommand : InstrumentItemBase { }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP.Segments
{
    public class DSCCmdFEPEquilibrateSegment : MercuryEquilibrateSegment { }
    public class DSCCmdFEPIsothermalSegment : MercuryIsothermalSegment { }
    public class DSCCmdFEPRampSegment : MercuryRampSegment { }
    public class DSCCmdFEPModulateTemperatureSegment : MercuryModulateTemperatureSegment { }
    public class DSCCmdFEPIncrementSegment : MercuryIncrementSegment { }

    public class DSCCmdFEPInitialTemperatureSegment : InstrumentItemSegment
    {
        public DSCCmdFEPInitialTemperatureSegment() { Id = (uint)DscSpecificSegmentId.INITIALTEMP; }
    }

    public class DSCCmdFEPJumpSegment : InstrumentItemSegment
    {
        public DSCCmdFEPJumpSegment() { Id = (uint)DscSpecificSegmentId.JUMP; }
    }

    public class DSCCmdFEPStepSegment : InstrumentItemSegment
    {
        public DSCCmdFEPStepSegment() { Id = (uint)DscSpecificSegmentId.STEP; }
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.LNP
{
    public class DSCCmdLNPGetAutoFillCommand : InstrumentItemBase { }
    public class DSCCmdLNPGetAutoFillResponse : InstrumentItemBase
    {
        public bool AutoFill { get; set; }

        public float Percentage { get; set; }
    }
    public class DSCCmdLNPSetAutoFillCommand : InstrumentItemBase
    {
        public bool AutoFill { get; set; }

        public float Percentage { get; set; }
    }

    public class DSCCmdLNPGetPreventRunBelowPercentage : InstrumentItemBase { }
    public class DSCCmdLNPGetPreventRunBelowPercentageResponse : InstrumentItemBase
    {
        public bool PreventRunBelow5Percent { get; set; }
    }
    public class DSCCmdLNPSetPreventRunBelowPercentage : InstrumentItemBase
    {
        public bool PreventRunBelow5Percent { get; set; }
    }

    public class DSCLNPSetPumpControlCommand : InstrumentItemBase
    {
        public bool PumpOn { get; set; }
    }

    public class DSCLNPFillControlCommand : InstrumentItemBase
    {
        public bool Filling { get; set; }
    }

    public class DSCLNPSetEmptyCountsCommand : InstrumentItemBase
    {
        public int Counts { get; set; }
    }

    public class DSCLNPSetFullCountsCommand : InstrumentItemBase
    {
        public int Counts { get; set; }
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.PCA
{
    public class DSCCmdPCAGetEnabledAction : InstrumentItemBase { }
    public class DSCCmdPCAGetEnabledResponse : InstrumentItemBase
    {
        public bool IsEnabled { get; set; }
    }
    public class DSCCmdPCASetEnabledAction : InstrumentItemBase
    {
        public bool IsEnabled { get; set; }
    }

    public class DSCCmdPCAGetUseThirdPartyAction : InstrumentItemBase { }
    public class DSCCmdPCAGetUseThirdPartyActionResponse : InstrumentItemBase
    {
        public bool UseThirdParty { get; set; }
    }
    public class DSCCmdPCASetUseThirdPartyAction : InstrumentItemBase
    {
        public bool UseThirdParty { get; set; }
    }

    public class DSCCmdPCAGetToggleShutterAction : InstrumentItemBase { }
    public class DSCCmdPCAGetToggleShutterResponse : InstrumentItemBase
    {
        public bool ShutterOpen { get; set; }
    }
    public class DSCCmdPCASetToggleShutterAction : InstrumentItemBase
    {
        public bool ShutterOpen { get; set; }
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler
{
    using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;

    /// <summary>The multi-sample autosampler's taught positions.</summary>
    public class DscMultiSampleAutoSamplerPositionData
    {
    }

    public class DSCCmdASGripperGoToPositionAction : InstrumentItemBase { }
    public class DscAutoSamplerGetServiceStatus : InstrumentItemBase { }
    public class DscAutoSamplerGetServiceStatusResponse : InstrumentItemBase { }
    public class DscMultiSamplePlatformSetCalToCurrentLocation : InstrumentItemBase { }
    public class DscMultiSampleAutoSamplerGetStoredCalibrations : InstrumentItemBase { }

    public class DscMultiSampleAutoSamplerGetStoredCalibrationsResponse : InstrumentItemBase
    {
        public DscMultiSampleAutoSamplerPositionData CalibrationPoints { get; set; }
    }

    public class DscMultiSampleAutoSamplerSetStoredCalibrations : InstrumentItemBase
    {
        public CalibrationSet Destination { get; set; }

        public DscMultiSampleAutoSamplerPositionData CalibrationPoints { get; set; }
    }
}

namespace CalroVex.InstrumentMercuryTypesDsc.Statuses
{
    public class DSCFEPCriticalStatus : MercuryStatus
    {
        public float FlangeTemperature { get; set; }

        public bool AtRequestedTemp { get; set; }
    }

    public class DSCFEPSettingsStatus : MercuryStatus
    {
        public enum CoolingDeviceEnum
        {
            None,
            SubAmbientBridgeCooler,
            IntracooledSubAmbient2,
            FTIntracooled,
            FTIntracooled2,
            var90Transcat,
            var125Transcat,
            var125HybridTranscat,
            var90Watercooled,
            var125Watercooled
        }

        public CoolingDeviceEnum CoolingDevice { get; set; }
    }

    public class DSCLNPStatus : MercuryStatus
    {
        public float TankLevelPercent { get; set; }

        public bool AutoFillEnabled { get; set; }

        public float AutoFillLevelPercent { get; set; }

        public bool IsPumping { get; set; }

        public bool IsFilling { get; set; }
    }

    public class DSCPCAStatus : MercuryStatus
    {
        public bool IsAlarmOn { get; set; }

        public bool IsLampOn { get; set; }

        public bool IsShutterOpen { get; set; }

        public bool IsShutterHome { get; set; }

        public bool IsFrontPanelLocked { get; set; }

        public bool IsInCalibration { get; set; }

        public bool IsExposureInFault { get; set; }
    }

    public class DscASExtendedStatus : MercuryStatus
    {
        public int SampleAReturnLocation { get; set; }

        public int SampleBReturnLocation { get; set; }

        public int SampleCReturnLocation { get; set; }

        public int RefReturnLocation { get; set; }
    }

    public class DscASamplerServiceStatus : MercuryStatus { }
    public class CameraStatus : MercuryStatus { }
    public class DSCFCMRmsPowerStatus : MercuryStatus { }
    public class DSCFCMBoardStatus : MercuryStatus { }
    public class DSCFCMCurrentAndVoltageReadingsStatus : MercuryStatus { }
    public class DSCFCMSStateStatus : MercuryStatus { }
}
