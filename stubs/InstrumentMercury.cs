// Stand-in for the maker's CalroVex.InstrumentMercury assembly (not available here): the Mercury
// instrument base (definitions, commands through the comms, connection, statuses, settings file) and its limits.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupport.TrayAndPans;
using CalroVex.InstrumentSupportComms;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentMercury
{
    public abstract class MercuryInstrument : IMercuryInstrument, IMercuryInstrumentBase, INotifyPropertyChanged, IInstrumentItemSegmentFactory
    {
        private readonly List<Tuple<IMercuryNode, Type>> _statusNodes = new List<Tuple<IMercuryNode, Type>>();
        private readonly List<Tuple<IMercuryNode, uint>> _actionNodes = new List<Tuple<IMercuryNode, uint>>();
        private readonly Dictionary<string, IMercuryStatus> _state = new Dictionary<string, IMercuryStatus>();
        private bool _canRun;
        private string _canRunString;

        /// <summary>Creates the instrument on a new device stand-in.</summary>
        protected MercuryInstrument() : this(new DscDeviceStandIn())
        {
        }

        protected MercuryInstrument(IMercuryCommsEx comms)
        {
            Comms = comms;
            Comms.ConnectionStateChanged += OnConnectionStateChanged;
            Comms.StatusReceived += OnStatusReceived;
            InitializeDefinitions();
        }

        public event Action<InstrumentConnectionState> ConnectionStateChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public IMercuryCommsEx Comms { get; private set; }

        public IEnumerable<IMercuryNode> Nodes { get; protected set; } = new List<IMercuryNode>();

        public IMercuryCortex Cortex => (IMercuryCortex)NodeOf(MercuryNodeRole.CORTEX);

        public IMercuryFEP FEP => (IMercuryFEP)NodeOf(MercuryNodeRole.FEP);

        public IMercuryNode GDM => NodeOf(MercuryNodeRole.GDM);

        public IMercuryAutoSampler AutoSampler => (IMercuryAutoSampler)NodeOf(MercuryNodeRole.AutoSampler);

        public MercuryInstrumentLimits Limits { get; protected set; }

        public IMercuryInstrumentSettings Settings { get; set; }

        public InstrumentLog Log { get; } = new InstrumentLog();

        public List<CommandDefinition> CommandDefinitions { get; } = new List<CommandDefinition>();

        public List<StatusDefinition> StatusDefinitions { get; } = new List<StatusDefinition>();

        public bool CanRun
        {
            get { return _canRun; }
            protected set { _canRun = value; RaisePropertyChanged(nameof(CanRun)); }
        }

        public string CanRunString
        {
            get { return _canRunString; }
            protected set { _canRunString = value; RaisePropertyChanged(nameof(CanRunString)); }
        }

        public abstract MercuryInstrumentTypes GetInstrumentType { get; }
        public abstract string GetInstrumentTypeUserString { get; }
        public abstract string InstrumentTypeName { get; }
        public abstract List<MercuryPanType> PanTypesList { get; }
        public abstract int MaxPanNumber { get; }
        public abstract int MinPanNumber { get; }
        public abstract List<int> MfgSignals { get; }
        public abstract bool CanTare { get; }
        public abstract List<string> GetSupportedSignalNames();
        public abstract int SignalNameToId(string name);
        public abstract string SignalIdToName(int id);
        public abstract IMercuryProcedure GetProcedureOfType(MercuryProcedureType type, float upperLimitC, float lowerLimitC);
        public abstract MercuryPanType GetDefaultPanType();
        public abstract int MercuryPanToInstrumentId(MercuryPanType mercuryPanType);
        public abstract List<int> GetRealTimeSignalList(ApplicationUserLevel userLevel);
        public abstract int GetTemperatureEnum();
        public abstract int GetControlTemperatureEnum();
        public abstract int GetWeightEnum();
        public abstract string GetSignalEnumToString(int signalEnum);
        public abstract List<int> GetAccessoryBasedSignals();
        public abstract float GetIdleTemperature();
        public abstract float GetDefaultGdmFlow();
        public abstract bool ValidateInstrumentCanRun();
        public abstract bool CanRunMode(MercuryTestMode mode, out string localizedReason);
        public abstract bool CanRunSegment(InstrumentItemSegment segment, out string localizedReason);
        public abstract bool CanRunPanType(MercuryPanTypesEnum panType, out string localizedReason);

        /// <summary>The segments every Mercury instrument knows.</summary>
        public virtual List<InstrumentItemSegment> SupportedSegmentInstances
        {
            get
            {
                return new List<InstrumentItemSegment>
                {
                    new MercuryEquilibrateSegment(), new MercuryIsothermalSegment(), new MercuryRampSegment(),
                    new MercuryModulateTemperatureSegment(), new MercuryIncrementSegment(), new MercuryDataOnOffSegment(),
                    new MercuryRepeatSegment(), new MercuryEvent1Segment(), new MercuryAirCoolSegment(),
                    new MercuryShutterSegment(), new MercuryPcaExposureSegment()
                };
            }
        }

        /// <summary>Creates the supported segment of the given id.</summary>
        public virtual InstrumentItemSegment CreateSegmentForId(uint id)
        {
            var known = SupportedSegmentInstances.FirstOrDefault(s => s.Id == id);
            return known == null ? new InstrumentItemSegment { Id = id } : (InstrumentItemSegment)Activator.CreateInstance(known.GetType());
        }

        /// <summary>Connects to the instrument.</summary>
        public void Connect()
        {
            Comms.Connect();
        }

        /// <summary>Adds the definitions of the instrument; the base instrument has none of its own.</summary>
        protected virtual void InitializeDefinitions()
        {
        }

        public void AddCommandDefinition(CommandDefinition definition)
        {
            CommandDefinitions.Add(definition);
        }

        public void AddCommandDefinition(InstrumentItemBase request, InstrumentItemBase response = null, int responseTimeout = 10000, string key = null)
        {
            var type = response == null ? InstrumentCommandType.Dispatch : InstrumentCommandType.Exchange;
            CommandDefinitions.Add(new CommandDefinition(type, key ?? request.Key, request, response) { ResponseTimeout = responseTimeout });
        }

        public void AddStatusDefinition(IMercuryNode node, IMercuryStatus status)
        {
            _statusNodes.Add(Tuple.Create(node, status.GetType()));
        }

        public void AddActionStatusDefinition(IMercuryNode node, InstrumentItemBase action)
        {
            _actionNodes.Add(Tuple.Create(node, action.Id));
        }

        /// <summary>Sends a command; without a callback it waits for the answer, with one it answers in the background.</summary>
        public InstrumentCommand SendCommand(IInstrumentItem request, Action<InstrumentCommand> onCompletion = null)
        {
            var item = (InstrumentItemBase)request;
            var definition = CommandDefinitions.FirstOrDefault(d => item.Id != 0 && d.Id == item.Id)
                             ?? CommandDefinitions.FirstOrDefault(d => d.Key == item.Key);
            var command = new InstrumentCommand(request, definition == null ? item.Key : definition.Key);

            if (onCompletion == null)
            {
                Execute(definition, item, command);
            }
            else
            {
                Task.Run(() =>
                {
                    Execute(definition, item, command);
                    onCompletion(command);
                });
            }

            return command;
        }

        public Task<InstrumentCommand> SendCommandAsync(IInstrumentItem request)
        {
            return Task.Run(() => SendCommand(request));
        }

        public IMercuryStatus GetStateItem(string name)
        {
            lock (_state)
            {
                IMercuryStatus status;
                return _state.TryGetValue(name, out status) ? status : null;
            }
        }

        /// <summary>Reads the instrument's settings file into Settings; false when the instrument has none.</summary>
        protected bool LoadSettingsFile()
        {
            var file = Comms.SettingsFile;
            if (file == null)
            {
                return false;
            }

            using (var reader = new BinaryReader(new MemoryStream(file)))
            {
                Settings.ReadFromBinary(reader, 0);
            }

            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Execute(CommandDefinition definition, InstrumentItemBase request, InstrumentCommand command)
        {
            if (definition == null)
            {
                command.Result = InstrumentCommandResult.NotDefined;
                Log.Debug("No command definition for " + command.CommandKey);
                return;
            }

            var response = definition.Response == null ? null : (InstrumentItemBase)definition.Response.Clone();
            var reply = Comms.Exchange(definition.Key, request, response);
            var ignored = request.IgnoreList != null && request.IgnoreList.Contains((uint)reply.ErrorCode);
            command.ErrorCode = reply.ErrorCode;
            command.Result = ignored ? InstrumentCommandResult.Success : reply.Result;

            if (command.Result == InstrumentCommandResult.Success && response != null)
            {
                InstrumentItemBase.ApplyValues(response, reply.Values);
                var procedure = response as MercuryProcedure;
                if (procedure != null && reply.Segments != null)
                {
                    // the procedure comes back segment by segment, each made by the application's segment factory
                    procedure.Clear();
                    foreach (var data in reply.Segments)
                    {
                        var segment = InstrumentItemSegmentFactorySingleton.SegmentFactory.CreateSegmentForId(data.Item1);
                        InstrumentItemBase.ApplyValues(segment, data.Item2);
                        procedure.Add(segment);
                    }
                }

                command.Response = response;
            }
            else if (command.Result != InstrumentCommandResult.Success && request.NotifyCommunicationsFailure)
            {
                Log.Debug(command.CommandKey + " failed: " + command.Result + " error " + command.ErrorCode);
            }
        }

        private IMercuryNode NodeOf(MercuryNodeRole role)
        {
            return Nodes.FirstOrDefault(n => n.Role == role);
        }

        private void OnConnectionStateChanged(InstrumentConnectionState state)
        {
            ConnectionStateChanged?.Invoke(state);

            if (state == InstrumentConnectionState.Connected)
            {
                foreach (var node in Nodes.OfType<global::CalroVex.InstrumentMercury.Nodes.MercuryNode>().Where(n => Comms.HasNode(n.Role)).ToList())
                {
                    node.GoOnline();
                }
            }
        }

        private void OnStatusReceived(IMercuryStatus status)
        {
            lock (_state)
            {
                _state[status.GetType().Name] = status;
            }

            var action = status as MercuryActionStatus;
            var heartbeat = status as MercuryHeartbeatStatus;
            var receivers = _statusNodes.Where(r => r.Item2 == status.GetType()).Select(r => r.Item1)
                .Concat(_actionNodes.Where(r => action != null && r.Item2 == action.Command.Id).Select(r => r.Item1))
                .Concat(Nodes.OfType<global::CalroVex.InstrumentMercury.Nodes.MercuryNode>().Where(n => heartbeat != null && n.HeartbeatStatusId == heartbeat.Id));

            foreach (var node in receivers.Distinct().ToList())
            {
                node.StatusReceived(status);
            }
        }
    }

    /// <summary>The temperature limits of an instrument, updated when its FEP or Cortex changes.</summary>
    public abstract class MercuryInstrumentLimits : INotifyPropertyChanged, IDisposable
    {
        protected IMercuryInstrument _instrument;

        protected MercuryInstrumentLimits(IMercuryInstrument instrument)
        {
            _instrument = instrument;
            _instrument.FEP.PropertyChanged += FEP_PropertyChanged;
            _instrument.Cortex.PropertyChanged += Cortex_PropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public float MinTemperature { get; protected set; }

        public float MaxTemperature { get; protected set; }

        public float MaxServiceTemperature { get; protected set; }

        protected virtual void FEP_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateLimits();
        }

        protected virtual void Cortex_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateLimits();
        }

        protected abstract void UpdateLimits();

        protected abstract float GetMaxServiceUserTemperature();

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            _instrument.FEP.PropertyChanged -= FEP_PropertyChanged;
            _instrument.Cortex.PropertyChanged -= Cortex_PropertyChanged;
        }
    }
}
