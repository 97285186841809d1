/*
 * Maintains the DSC front-end node's view of the instrument by sending commands and keeping the
 * results. The constructor registers status, command and action-status definitions with the
 * instrument, and maps each calibration type to a get/set command pair. Most setters send a
 * command to the device and update their backing field only after success; standby temperature is
 * the exception, updating first and rolling back on failure. The four cell properties share one
 * cached cell-info command, so each change rebuilds and resends all four fields. Init loads the
 * initial values on a background task, and StatusReceived keeps flange temperature, at-temperature
 * state and standby temperature in sync with incoming statuses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
    public class DSCFEPNode : MercuryFEPNode
    {
        public DSCFEPNode(IMercuryInstrument instrument) : base(instrument)
        {
            this.Instrument.AddStatusDefinition(this, new DSCFEPCriticalStatus());

            this.Instrument.AddCommandDefinition(new MercuryGenericAction((uint)DSCMercuryCommandAddressMap.CommandIDs.DSCCmdSetFEPHeaterControlType, "GenericAction"));
            this.Instrument.AddCommandDefinition(new DSCCmdSetFEPStandbyTemperatureCommand());
            this.Instrument.AddCommandDefinition(new DSCCmdGetFEPStandbyTemperatureCommand(), new DSCCmdGetFEPStandbyTemperatureResponse());
            this.Instrument.AddCommandDefinition(new DSCCmdSetFEPCellInfoCommand());
            this.Instrument.AddCommandDefinition(new DSCCmdGetFEPCellInfoCommand(), new DSCCmdGetFEPCellInfoResponse());
            // This action status is registered so StatusReceived can recognise the
            // standby-temperature-set notification by its command id and then re-read the value
            // from the device.
            this.Instrument.AddActionStatusDefinition(this, new MercuryGenericAction((uint)DSCMercuryCommandAddressMap.CommandIDs.DSCStatStandbyTempSet, "DSCCmdSetFEPStandbyTemperatureCommand"));
            this.Instrument.AddCommandDefinition(new DSCCmdSetFEPressureCalCommand());
            this.Instrument.AddCommandDefinition(new MercuryGenericAction((uint)DSCMercuryCommandAddressMap.CommandIDs.DscCmdFepGeneralSetting, "GenericAction"));
            this.Instrument.AddCommandDefinition(new DSCCmdGetFEPressureCalCommand(), new DSCCmdGetFEPressureCalResponse());
            this.Instrument.AddCommandDefinition(new DSCCmdGetFEPFWRevCommand(), new DSCCmdGetFEPFWRevResponse());
            this.Instrument.AddCommandDefinition(new DSCCmdSetFEPFWRevCommand());

            // Each calibration type gets one get request and one set request, and every get
            // request carries an IgnoreList containing 1. The finished map replaces
            // SupportedCalibrations as a whole.
            var dict = new Dictionary<CalibrationTypes, MercuryCalibrationCommand>();
            dict.Add(CalibrationTypes.Temperature, new MercuryCalibrationCommand { GetRequest = new DSCCmdGetFEPEcalCommand { IgnoreList = new List<uint> { 1 } }, SetRequest = new DSCCmdSetFEPEcalCommand() });
            dict.Add(CalibrationTypes.Pressure, new MercuryCalibrationCommand { GetRequest = new DSCCmdGetFEPressureCalCommand { IgnoreList = new List<uint> { 1 } }, SetRequest = new DSCCmdSetFEPressureCalCommand() });
            dict.Add(CalibrationTypes.AdvancedTemperature, new MercuryCalibrationCommand { GetRequest = new DSCCmdGetFEPExtendedEcalCommand { IgnoreList = new List<uint> { 1 } }, SetRequest = new DSCCmdSetFEPExtendedEcalCommand() });
            this.SupportedCalibrations = dict;
        }

        #region Properties

        private MercuryCoolerTypeEnum _coolerType = MercuryCoolerTypeEnum.Unknown;
        public MercuryCoolerTypeEnum CoolerType
        {
            get => this._coolerType;
            set
            {
                // The command is sent synchronously. The cached value changes only on success, so
                // a failed send leaves the old cooler type in place and only writes a debug log
                // line.
                var command = new DSCCmdSetFEPCoolerTypeCommand
                {
                    CoolerType = value
                };
                var result = this.Instrument.SendCommand(command);

                if (result.Result == InstrumentCommandResult.Success)
                {
                    // Run-validity is rechecked and a change is raised only when the type actually
                    // differs, so re-sending the same value still reaches the device but causes no
                    // notification.
                    if (this._coolerType != value)
                    {
                        this._coolerType = value;
                        this.Instrument.ValidateInstrumentCanRun();
                        this.RaisePropertyChanged();
                    }
                }
                else
                {
                    this.Instrument.Log.Debug("Failed to set cooler type to " + value + " Result: " + result.Result);
                }
            }
        }

        /// <summary>
        /// Single cached copy of the four cell fields (heater thermocouple, measurement
        /// thermocouple, serial number, cell type). All four cell properties read from it and write
        /// through the CellInfo setter.
        /// </summary>
        private DSCCmdSetFEPCellInfoCommand _cellInfo = new DSCCmdSetFEPCellInfoCommand();
        public CellTypes CellType
        {
            get => this.CellInfo.CellType;
            set
            {
                // Builds a full cell-info command from the current values of the other three
                // fields plus the new cell type. The device always receives the whole record,
                // never one field.
                this.CellInfo = new DSCCmdSetFEPCellInfoCommand
                {
                    HeaterTcType = this.HeaterTcType,
                    ThermocoupleType = this.ThermocoupleSelection,
                    CellSerialNumber = this.CellSerialNumber,
                    CellType = value
                };
                this.RaisePropertyChanged();
                // This setter revalidates right away, and the CellInfo callback revalidates again
                // on success. Until that callback runs, CellType still returns the old value.
                this.Instrument.ValidateInstrumentCanRun();
            }
        }
        public override string CellSerialNumber
        {
            get => this.CellInfo.CellSerialNumber;
            set
            {
                // Strips characters that are not allowed in file names before saving. For example
                // "AB/12" becomes "AB12", since '/' is invalid on every platform.
                var invalid = Path.GetInvalidFileNameChars();
                var toSave = new string(value.Where(x => !invalid.Contains(x)).ToArray());
                this.CellInfo = new DSCCmdSetFEPCellInfoCommand
                {
                    HeaterTcType = this.HeaterTcType,
                    ThermocoupleType = this.ThermocoupleSelection,
                    CellSerialNumber = toSave,
                    CellType = this.CellType
                };
                this.RaisePropertyChanged();
            }
        }
        public ThermocoupleType ThermocoupleSelection
        {
            get => this.CellInfo.ThermocoupleType;
            set
            {
                this.CellInfo = new DSCCmdSetFEPCellInfoCommand
                {
                    HeaterTcType = this.HeaterTcType,
                    ThermocoupleType = value,
                    CellSerialNumber = this.CellSerialNumber,
                    CellType = this.CellType
                };
                this.RaisePropertyChanged();
            }
        }
        public ThermocoupleType HeaterTcType
        {
            get => this.CellInfo.HeaterTcType;
            set
            {
                this.CellInfo = new DSCCmdSetFEPCellInfoCommand
                {
                    HeaterTcType = value,
                    ThermocoupleType = this.ThermocoupleSelection,
                    CellSerialNumber = this.CellSerialNumber,
                    CellType = this.CellType
                };
                this.RaisePropertyChanged();
            }
        }

        private DSCCmdSetFEPCellInfoCommand CellInfo
        {
            get => this._cellInfo;
            set
            {
                // A fresh copy is sent rather than the given object. The given object is stored in
                // _cellInfo only if the callback reports success, and only if it differs from the
                // stored one.
                var toSet = new DSCCmdSetFEPCellInfoCommand
                {
                    HeaterTcType = value.HeaterTcType,
                    ThermocoupleType = value.ThermocoupleType,
                    CellSerialNumber = value.CellSerialNumber,
                    CellType = value.CellType
                };

                // The result is handled in a callback, so the cell getters keep their previous
                // values until success is reported. On failure the cache is left as it was and a
                // debug line is logged.
                this.Instrument.SendCommand(toSet, ic =>
                {
                    if (ic.Result == InstrumentCommandResult.Success)
                    {
                        if (this._cellInfo != value)
                        {
                            this._cellInfo = value;
                            this.Instrument.ValidateInstrumentCanRun();
                            this.RaisePropertyChanged();
                        }
                    }
                    else
                    {
                        this.Instrument.Log.Debug("Failed setting the Cell Info command: " + ic.Result);
                    }
                });

            }
        }

        private float _flangeTemperature;
        public float FlangeTemperature
        {
            get {
                return this._flangeTemperature;}
            // Skips identical values so that repeated critical statuses carrying the same reading
            // raise no change notification.
            private set {
                if (this._flangeTemperature == value)
                    return;
                this._flangeTemperature = value;
                this.RaisePropertyChanged();
            }
        }

        private DSCFEPCriticalStatus _criticalStatus = new DSCFEPCriticalStatus();
        public DSCFEPCriticalStatus CriticalStatus
        {
            get => this._criticalStatus;
            // Always raises a notification, even when the same status object is assigned again,
            // because each received status replaces it.
            private set
            {
                this._criticalStatus = value;
                this.RaisePropertyChanged();
            }
        }
        #endregion

        public override void Init()
        {
            base.Init();

            // Four reads run one after another on a background task, and a failed read does not
            // stop the later ones. Backing fields are written directly so that loading values does
            // not send set commands back to the device.
            Task.Factory.StartNew(() =>
            {
                var response = this.Instrument.SendCommand(new DSCCmdGetFEPCoolerTypeCommand());
                if (response.Result == InstrumentCommandResult.Success)
                {
                    var actualResponse = response.Response as DSCCmdGetFEPCoolerTypeResponse;
                    this._coolerType = actualResponse.CoolerType;
                    this.RaisePropertyChanged(nameof(CoolerType));
                }
                response = this.Instrument.SendCommand(new DSCCmdGetFEPStandbyTemperatureCommand());

                if (response.Result == InstrumentCommandResult.Success)
                {
                    var actualResponse = response.Response as DSCCmdGetFEPStandbyTemperatureResponse;
                    this._standbyTemperature = actualResponse.StandbyTemp;
                    this.RaisePropertyChanged(nameof(StandbyTemperature));
                }

                response = this.Instrument.SendCommand(new DSCCmdGetFEPFWRevCommand());

                if (response.Result == InstrumentCommandResult.Success)
                {
                    var actualResponse = response.Response as DSCCmdGetFEPFWRevResponse;
                    // Cast back from the unsigned revision in the response; FirmwareRev's setter
                    // casts the other way.
                    this._firmwareRev = (int)actualResponse.Rev;
                    this.RaisePropertyChanged(nameof(FirmwareRev));
                }

                response = this.Instrument.SendCommand(new DSCCmdGetFEPCellInfoCommand());
                if (response.Result == InstrumentCommandResult.Success)
                {
                    var actualResponse = response.Response as DSCCmdGetFEPCellInfoResponse;
                    // Rebuilt as a set command so later property changes can copy from it. One
                    // notification is then raised for each of the four cell properties.
                    this._cellInfo = new DSCCmdSetFEPCellInfoCommand
                    {
                        CellSerialNumber = actualResponse.CellSerialNumber,
                        ThermocoupleType = actualResponse.ThermocoupleType,
                        HeaterTcType = actualResponse.HeaterTcType
                        , CellType = actualResponse.CellType
                    };
                    this.RaisePropertyChanged(nameof(this.ThermocoupleSelection));
                    this.RaisePropertyChanged(nameof(this.HeaterTcType));
                    this.RaisePropertyChanged(nameof(this.CellType));
                    this.RaisePropertyChanged(nameof(this.CellSerialNumber));
                    this.Instrument.ValidateInstrumentCanRun();
                }
            });
        }

        #region Overrides

        public override float StandbyTemperature
        {
            get
            {
                return base.StandbyTemperature;
            }

            set
            {
                // Updates and notifies immediately, then sends the command on a background task.
                // Example: the stored value is 25 and 30 is set. The field becomes 30 and, if the
                // send fails while it is still 30, it goes back to 25.
                if (this._standbyTemperature != value)
                {
                    var previous = this._standbyTemperature;
                    this._standbyTemperature = value;
                    this.RaisePropertyChanged(nameof(this.StandbyTemperature));
                    Task.Factory.StartNew(() =>
                    {
                        var command = new DSCCmdSetFEPStandbyTemperatureCommand
                        {
                            StandbyTemp = value
                        };
                        var response = this.Instrument.SendCommand(command);
                        if (response.Result != InstrumentCommandResult.Success)
                        {
                            // Rolls back only if no newer value was set in the meantime. If 40 was
                            // set while the 30 send was pending, the field is 40, not 30, so it is
                            // kept.
                            if (this._standbyTemperature == value)
                            {
                                this._standbyTemperature = previous;
                            }
                            // Raised on any failure, so listeners refresh whether or not a
                            // rollback happened.
                            this.RaisePropertyChanged(nameof(this.StandbyTemperature));
                        }
                    });
                }
            }
        }

        public override bool GotoStandby()
        {
            // Sends the heater-control-type action without waiting and returns true whatever the
            // device later replies.
            this.Instrument.SendCommandAsync(
                new MercuryGenericAction((uint) DSCMercuryCommandAddressMap.CommandIDs.DSCCmdSetFEPHeaterControlType,
                    "GenericAction"));
            return true;
        }

        public override void StatusReceived(IMercuryStatus status)
        {
            // The base handling runs first. The checks below are not exclusive, so a status
            // matching both would be handled by both.
            base.StatusReceived(status);

            if (status is DSCFEPCriticalStatus)
            {
                var actual = status as DSCFEPCriticalStatus;
                this.FlangeTemperature = actual.FlangeTemperature;

                // AtRequestedTemp is raised by name here and only when it changes.
                if (this.AtRequestedTemp != actual.AtRequestedTemp)
                {
                    this.AtRequestedTemp = actual.AtRequestedTemp;
                    this.RaisePropertyChanged(nameof(this.AtRequestedTemp));
                }

                this.CriticalStatus = actual;
            }

            // When the device reports that standby temperature was set, the value is read back
            // synchronously. If that read fails the cached value is left unchanged.
            if (status is MercuryActionStatus
                && (status as MercuryActionStatus).Command.Id == (uint)DSCMercuryCommandAddressMap.CommandIDs.DSCStatStandbyTempSet)
            {
                var response = this.Instrument.SendCommand(new DSCCmdGetFEPStandbyTemperatureCommand());
                if (response.Result != InstrumentCommandResult.Success)
                    return;

                var actualResponse = response.Response as DSCCmdGetFEPStandbyTemperatureResponse;
                this._standbyTemperature = actualResponse.StandbyTemp;
                this.RaisePropertyChanged(nameof(this.StandbyTemperature));
            }
        }

        public bool TurnOffHeaterControl()
        {
            // Sends the general-setting action synchronously and returns false, with a debug line,
            // when the result is not success.
            var result = this.Instrument.SendCommand(new MercuryGenericAction((uint)DSCMercuryCommandAddressMap.CommandIDs.DscCmdFepGeneralSetting, "GenericAction"));
            if (result.Result != InstrumentCommandResult.Success)
            {
                this.Instrument.Log.Debug("Turn Heater Control Off command Failed: result = " + result.Result);
                return false;
            }
            this.Instrument.Log.Debug("Heater Power Off command successfully sent to the instrument");
            return true;
        }

        #endregion

        private int _firmwareRev;

        public int FirmwareRev
        {
            get => this._firmwareRev;
            set
            {
                // The int is cast to uint, so in an unchecked context a negative value wraps; for
                // example -1 is sent as 4294967295.
                var toSet = new DSCCmdSetFEPFWRevCommand
                {
                    Rev = (uint)value
                };

                var result = this.Instrument.SendCommand(toSet);
                // As with CoolerType, the cached revision and its notification change only after a
                // successful send, and only when the value differs.
                if (result.Result == InstrumentCommandResult.Success)
                {
                    if (this._firmwareRev != value)
                    {
                        this._firmwareRev = value;
                        this.RaisePropertyChanged();
                    }
                }
                else
                {
                    this.Instrument.Log.Debug("Failed to set FW Rev to " + value + " Result: " + result.Result);
                }
            }
        }
    }
}
