// Stand-in for the node classes of the maker's CalroVex.InstrumentMercury assembly (not available here):
// a node's role, online state, initialisation, statuses and heartbeat, and the Cortex, FEP, autosampler, GDM and FCM kinds.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentMercury.Nodes
{
    public abstract class MercuryNode : IMercuryNode
    {
        protected uint _versionId;
        protected uint _versionBootloaderId;
        protected uint _activeErrorsId;
        protected uint _upgradeId;
        protected uint _upgradeBootloaderId;
        protected uint _heartbeatStatusId;
        protected uint _getHeartbeatStatusId;
        private int _pendingInits;
        private bool _optional;

        protected MercuryNode(IMercuryInstrument instrument, MercuryNodeRole role)
        {
            Instrument = instrument;
            Role = role;
            LocalizedName = role.ToString();
        }

        protected MercuryNode(IMercuryInstrument instrument, MercuryNodeRole role, Delta5000NodeIdentifier identifier)
            : this(instrument, role)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised when the node comes online.</summary>
        public event EventHandler Online;

        public IMercuryInstrument Instrument { get; private set; }

        public MercuryNodeRole Role { get; private set; }

        public string LocalizedName { get; protected set; }

        public bool IsOnline { get; private set; }

        public bool IsInitialized { get; private set; }

        public virtual bool Optional => _optional;

        public bool RequiredForExperiment => !Optional;

        public bool IsReadyForExperiment => IsOnline && IsInitialized && Heartbeat.Ready;

        /// <summary>The last heartbeat of the node.</summary>
        public MercuryHeartbeatStatus Heartbeat { get; private set; } = new MercuryHeartbeatStatus();

        public Dictionary<CalibrationTypes, MercuryCalibrationCommand> SupportedCalibrations { get; protected set; }

        internal uint HeartbeatStatusId => _heartbeatStatusId;

        public void SetOptional(bool optional)
        {
            _optional = optional;
            RaisePropertyChanged(nameof(Optional));
        }

        /// <summary>Reads the node's values once it is online.</summary>
        public virtual void Init()
        {
            StartInit();
            EndInit();
        }

        public virtual void StatusReceived(IMercuryStatus status)
        {
            var heartbeat = status as MercuryHeartbeatStatus;
            if (heartbeat != null)
            {
                Heartbeat = heartbeat;
                RaisePropertyChanged(nameof(IsReadyForExperiment));
            }
        }

        protected void StartInit()
        {
            Interlocked.Increment(ref _pendingInits);
            IsInitialized = false;
        }

        protected void EndInit()
        {
            if (Interlocked.Decrement(ref _pendingInits) == 0)
            {
                IsInitialized = true;
                RaisePropertyChanged(nameof(IsInitialized));
            }
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Runs the work now and answers its result, or, with a callback, in the background and calls back.</summary>
        protected bool StartNew<T>(Func<T> work, Action<T> onCompletion)
        {
            if (onCompletion == null)
            {
                var result = work();
                return !(result is bool) || (bool)(object)result;
            }

            Task.Run(() => onCompletion(work()));
            return true;
        }

        internal void GoOnline()
        {
            IsOnline = true;
            RaisePropertyChanged(nameof(IsOnline));
            Online?.Invoke(this, EventArgs.Empty);
            Init();
        }
    }

    public abstract class MercuryCortexNode : MercuryNode, IMercuryCortex, ICortexSignalSelection
    {
        protected MercuryInstrumentModels _model;
        private bool _event1On;
        private MercuryProgressMode _progressMode;

        protected MercuryCortexNode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.CORTEX)
        {
            _heartbeatStatusId = 0x01020002;
            LocalizedName = "Cortex";
            instrument.AddStatusDefinition(this, new MercuryProgressStatus());
            instrument.AddCommandDefinition(new MercuryCmdSetEvent1Command());
        }

        public virtual MercuryInstrumentModels Model
        {
            get { return _model; }
            set { _model = value; RaisePropertyChanged(); }
        }

        /// <summary>The instrument's event 1 output.</summary>
        public bool Event1On
        {
            get { return _event1On; }
            set
            {
                var result = Instrument.SendCommand(new MercuryCmdSetEvent1Command { Event1On = value });
                if (result.Result != InstrumentCommandResult.Success)
                {
                    Instrument.Log.Debug("Failed to set event 1: " + result.Result, false);
                }
                else if (_event1On != value)
                {
                    _event1On = value;
                    RaisePropertyChanged();
                }
            }
        }

        public MercuryProgressMode ProgressMode => _progressMode;

        public bool InstrumentIsBusy => _progressMode != MercuryProgressMode.Idle;

        public virtual bool IsHiResEnabled { get; protected set; }

        public virtual bool IsDtaEnabled => false;

        public abstract bool ModifyProcedure(IMercuryProcedure procedure, Action<bool, InstrumentCommand> onCompletion = null);

        public abstract IMercuryProcedure GetModifiedProcedure(Action<bool, IMercuryProcedure> onCompletion = null);

        public abstract IMercuryProcedure GetInitialProcedure(Action<bool, IMercuryProcedure> onCompletion = null);

        public abstract List<int> GetBasicSignals();

        public abstract List<int> GetModulatedBasicSignals();

        public abstract List<int> GetExtendedSignals();

        public abstract List<int> GetModulatedExtendedSignals();

        /// <summary>The signals the segments themselves need; none for the base segments.</summary>
        public virtual List<int> GetProcedureSegmentSignals(List<InstrumentItemSegment> segments)
        {
            return new List<int>();
        }

        /// <summary>Reads the options the instrument is licensed for; the base Cortex has none.</summary>
        public virtual void GetAuthorizedOptions()
        {
        }

        public override void StatusReceived(IMercuryStatus status)
        {
            base.StatusReceived(status);

            var progress = status as MercuryProgressStatus;
            if (progress != null)
            {
                _progressMode = progress.ProgressMode;
                RaisePropertyChanged(nameof(ProgressMode));
            }
        }
    }

    public class MercuryFEPNode : MercuryNode, IMercuryFEP
    {
        protected float _standbyTemperature;

        public MercuryFEPNode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.FEP)
        {
            _heartbeatStatusId = 0x01021002;
        }

        public virtual float StandbyTemperature
        {
            get { return _standbyTemperature; }
            set { _standbyTemperature = value; RaisePropertyChanged(); }
        }

        public virtual string CellSerialNumber { get; set; }

        public bool AtRequestedTemp { get; protected set; }

        /// <summary>Sends the FEP to standby; the base FEP has no standby.</summary>
        public virtual bool GotoStandby()
        {
            return false;
        }
    }

    public abstract class MercuryAutoSamplerNode : MercuryNode, IMercuryAutoSampler
    {
        protected MercuryAutoSamplerNode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.AutoSampler)
        {
            _heartbeatStatusId = 0x01022002;
            LocalizedName = "Autosampler";
            instrument.AddStatusDefinition(this, new MercuryASStatus());
            instrument.AddCommandDefinition(new MercuryCmdASMoveLidAction());
            instrument.AddCommandDefinition(new MercuryCmdASMovePanAction());
            instrument.AddCommandDefinition(new MercuryCmdASSingleAxisResetHomeAction());
            instrument.AddCommandDefinition(new MercuryGenericAction(0x0101200F, "GenericAction"));
        }

        public bool IsEnabled { get; set; } = true;

        public bool TrayPresent { get; protected set; }

        public int SampleReturnLocation { get; protected set; }

        public abstract int NumberTrayLocations { get; }

        public abstract bool ContinueSequenceOnError { get; }

        public abstract bool LoadSample(int location, Action<bool> onCompletion = null);

        public abstract bool UnloadSample(Action<bool> onCompletion = null, bool closeLid = true);

        public abstract bool Reset(Action<bool> onCompletion);

        /// <summary>Takes the tray and sample return location from the autosampler status.</summary>
        protected virtual void SetDSCASStatusProperties(MercuryASStatus status)
        {
            if (TrayPresent != status.TrayPresent)
            {
                TrayPresent = status.TrayPresent;
                RaisePropertyChanged(nameof(TrayPresent));
            }

            if (SampleReturnLocation != status.SampleReturnLocation)
            {
                SampleReturnLocation = status.SampleReturnLocation;
                RaisePropertyChanged(nameof(SampleReturnLocation));
            }
        }

        public override void StatusReceived(IMercuryStatus status)
        {
            base.StatusReceived(status);

            var asStatus = status as MercuryASStatus;
            if (asStatus != null)
            {
                SetDSCASStatusProperties(asStatus);
            }
        }
    }

    public class MercuryGDMNode : MercuryNode
    {
        public MercuryGDMNode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.GDM)
        {
            _heartbeatStatusId = 0x01023002;
        }
    }

    public class MercuryFCMNode : MercuryNode
    {
        public MercuryFCMNode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.FCM)
        {
            _heartbeatStatusId = 0x01024002;
        }
    }
}
