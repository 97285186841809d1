namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    using System.Threading.Tasks;
    using InstrumentMercury.Nodes;
    using InstrumentMercuryTypesDsc.Actions.Commands.PCA;
    using InstrumentMercuryTypesDsc.Statuses;
    using InstrumentSupport;
    using MercuryDeviceSupport;

    /// <summary>
    /// DSC-specific PCA node.
    /// </summary>
    /// <seealso cref="MercuryNode" />
    /// <seealso cref="IDscPcaNode" />
    public class DscPCANode : MercuryNode, IDscPcaNode
    {
        /// <summary>
        /// _isEnabled and _useThirdParty change only from instrument replies or after a set command
        /// returns Success. No received status writes them.
        /// </summary>
        private bool _isEnabled;
        private bool _isAlarmOn;
        private bool _isLampOn;
        private bool _isShutterOpen;
        private bool _isShutterHome;
        private bool _isLampReady;
        private bool _isFrontPanelLocked;
        private bool _isInCalibration;
        private bool _isExposureInFault;
        private bool _useThirdParty;

        /// <summary>
        /// All six commands below are registered with the same last argument, 10000. The set
        /// commands pass null in place of a response definition.
        /// </summary>
        public DscPCANode(IMercuryInstrument instrument)
            : base(instrument, MercuryNodeRole.PCA)
        {
            // hardware version id instance
            this._versionId = 0x0100C003;

            // software version id instance
            this._versionBootloaderId = 0x0100C004;

            // heartbeat status id instance
            this._heartbeatStatusId = 0x0102C001;

            // Heartbeat status on-demand command id instance
            this._getHeartbeatStatusId = 0x0100C002;

            // errors
            this._activeErrorsId = 0x0100C001;

            this.LocalizedName = ThermalResources.Properties.Resources.PCA;
            // IsAvailable depends on IsOnline, so it is re-raised when the node comes online.
            // Changes to IsEnabled raise it as well.
            this.Online += (sender, args) => { this.RaisePropertyChanged("IsAvailable"); };

            instrument.AddStatusDefinition(this, new DSCPCAStatus());

            // Set enabled
            instrument.AddCommandDefinition(
            new DSCCmdPCASetEnabledAction(),
            null,
            10000);

            // Get enabled
            instrument.AddCommandDefinition(
                                            new DSCCmdPCAGetEnabledAction(),
                                            new DSCCmdPCAGetEnabledResponse(),
                                            10000);

            // Set use third party
            instrument.AddCommandDefinition(
            new DSCCmdPCASetUseThirdPartyAction(),
            null,
            10000);

            // Get use third party
            instrument.AddCommandDefinition(
                                            new DSCCmdPCAGetUseThirdPartyAction(),
                                            new DSCCmdPCAGetUseThirdPartyActionResponse(),
                                            10000);

            // Toggle Shutter
            instrument.AddCommandDefinition(
                                            new DSCCmdPCASetToggleShutterAction(),
                                            null,
                                            10000);

            // Get shutter state
            instrument.AddCommandDefinition(
                                            new DSCCmdPCAGetToggleShutterAction(),
                                            new DSCCmdPCAGetToggleShutterResponse(),
                                            10000);
        }

        /// <summary>
        /// Gets a value indicating whether a node is optional.
        /// </summary>
        public override bool Optional
        {
            get { return true; }
        }

        /// <summary>
        /// Tells the node that it received a new <paramref name="status"/>.
        /// </summary>
        /// <param name="status">The new status.</param>
        public override void StatusReceived(IMercuryStatus status)
        {
            base.StatusReceived(status);

            // Only a DSCPCAStatus updates these flags. IsEnabled and UseThirdPartyPCA are not
            // taken from the status and are read by command instead.
            if (status is DSCPCAStatus)
            {
                var newStatus = status as DSCPCAStatus;

                this.IsAlarmOn = newStatus.IsAlarmOn;
                this.IsLampOn = newStatus.IsLampOn;
                this.IsShutterOpen = newStatus.IsShutterOpen;
                this.IsShutterHome = newStatus.IsShutterHome;
                this.IsLampReady = newStatus.IsLampOn;
                this.IsFrontPanelLocked = newStatus.IsFrontPanelLocked;
                this.IsInCalibration = newStatus.IsInCalibration;
                this.IsExposureInFault = newStatus.IsExposureInFault;
            }
        }

        /// <summary>
        /// Handles the asynchronous initialization of the node.
        /// </summary>
        /// <remarks>Subclasses should override this method instead of the synchronous version when possible.</remarks>
        public override void Init()
        {
            this.StartInit();
            base.Init();

            // Three reads run on a background task. EndInit is called inside the task after all
            // three, so the node is flagged initialized only once they have been attempted. A read
            // that does not return Success leaves its value unchanged.
            Task.Factory.StartNew(
                () =>
                    {
                        // Read the enabled state
                        var res = this.Instrument.SendCommand(new DSCCmdPCAGetEnabledAction());
                       
                        if (res.Result == InstrumentCommandResult.Success)
                        {
                            var response = res.Response as DSCCmdPCAGetEnabledResponse;
                            if (response != null)
                            {
                                // The field is written directly because the IsEnabled setter would
                                // send a set command to the instrument.
                                this._isEnabled = response.IsEnabled;
                            }

                            // These are raised on every Success reply, even when the response is
                            // null or the value is unchanged, so bindings always re-read IsEnabled
                            // and IsAvailable.
                            this.RaisePropertyChanged("IsEnabled");
                            this.RaisePropertyChanged("IsAvailable");
                        }

                        res = this.Instrument.SendCommand(new DSCCmdPCAGetToggleShutterAction());

                        if (res.Result == InstrumentCommandResult.Success)
                        {
                            var response = res.Response as DSCCmdPCAGetToggleShutterResponse;
                            if (response != null)
                            {
                                // The private setter raises IsShutterOpen only when the value read
                                // differs from the cached one.
                                this.IsShutterOpen = response.ShutterOpen;
                            }
                        }

                        res = this.Instrument.SendCommand(new DSCCmdPCAGetUseThirdPartyAction());

                        if (res.Result == InstrumentCommandResult.Success)
                        {
                            var response = res.Response as DSCCmdPCAGetUseThirdPartyActionResponse;
                            if (response != null)
                            {
                                // The field is written directly to avoid the setter's set command,
                                // and the event is raised only on a real change.
                                if (this._useThirdParty != response.UseThirdParty)
                                {
                                    this._useThirdParty = response.UseThirdParty;
                                    this.RaisePropertyChanged("UseThirdPartyPCA");
                                }
                            }
                        }
                        
                        // when add'l initialization is completed on derived node we should call this to flag the node as initialized.
                        this.EndInit();
                    });
        }

        /// <summary>
        /// Toggles the shutter.
        /// </summary>
        public void ToggleShutter()
        {
            // The target state is the inverse of the cached IsShutterOpen. This method does not
            // update that flag; it changes with the next status or shutter read.
            var cmd = new DSCCmdPCASetToggleShutterAction { ShutterOpen = !this.IsShutterOpen };
            var res = this.Instrument.SendCommand(cmd);

            if (res.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Failed toggling the shutter: " + res.Result.ToString());
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the PCA or not.
        /// </summary>
        /// <value><c>true</c> if the PCA is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get { return this._isEnabled; }

            set
            {
                // An unchanged value sends nothing to the instrument and raises no events.
                if (this._isEnabled == value)
                {
                    return;
                }

                var cmd = new DSCCmdPCASetEnabledAction { IsEnabled = value };
                var res = this.Instrument.SendCommand(cmd);

                if (res.Result != InstrumentCommandResult.Success)
                {
                    this.Instrument.Log.Debug("Failed to set PCA Enabled to " + value.ToString() + ": " + res.Result.ToString());
                }
                else
                {
                    this._isEnabled = value;
                }

                // Raised after both success and failure so bound views re-read the actual value.
                // On failure that is the old value. IsAvailable is raised too because it includes
                // IsEnabled.
                this.RaisePropertyChanged("IsEnabled");
                this.RaisePropertyChanged("IsAvailable");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA is alarming
        /// </summary>
        /// <value><c>true</c> if the PCA is alarming; otherwise, <c>false</c>.</value>
        public bool IsAlarmOn
        {
            get
            {
                return this._isAlarmOn;
            }

            private set
            {
                if (this._isAlarmOn == value)
                {
                    return;
                }

                this._isAlarmOn = value;
                this.RaisePropertyChanged("IsAlarmOn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA lamp is on.
        /// </summary>
        /// <value><c>true</c> if the lamp is on; otherwise, <c>false</c>.</value>
        public bool IsLampOn
        {
            get
            {
                return this._isLampOn;
            }

            private set
            {
                if (this._isLampOn == value)
                {
                    return;
                }

                this._isLampOn = value;
                this.RaisePropertyChanged("IsLampOn");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA shutter is open or closed.
        /// </summary>
        /// <value><c>true</c> if the shutter is open; otherwise, <c>false</c>.</value>
        public bool IsShutterOpen
        {
            get
            {
                return this._isShutterOpen;
            }

            private set
            {
                if (this._isShutterOpen == value)
                {
                    return;
                }

                this._isShutterOpen = value;
                this.RaisePropertyChanged("IsShutterOpen");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA Shutter is home.
        /// </summary>
        /// <value><c>true</c> if the shutter is home; otherwise, <c>false</c>.</value>
        public bool IsShutterHome
        {
            get { return this._isShutterHome; }
            private set
            {
                if (this._isShutterHome == value)
                {
                    return;
                }

                this._isShutterHome = value;
                this.RaisePropertyChanged("IsShutterHome");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA is ready (lamp on).
        /// </summary>
        /// <value><c>true</c> if PCA is ready; otherwise, <c>false</c>.</value>
        public bool IsLampReady
        {
            get
            {
                return this._isLampReady;
            }

            private set
            {
                if (this._isLampReady == value)
                {
                    return;
                }

                this._isLampReady = value;
                this.RaisePropertyChanged("IsLampReady");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA's front panel is locked.
        /// </summary>
        /// <value><c>true</c> if the front panel is locked; otherwise, <c>false</c>.</value>
        public bool IsFrontPanelLocked
        {
            get
            {
                return this._isFrontPanelLocked;
            }

            private set
            {
                if (this._isFrontPanelLocked == value)
                {
                    return;
                }

                this._isFrontPanelLocked = value;
                this.RaisePropertyChanged("IsFrontPanelLocked");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA is in calibration.
        /// </summary>
        /// <value><c>true</c> if the PCA is in calibration; otherwise, <c>false</c>.</value>
        public bool IsInCalibration
        {
            get
            {
                return this._isInCalibration;
            }

            private set
            {
                if (this._isInCalibration == value)
                {
                    return;
                }

                this._isInCalibration = value;
                this.RaisePropertyChanged("IsInCalibration");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the exposure is in a faulted state.
        /// </summary>
        /// <value><c>true</c> if the exposure is in a faulted state; otherwise, <c>false</c>.</value>
        public bool IsExposureInFault
        {
            get
            {
                return this._isExposureInFault;
            }

            private set
            {
                if (this._isExposureInFault == value)
                {
                    return;
                }

                this._isExposureInFault = value;
                this.RaisePropertyChanged("IsExposureInFault");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the PCA is currently available for our use.
        /// </summary>
        public bool IsAvailable
        {
            // This is computed on each read and not stored, so changes to both IsOnline and
            // IsEnabled must raise IsAvailable.
            get { return this.IsOnline && this.IsEnabled; }
        }

        /// <summary>
        /// Reads the enabled and third party states from the instrument.
        /// </summary>
        public void ManuallyInitialize()
        {
            // Read the enabled state
            var res = this.Instrument.SendCommand(new DSCCmdPCAGetEnabledAction());
            // Runs synchronously on the caller's thread without StartInit or EndInit, and does not
            // read the shutter state. Events are raised only when a value differs from the cached
            // one.
            if (res.Result == InstrumentCommandResult.Success)
            {
                var response = res.Response as DSCCmdPCAGetEnabledResponse;
                if (response != null)
                {
                    if (this._isEnabled != response.IsEnabled)
                    {
                        this._isEnabled = response.IsEnabled;
                        this.RaisePropertyChanged("IsEnabled");
                        this.RaisePropertyChanged("IsAvailable");
                    }
                }
            }

            res = this.Instrument.SendCommand(new DSCCmdPCAGetUseThirdPartyAction());

            if (res.Result == InstrumentCommandResult.Success)
            {
                var response = res.Response as DSCCmdPCAGetUseThirdPartyActionResponse;
                if (response != null)
                {
                    if (this._useThirdParty != response.UseThirdParty)
                    {
                        this._useThirdParty = response.UseThirdParty;
                        this.RaisePropertyChanged("UseThirdPartyPCA");
                    }
                }
            }
        }

        public bool UseThirdPartyPCA
        {
            get
            {
                return this._useThirdParty;
            }

            set
            {
                // An unchanged value sends nothing to the instrument and raises no event.
                if (this._useThirdParty == value)
                {
                    return;
                }

                var cmd = new DSCCmdPCASetUseThirdPartyAction { UseThirdParty = value };
                var res = this.Instrument.SendCommand(cmd);

                if (res.Result != InstrumentCommandResult.Success)
                {
                    this.Instrument.Log.Debug("Failed to set PCA UseThirdPartyPCA to " + value.ToString() + ": " + res.Result.ToString());
                }
                else
                {
                    this._useThirdParty = value;
                }

                // Raised after both success and failure so bound views re-read the actual value.
                // On failure that is the old value.
                this.RaisePropertyChanged("UseThirdPartyPCA");
            }
        }
    }
}
