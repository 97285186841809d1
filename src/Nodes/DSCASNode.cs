/*
 * Drives a DSC autosampler through a shared instrument connection. The constructor registers the
 * commands, statuses and action status the node uses. Init reads both stored calibration sets on a
 * background task between StartInit and EndInit. StatusReceived caches each incoming status and
 * mirrors the lid state and reference return location. The pan, reset and calibration operations
 * send their commands one after another and stop at the first failure. The cached lid state is
 * written both by status updates and by the LidStatus setter, but only the setter sends a command
 * to the instrument.
 */
#region Using Directives

using System;
using System.Threading.Tasks;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupport.TrayAndPans;
using CalroVex.MercuryDeviceSupport;

#endregion

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    /// <summary>
    ///     The DSC auto sampler node class
    /// </summary>
    /// <seealso cref="CalroVex.InstrumentMercury.Nodes.MercuryAutoSamplerNode" />
    public class DSCASNode : MercuryAutoSamplerNode, IDSCAutoSampler
    {
        //=========================================================================================
        #region Member Variables

        private AutoSamplerPositionData _userCalibrationPoints;
        /// <summary>
        /// Holds the multi-sample calibration set. Init fills it, and so does the multi-sample
        /// overload of ApplyCalPointsToUserCalibration; StatusReceived refreshes only the
        /// single-sample set.
        /// </summary>
        private DscMultiSampleAutoSamplerPositionData _userMultiSampleCalibrationPoints;
        private DscASExtendedStatus _extendedStatus;
        private MercuryASStatus _asStatus;
        private DscASamplerServiceStatus _serviceStatus;
        /// <summary>
        /// Fixed location the reference pan is moved to by LoadReference and moved from by
        /// UnloadReference; nothing in this class reassigns it.
        /// </summary>
        private int _referenceLocation = 501;
        /// <summary>
        /// Cached lid state, starting at Close. SetSingleDSCASStatusProperties writes it directly
        /// from instrument status, while the LidStatus setter writes it and also sends a move-lid
        /// command, so the two paths must not be swapped.
        /// </summary>
        protected MercuryMoveLidState _lidStatus = MercuryMoveLidState.Close;

        #endregion


        #region Constructor

        /// <summary>
        /// Registers each command this node sends with the instrument, with all of them sharing the
        /// same 10000 argument. Commands that expect a reply are paired with a response prototype,
        /// and the set commands pass null instead.
        /// </summary>
        public DSCASNode(IMercuryInstrument instrument)
            : base(instrument)
        {
            //AutoSampler Service Commands
            Instrument.AddCommandDefinition(
                new CommandDefinition(
                    InstrumentCommandType.Action,
                    "DSCCmdASGripperGoToPositionAction",
                    new DSCCmdASGripperGoToPositionAction(),
                    null,
                    0x01012003,
                    ConnectAs.SendOnly,
                    10000));

            // The set commands are registered without a response prototype; their callers check
            // only Result, never Response.
            Instrument.AddCommandDefinition(
                new MercuryAutoSamplerSetStoredCalibrations(), null, 10000, null);

            Instrument.AddCommandDefinition(
                new MercuryAutoSamplerSetActiveCalFlash(), null, 10000, null);

            // Init, StatusReceived and the apply methods cast this command's reply to this
            // response type, so the two must stay paired.
            Instrument.AddCommandDefinition(
                new MercuryAutoSamplerGetStoredCalibrations(),
                new MercuryAutoSamplerGetStoredCalibrationsResponse(), 10000, null);

            Instrument.AddCommandDefinition(
                new DscMultiSampleAutoSamplerGetStoredCalibrations(),
                new DscMultiSampleAutoSamplerGetStoredCalibrationsResponse(), 10000, null);

            Instrument.AddCommandDefinition(
                new DscAutoSamplerGetServiceStatus(),
                new DscAutoSamplerGetServiceStatusResponse(), 10000, null);

            Instrument.AddCommandDefinition(
                new DscMultiSampleAutoSamplerSetStoredCalibrations(), null, 10000, null);

            Instrument.AddCommandDefinition(
                new DscMultiSamplePlatformSetCalToCurrentLocation(), null, 10000, null);

            // StatusReceived recognizes this action by the same id, 0x01012012, and reloads the
            // user calibration points when it arrives, so the two values must stay equal.
            Instrument.AddActionStatusDefinition(this,
                new MercuryGenericAction(0x01012012,
                    "DscAutoSamplerSetActiveCalFlash"));

            // StatusReceived stores incoming instances of this status type in ServiceStatus.
            Instrument.AddStatusDefinition(this, new DscASamplerServiceStatus());
        }

        #endregion Constructor


        //=========================================================================================
        #region Initializing Operations

        /// <summary>
        ///     Initializes this instance.
        /// </summary>
        public override void Init()
        {
            // StartInit is called before base initialization, and EndInit only at the end of the
            // background task. Init therefore returns at once but reports completion only after
            // both calibration reads have been attempted, whether or not they succeed.
            StartInit();
            base.Init();

            // The two reads run in order on a worker thread. A failed read leaves its property
            // unchanged, which is null on first initialization.
            Task.Factory.StartNew(() =>
            {
                // SelectedCalSet is not set here, unlike the manufacturing-defaults read in
                // ApplyMfgDefaultsToUserCalibration.
                var response = Instrument.SendCommand(new MercuryAutoSamplerGetStoredCalibrations());

                if (response.Result == InstrumentCommandResult.Success)
                {
                    var rsp = response.Response as MercuryAutoSamplerGetStoredCalibrationsResponse;
                    // Assigning through the property logs the refresh and raises the change
                    // notification.
                    UserCalibrationPoints = rsp.CalibrationPoints;
                }

                // The multi-sample read is sent even if the single-sample read failed.
                response = Instrument.SendCommand(new DscMultiSampleAutoSamplerGetStoredCalibrations());

                if (response.Result == InstrumentCommandResult.Success)
                {
                    var rsp = response.Response as DscMultiSampleAutoSamplerGetStoredCalibrationsResponse;
                    UserMultiSampleCalibrationPoints = rsp.CalibrationPoints;
                }

                EndInit();
            });
        }

        #endregion Initializing Operations

        

        //=========================================================================================
        #region Properties

        /// <summary>
        ///     Gets a value indicating whether this node is considered optional.
        /// </summary>
        /// <value>
        ///     <c>true</c> if the node is considered optional; otherwise, <c>false</c>.
        /// </value>
        public override bool Optional
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the number tray locations supported.
        /// </summary>
        /// <value>
        /// The number tray locations supported.
        /// </value>
        public override int NumberTrayLocations
        {
            // Fixed count that does not depend on any status or calibration data.
            get { return 54; }
        }

        #endregion


        //=========================================================================================
        #region Operations
        
        /// <summary>
        /// Sets the AS status properties.
        /// </summary>
        /// <param name="status">The status.</param>
        protected virtual void SetSingleDSCASStatusProperties(MercuryASStatus status)
        {
            // The code compares and writes the backing field instead of the LidStatus property.
            // Going through the setter would send a move-lid command back to the instrument for a
            // state the instrument just reported.
            if (_lidStatus != status.LidStatus)
            {
                _lidStatus = status.LidStatus;
                RaisePropertyChanged(nameof(LidStatus));
            }

            // UnloadReference reads this value, and a value of 0 makes it skip the pan move.
            if (ReferenceReturnLocation != status.ReferenceReturnLocation)
            {
                ReferenceReturnLocation = status.ReferenceReturnLocation;
                RaisePropertyChanged(nameof(ReferenceReturnLocation));
            }
        }

        /// <summary>
        /// Updates the state of the node given the status provided.
        /// </summary>
        /// <param name="status">The status from the instrument.</param>
        public override void StatusReceived(IMercuryStatus status)
        {
            // The base class handles the status first. Each type test below is a separate if, so
            // every test is checked against the same status.
            base.StatusReceived(status);

            if (status is MercuryASStatus)
            {
                // AsStatus raises its notification on every update. LidStatus and
                // ReferenceReturnLocation notify only when their values change.
                AsStatus = status as MercuryASStatus;
                SetSingleDSCASStatusProperties(AsStatus);
            }

            if (status is DscASExtendedStatus)
            {
                ExtendedStatus = status as DscASExtendedStatus;
            }

            if (status is DscASamplerServiceStatus)
            {
                ServiceStatus = status as DscASamplerServiceStatus;
            }

            // The reload is sent synchronously here, so StatusReceived does not return until the
            // reply or the failure arrives.
            if (status is MercuryActionStatus && (status as MercuryActionStatus).Command.Id == 0x01012012)
            {
                // SetActiveCalFlash completed, refresh the user calibration points.
                var response = Instrument.SendCommand(new MercuryAutoSamplerGetStoredCalibrations());

                // On failure the previously cached calibration points are kept.
                if (response.Result != InstrumentCommandResult.Success)
                {
                    return;
                }

                var rsp = response.Response as MercuryAutoSamplerGetStoredCalibrationsResponse;
                UserCalibrationPoints = rsp.CalibrationPoints;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the sequence should be stopped on error .
        /// </summary>
        /// <value>
        /// <c>true</c> if [continue on error]; otherwise, <c>false</c>.
        /// </value>
        public override bool ContinueSequenceOnError
        {
            // Tests bit 0x08 of Reserved3. For example, 0x0C & 0x08 = 0x08 gives true, and 0x04 &
            // 0x08 = 0 gives false.
            get { return ((Heartbeat.Reserved3 & 0x08) == 0x08); }
        }


        /// <summary>
        /// Gets or sets the lid status.
        /// </summary>
        /// <value>The lid status.</value>
        public MercuryMoveLidState LidStatus
        {
            get { return _lidStatus; }
            // Updates optimistically: the field and the notification change first, then the
            // move-lid command is sent on a background task, so the setter returns before the
            // instrument acts. If the command fails, the previous value is restored and notified
            // again, for example Close to Open and back to Close. Setting the current value sends
            // nothing.
            set
            {
                if (_lidStatus != value)
                {
                    // The old value is captured before it is overwritten so the background task
                    // can roll back to it.
                    var previous = _lidStatus;

                    _lidStatus = value;
                    RaisePropertyChanged(nameof(LidStatus));

                    Task.Factory.StartNew(() =>
                    {
                        // Uses the captured value rather than the field, which may have changed by
                        // the time this task runs.
                        Instrument.Log.Debug(value.ToString() + " Lid sent to Instrument", false);
                        var cmd = new MercuryCmdASMoveLidAction { MoveLid = value };
                        var response = Instrument.SendCommand(cmd);

                        if (response.Result != InstrumentCommandResult.Success)
                        {
                            _lidStatus = previous;
                            RaisePropertyChanged(nameof(LidStatus));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Gets the user calibration points.
        /// </summary>
        /// <value>
        /// The user calibration points.
        /// </value>
        public AutoSamplerPositionData UserCalibrationPoints
        {
            get { return _userCalibrationPoints; }
            // Logs and notifies on every assignment, even when the new set equals the old one.
            private set
            {
                _userCalibrationPoints = value;
                Instrument.Log.Debug("AutoSampler User Calibration Points refreshed", false);
                RaisePropertyChanged(nameof(UserCalibrationPoints));
            }
        }

        /// <summary>
        /// Applies the mfg defaults to user calibration.
        /// </summary>
        /// <returns>true if successful; otherwise false.</returns>
        public bool ApplyMfgDefaultsToUserCalibration()
        {
            // Reads the manufacturing-defaults set and passes it to
            // ApplyCalPointsToUserCalibration to be written as the user set. If the read fails,
            // the method returns false and writes nothing.
            AutoSamplerPositionData points;
            var response =
                Instrument.SendCommand(
                    new MercuryAutoSamplerGetStoredCalibrations { SelectedCalSet = CalibrationSet.ManufacturingDefaults });

            if (response.Result == InstrumentCommandResult.Success)
            {
                points = (response.Response as MercuryAutoSamplerGetStoredCalibrationsResponse).CalibrationPoints;
            }
            else
            {
                Instrument.Log.Debug("Failed to get the Mfg defaults from the instruments: " + response.Result,
                    true);
                return false;
            }

            return ApplyCalPointsToUserCalibration(points);
        }

        /// <summary>
        /// Applies the cal points to user calibration.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>true if successful; otherwise false.</returns>
        public bool ApplyCalPointsToUserCalibration(AutoSamplerPositionData points)
        {
            // Works in three steps: write the points to ActiveUserSetFlash, activate that set,
            // then read it back. A failure in either of the first two steps returns false. A
            // failed read-back still returns true and keeps the old UserCalibrationPoints.
            var response =
                Instrument.SendCommand(
                    new MercuryAutoSamplerSetStoredCalibrations
                    {
                        Destination = CalibrationSet.ActiveUserSetFlash,
                        CalibrationPoints = points
                    });

            if (response.Result != InstrumentCommandResult.Success)
            {
                Instrument.Log.Debug(
                    "Failed to set the Mfg defaults to the instrument: " + response.Result, true);
                return false;
            }

            response =
                Instrument.SendCommand(
                    new MercuryAutoSamplerSetActiveCalFlash { Destination = CalibrationSet.ActiveUserSetFlash });

            if (response.Result != InstrumentCommandResult.Success)
            {
                Instrument.Log.Debug("Failed to set the Mfg defaults to the instruments: " + response.Result,
                    true);
                return false;
            }

            Instrument.Log.Debug(
                "Successfully applied the Mfg defaults to the Auto Sampler's user calibration", false);

            // Read back with the default SelectedCalSet, so the cached property reflects what the
            // instrument now holds rather than the points passed in.
            response = Instrument.SendCommand(new MercuryAutoSamplerGetStoredCalibrations());

            if (response.Result == InstrumentCommandResult.Success)
            {
                var rsp = response.Response as MercuryAutoSamplerGetStoredCalibrationsResponse;
                UserCalibrationPoints = rsp.CalibrationPoints;
            }

            return true;
        }

        /// <summary>
        /// Gets the reference return location.
        /// </summary>
        /// <value>The reference return location.</value>
        public int ReferenceReturnLocation { get; protected set; }

        /// <summary>
        /// Gets the user calibration points.
        /// </summary>
        /// <value>
        /// The user calibration points.
        /// </value>
        public DscMultiSampleAutoSamplerPositionData UserMultiSampleCalibrationPoints
        {
            get { return _userMultiSampleCalibrationPoints; }
            // Logs and notifies on every assignment. Init and the multi-sample apply overload are
            // the only callers.
            private set
            {
                _userMultiSampleCalibrationPoints = value;
                Instrument.Log.Debug("AutoSampler User MultiSample Calibration Points refreshed", false);
                RaisePropertyChanged(nameof(UserMultiSampleCalibrationPoints));
            }
        }

        /// <summary>
        /// Gets the extended status.
        /// </summary>
        /// <value>
        /// The extended status.
        /// </value>
        public DscASExtendedStatus ExtendedStatus
        {
            get { return _extendedStatus; }
            // Only StatusReceived assigns this, replacing the whole status object each time.
            private set
            {
                _extendedStatus = value;
                RaisePropertyChanged(nameof(ExtendedStatus));
            }
        }

        /// <summary>
        /// Gets the status of the autosampler.
        /// </summary>
        /// <value>
        /// The status of the autosampler.
        /// </value>
        public MercuryASStatus AsStatus
        {
            get { return _asStatus; }
            private set
            {
                _asStatus = value;
                RaisePropertyChanged(nameof(AsStatus));
            }
        }

        /// <summary>
        /// Gets the service status of the autosampler.
        /// </summary>
        /// <value>
        /// The service status of the autosampler.
        /// </value>
        public DscASamplerServiceStatus ServiceStatus
        {
            get { return _serviceStatus; }
            // Unlike the other status properties, this setter is public. It notifies on every
            // assignment.
            set
            {
                _serviceStatus = value;
                RaisePropertyChanged(nameof(ServiceStatus));
            }
        }

        /// <summary>
        /// Unloads the reference.
        /// </summary>
        /// <param name="closeLid">if set to <c>true</c> [close lid].</param>
        /// <returns>true if successful; otherwise, false</returns>
        public virtual bool UnloadReference(Action<bool> onCompletion = null, bool closeLid = true)
        {
            // The work runs inside StartNew, and onCompletion is passed along with it. When
            // ReferenceReturnLocation is 0, no pan is moved and the result is true, with the lid
            // optionally closed.
            return StartNew(() =>
            {
                if (ReferenceReturnLocation == 0)
                {
                    if (closeLid)
                    {
                        // This goes through the LidStatus setter, whose command runs in the
                        // background. A true result does not mean the lid has finished closing.
                        LidStatus = MercuryMoveLidState.Close;
                    }

                    return true;
                }

                Instrument.Log.Debug("Unload Reference Pan sent to Instrument", false);
                // For example, with ReferenceReturnLocation 12 the pan moves from 501 to 12.
                var cmds = new MercuryCmdASMovePanAction
                {
                    FromLocation = _referenceLocation,
                    ToLocation = ReferenceReturnLocation,
                    PanType = MercuryPanTypesEnum.SamplePan
                };

                var resp = Instrument.SendCommand(cmds);

                // The lid is closed only after a successful move and only when closeLid is true. A
                // failed move is logged, leaves the lid alone and returns false.
                if (resp.Result == InstrumentCommandResult.Success)
                {
                    if (closeLid)
                    {
                        LidStatus = MercuryMoveLidState.Close;
                    }
                }
                else
                {
                    Instrument.Log.Debug(
                        "Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " +
                        resp.Result, false);
                }

                return resp.Result == InstrumentCommandResult.Success;
            },
                onCompletion);
        }

        /// <summary>
        /// Loads the reference.
        /// </summary>
        /// <param name="location">The location of the pan to load.</param>
        /// <returns>true if successful; otherwise, false</returns>
        public virtual bool LoadReference(int location, Action<bool> onCompletion = null)
        {
            // The location is not checked here. The pan moves from it to _referenceLocation, and
            // after a successful move the lid is always closed, because there is no closeLid
            // option.
            return StartNew(() =>
            {
                Instrument.Log.Debug("Load Reference Pan sent to Instrument", false);
                var cmds = new MercuryCmdASMovePanAction
                {
                    FromLocation = location,
                    ToLocation = _referenceLocation,
                    PanType = MercuryPanTypesEnum.SamplePan
                };

                var resp = Instrument.SendCommand(cmds);

                if (resp.Result == InstrumentCommandResult.Success)
                {
                    LidStatus = MercuryMoveLidState.Close;
                }
                else
                {
                    Instrument.Log.Debug(
                        "Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " +
                        resp.Result, false);
                }

                return resp.Result == InstrumentCommandResult.Success;
            },
                onCompletion);
        }

        /// <summary>
        /// Loads the sample.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>true if successful; otherwise, false</returns>
        public override bool LoadSample(int location, Action<bool> onCompletion = null)
        {
            // Same pattern as LoadReference, with fixed location 500 as the destination instead of
            // _referenceLocation.
            return StartNew(() =>
            {
                Instrument.Log.Debug("Load Sample Pan sent to Instrument", false);
                var cmds = new MercuryCmdASMovePanAction
                {
                    FromLocation = location,
                    ToLocation = 500,
                    PanType = MercuryPanTypesEnum.SamplePan
                };

                var resp = Instrument.SendCommand(cmds);

                if (resp.Result == InstrumentCommandResult.Success)
                {
                    LidStatus = MercuryMoveLidState.Close;
                }
                else
                {
                    Instrument.Log.Debug(
                        "Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " +
                        resp.Result, false);
                }

                return resp.Result == InstrumentCommandResult.Success;
            },
                onCompletion);
        }

        /// <summary>
        /// Unloads the sample.
        /// </summary>
        /// <param name="closeLid">if set to <c>true</c> [close lid].</param>
        /// <returns>true if successful; otherwise, false</returns>
        public override bool UnloadSample(Action<bool> onCompletion = null, bool closeLid = true)
        {
            // Mirrors UnloadReference: it moves the pan from 500 to SampleReturnLocation and skips
            // the move when that location is 0.
            return StartNew(() =>
            {
                if (SampleReturnLocation == 0)
                {
                    if (closeLid)
                    {
                        LidStatus = MercuryMoveLidState.Close;
                    }

                    return true;
                }

                Instrument.Log.Debug("Unload Sample Pan sent to Instrument", false);
                var cmds = new MercuryCmdASMovePanAction
                {
                    FromLocation = 500,
                    ToLocation = SampleReturnLocation,
                    PanType = MercuryPanTypesEnum.SamplePan
                };

                var resp = Instrument.SendCommand(cmds);

                if (resp.Result == InstrumentCommandResult.Success)
                {
                    if (closeLid)
                    {
                        LidStatus = MercuryMoveLidState.Close;
                    }
                }
                else
                {
                    Instrument.Log.Debug(
                        "Cannot send close lid command due to auto sampler failing to complete the load sample pan command. Result: " +
                        resp.Result, false);
                }

                return resp.Result == InstrumentCommandResult.Success;
            },
                onCompletion);
        }

        /// <summary>
        /// Resets the device.
        /// </summary>
        /// <returns>true if successful; otherwise false.</returns>
        public override bool Reset(Action<bool> onCompletion)
        {
            // Runs the whole sequence on a background task and always returns true at once, so the
            // real outcome arrives only through onCompletion. The steps are Z, X, Y and Grip
            // resets, then generic action 0x0101200F, then closing the lid, and each step runs
            // only if the previous one succeeded.
            Task.Factory.StartNew(() =>
            {
                Instrument.Log.Debug("Beginning Autosampler reset sequence", false);
                var reset = new MercuryCmdASSingleAxisResetHomeAction { MotorResetHome = MotorSelection.Z };
                Instrument.Log.Debug("Sending reset Z motor command", false);
                var response = Instrument.SendCommand(reset);
                Instrument.Log.Debug(string.Format("DSCASNode: AS RESET ERRORCODE:{0}", response.ErrorCode), false);
                // One command object is reused for every axis. Its MotorResetHome is switched to
                // the next axis right after each send, before the result is checked.
                reset.MotorResetHome = MotorSelection.X;

                if (response.Result == InstrumentCommandResult.Success)
                {
                    Instrument.Log.Debug("Sending reset X motor command", false);
                    response = Instrument.SendCommand(reset);
                    Instrument.Log.Debug(string.Format("DSCASNode: AS RESET ERRORCODE:{0}", response.ErrorCode), false);
                    reset.MotorResetHome = MotorSelection.Y;

                    if (response.Result == InstrumentCommandResult.Success)
                    {
                        Instrument.Log.Debug("Sending reset Y motor command", false);
                        response = Instrument.SendCommand(reset);
                        Instrument.Log.Debug(string.Format("DSCASNode: AS RESET ERRORCODE:{0}", response.ErrorCode), false);
                        reset.MotorResetHome = MotorSelection.Grip;

                        if (response.Result == InstrumentCommandResult.Success)
                        {
                            Instrument.Log.Debug("Sending reset Grip motor command", false);
                            response = Instrument.SendCommand(reset);
                            if (response.Result == InstrumentCommandResult.Success)
                            {
                                Instrument.Log.Debug("Sending Clear Pan status command", false);
                                // Sent only after all four axis resets succeed.
                                response =
                                    Instrument.SendCommand(new MercuryGenericAction(
                                        0x0101200F,
                                        "GenericAction"));
                                if (response.Result == InstrumentCommandResult.Success)
                                {
                                    Instrument.Log.Debug("Sending Close lid command", false);
                                    // The lid command runs in the setter's own background task and
                                    // does not change response. onCompletion can therefore report
                                    // true even if closing the lid later fails.
                                    LidStatus = MercuryMoveLidState.Close;
                                }
                            }
                        }
                    }
                }

                // response holds the reply to the last step attempted, so this single check
                // catches a failure at any stage. For example, if X fails, Y and Grip are never
                // sent, X's result is logged, and onCompletion receives false.
                if (response.Result != InstrumentCommandResult.Success)
                {
                    Instrument.Log.Debug("Failed to complete auto sampler reset: " + response.CommandKey + response.Result, false);
                }

                // onCompletion may be null, in which case the outcome is only logged.
                if (onCompletion != null)
                {
                    onCompletion(response.Result == InstrumentCommandResult.Success);
                }
            });

            return true;
        }

        /// <summary>
        /// Applies the cal points to user calibration.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns>true if successful; otherwise false.</returns>
        public bool ApplyCalPointsToUserCalibration(DscMultiSampleAutoSamplerPositionData points)
        {
            // Follows the same three steps as the single-sample overload: write the multi-sample
            // set, activate ActiveUserSetFlash, then read back. The write and activation failures
            // return false.
            var response =
                Instrument.SendCommand(
                    new DscMultiSampleAutoSamplerSetStoredCalibrations
                    {
                        Destination = CalibrationSet.ActiveUserSetFlash,
                        CalibrationPoints = points
                    });

            if (response.Result != InstrumentCommandResult.Success)
            {
                Instrument.Log.Debug(
                    "Failed to set the autosampler cal multisample points to the instrument: " + response.Result, true);
                return false;
            }

            // Activation uses the same single-sample SetActiveCalFlash command as the other
            // overload.
            response =
                Instrument.SendCommand(
                    new MercuryAutoSamplerSetActiveCalFlash { Destination = CalibrationSet.ActiveUserSetFlash });

            if (response.Result != InstrumentCommandResult.Success)
            {
                Instrument.Log.Debug("Failed to set the Mfg defaults to the instruments: " + response.Result,
                    true);
                return false;
            }

            Instrument.Log.Debug(
                "Successfully applied the Mfg defaults to the Auto Sampler's user calibration", false);

            // Only the multi-sample set is read back here, and UserCalibrationPoints is not
            // touched. A failed read still returns true and keeps the previous multi-sample
            // points.
            response = Instrument.SendCommand(new DscMultiSampleAutoSamplerGetStoredCalibrations());

            if (response.Result == InstrumentCommandResult.Success)
            {
                var rsp = response.Response as DscMultiSampleAutoSamplerGetStoredCalibrationsResponse;
                UserMultiSampleCalibrationPoints = rsp.CalibrationPoints;
            }

            return true;
        }
        #endregion      
    }
}
