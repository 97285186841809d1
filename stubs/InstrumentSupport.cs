// Stand-in for the maker's CalroVex.InstrumentSupport assembly (not available here):
// the instrument, node, status and procedure contracts, and the base item types the DSC module uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentSupport
{
    /// <summary>Anything that can be sent to the instrument.</summary>
    public interface IInstrumentItem
    {
        uint Id { get; set; }
    }

    /// <summary>Base of commands, responses, statuses, segments and settings.</summary>
    public class InstrumentItemBase : IInstrumentItem, ICloneable
    {
        public uint Id { get; set; }

        /// <summary>The name the command is defined under.</summary>
        public virtual string Key => GetType().Name;

        /// <summary>Error codes that count as success for this command.</summary>
        public List<uint> IgnoreList { get; set; }

        /// <summary>Whether a failure of this command is written to the log.</summary>
        public bool NotifyCommunicationsFailure { get; set; } = true;

        public virtual void ReadFromBinary(BinaryReader reader, int instrumentVersion)
        {
            Id = reader.ReadUInt32();
        }

        public virtual void WriteToBinary(BinaryWriter writer, int instrumentVersion)
        {
            writer.Write(Id);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public virtual void CopyFrom(object o)
        {
            if (o is InstrumentItemBase item)
            {
                Id = item.Id;
            }
        }

        /// <summary>The values of the item's own properties, by name.</summary>
        internal static Dictionary<string, object> ValuesOf(object item)
        {
            return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(InstrumentItemBase))
                .ToDictionary(p => p.Name, p => p.GetValue(item));
        }

        /// <summary>Sets the item's writable properties from values of the same name and type.</summary>
        internal static void ApplyValues(object item, IDictionary<string, object> values)
        {
            foreach (var p in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.CanWrite && p.DeclaringType != typeof(InstrumentItemBase) && values.TryGetValue(p.Name, out var v)
                    && (v == null ? !p.PropertyType.IsValueType : p.PropertyType.IsInstanceOfType(v)))
                {
                    p.SetValue(item, v);
                }
            }
        }
    }

    /// <summary>A segment of a procedure.</summary>
    public class InstrumentItemSegment : InstrumentItemBase
    {
    }

    /// <summary>Creates segments from their ids.</summary>
    public interface IInstrumentItemSegmentFactory
    {
        InstrumentItemSegment CreateSegmentForId(uint id);
    }

    /// <summary>The application's segment factory.</summary>
    public static class InstrumentItemSegmentFactorySingleton
    {
        public static IInstrumentItemSegmentFactory SegmentFactory { get; set; }
    }

    /// <summary>The signals a procedure asks the instrument to route.</summary>
    public class SignalSection : List<int>
    {
        public void AddList(IEnumerable<int> signals)
        {
            AddRange(signals);
        }
    }

    public interface IMercuryProcedure : IInstrumentItem, IEnumerable<InstrumentItemSegment>
    {
        SignalSection SignalSection { get; }
    }

    /// <summary>A procedure: a list of segments with a signal section.</summary>
    public abstract class MercuryProcedure : InstrumentItemBase, IMercuryProcedure
    {
        private List<InstrumentItemSegment> _segments = new List<InstrumentItemSegment>();

        public SignalSection SignalSection { get; private set; } = new SignalSection();

        public abstract bool IsCalibration { get; }

        public abstract MercuryProcedureType TemplateType { get; }

        public void Add(InstrumentItemSegment segment)
        {
            _segments.Add(segment);
        }

        public void Clear()
        {
            _segments.Clear();
        }

        public override object Clone()
        {
            var clone = (MercuryProcedure)base.Clone();
            clone._segments = new List<InstrumentItemSegment>(_segments);
            clone.SignalSection = new SignalSection();
            clone.SignalSection.AddList(SignalSection);
            return clone;
        }

        public IEnumerator<InstrumentItemSegment> GetEnumerator()
        {
            return _segments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public interface IMercuryStatus
    {
    }

    /// <summary>Base of the statuses the instrument publishes.</summary>
    public class MercuryStatus : InstrumentItemBase, IMercuryStatus
    {
    }

    /// <summary>A node's heartbeat, published under the node's heartbeat status id.</summary>
    public class MercuryHeartbeatStatus : MercuryStatus
    {
        public bool Ready { get; set; } = true;

        public int Reserved3 { get; set; }
    }

    public interface IMercuryInstrumentSettings
    {
        void ReadFromBinary(BinaryReader reader, int instrumentVersion);

        void WriteToBinary(BinaryWriter writer, int instrumentVersion);
    }

    public interface IMercuryNode : INotifyPropertyChanged
    {
        MercuryNodeRole Role { get; }

        string LocalizedName { get; }

        bool IsOnline { get; }

        bool IsInitialized { get; }

        bool RequiredForExperiment { get; }

        bool IsReadyForExperiment { get; }

        void SetOptional(bool optional);

        void StatusReceived(IMercuryStatus status);
    }

    public interface IMercuryFEP : IMercuryNode
    {
        float StandbyTemperature { get; }
    }

    public interface IMercuryCortex : IMercuryNode
    {
        bool InstrumentIsBusy { get; }

        MercuryProgressMode ProgressMode { get; }
    }

    public interface ICortexSignalSelection
    {
        List<int> GetBasicSignals();

        List<int> GetModulatedBasicSignals();
    }

    public interface IMercuryAutoSampler : IMercuryNode
    {
        bool IsEnabled { get; }
    }

    public interface IMercuryReferenceAutoSampler
    {
    }

    public interface IMercuryInstrumentBase
    {
    }

    public interface IMercuryInstrument
    {
        IMercuryCortex Cortex { get; }

        IMercuryFEP FEP { get; }

        IMercuryNode GDM { get; }

        InstrumentLog Log { get; }

        List<CommandDefinition> CommandDefinitions { get; }

        void AddCommandDefinition(CommandDefinition definition);

        void AddCommandDefinition(InstrumentItemBase request, InstrumentItemBase response = null, int responseTimeout = 10000, string key = null);

        void AddStatusDefinition(IMercuryNode node, IMercuryStatus status);

        void AddActionStatusDefinition(IMercuryNode node, InstrumentItemBase action);

        InstrumentCommand SendCommand(IInstrumentItem request, Action<InstrumentCommand> onCompletion = null);

        Task<InstrumentCommand> SendCommandAsync(IInstrumentItem request);

        IMercuryStatus GetStateItem(string name);

        bool ValidateInstrumentCanRun();
    }

    /// <summary>The instrument's log; keeps its lines.</summary>
    public class InstrumentLog
    {
        private readonly List<string> _lines = new List<string>();

        public IReadOnlyList<string> Lines
        {
            get { lock (_lines) { return _lines.ToList(); } }
        }

        public void Info(ushort id, string message)
        {
            Write("INFO " + id + ": " + message);
        }

        public void Debug(string message, bool notify = false)
        {
            Write("DEBUG: " + message);
        }

        private void Write(string line)
        {
            lock (_lines)
            {
                _lines.Add(line);
            }
        }
    }

    public enum MercuryNodeRole
    {
        CORTEX,
        FEP,
        GDM,
        FCM,
        AutoSampler,
        LN2P,
        PCA
    }

    public enum Delta5000NodeIdentifier
    {
        LN2P
    }

    public enum MercuryProgressMode
    {
        Idle,
        Running,
        Calibrating
    }

    public enum MercuryInstrumentTypes
    {
        DSC
    }

    public enum MercuryInstrumentModels
    {
        Unknown,
        DSCXpressQ20
    }

    public enum ApplicationUserLevel
    {
        Restricted,
        Operator,
        Lab_Manager,
        Standard,
        Advanced,
        Super_User
    }

    public enum MercuryTestMode
    {
        Standard,
        Modulated
    }

    public enum MercuryHeatFlowType
    {
        Q2,
        T1,
        T4,
        T4P,
        T4P_Res
    }

    public enum MercuryCoolerTypeEnum
    {
        Unknown,
        Ambient,
        RCSLF,
        RCSLN2,
        SCALF,
        SCAN2,
        RCSLCO2,
        IntraCooler,
        RcsPlus,
        Ccs,
        LqnPlus,
        Refrigerated,
        QuenchCooler
    }

    public enum OnOffEnum
    {
        OFF,
        ON
    }

    public enum CalibrationTypes
    {
        T1,
        HeatCapacity,
        RevHeatCapacity,
        TZero,
        TemperatureCal,
        CellConstant,
        Temperature,
        Pressure,
        AdvancedTemperature
    }

    /// <summary>The get and set commands of one calibration table.</summary>
    public class MercuryCalibrationCommand
    {
        public InstrumentItemBase GetRequest { get; set; }

        public InstrumentItemBase SetRequest { get; set; }
    }

    public enum T4PStandardSignalEnum
    {
        AxialPosition = 60,
        StressAmplitude = 85,
        TorqueTotal = 86,
        PositionAmplitude = 87
    }

    public enum T4StandardSignalEnum
    {
        AxialPosition = 58,
        RotationalPosition = 64
    }

    /// <summary>The procedure templates; the calibration and MDSC numbers are the ones the templates name.</summary>
    public enum MercuryProcedureType
    {
        StandardStandard = 0,
        StandardRamp = 1,
        StandardIsothermal = 2,
        StandardHeatCoolHeat = 3,
        StandardCyclic = 4,
        StandardCellCondition = 5,
        StandardTZero = 6,
        TemperatureVerification = 7,
        ManufacturingBaseline = 8,
        ManufacturingStabilization = 9,
        CalTZero = 10,
        CalT1 = 11,
        TemperatureCalibration = 12,
        StandardTempVerificationQT500 = 13,
        CalDirectCp = 14,
        CalRevCp = 15,
        MdscStandard = 16,
        MdscConventional = 17,
        MdscHeatingOnly = 18,
        MdscQiMdsc = 19,
        CommandSetProcedure = 20,
        TemperatureCalibrationQT500 = 21,

        DSCStandardCustomProcedure = StandardStandard,
        DSCRampStandardProcedure = StandardRamp,
        DSCIsothermalStandardProcedure = StandardIsothermal,
        DSCHeatCoolHeatStandardRampProcedure = StandardHeatCoolHeat,
        DSCCyclicStandardProcedure = StandardCyclic,
        DSCCellConditioningStandardProcedure = StandardCellCondition,
        DSCTzeroStandardVerificationProcedure = StandardTZero,
        DSCTempStandardVerificationProcedure = TemperatureVerification,
        DSCMfgStabilization = ManufacturingStabilization,
        dscCalProcT0 = CalTZero,
        dscCalProcT1 = CalT1,
        dscCalProcTs = TemperatureCalibration,
        dscCalProcDirectCp = CalDirectCp,
        dscCalProcRevCp = CalRevCp,
        DSCStandardCustom = MdscStandard,
        DSCStandardConventionalMDSCProcedure = MdscConventional,
        DSCStandardHeatOnlyMDSCProcedure = MdscHeatingOnly,
        DSCStandardQuasiIsothermalMDSCProcedure = MdscQiMdsc
    }

    public class UnknownProcedureTypeException : Exception
    {
        public UnknownProcedureTypeException(int type)
            : base("Unknown procedure type: " + type)
        {
        }
    }
}

namespace CalroVex.InstrumentSupport.TrayAndPans
{
    public enum MercuryPanTypesEnum
    {
        None,
        TzeroAluminum,
        TzeroAluminumHermetic,
        TzeroAluminumPinHoleHermetic,
        TzeroAlodAluminumHermetic,
        TzeroAluminumLowMass,
        Aluminum,
        AluminumHermetic,
        AluminumPinHoleHermetic,
        AlodAluminumHermetic,
        HighVolume,
        PressureCapsule,
        Gold,
        GoldHermetic,
        Copper,
        Platinum,
        Graphite,
        SFIAluminum,
        Other,
        SamplePan
    }

    public class MercuryPanType
    {
        public MercuryPanType(MercuryPanTypesEnum panType, string name)
        {
            PanType = panType;
            Name = name;
        }

        public MercuryPanTypesEnum PanType { get; private set; }

        public string Name { get; private set; }
    }
}
