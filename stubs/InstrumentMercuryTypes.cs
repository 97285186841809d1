// Stand-in for the maker's CalroVex.InstrumentMercuryTypes assembly (not available here):
// the Mercury procedure segments, the autosampler commands and statuses, and the empty response.
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupport.TrayAndPans;

namespace CalroVex.InstrumentMercuryTypes.Segments
{
    public class MercuryEquilibrateSegment : InstrumentItemSegment
    {
        public MercuryEquilibrateSegment() { Id = 1; }

        public float EquilibrateTemperature { get; set; }
    }

    public class MercuryIsothermalSegment : InstrumentItemSegment
    {
        public MercuryIsothermalSegment() { Id = 2; }

        public float IsothermTime { get; set; }
    }

    public class MercuryRampSegment : InstrumentItemSegment
    {
        public MercuryRampSegment() { Id = 3; }

        public float DegreesPerMinute { get; set; }

        public float FinalTemperature { get; set; }
    }

    public class MercuryModulateTemperatureSegment : InstrumentItemSegment
    {
        public MercuryModulateTemperatureSegment() { Id = 6; }

        public float ModulationAmplitude { get; set; }

        public float ModulationPeriod { get; set; }
    }

    public class MercuryIncrementSegment : InstrumentItemSegment
    {
        public MercuryIncrementSegment() { Id = 8; }

        public float IncrementAmount { get; set; }
    }

    public class MercuryDataOnOffSegment : InstrumentItemSegment
    {
        public MercuryDataOnOffSegment() { Id = 9; }

        public OnOffEnum OnOff { get; set; }
    }

    public class MercuryRepeatSegment : InstrumentItemSegment
    {
        public MercuryRepeatSegment() { Id = 10; }

        public int RepeatIndex { get; set; }

        public uint Count { get; set; }
    }

    public class MercuryEvent1Segment : InstrumentItemSegment
    {
        public MercuryEvent1Segment() { Id = 11; }

        public OnOffEnum OnOff { get; set; }
    }

    public class MercuryAirCoolSegment : InstrumentItemSegment
    {
        public MercuryAirCoolSegment() { Id = 12; }
    }

    public class MercuryShutterSegment : InstrumentItemSegment
    {
        public MercuryShutterSegment() { Id = 13; }
    }

    public class MercuryPcaExposureSegment : InstrumentItemSegment
    {
        public MercuryPcaExposureSegment() { Id = 14; }
    }
}

namespace CalroVex.InstrumentMercuryTypes.Statuses
{
    public class MercuryASStatus : MercuryStatus
    {
        public MercuryMoveLidState LidStatus { get; set; }

        public bool TrayPresent { get; set; }

        public int SampleReturnLocation { get; set; }

        public int ReferenceReturnLocation { get; set; }
    }

    /// <summary>What the Cortex is doing.</summary>
    public class MercuryProgressStatus : MercuryStatus
    {
        public MercuryProgressMode ProgressMode { get; set; }
    }
}

namespace CalroVex.InstrumentMercuryTypes.Actions
{
    public class MercuryEmptyResponse : InstrumentItemBase
    {
    }
}

namespace CalroVex.InstrumentMercuryTypes.Actions.Commands.CORTEX
{
    public class MercuryCmdSetEvent1Command : InstrumentItemBase
    {
        public bool Event1On { get; set; }
    }
}

namespace CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler
{
    public enum MercuryMoveLidState
    {
        Close,
        Open
    }

    public enum MotorSelection
    {
        X,
        Y,
        Z,
        Grip
    }

    public enum CalibrationSet
    {
        Active,
        ActiveUserSetFlash,
        ManufacturingDefaults
    }

    /// <summary>The autosampler's taught positions.</summary>
    public class AutoSamplerPositionData
    {
    }

    public class MercuryCmdASMoveLidAction : InstrumentItemBase
    {
        public MercuryMoveLidState MoveLid { get; set; }
    }

    public class MercuryCmdASMovePanAction : InstrumentItemBase
    {
        public int FromLocation { get; set; }

        public int ToLocation { get; set; }

        public MercuryPanTypesEnum PanType { get; set; }
    }

    public class MercuryCmdASSingleAxisResetHomeAction : InstrumentItemBase
    {
        public MotorSelection MotorResetHome { get; set; }
    }

    public class MercuryAutoSamplerGetStoredCalibrations : InstrumentItemBase
    {
        public CalibrationSet SelectedCalSet { get; set; }
    }

    public class MercuryAutoSamplerGetStoredCalibrationsResponse : InstrumentItemBase
    {
        public AutoSamplerPositionData CalibrationPoints { get; set; }
    }

    public class MercuryAutoSamplerSetStoredCalibrations : InstrumentItemBase
    {
        public CalibrationSet Destination { get; set; }

        public AutoSamplerPositionData CalibrationPoints { get; set; }
    }

    public class MercuryAutoSamplerSetActiveCalFlash : InstrumentItemBase
    {
        public CalibrationSet Destination { get; set; }
    }
}
