/*
 * Extends the Mercury cortex node with DSC settings, calibrations, procedure handling and signal
 * lists; every exchange with the instrument is a command object passed to Instrument.SendCommand.
 * The constructor registers the command definitions and the calibration table before Init or any
 * setter sends a command. Settings are cached in private fields. Init and GetAuthorizedOptions
 * fill these fields from the instrument on background tasks, writing them directly. The public
 * setters either send first and cache on success, or cache first, send in the background and roll
 * back on failure. Procedure methods branch on the FEP cell type, and signal lists branch on
 * DSCInstrument.IsMultiSample and the current heat flow type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;
using CalroVex.MercuryDeviceSupport.Commands;
using CalroVex.ThermalResources.Properties;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    /// <summary>
    /// Represents a Node for the Cortex. 
    /// </summary>
    public class DSCCortexNode : MercuryCortexNode, IDSCCortexNode
    {
        /// <summary>
        /// Lid Type for the Instrument (Tzero or Standard) 
        /// </summary>
        private MercuryLidTypeEnum _lidType = MercuryLidTypeEnum.None;

        /// <summary>
        /// Exotherm Direction (Exo Up vs Exo Down)
        /// </summary>
        private MercuryExothermDirectionEnum _exothermDirection = MercuryExothermDirectionEnum.None;

        /// <summary>
        /// Secondary Purge when Lid Open
        /// </summary>
        private
        MercurySecondaryPurgeWhenLidOpenEnum _secondaryPurgeWhenLidOpen = MercurySecondaryPurgeWhenLidOpenEnum.Off;

        /// <summary>
        /// Leave Cooler on between tests
        /// </summary>
        private MercuryLeaveCoolerOnBetweenRunsEnum _leaveCoolerOnBetweenRuns = MercuryLeaveCoolerOnBetweenRunsEnum.Off;

        /// <summary>
        /// Heat Flow Type
        /// </summary>
        protected MercuryHeatFlowType _heatFlowType;

        /// <summary>
        /// The temp pertaining to turning off the cooler on error
        /// </summary>
        private bool _turnOffCoolerOnError = false;

        /// <summary>
        /// The T1 correction mode
        /// </summary>
        private T1CorrectionModeEnum _t1CorrectionMode;

        /// <summary>
        /// The wait for cooler readiness
        /// </summary>
        private bool _waitForCoolerReadiness = false;

        /// <summary>
        /// The selected pressure cell gas type
        /// </summary>
        private DscPressureGasTypesEnum _selectedPressureCellGasType;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DSCCortexNode(IMercuryInstrument instrument)
            : base(instrument)
        {
            // Each AddCommandDefinition call registers one definition with Instrument. Get
            // commands are paired with the response type expected back, and set commands are
            // registered alone. All of this runs in the constructor, so the definitions exist
            // before Init or a property setter sends any of these commands.
            Instrument.AddCommandDefinition(new DSCCmdGetExothermDownCommand(), new DSCCmdGetExothermDownResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetExothermDownCommand());
            Instrument.AddCommandDefinition(new DSCCmdGetLidTypeCommand(), new DSCCmdGetLidTypeResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetLidTypeCommand());
            Instrument.AddCommandDefinition(new DSCCmdSetSecondaryPurgeOnWhenLidIsOpenCommand());
            Instrument.AddCommandDefinition(new DSCCmdGetSecondaryPurgeOnWhenLidIsOpenCommand(), new DSCCmdGetSecondaryPurgeOnWhenLidIsOpenResponse());
            Instrument.AddCommandDefinition(new DSCCmdGetLicensedHeatFlowTypeCommand(), new DSCCmdGetHeatFlowTypeResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetT1CorrectionMethod());
            Instrument.AddCommandDefinition(new DSCCmdGetT1CorrectionMethod(), new DSCCmdGetT1CorrectionMethodResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetCameraEnabled());
            Instrument.AddCommandDefinition(new DSCCmdGetCameraEnabled(), new DSCCmdGetCameraEnabledResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetWaitForCoolerReadiness());
            Instrument.AddCommandDefinition(new DSCCmdGetWaitForCoolerReadiness(), new DSCCmdGetWaitForCoolerReadinessResponse());

            // The modify-procedure definitions are added straight to CommandDefinitions with a
            // ResponseTimeout of 10000, not through AddCommandDefinition. The boolean given to
            // DSCCmdModifyProcedureCommand is false for this single-sample pair and true for the
            // multi-sample pair below.
            Instrument.CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Execution, "DSCCmdModifyProcedureCommand", new DSCCmdModifyProcedureCommand(false)) { ResponseTimeout = 10000 });
            // This pairs a MercuryGenericGet, which carries a numeric id and a name, with a
            // DSCCmdModifyProcedureCommand template for the response. GetModifiedProcedure later
            // sends a MercuryGenericGet with this same id and name for single-sample cells, so the
            // two places must stay in step.
            Instrument.CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Information, "DSCCmdGetModifyProcedureCommand",
                new MercuryGenericGet(16777228u, "DSCCmdGetModifyProcedureCommand"),
                new DSCCmdModifyProcedureCommand(false)) { ResponseTimeout = 10000 });

            // Multi-sample counterpart of the execution definition above; the true argument builds
            // the multi-sample form of the procedure command.
            Instrument.CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Execution, "DSCCmdModifyMultiSampleProcedureCommand", new DSCCmdModifyProcedureCommand(true)) { ResponseTimeout = 10000 });
            // Same shape as the single-sample get. GetModifiedProcedure uses this id and name when
            // the FEP reports a MultiSample cell type.
            Instrument.CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Information, "DSCCmdGetModifyMultiSampleProcedureCommand",
                new MercuryGenericGet(16777238u, "DSCCmdGetModifyMultiSampleProcedureCommand"),
                new DSCCmdModifyProcedureCommand(true)) { ResponseTimeout = 10000 });
            // GetInitialProcedure sends a MercuryGenericGet with this id and name to read the
            // multi-sample procedure action. The response template is a DSCCmdGetProcedureAction
            // built with true.
            Instrument.CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Information, "DSCCmdGetMultiSampleProcedureAction",
                new MercuryGenericGet(16777237u, "DSCCmdGetMultiSampleProcedureAction"), new DSCCmdGetProcedureAction(true)) { ResponseTimeout = 10000 });

            // The cooler-off-on-error and pressure gas type commands are registered as a set
            // command plus a get/response pair. TurnOffCoolerOnExperimentEndInError,
            // SelectedPressureCellGasType and Init use them.
            Instrument.AddCommandDefinition(new DSCCmdSetTurnCoolerOffIfEndInError());
            Instrument.AddCommandDefinition(new DSCCmdGetTurnCoolerOffIfEndInError(), new DSCCmdGetTurnCoolerOffIfEndInErrorResponse());
            Instrument.AddCommandDefinition(new DSCCmdSetPressureGasTypeCommand());
            Instrument.AddCommandDefinition(new DSCCmdGetPressureGasTypeCommand(), new DSCCmdGetPressureGasTypeResponse());

            // These delta-T filter commands back SetFilterConstants and GetFilterConstants near
            // the end of this class.
            Instrument.AddCommandDefinition(new DSCCmdSetDeltaTFilterSignalCommand());
            Instrument.AddCommandDefinition(new DSCCmdGetDeltaTFilterSignalCommand(), new DSCCmdGetDeltaTFilterSignalResponse());

            /// Add camera as statu stream.
            Instrument.AddStatusDefinition(this, new CameraStatus());

            /// Add Cortex Calibration Table

            var supportedCalibrations = new Dictionary<CalibrationTypes, MercuryCalibrationCommand>();
            // Each calibration type maps to a MercuryCalibrationCommand that holds the request
            // reading it and the request writing it. Dictionary.Add throws on a repeated key, so
            // each type can appear only once. Every get request in this table carries an
            // IgnoreList holding 0x01.
            supportedCalibrations.Add(CalibrationTypes.T1, new MercuryCalibrationCommand
            {
                GetRequest = new DSCCmdGetT1CalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetT1CalibrationCommand(),
            });
            supportedCalibrations.Add(CalibrationTypes.HeatCapacity, new MercuryCalibrationCommand
            {
                GetRequest = new DSCCmdGetHeatCapacityCalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetHeatCapacityCalibrationCommand(),
            });
            supportedCalibrations.Add(CalibrationTypes.RevHeatCapacity, new MercuryCalibrationCommand
                {
                GetRequest = new DSCCmdGetRevHeatCapacityCalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetRevHeatCapacityCalibrationCommand(),
            });
            supportedCalibrations.Add(CalibrationTypes.TZero, new MercuryCalibrationCommand
            {
                GetRequest = new DSCCmdGetTZeroCalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetTZeroCalibrationCommand(),
            });
            supportedCalibrations.Add(CalibrationTypes.TemperatureCal, new MercuryCalibrationCommand
            {
                GetRequest = new DSCCmdGetTemperatureCalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetTemperatureCalibrationCommand(),
            });

            supportedCalibrations.Add(CalibrationTypes.CellConstant, new MercuryCalibrationCommand
            {
                GetRequest = new DSCCmdGetCellConstantCalibrationCommand { IgnoreList = new List<uint> { 0x01 } },
                SetRequest = new DSCCmdSetCellConstantCalibrationCommand(),
            });
            // The table goes to SupportedCalibrations only after all six entries are in place: T1,
            // HeatCapacity, RevHeatCapacity, TZero, TemperatureCal and CellConstant.
            SupportedCalibrations = supportedCalibrations;

            // Subscribing to the node's own PropertyChanged lets OnPropertyChanged turn Event1On
            // notifications into CoolerOn notifications.
            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Lid Type
        /// </summary>
        public MercuryLidTypeEnum LidType
        {
            get
            {
                // Returns the value last confirmed by a successful set or read by Init; the getter
                // sends nothing to the instrument.
                return _lidType;
            }
            set
            {
                // This setter is synchronous. The command is sent on the caller's thread, and the
                // cached value changes only after the instrument reports Success.
                var cmd = new DSCCmdSetLidTypeCommand { LidType = value };
                var result = Instrument.SendCommand(cmd);

                // On any other result the cache keeps its old value and nothing is logged or
                // raised, so listeners see no sign of a failed set.
                if (result.Result == InstrumentCommandResult.Success)
                {
                    // The change check suppresses PropertyChanged when the instrument accepts the
                    // value already cached; the command itself is still sent on every assignment.
                    if (_lidType != value)
                    {
                        _lidType = value;
                        RaisePropertyChanged("LidType");
                    }
                }
            }
        }

        /// <summary>
        /// The exotherm direction
        /// </summary>
        public MercuryExothermDirectionEnum ExothermDirection
        {
            get
            {
                return _exothermDirection;
            }
            set
            {
                // Same send-then-cache pattern as LidType: the caller blocks while the command is
                // sent, and the field is updated only on Success.
                var cmd = new DSCCmdSetExothermDownCommand { ExothermDirection = value };
                var result = Instrument.SendCommand(cmd);

                if (result.Result == InstrumentCommandResult.Success)
                {
                    if (_exothermDirection != value)
                    {
                        _exothermDirection = value;
                        RaisePropertyChanged("ExothermDirection");
                    }
                }
            }
        }

        /// <summary>
        /// Secondary Purge when Lid Open
        /// </summary>
        public MercurySecondaryPurgeWhenLidOpenEnum SecondaryPurgeWhenLidOpen
        {
            get
            {
                return _secondaryPurgeWhenLidOpen;
            }
            set
            {
                // The old value is captured before the field is overwritten, so the background
                // task can put it back if the instrument rejects the new one.
                var previous = _secondaryPurgeWhenLidOpen;

                // The field and listeners change at once, before the instrument has answered.
                // There is no equality check, so assigning the current value still raises, logs
                // and sends a command.
                _secondaryPurgeWhenLidOpen = value;
                RaisePropertyChanged("SecondaryPurgeWhenLidOpen");
                // Logs the new value through the Resources.SecondaryPurgeWhenLidOpen format string
                // before the command is even sent.
                Instrument.Log.Info(2521, string.Format(Resources.SecondaryPurgeWhenLidOpen, value));

                // The command runs inside Task.Factory.StartNew, so the setter returns before the
                // instrument answers, and a rollback notification can arrive on another thread.
                Task.Factory.StartNew(() =>
                {
                    var cmd = new DSCCmdSetSecondaryPurgeOnWhenLidIsOpenCommand { SecondaryPurgeWhenLidOpen = value };
                    var result = Instrument.SendCommand(cmd);

                    // On failure the captured value is restored and listeners are notified a
                    // second time. For example, a change from Off to another value that the
                    // instrument rejects shows as two events: one to the new value and one back to
                    // Off.
                    if (result.Result != InstrumentCommandResult.Success)
                    {
                        Instrument.Log.Debug("Failed to set the Secondary Purge when lid open to: " + value + " Result: " + result.Result);
                        _secondaryPurgeWhenLidOpen = previous;
                        RaisePropertyChanged("SecondaryPurgeWhenLidOpen");
                    }
                });
            }
        }

        /// <summary>
        /// Leave Cooler on between runs
        /// </summary>
        public MercuryLeaveCoolerOnBetweenRunsEnum LeaveCoolerOnBetweenRuns
        {
            get
            {
                return _leaveCoolerOnBetweenRuns;
            }
            set
            {
                // Same optimistic pattern as SecondaryPurgeWhenLidOpen: capture the old value,
                // overwrite the field, notify and log at once, then send in the background.
                var previous = _leaveCoolerOnBetweenRuns;

                _leaveCoolerOnBetweenRuns = value;
                RaisePropertyChanged("LeaveCoolerOnBetweenRuns");
                Instrument.Log.Info(2523, string.Format(Resources.LeaveCoolerOnBetweenRuns, value));

                Task.Factory.StartNew(() =>
                {
                    var cmd = new DSCCmdSetLeaveCoolerOnBetweenRunsCommand { LeaveCoolerOnBetweenRuns = value };
                    var result = Instrument.SendCommand(cmd);

                    // A failed send restores the previous value and notifies listeners again.
                    // Unlike the purge setter, this path writes no debug log.
                    if (result.Result != InstrumentCommandResult.Success)
                    {
                        _leaveCoolerOnBetweenRuns = previous;
                        RaisePropertyChanged("LeaveCoolerOnBetweenRuns");
                    }
                });
            }
        }

        /// <summary>
        /// Heat flow type for the Cortex
        /// </summary>
        public virtual MercuryHeatFlowType HeatFlowType
        {
            get
            {
                return _heatFlowType;
            }
            set
            {
                // Assigning the current value does nothing at all: no license check, no command
                // and no notification.
                if (_heatFlowType != value)
                {
                    // License rules: when LicensedHeatFlowType is T4, only T4P is refused; when it
                    // is Q2, both T4 and T4P are refused. For example, with a Q2 license, setting
                    // T4 logs a debug line and returns with the field unchanged.
                    // LicensedHeatFlowType holds its default until Init or GetAuthorizedOptions
                    // reads it.
                    if (LicensedHeatFlowType == MercuryHeatFlowType.T4 && value == MercuryHeatFlowType.T4P)
                    {
                        Instrument.Log.Debug("Invalid heat flow selection for license." + "  Failed to set heat flow type to: " + value);
                        return;
                    }

                    if (LicensedHeatFlowType == MercuryHeatFlowType.Q2)
                    {
                        if (value == MercuryHeatFlowType.T4P || value == MercuryHeatFlowType.T4)
                        {
                            Instrument.Log.Debug("Invalid heat flow selection for license." + "  Failed to set heat flow type to: " + value);
                            return;
                        }
                    }

                    // Past the license checks the setter is optimistic: the field changes before
                    // the command is sent on a background task.
                    var previous = _heatFlowType;
                    _heatFlowType = value;
                    Task.Factory.StartNew(() =>
                    {
                        var result = Instrument.SendCommand(new DSCCmdSetHeatFlowTypeCommand { HeatFlowType = value });

                        if (result.Result != InstrumentCommandResult.Success)
                        {
                            // The field is rolled back only if it still holds the value this task
                            // tried to set, so a newer value from a later set is not undone.
                            // HeatFlowType is raised again either way, so listeners see the
                            // current state.
                            if (_heatFlowType == value)
                            {
                                _heatFlowType = previous;
                            }
                            Instrument.Log.Debug("Heat flow failed to set: " + result.Result);
                            RaisePropertyChanged("HeatFlowType");
                        }
                        else
                        {
                            // The success log reads the field at the time it runs, which may
                            // differ from value if another set has happened since.
                            Instrument.Log.Debug("Heat flow set successfully to: " + _heatFlowType);
                        }
                    });

                    // Raised right after the task starts, without waiting for the instrument.
                    // GetBasicSignals and GetExtendedSignals read HeatFlowType, so they reflect
                    // the new value from this point on.
                    RaisePropertyChanged("HeatFlowType");
                }
            }
        }

        /// <summary>
        /// What is the Licensed heat flow type
        /// </summary>
        public MercuryHeatFlowType LicensedHeatFlowType { get; private set; }

        /// <summary>
        /// The temp value pertaining to Turning off the cooler on error
        /// </summary>
        public bool TurnOffCoolerOnExperimentEndInError
        {
            get
            {
                return _turnOffCoolerOnError;
            }
            set
            {
                // No equality check here: every assignment notifies listeners and sends a command,
                // even when the value is unchanged.
                var previous = _turnOffCoolerOnError;
                _turnOffCoolerOnError = value;
                RaisePropertyChanged("TurnOffCoolerOnExperimentEndInError");

                Task.Factory.StartNew(() =>
                {
                    var cmd = new DSCCmdSetTurnCoolerOffIfEndInError { TurnCoolerOff = value };
                    var result = Instrument.SendCommand(cmd);

                    if (result.Result != InstrumentCommandResult.Success)
                    {
                        // The command id is written in hexadecimal so the log line names the exact
                        // command that failed.
                        Instrument.Log.Debug("Failed to send TurnCoolerOffOnExperimentEndInError (" + cmd.Id.ToString("X") + ") Result: " + result.Result);
                        _turnOffCoolerOnError = previous;
                        RaisePropertyChanged("TurnOffCoolerOnExperimentEndInError");
                    }
                    else
                    {
                        Instrument.Log.Debug("Successfully sent TurnCoolerOffOnExperimentEndInError (" + cmd.Id.ToString("X") + ")");
                    }

                    // Runs after both outcomes and reports the field after any rollback, so it
                    // shows the value that actually stands.
                    Instrument.Log.Debug("TurnCoolerOffOnExperimentEndInError set to: " + _turnOffCoolerOnError);
                });
            }
        }

        /// <summary>
        /// The T1 correction mode
        /// </summary>
        public T1CorrectionModeEnum T1CorrectionMode
        {
            get
            {
                return _t1CorrectionMode;
            }
            set
            {
                // Only a real change is cached, raised and sent; assigning the current mode does
                // nothing.
                if (_t1CorrectionMode != value)
                {
                    var previous = _t1CorrectionMode;
                    _t1CorrectionMode = value;
                    RaisePropertyChanged("T1CorrectionMode");

                    Task.Factory.StartNew(() =>
                    {
                        var result = Instrument.SendCommand(new DSCCmdSetT1CorrectionMethod { Mode = value });

                        if (result.Result != InstrumentCommandResult.Success)
                        {
                            Instrument.Log.Debug("Failed to Set T1 Correction mode: " + result.Result);
                            // Guarded rollback, as in HeatFlowType: previous is restored only if
                            // no later set has replaced value in the meantime.
                            if (_t1CorrectionMode == value)
                            {
                                _t1CorrectionMode = previous;
                            }
                            RaisePropertyChanged("T1CorrectionMode");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The wait for cooler readiness
        /// </summary>
        public bool WaitForCoolerReadiness
        {
            get
            {
                return _waitForCoolerReadiness;
            }
            set
            {
                // Only a real change is cached, raised and sent in the background.
                if (_waitForCoolerReadiness != value)
                {
                    var previous = _waitForCoolerReadiness;
                    _waitForCoolerReadiness = value;
                    RaisePropertyChanged("WaitForCoolerReadiness");

                    Task.Factory.StartNew(() =>
                    {
                        var result = Instrument.SendCommand(new DSCCmdSetWaitForCoolerReadiness { WaitForCooler = value });

                        if (result.Result != InstrumentCommandResult.Success)
                        {
                            Instrument.Log.Debug("Failed to Set Wait For Cooler Readiness: " + result.Result);
                            // This restore writes previous back without first checking the field's
                            // current value, and then notifies listeners.
                            _waitForCoolerReadiness = previous;
                            RaisePropertyChanged("WaitForCoolerReadiness");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The selected pressure cell gas type
        /// </summary>
        public DscPressureGasTypesEnum SelectedPressureCellGasType
        {
            get
            {
                return _selectedPressureCellGasType;
            }
            set
            {
                // Only a real change is cached, raised and sent in the background.
                if (_selectedPressureCellGasType != value)
                {
                    var previous = _selectedPressureCellGasType;
                    _selectedPressureCellGasType = value;
                    RaisePropertyChanged("SelectedPressureCellGasType");

                    Task.Factory.StartNew(() =>
                    {
                        var result = Instrument.SendCommand(new DSCCmdSetPressureGasTypeCommand { PressureGasType = value });

                        if (result.Result != InstrumentCommandResult.Success)
                        {
                            Instrument.Log.Debug("Failed to Set Pressure Gas Type Command: " + result.Result);
                            // Guarded rollback: the previous gas type comes back only if the field
                            // still holds the value this task sent.
                            if (_selectedPressureCellGasType == value)
                            {
                                _selectedPressureCellGasType = previous;
                            }
                            RaisePropertyChanged("SelectedPressureCellGasType");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The cooler on (hides event1 interface)
        /// </summary>
        public bool CoolerOn
        {
            // CoolerOn has no field of its own; it reads and writes the base Event1On property.
            get { return Event1On; }
            set 
            {
                // The setter delegates to Event1On and then raises CoolerOn. Event1On changes made
                // elsewhere reach CoolerOn listeners through OnPropertyChanged.
                Event1On = value;
                RaisePropertyChanged("CoolerOn");
            }
        }

        /// <summary>
        /// Modifies the procedure.
        /// </summary>
        /// <param name="procedure">The procedure.</param>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>True on success</returns>
        public override bool ModifyProcedure(IMercuryProcedure procedure, Action<bool, InstrumentCommand> onCompletion = null)
        {
            // The return value reports only that the send was started; the instrument's answer
            // arrives through onCompletion.
            bool result = false;

            // NOTE: DO NOT REMOVE THIS
            // We need to do a few things as we set modify procedure
            // 1.) We need to copy the modified ID so that we do not lose it 
            // 2.) We need to check to see if this is modified or modified ms
            // 3.) We then need to change the ID
            //
            // Once the command is sent we can then revert back to the old ID
            uint procedureId = procedure.Id;

            // Instrument.FEP must be a DSCFEPNode, or the cast throws. Any cell type other than
            // MultiSample counts as single sample.
            bool isSingleSample = ((DSCFEPNode)Instrument.FEP).CellType != CellTypes.MultiSample;

            // We need to emulate the old behavior for Cortex, so we are faking it.  
            procedure.Id = isSingleSample ? 16842763u : 16842773u;

            // The send happens on a task, so this method returns before the instrument answers. A
            // caller that needs the outcome must pass onCompletion.
            Task.Factory.StartNew(() =>
            {
                // The substitute id is set again inside the task just before SendCommand, so the
                // command goes out carrying the cell-type value. For example, on a MultiSample
                // cell the procedure is sent with Id 16842773.
                procedure.Id = isSingleSample ? 16842763u : 16842773u;

                // We are going to do the command this way
                var command = Instrument.SendCommand(procedure);

                // onCompletion is optional and receives the success flag and the
                // InstrumentCommand. It is called before the Id is restored, so the callback still
                // sees the substituted Id on the procedure.
                if (onCompletion != null)
                {
                    onCompletion(command.Result == InstrumentCommandResult.Success, command);
                }

                // Puts back the Id the caller's procedure had on entry, after both the send and
                // the callback have finished.
                procedure.Id = procedureId;
            });

            // Set once the task has been started, regardless of whether the later send succeeds.
            result = true;

            return result;
        }

        /// <summary>
        /// Gets the modified procedure.
        /// </summary>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>IMercuryProcedure</returns>
        public override IMercuryProcedure GetModifiedProcedure(Action<bool, IMercuryProcedure> onCompletion = null)
        {
            // Stays null when a callback is given, because the result is then delivered
            // asynchronously; it is filled only by the synchronous branch.
            IMercuryProcedure modifyProcedure = null;

            // The FEP cell type picks which of the two ids registered in the constructor is
            // requested; Instrument.FEP must be a DSCFEPNode.
            bool isSingleSample = ((DSCFEPNode)Instrument.FEP).CellType != CellTypes.MultiSample;

            // Two modes: with a callback the request runs on a task and the method returns null at
            // once; without one the caller blocks and gets the procedure as the return value.
            if (onCompletion != null)
            {
                Task.Factory.StartNew(() =>
                {
                    // The id and name here must match the definitions added in the constructor.
                    // NotifyCommunicationsFailure is switched off for this read.
                    var command = Instrument.SendCommand(new MercuryGenericGet((uint)(isSingleSample ? 16777228 : 16777238), (isSingleSample ? "DSCCmdGetModifyProcedureCommand" : "DSCCmdGetModifyMultiSampleProcedureCommand")) { NotifyCommunicationsFailure = false });

                    if (command.Result == InstrumentCommandResult.Success)
                    {
                        // The as cast yields null for a response of another type, so the callback
                        // can receive true together with a null procedure.
                        var procedure = command.Response as DSCCmdModifyProcedureCommand;

                        if (onCompletion != null)
                        {
                            onCompletion(true, procedure);
                        }
                    }
                    else
                    {
                        if (onCompletion != null)
                        {
                            // Any non-success result reaches the callback as false with no
                            // procedure.
                            onCompletion(false, null);
                        }
                    }
                });
            }
            else
            {
                // Synchronous path: the same request is sent on the caller's thread.
                var command = Instrument.SendCommand(new MercuryGenericGet((uint)(isSingleSample ? 16777228 : 16777238), (isSingleSample ? "DSCCmdGetModifyProcedureCommand" : "DSCCmdGetModifyMultiSampleProcedureCommand")) { NotifyCommunicationsFailure = false });

                if (command.Result == InstrumentCommandResult.Success)
                {
                    // The method returns null on a failed command or when the response is not a
                    // DSCCmdModifyProcedureCommand.
                    modifyProcedure = command.Response as DSCCmdModifyProcedureCommand;
                }
            }

            return modifyProcedure;
        }

        /// <summary>
        /// Gets the initial procedure.
        /// </summary>
        /// <param name="onCompletion">The on completion.</param>
        /// <returns>Imercury procedure</returns>
        public override IMercuryProcedure GetInitialProcedure(Action<bool, IMercuryProcedure> onCompletion = null)
        {
            // Same two-mode contract as GetModifiedProcedure: the callback path returns null
            // immediately, and the blocking path returns the procedure.
            IMercuryProcedure procedure = null;

            // Cell type decides between the single-sample procedure action and the multi-sample
            // one; Instrument.FEP must be a DSCFEPNode.
            bool isSingleSample = ((DSCFEPNode)Instrument.FEP).CellType != CellTypes.MultiSample;

            if (onCompletion != null)
            {
                Task.Factory.StartNew(() =>
                {
                    InstrumentCommand command;
                    
                    // We need to go off the CellType
                    if (isSingleSample)
                    {
                        // Single-sample cells are read with id 16777216 under the name
                        // DSCCmdGetProcedureAction. Unlike GetModifiedProcedure, this request
                        // leaves NotifyCommunicationsFailure unchanged.
                        command = Instrument.SendCommand(new MercuryGenericGet(16777216u, "DSCCmdGetProcedureAction"));
                    }
                    else
                    {
                        // Multi-sample cells use the id and name registered in the constructor for
                        // DSCCmdGetMultiSampleProcedureAction.
                        command = Instrument.SendCommand(new MercuryGenericGet(16777237u, "DSCCmdGetMultiSampleProcedureAction"));
                    }

                    if (command.Result == InstrumentCommandResult.Success)
                    {
                        // The response is cast to the IMercuryProcedure interface rather than a
                        // concrete command type. A response that does not implement it gives the
                        // callback true with null.
                        var modifiedProcedure = command.Response as IMercuryProcedure;

                        if (onCompletion != null)
                        {
                            onCompletion(true, modifiedProcedure);
                        }
                    }
                    else
                    {
                        if (onCompletion != null)
                        {
                            onCompletion(false, null);
                        }
                    }
                });
            }
            else
            {
                // Blocking path with the same cell-type choice as the task above.
                InstrumentCommand command;
                
                // We need to go off the CellType
                if (isSingleSample)
                {
                    command = Instrument.SendCommand(new MercuryGenericGet(16777216u, "DSCCmdGetProcedureAction"));
                }
                else
                {
                    command = Instrument.SendCommand(new MercuryGenericGet(16777237u, "DSCCmdGetMultiSampleProcedureAction"));
                }

                if (command.Result == InstrumentCommandResult.Success)
                {
                    // The method returns null when the command fails or the response is not an
                    // IMercuryProcedure.
                    procedure = command.Response as IMercuryProcedure;
                }
            }

            return procedure;
        }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public override MercuryInstrumentModels Model 
        {
            get
            {
                return _model;
            }
            set
            {
                // Assigning the current model returns early: nothing is raised and GDM is not
                // touched.
                if (_model == value)
                {
                    return;
                }

                _model = value;
                RaisePropertyChanged("Model");

                // Only DSCXpressQ20 touches GDM, marking it optional; switching to another model
                // afterwards does not set it back.
                if (_model == MercuryInstrumentModels.DSCXpressQ20)
                {
                    Instrument.GDM.SetOptional(true);
                }
            }
        }

        /// <summary>
        /// Gets the modulated basic signals.
        /// </summary>
        /// <returns>List of Integers</returns>
        public override List<int> GetModulatedBasicSignals()
        {
            // Instrument must be a DSCInstrument, or the cast throws. A new list is built each
            // call, so callers can add or remove ids without changing the lists held by
            // SignalLists.
            if (((DSCInstrument)Instrument).IsMultiSample)
            {
                return new List<int>(SignalLists.MsModulatedBasicSignals);
            }
            else
            {
                return new List<int>(SignalLists.ModulatedBasicSignals);
            }
        }

        /// <summary>
        /// Gets the modulated extended signals.
        /// </summary>
        /// <returns></returns>
        public override List<int> GetModulatedExtendedSignals()
        {
            // Same multi-sample switch and copying rule as the modulated basic signals, applied to
            // the extended lists.
            if (((DSCInstrument)Instrument).IsMultiSample)
            {
                return new List<int>(SignalLists.MsModulatedExtendedSignals);
            }
            else
            {
                return new List<int>(SignalLists.ModulatedExtendedSignals);
            }
        }

        /// <summary>
        /// Gets the basic signals.
        /// </summary>
        /// <returns>List of Integers</returns>
        public override List<int> GetBasicSignals()
        {
            // Multi-sample instruments get the multi-sample list whatever the HeatFlowType; ToList
            // returns a copy.
            if (((DSCInstrument)Instrument).IsMultiSample)
            {
                return SignalLists.FundamentalMultiListCommon.ToList();
            }

            // T4P appends its own fundamental signals to the common list. For example, a common
            // list of n ids and a T4P list of m ids give a new list of n + m ids, with the common
            // ones first.
            if (HeatFlowType == MercuryHeatFlowType.T4P)
            {
                var t4P = new List<int>(SignalLists.FundamentalListCommon);
                var t4PList = new List<int>(SignalLists.T4PFundamental);
                t4P.AddRange(t4PList);
                return t4P;
            }
            else
            {
                // Any other heat flow type gets only a copy of the common fundamental list.
                return SignalLists.FundamentalListCommon.ToList();
            }
        }

        /// <summary>
        /// Gets the procedure segment signals.
        /// </summary>
        /// <param name="segments">List of segments</param>
        /// <returns>List of Integers</returns>
        public override List<int> GetProcedureSegmentSignals(List<InstrumentItemSegment> segments)
        {
            // Starts from the list the base builds for these segments and appends to that same
            // list.
            var ids = base.GetProcedureSegmentSignals(segments);

            // If at least one shutter or PCA exposure segment is present, ids 219 and 220 are
            // appended once, however many such segments there are.
            if (segments.Any(x => x is MercuryShutterSegment) || 
                segments.Any(x => x is MercuryPcaExposureSegment))
            {
                ids.AddRange(new List<int>() { 219, 220 });
            }

            return ids;
        }

        /// <summary>
        /// Gets the extended signals.
        /// </summary>
        /// <returns>List of Integers</returns>
        public override List<int> GetExtendedSignals()
        {
            List<int> extendedSignals;
            // Multi-sample instruments return the multi-sample extended list at once; heat flow
            // type plays no part for them.
            var sampleIsMultiSample = ((DSCInstrument)Instrument).IsMultiSample;
            if (sampleIsMultiSample)
            {
                extendedSignals = new List<int>(SignalLists.MsExtendedSignalsCommon);
                return extendedSignals;
            }

            extendedSignals = new List<int>(SignalLists.ExtendedSignalsCommon);

            // The extra block depends on the cached HeatFlowType. For example, T4 gives the common
            // signals followed by the T4 signals.
            switch (HeatFlowType)
            {
                case MercuryHeatFlowType.T4:
                    extendedSignals.AddRange(SignalLists.ExtendedT4Signals);
                    break;

                case MercuryHeatFlowType.T4P:
                    extendedSignals.AddRange(SignalLists.ExtendedT4PSignals);
                    break;

                // Every type other than T4 and T4P, Q2 included, falls here and gets the T1
                // extended signals.
                default:
                    extendedSignals.AddRange(SignalLists.ExtendedT1Signals);
                    break;
            }

            return extendedSignals;
        }

        /// <summary>
        /// Gets or sets a value indicating whether is hi res enabled.
        /// </summary>
        /// <value><c>true</c> if is hi res enabled; otherwise, <c>false</c>.</value>
        public override bool IsHiResEnabled
        {
            get
            {
                // Always reports false for this node; the protected setter stores nothing, so a
                // value set through it never changes this getter's result.
                return false;
            }

            protected set
            {
                // no-op base or decendants (M3CO2 and others) may allow this to be changed
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is DTA enabled.
        /// </summary>
        /// <value>True if is DTA enabled; otherwise, false for DSC.</value>
        public override bool IsDtaEnabled
        {
            get
            {
                return false; // DTA is not allowed in this instrument family
            }
        }

        /// <summary>
        /// The camera enabled flag
        /// </summary>
        private bool _cameraEnabled = false;

        /// <summary>
        /// The camera enabled
        /// </summary>
        public bool CameraEnabled
        {
            get
            {
                return _cameraEnabled;
            }
            set
            {
                // Only a real change is cached, raised and sent in the background.
                if (_cameraEnabled != value)
                {
                    var previous = _cameraEnabled;
                    _cameraEnabled = value;
                    RaisePropertyChanged("CameraEnabled");

                    Task.Factory.StartNew(() =>
                    {
                        var result = Instrument.SendCommand(new DSCCmdSetCameraEnabled() { CameraIsEnabled = value });

                        if (result.Result != InstrumentCommandResult.Success)
                        {
                            Instrument.Log.Debug("Failed to Set Camera Enabled Command: " + result.Result);
                            // On failure the previous flag is written back without checking the
                            // field's current value, and listeners are notified again.
                            _cameraEnabled = previous;
                            RaisePropertyChanged("CameraEnabled");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public override void Init()
        {
            // StartInit runs before base.Init, and EndInit is called only at the end of the
            // background task below, so the period between them covers every settings read.
            StartInit();
            base.Init();

            // All reads run one after another on a single task, and Init returns before any of
            // them has finished.
            Task.Factory.StartNew(() =>
            {
                InstrumentCommand command;

                // Fields are written directly instead of through the setters. Values read from the
                // instrument are then not sent back to it, and the license checks in HeatFlowType
                // cannot block them.
                command = Instrument.SendCommand(new DSCCmdGetHeatFlowTypeCommand(), null);

                // Each read follows the same rule: on failure the field keeps its value and the
                // next read still runs; on success listeners are notified only if the value
                // changed.
                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                    if (_heatFlowType != response.HeatFlowType)
                    {
                        _heatFlowType = response.HeatFlowType;
                        RaisePropertyChanged("HeatFlowType");
                    }
                }

                // The licensed type is read after the actual type. Both queries answer with a
                // DSCCmdGetHeatFlowTypeResponse, and only the field they update differs.
                command = Instrument.SendCommand(new DSCCmdGetLicensedHeatFlowTypeCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                    if (LicensedHeatFlowType != response.HeatFlowType)
                    {
                        LicensedHeatFlowType = response.HeatFlowType;
                        RaisePropertyChanged("LicensedHeatFlowType");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetLidTypeCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetLidTypeResponse;

                    if (_lidType != response.LidType)
                    {
                        _lidType = response.LidType;
                        RaisePropertyChanged("LidType");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetExothermDownCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetExothermDownResponse;

                    if (_exothermDirection != response.ExothermDirection)
                    {
                        _exothermDirection = response.ExothermDirection;
                        RaisePropertyChanged("ExothermDirection");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetSecondaryPurgeOnWhenLidIsOpenCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetSecondaryPurgeOnWhenLidIsOpenResponse;

                    if (_secondaryPurgeWhenLidOpen != response.SecondaryPurgeWhenLidOpen)
                    {
                        _secondaryPurgeWhenLidOpen = response.SecondaryPurgeWhenLidOpen;
                        RaisePropertyChanged("SecondaryPurgeWhenLidOpen");
                    }
                }

                // Reads LeaveCoolerOnBetweenRuns back, so the value the optimistic setter shows is
                // replaced by the instrument's own value.
                command = Instrument.SendCommand(new DSCCmdGetLeaveCoolerOnBetweenRunsCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetLeaveCoolerOnBetweenRunsResponse;

                    if (_leaveCoolerOnBetweenRuns != response.LeaveCoolerOnBetweenRuns)
                    {
                        _leaveCoolerOnBetweenRuns = response.LeaveCoolerOnBetweenRuns;
                        RaisePropertyChanged("LeaveCoolerOnBetweenRuns");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetTurnCoolerOffIfEndInError(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetTurnCoolerOffIfEndInErrorResponse;

                    if (_turnOffCoolerOnError != response.TurnCoolerOff)
                    {
                        _turnOffCoolerOnError = response.TurnCoolerOff;
                        RaisePropertyChanged("TurnOffCoolerOnExperimentEndInError");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetT1CorrectionMethod(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetT1CorrectionMethodResponse;

                    if (_t1CorrectionMode != response.Mode)
                    {
                        _t1CorrectionMode = response.Mode;
                        RaisePropertyChanged("T1CorrectionMode");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetWaitForCoolerReadiness(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetWaitForCoolerReadinessResponse;

                    if (_waitForCoolerReadiness != response.WaitForCooler)
                    {
                        _waitForCoolerReadiness = response.WaitForCooler;
                        RaisePropertyChanged("WaitForCoolerReadiness");
                    }
                }

                command = Instrument.SendCommand(new DSCCmdGetPressureGasTypeCommand(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetPressureGasTypeResponse;

                    if (_selectedPressureCellGasType != response.PressureGasType)
                    {
                        _selectedPressureCellGasType = response.PressureGasType;
                        RaisePropertyChanged("SelectedPressureCellGasType");
                    }
                }

                // The camera flag is the last read; when it completes the task goes on to EndInit.
                command = Instrument.SendCommand(new DSCCmdGetCameraEnabled(), null);

                if (command.Result == InstrumentCommandResult.Success)
                {
                    var response = command.Response as DSCCmdGetCameraEnabledResponse;

                    if (_cameraEnabled != response.CameraIsEnabled)
                    {
                        _cameraEnabled = response.CameraIsEnabled;
                        RaisePropertyChanged("CameraEnabled");
                    }
                }

                /// Mark that the init is finished
                EndInit();
            });
        }

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Relays Event1On changes as CoolerOn, so bindings to CoolerOn update even when
            // Event1On is changed outside the CoolerOn setter.
            if (args.PropertyName == "Event1On")
            {
                RaisePropertyChanged("CoolerOn");
            }
        }

        /// <summary>
        /// Statuses the received.
        /// </summary>
        /// <param name="status">The status.</param>
        public override void StatusReceived(IMercuryStatus status)
        {
            base.StatusReceived(status);
        }

        /// <summary>
        /// Gets the authorized options.
        /// </summary>
        public override void GetAuthorizedOptions()
        {
            // Runs the base options read first, then refreshes the actual and licensed heat flow
            // types through StartNew.
            base.GetAuthorizedOptions();

            // The first lambda sends both queries and returns an InstrumentCommand; the second
            // receives that command and reads its Result without acting on it.
            StartNew(() => 
                {
                    var command = Instrument.SendCommand(new DSCCmdGetHeatFlowTypeCommand(), null);

                    if (command.Result == InstrumentCommandResult.Success)
                    {
                        var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                        if (_heatFlowType != response.HeatFlowType)
                        {
                            _heatFlowType = response.HeatFlowType;
                            RaisePropertyChanged("HeatFlowType");
                        }
                    }

                    // The licensed type matters to the HeatFlowType setter, whose license checks
                    // read LicensedHeatFlowType on every later assignment.
                    command = Instrument.SendCommand(new DSCCmdGetLicensedHeatFlowTypeCommand(), null);

                    if (command.Result == InstrumentCommandResult.Success)
                    {
                        var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                        if (LicensedHeatFlowType != response.HeatFlowType)
                        {
                            LicensedHeatFlowType = response.HeatFlowType;
                            RaisePropertyChanged("LicensedHeatFlowType");
                        }
                    }

                    // Returns the licensed-type query, so the result of the first query does not
                    // reach the callback.
                    return command;
                }, 
                ic => { var r = ic.Result; });
        }

        /// <summary>
        /// Sets the filter constants.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        /// True on success
        /// </returns>
        public bool SetFilterConstants(DSCCmdSetDeltaTFilterSignalCommand command)
        {
            // Synchronous: the caller builds the command, including SelectedSignal, and this call
            // blocks until the instrument answers.
            var commandResult = this.Instrument.SendCommand(command);

            // Any non-success result is logged with the signal and turned into false; the method
            // throws no exception for a rejected command.
            if (commandResult.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug(string.Format("Failed to set the Filter Constants for signal: {0}", command.SelectedSignal), true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the filter constants.
        /// </summary>
        /// <param name="signal">The signal.</param>
        /// <returns>
        /// The Signal Constants
        /// </returns>
        public DSCCmdGetDeltaTFilterSignalResponse GetFilterConstants(DSCSignalIds signal)
        {
            // The command is built for the one signal the caller names and sent on the caller's
            // thread.
            var command = new DSCCmdGetDeltaTFilterSignalCommand { Signal = signal };
            var commandResult = this.Instrument.SendCommand(command);

            if (commandResult.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug(string.Format("Failed to get the Filter Constants for signal: {0}", signal), true);
            }
            else
            {
                // The method returns null both when the command fails and when the response is not
                // a DSCCmdGetDeltaTFilterSignalResponse, so callers must check for null before
                // reading constants.
                var result = commandResult.Response as DSCCmdGetDeltaTFilterSignalResponse;

                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the initialize procedure.
        /// </summary>
        /// <returns></returns>
        private InstrumentCommand GetInitializeProcedure()
        {
            var command = Instrument.SendCommand(new DSCCmdGetHeatFlowTypeCommand(), null);

            if (command.Result == InstrumentCommandResult.Success)
            {
                var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                if (_heatFlowType != response.HeatFlowType)
                {
                    _heatFlowType = response.HeatFlowType;
                    RaisePropertyChanged("HeatFlowType");
                }
            }

            command = Instrument.SendCommand(new DSCCmdGetLicensedHeatFlowTypeCommand(), null);

            if (command.Result == InstrumentCommandResult.Success)
            {
                var response = command.Response as DSCCmdGetHeatFlowTypeResponse;

                if (LicensedHeatFlowType != response.HeatFlowType)
                {
                    LicensedHeatFlowType = response.HeatFlowType;
                    RaisePropertyChanged("LicensedHeatFlowType");
                }
            }

            return command;
        }
    }
}
