/*
 * Models one optional instrument node that reports tank level, pump and auto-fill state, and sends
 * pump, fill, auto-fill and calibration commands. The constructor registers the node's status and
 * command definitions with the instrument before anything is sent. Incoming DSCLNPStatus messages
 * refresh the read-only properties through StatusReceived. Init reads the auto-fill and
 * prevent-run settings once on a background task. The command methods only send a command and log
 * a failure; none of them changes local state, so new values appear only after a later status or
 * Init read.
 */
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.LNP;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    public class DscLnpNode : MercuryNode, IDscLnpNode
    {
        private DSCLNPStatus _status;
        private bool _autoFillEnabled;
        private float _autoFillTriggerPercent;
        private bool _pumpOn;
        private bool _pumpFilling;
        private float _tankLevel;
        private bool _preventBelow5;

        /// <summary>
        /// Initializes all the properties needed from LN2P Node.
        /// </summary>
        public DscLnpNode(IMercuryInstrument instrument) : base(instrument, MercuryNodeRole.LN2P,Delta5000NodeIdentifier.LN2P)
        {
            // These ids replace the base node's message identifiers for version, bootloader,
            // errors, upgrade and heartbeat traffic, so they must be set before the base class
            // uses them.
            _versionId = 0x0100A001;
            _versionBootloaderId = 0x0100A004;
            _activeErrorsId = 0x0100A003;
            _upgradeId = 0x0101A001;
            _upgradeBootloaderId = 0x0101A002;
            _heartbeatStatusId = 0x0102A002;
            _getHeartbeatStatusId = 0x0100A002;

            LocalizedName = Resources.LN2P;

            // Registering the status definition with this node lets later DSCLNPStatus messages
            // reach StatusReceived.
            Instrument.AddStatusDefinition(this, new DSCLNPStatus());

            // Every command sent below must be registered here first; the two Get commands are
            // paired with their response types so replies can be decoded.
            Instrument.AddCommandDefinition(new DSCCmdLNPSetAutoFillCommand());
            Instrument.AddCommandDefinition(new DSCCmdLNPGetAutoFillCommand(), new DSCCmdLNPGetAutoFillResponse());
            Instrument.AddCommandDefinition(new DSCLNPSetPumpControlCommand());
            Instrument.AddCommandDefinition(new DSCLNPFillControlCommand());
            // These five generic actions share one name and differ only by id;
            // SetTankLevelAsEmpty, SetTankLevelAsFull, SetTankEmptyToDefault, SetTankFullToDefault
            // and InitiateFullCalibration send them by the same ids.
            Instrument.AddCommandDefinition(new MercuryGenericAction(0x101A005, "GenericAction"));
            Instrument.AddCommandDefinition(new MercuryGenericAction(0x101A006, "GenericAction"));
            Instrument.AddCommandDefinition(new MercuryGenericAction(0x101A007, "GenericAction"));
            Instrument.AddCommandDefinition(new MercuryGenericAction(0x101A008, "GenericAction"));
            Instrument.AddCommandDefinition(new MercuryGenericAction(0x101A009, "GenericAction"));
            Instrument.AddCommandDefinition(new DSCLNPSetEmptyCountsCommand());
            Instrument.AddCommandDefinition(new DSCLNPSetFullCountsCommand());
            Instrument.AddCommandDefinition(new DSCCmdLNPSetPreventRunBelowPercentage());
            Instrument.AddCommandDefinition(new DSCCmdLNPGetPreventRunBelowPercentage(), new DSCCmdLNPGetPreventRunBelowPercentageResponse());

        }

        /// <summary>
        /// Update the node when a status is received.
        /// </summary>
        public override void StatusReceived(IMercuryStatus status)
        {
            // The base handler runs first for every status; only a DSCLNPStatus updates the node
            // fields.
            base.StatusReceived(status);
            if (status is DSCLNPStatus lnpStatus)
            {
                // Status always raises a change; the setters below raise only when a value
                // differs, so repeated identical statuses notify just for Status.
                Status = lnpStatus;
                TankLevel = Status.TankLevelPercent;
                AutoFillEnabled = Status.AutoFillEnabled;
                AutoFillTriggerPercent = Status.AutoFillLevelPercent;
                PumpOn = Status.IsPumping;
                PumpFilling = Status.IsFilling;
            }
        }

        /// <summary>
        /// Do Actions to read any node initial values.
        /// Once we are done Call EndInit to set the final version ids.
        /// </summary>
        public override void Init()
        {
            // StartInit comes before the background reads, and EndInit runs only after both reads
            // finish.
            StartInit();
            base.Init();

            // The reads run on a task so Init returns at once; property change events from them
            // are raised on that task's thread.
            Task.Factory.StartNew(() =>
            {

                // If the read fails, the auto-fill values keep whatever StatusReceived last set,
                // or their defaults.
                var getCmd = Instrument.SendCommand(new DSCCmdLNPGetAutoFillCommand());
                if(getCmd.Result==InstrumentCommandResult.Success)
                {
                    var resp = getCmd.Response as DSCCmdLNPGetAutoFillResponse;
                    this.AutoFillTriggerPercent = resp.Percentage;
                    this.AutoFillEnabled = resp.AutoFill;
                }

                getCmd = Instrument.SendCommand(new DSCCmdLNPGetPreventRunBelowPercentage());
                if (getCmd.Result == InstrumentCommandResult.Success)
                {
                    var resp = getCmd.Response as DSCCmdLNPGetPreventRunBelowPercentageResponse;
                    // The field is written directly, because the public setter would send a set
                    // command back to the instrument; the change is raised by hand instead.
                    this._preventBelow5 = resp.PreventRunBelow5Percent;
                    RaisePropertyChanged("PreventRunIfLessThan5Percent");

                }
                // EndInit runs whether or not either read succeeded.
                EndInit();
            });
        }

        #region INodeDescriptor implementation
        /// <summary>
        /// Is node optional for the software to run (usually false)
        /// </summary>
        public override bool Optional
        {
            // Returning true marks this node as not required for the software to run.
            get { return true; }
        }
        #endregion

        #region IDscLnpNode implementation
        public bool AutoFillEnabled
        {
            get { return _autoFillEnabled; }
            // The private setters keep these values in step with the instrument; they change only
            // from StatusReceived or Init.
            private set
            {
                if (_autoFillEnabled == value) return;
                _autoFillEnabled = value;
                RaisePropertyChanged("AutoFillEnabled");
            }
        }

        public float AutoFillTriggerPercent
        {
            get { return _autoFillTriggerPercent; }
            private set
            {
                // float.Equals is an exact comparison, so any small change in the reported value
                // raises a notification.
                if (_autoFillTriggerPercent.Equals(value)) return;
                _autoFillTriggerPercent = value;
                RaisePropertyChanged("AutoFillTriggerPercent");
            }
        }

        public bool PumpOn
        {
            get { return _pumpOn; }
            private set
            {
                if (_pumpOn == value) return;
                _pumpOn = value;
                RaisePropertyChanged("PumpOn");
            }
        }

        public bool PumpFilling
        {
            get { return _pumpFilling; }
            private set
            {
                if (_pumpFilling == value) return;
                _pumpFilling = value;
                RaisePropertyChanged("PumpFilling");
            }
        }

        public float TankLevel
        {
            get { return _tankLevel; }
            private set
            {
                if (_tankLevel.Equals(value)) return;
                _tankLevel = value;
                RaisePropertyChanged("TankLevel");
            }
        }

        public DSCLNPStatus Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public bool PreventRunIfLessThan5Percent
        {
            get
            {
                return _preventBelow5;
            }
            // Unlike the other properties, setting this one talks to the instrument synchronously
            // and keeps the local value only if the command succeeds.
            set
            {
                // An unchanged value returns early, so no command is sent.
                if (_preventBelow5 == value) return;

                var cmd = new DSCCmdLNPSetPreventRunBelowPercentage() { PreventRunBelow5Percent = value };
                var result = Instrument.SendCommand(cmd);
                if (result.Result != InstrumentCommandResult.Success)
                {

                    this.Instrument.Log.Debug("Failed to set Prevent Run if lnp below 5% to " + value + ".  Result = " +
                                              result.Result);
                    // On failure the old value stays and no change is raised, so bound views keep
                    // showing the instrument's setting.
                    return;
                }
                this.Instrument.Log.Debug("Successfully Changed Prevent Run if lnp below 5% to " + value);

                _preventBelow5 = value;
                RaisePropertyChanged("PreventRunIfLessThan5Percent");
            }

        }


        #endregion IDscLnpNode implementation

        #region Methods

        /// <summary>
        /// The result is only logged; callers get no sign of failure, and TankLevel changes only
        /// when a later status arrives.
        /// </summary>
        public void SetTankLevelAsEmpty()
        {
            var result = Instrument.SendCommand(new MercuryGenericAction(0x101A005, "GenericAction"), null);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Set the Tank Level as Empty. Result: " + result.Result);
            }
        }

        public void SetTankLevelAsFull()
        {
            var result = Instrument.SendCommand(new MercuryGenericAction(0x101A006, "GenericAction"), null);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Set the Tank Level as Full. Result: " + result.Result);
            }
        }

        public void SetTankEmptyToDefault()
        {
            var result = Instrument.SendCommand(new MercuryGenericAction(0x101A007, "GenericAction"), null);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Restore the Tank Level Empty Default. Result: " + result.Result);
            }
        }

        public void SetTankFullToDefault()
        {
            var result = Instrument.SendCommand(new MercuryGenericAction(0x101A008, "GenericAction"), null);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Restore the Tank Level Full Default. Result: " + result.Result);
            }
        }

        /// <summary>
        /// Filling is not updated here; PumpFilling follows the next status message.
        /// </summary>
        public void SetPumpFill(bool fill)
        {

            var cmd = new DSCLNPFillControlCommand() { Filling = fill };
            var result = Instrument.SendCommand(cmd);
            if (result.Result != InstrumentCommandResult.Success)
            {

                this.Instrument.Log.Debug("Failed to set Fill Pump command to " + fill + ".  Result = " + result.Result);
            }
        }

        /// <summary>
        /// PumpOn is not set locally; it follows the instrument's next status.
        /// </summary>
        public void TurnOnOffPump(bool on)
        {
            var cmd = new DSCLNPSetPumpControlCommand() { PumpOn = on };
            var result = Instrument.SendCommand(cmd);
            if (result.Result != InstrumentCommandResult.Success)
            {

                this.Instrument.Log.Debug("Failed to set LN2P Pump " + on + ".  Result = " + result.Result);
            }
        }

        /// <summary>
        /// Both values go in one command; AutoFillEnabled and AutoFillTriggerPercent change only
        /// once a status or Init read reports them.
        /// </summary>
        public void SetAutoFill(bool on,float percentTrigger)
        {
            var cmd = new DSCCmdLNPSetAutoFillCommand() { AutoFill = on ,Percentage=percentTrigger };
            var result = Instrument.SendCommand(cmd);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to set AutoFill on instrument.  Result = " + result.Result);
            }
        }

        /// <summary>
        /// Sends the generic action with id 0x101A009 and no payload, logging a failure the same
        /// way as the other tank actions.
        /// </summary>
        public void InitiateFullCalibration()
        {
            var result = Instrument.SendCommand(new MercuryGenericAction(0x101A009, "GenericAction"), null);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Perform full calibration routine. Result: " + result.Result);
            }
        }

        /// <summary>
        /// Counts is passed through unchecked, so any int is sent as given.
        /// </summary>
        public void SetFullCounts(int counts)
        {

            var cmd = new DSCLNPSetFullCountsCommand() { Counts = counts };
            var result = Instrument.SendCommand(cmd);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Perform Set full Counts calibration. Result: " + result.Result);
            }
        }

        /// <summary>
        /// Like SetFullCounts, any int is sent, and a failure is logged but not returned.
        /// </summary>
        public void SetEmptyCounts(int counts)
        {

            var cmd = new DSCLNPSetEmptyCountsCommand() { Counts = counts };
            var result = Instrument.SendCommand(cmd);
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed to Perform Set Empty Counts calibration. Result: " + result.Result);
            }

        }

        #endregion Methods


    }
}
