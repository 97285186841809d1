namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    using System;
    using System.Threading.Tasks;
    using InstrumentMercury.Nodes;
    using InstrumentMercuryTypes.Actions.Commands.AutoSampler;
    using InstrumentMercuryTypes.Statuses;
    using InstrumentMercuryTypesDsc.Statuses;
    using MercuryDeviceSupport;
    using InstrumentSupport;
    using InstrumentSupport.TrayAndPans;

    /// <summary>
    /// Mercury auto sampler node supporting the DSC 3 sample position tray.
    /// </summary>
    /// <seealso cref="DSCASNode" />
    /// <seealso cref="IMultiDSCAutoSampler" />
    public class DSCMultiSampleASNode : DSCASNode, IMultiDSCAutoSampler
    {
        /// <summary>
        /// Fixed sensor positions used as the source or target of every pan move. The reference pan
        /// always uses 519.
        /// </summary>
        private readonly int _multiSampleReferenceLocation = 519; // left position (Sensor2)
        private readonly int _multiSampleALocation = 520; // center position (Sensor1)
        private readonly int _multiSampleBLocation = 521; // right position (Sensor0)
        private readonly int _multiSampleCLocation = 522; // far right Lid Switch position (Sensor3)

        /// <summary>
        /// Initializes a new instance of the <see cref="DSCMultiSampleASNode" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public DSCMultiSampleASNode(IMercuryInstrument instrument)
            : base(instrument)
        {
            // The extended status is what carries the A, B, C and reference return locations into
            // StatusReceived.
            Instrument.AddStatusDefinition(this, new DscASExtendedStatus());
        }

        /// <summary>
        /// Handles the asynchronous initialization of the node.
        /// </summary>
        /// <remarks>Subclasses should override this method instead of the synchronous version when possible.</remarks>
        public override void Init()
        {
            // StartInit runs before base.Init. EndInit runs on a background task after base.Init
            // has returned, and any extra setup placed in that task finishes before the node
            // counts as initialized.
            StartInit();
            base.Init();

            Task.Factory.StartNew(
                () =>
                    {
                        // when add'l initialization is completed on derived node we should call this to flag the node as initialized.
                        this.EndInit();
                    });
        }

        /// <summary>
        /// Updates the status properties on a multi DSC auto sampler.
        /// </summary>
        /// <param name="status">The DSC auto sampler status.</param>
        protected override void SetDSCASStatusProperties(MercuryASStatus status)
        {
            // On this tray only TrayPresent is taken from the standard status. The return
            // locations come from the extended status instead.
            if (TrayPresent != status.TrayPresent)
            {
                TrayPresent = status.TrayPresent;
                this.RaisePropertyChanged("TrayPresent");
            }
        }

        /// <summary>
        /// Updates the status properties on a single DSC auto sampler.
        /// </summary>
        /// <param name="status">The DSC auto sampler status.</param>
        protected override void SetSingleDSCASStatusProperties(MercuryASStatus status)
        {
            // Only the lid state is taken from the status in this path.
            if (this._lidStatus != status.LidStatus)
            {
                this._lidStatus = status.LidStatus;
                this.RaisePropertyChanged("LidStatus");
            }
        }

        /// <summary>
        /// Updates the return locations of the sample and reference pans from the extended status.
        /// </summary>
        /// <param name="status">The DSC auto sampler status.</param>
        private void SetDSCASStatusProperties(DscASExtendedStatus status)
        {
            // Sample A's return location is kept in the inherited SampleReturnLocation. A value of
            // 0 means no return location, and the unload methods then skip the move.
            if (SampleReturnLocation != status.SampleAReturnLocation)
            {
                SampleReturnLocation = status.SampleAReturnLocation;
                this.RaisePropertyChanged("SampleReturnLocation");
            }

            if (SampleBReturnLocation != status.SampleBReturnLocation)
            {
                SampleBReturnLocation = status.SampleBReturnLocation;
                this.RaisePropertyChanged("SampleBReturnLocation");
            }

            if (SampleCReturnLocation != status.SampleCReturnLocation)
            {
                SampleCReturnLocation = status.SampleCReturnLocation;
                this.RaisePropertyChanged("SampleCReturnLocation");
            }

            if (ReferenceReturnLocation != status.RefReturnLocation)
            {
                ReferenceReturnLocation = status.RefReturnLocation;
                this.RaisePropertyChanged("ReferenceReturnLocation");
            }
        }

        /// <summary>
        /// Gets the number of tray locations.
        /// </summary>
        /// <value>The number tray locations.</value>
        public override int NumberTrayLocations
        {
            // The tray has 54 locations.
            get { return 54; }
        }

        /// <summary>
        /// Gets the Sample B return location.
        /// </summary>
        /// <value>The Sample B return location.</value>
        public int SampleBReturnLocation { get; private set; }

        /// <summary>
        /// Gets the Sample C return location.
        /// </summary>
        /// <value>The Sample C return location.</value>
        public int SampleCReturnLocation { get; private set; }

        /// <summary>
        /// Tells the node that it received a new <paramref name="status" />.
        /// </summary>
        /// <param name="status">The new status.</param>
        public override void StatusReceived(IMercuryStatus status)
        {
            base.StatusReceived(status);

            if (status is DscASExtendedStatus)
            {
                var newStatus = status as DscASExtendedStatus;
                // newStatus is typed DscASExtendedStatus, so overload resolution picks the private
                // overload rather than the MercuryASStatus override.
                this.SetDSCASStatusProperties(newStatus);
            }
        }

        /// <summary>
        /// Loads the reference pan.
        /// </summary>
        /// <param name="location">The tray location of the reference pan.</param>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>Success</returns>
        public override bool LoadReference(int location, Action<bool> onCompletion = null) // for better or worse the hardware does track and report the location of the reference pan on a DSC AS
        {
            // The reference pan always goes to the fixed reference position, and the lid is closed
            // on success. There is no option to leave it open.
            return this.StartNew(
                () =>
                    {
                        this.Instrument.Log.Debug("Load Reference Pan sent to Instrument");

                        var cmdRes = this.Instrument.SendCommand(
                            new MercuryCmdASMovePanAction()
                                {
                                    FromLocation = location,
                                    ToLocation = this._multiSampleReferenceLocation,
                                    PanType = MercuryPanTypesEnum.None
                                });

                        if (cmdRes.Result == InstrumentCommandResult.Success)
                        {
                            this.LidStatus = MercuryMoveLidState.Close;
                        }
                        else
                        {
                            // A missing pan counts as success: the lid is still closed and true is
                            // returned. Any other error returns false and leaves the lid alone.
                            if (cmdRes.ErrorCode == 310) // PAN_NOT_FOUND
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                                return true;
                            }

                            this.Instrument.Log.Debug("Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " + cmdRes.Result.ToString());
                        }

                        return cmdRes.Result == InstrumentCommandResult.Success;
                    },
                onCompletion);
        }

        /// <summary>
        /// Unloads the reference pan.
        /// </summary>
        /// <param name="onCompletion">The on completion.</param>
        /// <param name="closeLid">Close the lid at the end (if set the local shutter will not be attempted to be closed).</param>
        /// <returns>Success</returns>
        public override bool UnloadReference(Action<bool> onCompletion = null, bool closeLid = true)
        {
            return this.StartNew(
                () =>
                    {
                        // A return location of 0 means none is known, so no move is made and the
                        // call succeeds. The lid is still closed if asked.
                        if (this.ReferenceReturnLocation == 0)
                        {
                            if (closeLid)
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                            }

                            return true;
                        }

                        this.Instrument.Log.Debug("Unload Reference Pan sent to Instrument");

                        var cmdRes = this.Instrument.SendCommand(
                            new MercuryCmdASMovePanAction()
                                {
                                    FromLocation = this._multiSampleReferenceLocation,
                                    ToLocation = this.ReferenceReturnLocation,
                                    PanType = MercuryPanTypesEnum.None
                                });

                        if (cmdRes.Result == InstrumentCommandResult.Success)
                        {
                            if (closeLid)
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                            }
                        }
                        else
                        {
                            // Any of these three errors counts as success and closes the lid if
                            // asked. Other failures return false and leave the lid unchanged.
                            if (cmdRes.ErrorCode == 310 || // PAN_NOT_FOUND
                                cmdRes.ErrorCode == 303 || // POSITION_IS_FULL_ERR
                                cmdRes.ErrorCode == 308) // This means the node failed to completely move the pan to the target position.
                            {
                                if (closeLid)
                                {
                                    this.LidStatus = MercuryMoveLidState.Close;
                                }

                                return true;
                            }

                            this.Instrument.Log.Debug("Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " + cmdRes.Result.ToString());
                        }

                        return cmdRes.Result == InstrumentCommandResult.Success;
                    },
                onCompletion);
        }

        /// <summary>
        /// Loads the pan.
        /// </summary>
        /// <param name="trayLocation">The tray location.</param>
        /// <param name="sensorLocation">The sensor location.</param>
        /// <param name="closeLidAtEnd">The close lid at end (if set the local shutter will not be attempted to be closed).</param>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>Success</returns>
        public bool LoadPan(int trayLocation, int sensorLocation, bool closeLidAtEnd, Action<bool> onCompletion = null)
        {
            return this.StartNew(
                () =>
                    {
                        this.Instrument.Log.Debug("Load Sample Pan sent to Instrument: Pan " + trayLocation.ToString() + " To Sensor: " + sensorLocation.ToString());

                        var cmdRes = this.Instrument.SendCommand(
                            new MercuryCmdASMovePanAction()
                                {
                                    FromLocation = trayLocation,
                                    ToLocation = sensorLocation,
                                    PanType = MercuryPanTypesEnum.None
                                });

                        if (cmdRes.Result == InstrumentCommandResult.Success)
                        {
                            if (closeLidAtEnd)
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                            }
                        }
                        else
                        {
                            // A missing pan counts as success, with the lid closed only if
                            // closeLidAtEnd is set.
                            if (cmdRes.ErrorCode == 310) // PAN_NOT_FOUND
                            {
                                if (closeLidAtEnd)
                                {
                                    this.LidStatus = MercuryMoveLidState.Close;
                                }

                                return true;
                            }

                            // The failure is logged only when closing was requested. In either
                            // case the lid is not touched after a failure.
                            if (closeLidAtEnd)
                            {
                                this.Instrument.Log.Debug("Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " + cmdRes.Result.ToString());
                            }
                        }

                        return cmdRes.Result == InstrumentCommandResult.Success;
                    },
                onCompletion);
        }

        /// <summary>
        /// Unloads the pan to a location.
        /// </summary>
        /// <param name="sensorLocation">The sensor location.</param>
        /// <param name="trayLocation">The tray location.</param>
        /// <param name="onCompletion">The on completion.</param>
        /// <param name="closeLid">Close the lid at the end (if set the local shutter will not be attempted to be closed).</param>
        /// <returns>Success</returns>
        public bool UnloadPan(int sensorLocation, int trayLocation, Action<bool> onCompletion = null, bool closeLid = true)
        {
            return this.StartNew(
                () =>
                    {
                        // A tray location of 0 skips the move. Unloading a slot whose return
                        // location was never reported is therefore a no-op that succeeds.
                        if (trayLocation == 0)
                        {
                            if (closeLid)
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                            }

                            return true;
                        }

                        this.Instrument.Log.Debug("Unload Sample Pan sent to Instrument: Sensor: " + sensorLocation.ToString() + " tray return location: " + trayLocation.ToString());

                        var cmdRes = this.Instrument.SendCommand(
                            new MercuryCmdASMovePanAction()
                                {
                                    FromLocation = sensorLocation,
                                    ToLocation = trayLocation,
                                    PanType = MercuryPanTypesEnum.None
                                });

                        if (cmdRes.Result == InstrumentCommandResult.Success)
                        {
                            if (closeLid)
                            {
                                this.LidStatus = MercuryMoveLidState.Close;
                            }
                        }
                        else
                        {
                            if (cmdRes.ErrorCode == 310) // PAN_NOT_FOUND
                            {
                                if (closeLid)
                                {
                                    this.LidStatus = MercuryMoveLidState.Close;
                                }

                                return true;
                            }

                            this.Instrument.Log.Debug("Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " + cmdRes.Result.ToString());
                        }

                        return cmdRes.Result == InstrumentCommandResult.Success;
                    },
                onCompletion);
        }

        /// <summary>
        /// Unloads all samples.
        /// </summary>
        /// <param name="onCompletion">The on completion.</param>
        /// <param name="closeLid">Close the lid at the end (if set the local shutter will not be attempted to be closed).</param>
        /// <returns>Success</returns>
        public bool UnloadAllSamples(Action<bool> onCompletion = null, bool closeLid = true)
        {
            return this.StartNew(
                () =>
                    {
                        this.Instrument.Log.Debug("Load Pans sent to Instrument");

                        // Pans are unloaded in the order A, B, C. The first failure stops the
                        // rest, leaving later pans in place and the lid as is. Each call passes
                        // false so the lid closes once at the end. The reference pan is not
                        // unloaded here.
                        if (!this.UnloadPan(this._multiSampleALocation, this.SampleReturnLocation, null, false))
                        {
                            return false;
                        }

                        if (!this.UnloadPan(this._multiSampleBLocation, this.SampleBReturnLocation, null, false))
                        {
                            return false;
                        }

                        if (!this.UnloadPan(this._multiSampleCLocation, this.SampleCReturnLocation, null, false))
                        {
                            return false;
                        }

                        if (closeLid)
                        {
                            this.LidStatus = MercuryMoveLidState.Close;
                        }

                        return true;
                    },
                onCompletion);
        }

        /// <summary>
        /// Loads the samples.
        /// </summary>
        /// <param name="locationA">The location of sample A.  Set to 0 to unload the pan.</param>
        /// <param name="locationB">The location of sample B.  Set to 0 to unload the pan.</param>
        /// <param name="locationC">The location of sample C.  Set to 0 to unload the pan.</param>
        /// <param name="locationR">The location of the reference.  Set to 0 to unload the reference pan.</param>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>Success</returns>
        public bool LoadSamples(int locationA, int locationB, int locationC, int locationR, Action<bool> onCompletion = null)
        {
            return this.StartNew(
                () =>
                {
                    this.Instrument.Log.Debug("Load Pans sent to Instrument");

                    // Slots are handled in the order A, B, C, then reference, stopping at the
                    // first failure. A non-zero location loads from that tray location. Zero
                    // unloads the slot to its last reported return location.
                    if (locationA != 0)
                    {
                        // False keeps the lid open between the individual moves.
                        if (!this.LoadPan(locationA, this._multiSampleALocation, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!this.UnloadPan(this._multiSampleALocation, this.SampleReturnLocation, null, false))
                        {
                            return false;
                        }
                    }

                    if (locationB != 0)
                    {
                        if (!this.LoadPan(locationB, this._multiSampleBLocation, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!this.UnloadPan(this._multiSampleBLocation, this.SampleBReturnLocation, null, false))
                        {
                            return false;
                        }
                    }

                    if (locationC != 0)
                    {
                        if (!this.LoadPan(locationC, this._multiSampleCLocation, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!this.UnloadPan(this._multiSampleCLocation, this.SampleCReturnLocation, null, false))
                        {
                            return false;
                        }
                    }

                    if (locationR != 0)
                    {
                        if (!this.LoadPan(locationR, this._multiSampleReferenceLocation, false))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Unlike UnloadReference, this goes through UnloadPan, so only error 310
                        // is tolerated. Errors 303 and 308 fail the whole call here.
                        if (!this.UnloadPan(this._multiSampleReferenceLocation, this.ReferenceReturnLocation, null, false))
                        {
                            return false;
                        }
                    }

                    // The lid is closed unconditionally once all four slots succeed.
                    this.LidStatus = MercuryMoveLidState.Close;
                    return true;
                },
                onCompletion);
        }
    }
}
