/*
 * Models a DSC instrument on top of the MercuryInstrument base. It maps signal names and ids,
 * builds default procedures whose temperature limits depend on the FEP cell type, cooler type and
 * pressure-cell gas, and lists pan types and real-time signals per user level. It also decides
 * whether a run, segment or pan type may start. Nodes are created in InitializeDefinitions and
 * later found by role, and many members cast FEP to DSCFEPNode and Cortex to DSCCortexNode, so
 * they expect those node types. Both constructors run Initialize, which installs limits, settings
 * and this instance as the segment factory, and hooks connection changes so settings are reloaded
 * whenever the instrument connects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupportComms;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Standard;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Mfg;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.MDSC;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses.Calibrations;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP.Segments;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.GDM;
using CalroVex.InstrumentMercuryTypes.Actions;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.LNP;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentMercury.Nodes;
using CalroVex.InstrumentSupport.TrayAndPans;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.ThermalResources.Properties;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentMercuryDSC
{
    /// <summary>
    /// This class models DSC instrument
    /// </summary>
    public class DSCInstrument : MercuryInstrument, IDSCInstrument
    {
        #region Private Fields

        // Pan type list for DSC
        private List<MercuryPanType> _panTypeList;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the instruments LNP Node
        /// </summary>
        public IDscLnpNode LNP
        {
            // Each read scans a fresh copy of Nodes for the first node whose Role is LN2P, so the
            // result always reflects the current node list rather than a cached reference.
            get
            {
                // Find returns null when no node has that role. A node with the role that does not
                // implement IDscLnpNode makes the explicit cast throw InvalidCastException
                // instead.
                IDscLnpNode ret = (IDscLnpNode)Nodes.ToList().Find(n => n.Role == MercuryNodeRole.LN2P);
                if (ret == null)
                {
                    // Callers such as ValidateInstrumentCanRun reach this when they read LNP on an
                    // instrument with no LN2P node, so a missing node surfaces as
                    // NotSupportedException, not as a null.
                    throw new NotSupportedException("LNP NOT AVAILBLE IN THIS INSTRUMENT!");
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the instruments DSC FEP Node
        /// </summary>
        public DSCFEPNode DscFEP
        {
            // Same role lookup as LNP, but for the FEP role. It returns the concrete DSCFEPNode
            // type so callers can read CellType and CoolerType without casting.
            get
            {
                // The explicit cast throws InvalidCastException if the FEP-role node is some other
                // type; only a missing node reaches the null check below.
                var ret = (DSCFEPNode)Nodes.ToList().Find(n => n.Role == MercuryNodeRole.FEP);

                if (ret == null)
                {
                    throw new NotSupportedException("FEP NOT AVAILBLE IN THIS INSTRUMENT!");
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the instruments PCA Node
        /// </summary>
        public IDscPcaNode PCA
        {
            // Role lookup for the PCA node. GetRealTimeSignalList, GetAccessoryBasedSignals and
            // ValidateInstrumentCanRun read PCA.IsEnabled through this property, so each of those
            // calls throws here if no PCA-role node exists.
            get
            {
                // A null from Find passes through the cast unchanged and is then turned into the
                // exception below.
                IDscPcaNode ret = (IDscPcaNode)Nodes.ToList().Find(n => n.Role == MercuryNodeRole.PCA);
                if (ret == null)
                {
                    throw new NotSupportedException("PCA NOT AVAILBLE IN THIS INSTRUMENT!");
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the instruments DSC Cortex Node
        /// </summary>
        public IDSCCortexNode DscCortex
        {
            // Reinterprets the base Cortex node instead of searching Nodes. A null Cortex comes
            // back as null, while a Cortex of another type throws InvalidCastException.
            get
            {
                return (IDSCCortexNode)Cortex;
            }
        }

        #endregion

        #region MercuryInstrument Implementation

        /// <summary>
        /// Enum.GetNames returns every member of DSCSignalIds, Unknown included, ordered by the
        /// members' values. The list is built anew on each call.
        /// </summary>
        public override List<string> GetSupportedSignalNames()
        {
            return Enum.GetNames(typeof(DSCSignalIds)).ToList();
        }

        /// <summary>
        /// Fixed DSC type, used by the base to tell instrument kinds apart.
        /// </summary>
        public override MercuryInstrumentTypes GetInstrumentType
        {
            get { return MercuryInstrumentTypes.DSC; }
        }

        /// <summary>
        /// Display name taken from the localized resources, so it changes with the UI culture,
        /// unlike InstrumentTypeName, which is a fixed literal.
        /// </summary>
        public override string GetInstrumentTypeUserString
        {
            get { return Resources.DSC; }
        }

        /// <summary>
        /// Converts a name string to a numeric id value for a signal
        /// </summary>
        /// <param name="name">the signal name</param>
        /// <returns>the id</returns>
        public override int SignalNameToId(string name)
        {
            // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is
            // not a DSCSignalIds member. A numeric string such as "5" is also accepted and returns
            // 5 even when no member has that value.
            return (int)(Enum.Parse(typeof(DSCSignalIds), name));
        }

        /// <summary>
        /// Converts a numeric id to its name string (undefined ids return the number as a string)
        /// </summary>
        /// <param name="id">the id</param>
        /// <returns>the name</returns>
        public override string SignalIdToName(int id)
        {
            // Casting any int to the enum never fails. For an id with no matching member, ToString
            // yields the decimal digits, so an unknown id 12345 comes back as "12345" rather than
            // throwing.
            var sig = (DSCSignalIds)id;
            string enumName = sig.ToString();

            return enumName;
        }

        /// <summary>
        /// Returns a standard procedure of the input type for this instrument
        /// </summary>
        /// <param name="type">the type of procedure</param>
        /// <param name="upperLimitC"></param>
        /// <param name="lowerLimitC"></param>
        /// <returns>the procedure</returns>
        public override IMercuryProcedure GetProcedureOfType(MercuryProcedureType type, float upperLimitC, float lowerLimitC)
        {
            // The caller's limits are the defaults. They are only overridden below when the FEP is
            // online and really is a DSCFEPNode; with an offline FEP the caller's values reach the
            // procedures unchanged.
            float lowerTempLimit = lowerLimitC;
            float upperTempLimit = upperLimitC;

            // FEP here is the base-class property; the online check guards only the limit
            // adjustment, not the later T-Zero and T1 cases, which read CellType directly.
            if (FEP.IsOnline)
            {
                DSCFEPNode fep = this.FEP as DSCFEPNode;
                if (fep != null)
                {
                    // The pressure cell is tested first and wins over any cooler type. For
                    // example, a pressure cell fitted with an IntraCooler gets lower 50 and upper
                    // 400 (or 350), not just the IntraCooler's raised lower limit.
                    if (fep.CellType == CellTypes.DscPressure)
                    {
                        lowerTempLimit = 50f;
                        upperTempLimit = 400f; //pressure cell limit is 400, lowered to 350 for argon or nitrogen
                        // The 350 cap applies only while the Cortex is online and reports Argon or
                        // Nitrogen. With the Cortex offline, or any other gas, a pressure cell
                        // keeps the 400 upper limit.
                        if (Cortex != null && Cortex.IsOnline && ((Cortex as DSCCortexNode).SelectedPressureCellGasType == DscPressureGasTypesEnum.Argon
                            || (Cortex as DSCCortexNode).SelectedPressureCellGasType == DscPressureGasTypesEnum.Nitrogen))
                        {
                            upperTempLimit = 350f;
                        }
                    }
                    else if (fep.CoolerType == MercuryCoolerTypeEnum.IntraCooler)
                    {
                        // IntraCooler raises only the lower limit to 50; the upper limit stays
                        // whatever the caller passed.
                        lowerTempLimit = 50f;
                    }
                    else if (fep.CoolerType == MercuryCoolerTypeEnum.RcsPlus || fep.CoolerType == MercuryCoolerTypeEnum.Ccs || fep.CoolerType == MercuryCoolerTypeEnum.LqnPlus ||
                             fep.CoolerType == MercuryCoolerTypeEnum.Refrigerated)
                    {
                        // These four cooler types cap only the upper limit at 400 and leave the
                        // caller's lower limit alone. For example, (upper 600, lower -90) with a
                        // Ccs cooler becomes (400, -90).
                        upperTempLimit = 400f;
                    }
                }
            }


            // Each call constructs a new procedure object, so callers may edit the result freely
            // without affecting later calls.
            IMercuryProcedure procedure;
            // Numeric literals in the constructor calls are fixed defaults for each procedure
            // kind. Only the cases that pass lowerTempLimit or upperTempLimit pick up the cell-
            // and cooler-specific limits computed above; the others ignore them.
            switch (type)
            {
                // The custom, cell conditioning, isothermal and quasi-isothermal procedures take
                // no temperature arguments here, so limit adjustments have no effect on them.
                case MercuryProcedureType.MdscStandard:
                    procedure = new DSCStandardCustomMDSCProcedure(false);
                    break;
                case MercuryProcedureType.StandardStandard:
                    procedure = new DSCStandardCustomProcedure(false);
                    break;
                case MercuryProcedureType.StandardCellCondition: //"Cell Condition":
                    procedure = new DSCCellConditioningStandardProcedure(false);
                    break;
                case MercuryProcedureType.StandardCyclic: //"Cyclic":
                    // Cyclic, manufacturing baseline and manufacturing stabilization share the
                    // same argument shape: the adjusted lower limit, two fixed values, then the
                    // adjusted upper limit.
                    procedure = new DSCCyclicStandardProcedure(lowerTempLimit, 5, 20, upperTempLimit, false);
                    break;
                case MercuryProcedureType.ManufacturingBaseline: //"Mfg Baseline":
                    procedure = new DSCMfgBaselineStandardProcedure(lowerTempLimit, 5, 20, upperTempLimit, false);
                    break;
                case MercuryProcedureType.ManufacturingStabilization: //"Mfg Stabilization":  
                    procedure = new DSCMfgStabilizationProcedure(lowerTempLimit, 5, 20, upperTempLimit, false);
                    break;
                case MercuryProcedureType.StandardTZero: //"T-Zero":
                    // After construction, the T-Zero procedure's starting equilibrate temperature
                    // is raised so the first ramp begins two minutes' worth of heating above the
                    // start temperature.
                    procedure = new DSCTzeroStandardVerificationProcedure(this, 20, lowerTempLimit, upperTempLimit, 10f, false);
                    {
                        // Pressure cells always start from 50 even if the FEP is offline and the
                        // limits were not adjusted; other cells use the possibly adjusted lower
                        // limit.
                        float heatingTemp = ((this.FEP as DSCFEPNode).CellType == CellTypes.DscPressure) ? 50f : lowerTempLimit;
                        // The procedure is enumerated as a sequence of segments. Only the first
                        // equilibrate and the first ramp segment are used, and any later ones are
                        // left as built.
                        var initialTemp = procedure.FirstOrDefault(x => x is MercuryEquilibrateSegment) as MercuryEquilibrateSegment;
                        var heatingSegment = procedure.FirstOrDefault(x => x is MercuryRampSegment) as MercuryRampSegment;
                        // If the procedure lacks either segment, it is returned as the constructor
                        // built it.
                        if (heatingSegment != null && initialTemp != null)
                        {
                            // Worked example: a pressure cell (start 50) with a first ramp of 20
                            // °C/min gives 50 + 2 × 20 = 90.
                            initialTemp.EquilibrateTemperature = heatingTemp + 2 * heatingSegment.DegreesPerMinute;
                        }
                    }
                    break;
                case MercuryProcedureType.StandardIsothermal: //"Isothermal":
                    procedure = new DSCIsothermalStandardProcedure(false);
                    break;
                case MercuryProcedureType.StandardRamp: //"Ramp": 
                    // Plain ramp runs from the adjusted lower limit to the adjusted upper limit
                    // with a fixed rate argument of 10.
                    procedure = new DSCRampStandardProcedure(lowerTempLimit, 10, upperTempLimit, false);
                    break;
                case MercuryProcedureType.StandardHeatCoolHeat: //"Heat-Cool-Heat":
                    // Heat-Cool-Heat passes the upper limit before the lower limit, in the order
                    // this constructor expects; the other numbers are fixed defaults.
                    procedure = new DSCHeatCoolHeatStandardProcedure(35, 10, upperTempLimit, 5f, lowerTempLimit, false);
                    break;
                // Both temperature verification types share one procedure class and the same
                // adjusted limits.
                case MercuryProcedureType.TemperatureVerification: //"Temp Verification":
                case MercuryProcedureType.StandardTempVerificationQT500:
                    procedure = new DSCTempStandardVerificationProcedure(10f, lowerTempLimit, upperTempLimit, false);
                    break;
                case MercuryProcedureType.CalTZero: //"T-Zero (CAL)":
                    // T-Zero calibration takes this instrument as its first argument, as do the
                    // other calibration procedures built with `this`, so they can query it while
                    // running.
                    procedure = new DSCTZeroCalibrationProcedure(this, 20, lowerTempLimit, upperTempLimit, 10f, false);
                    break;
                case MercuryProcedureType.CalT1: //"T1 Calibration":					
                    // Like the T-Zero verification above, T1 calibration forces a start of 50 for
                    // a pressure cell, reading CellType without the FEP online check.
                    procedure = new DSCT1CalibrationProcedure(this, 20, (FEP as DSCFEPNode).CellType == CellTypes.DscPressure ? 50f : lowerTempLimit, upperTempLimit, 1f, false);
                    break;
                case MercuryProcedureType.TemperatureCalibration: //"Temp Calibration":
                // Both temperature calibration types share the same procedure class and limits.
                case MercuryProcedureType.TemperatureCalibrationQT500: //"Temp Calibration":
                    procedure = new DSCTempCalibrationProcedure(10f, lowerTempLimit, upperTempLimit, false);
                    break;
                case MercuryProcedureType.CalDirectCp:
                    procedure = new DSCDirectCpCalibrationProcedure(this, 20, lowerTempLimit, upperTempLimit, 10f, false);
                    break;
                case MercuryProcedureType.CalRevCp:
                    // Reversing heat-capacity calibration takes more fixed arguments than the
                    // direct Cp version; only its lower and upper limits depend on the hardware
                    // checks above.
                    procedure = new DSCRevCpCalibrationProcedure(this, 2f, lowerTempLimit, upperTempLimit, 10f, 120, 1f, false);
                    break;
                case MercuryProcedureType.MdscConventional:
                    // Conventional and heat-only MDSC get the adjusted limits. These are the
                    // procedures most likely to contain a modulation segment, which triggers the
                    // extra signals added below.
                    procedure = new DSCConventionalMdscProcedure(1, 60, 3, lowerTempLimit, upperTempLimit, false);
                    break;
                case MercuryProcedureType.MdscHeatingOnly:
                    procedure = new DSCHeatOnlyMdscProcedure(60, 3, lowerTempLimit, upperTempLimit, false);
                    break;
                case MercuryProcedureType.MdscQiMdsc:
                    procedure = new DSCQuasiIsothermalMdscProcedure(false);
                    break;
                case MercuryProcedureType.CommandSetProcedure:
                    // The command-set procedure is the same class that InitializeDefinitions
                    // registers as the DSCCmdSetProcedureAction dispatch command.
                    procedure = new DSCCmdSetProcedureAction(false);
                    break;
                default:
                    // Any procedure type not listed above fails loudly with its numeric value,
                    // instead of returning null.
                    throw new UnknownProcedureTypeException((int)type);
            }

            // the command set procedure keeps its signal section unchanged
            if (type != MercuryProcedureType.CommandSetProcedure)
            {
                //insert cortex signals
                procedure.SignalSection.AddList(((ICortexSignalSelection)Cortex).GetBasicSignals());
                // Modulated signals are appended only when at least one segment carries the
                // MODULATE_SEG id. For example, a ramp-only procedure gets just the basic Cortex
                // signals.
                if (procedure.Any(s => s.Id == (uint)DscSpecificSegmentId.MODULATE_SEG))
                {
                    // This relies on Cortex implementing ICortexSignalSelection; the cast throws
                    // otherwise.
                    procedure.SignalSection.AddList(((ICortexSignalSelection)Cortex).GetModulatedBasicSignals());
                }
            }
            // For CommandSetProcedure the returned object has no Cortex signals added by this
            // method.
            return procedure;
        }

        /// <summary>
        /// A list of the pan types supported by this instrument
        /// </summary>
        public override List<MercuryPanType> PanTypesList
        {
            // The list is built on the first read and cached in _panTypeList, so every later read
            // returns the same List instance.
            get
            {
                // Because the cached list is shared, a caller that adds or removes entries changes
                // what every later caller sees.
                if (_panTypeList == null)
                {
                    // Entry order here is the order callers receive, with None first and Other
                    // last.
                    _panTypeList = new List<MercuryPanType>()
                    {
                        new MercuryPanType(MercuryPanTypesEnum.None, Resources.None),
                        new MercuryPanType(MercuryPanTypesEnum.TzeroAluminum, Resources.TzeroAluminum),
                        new MercuryPanType(MercuryPanTypesEnum.TzeroAluminumHermetic, Resources.TzeroAluminumHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.TzeroAluminumPinHoleHermetic, Resources.TzeroAluminumPinHoleHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.TzeroAlodAluminumHermetic, Resources.TzeroAlodAluminumHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.TzeroAluminumLowMass, Resources.TZeroAluminumLowMass),
                        new MercuryPanType(MercuryPanTypesEnum.Aluminum, Resources.Aluminum),
                        new MercuryPanType(MercuryPanTypesEnum.AluminumHermetic, Resources.AluminumHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.AluminumPinHoleHermetic, Resources.AluminumPinHoleHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.AlodAluminumHermetic, Resources.AlodAluminumHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.HighVolume, Resources.HighVolume),
                        new MercuryPanType(MercuryPanTypesEnum.PressureCapsule, Resources.PressureCapsule),
                        new MercuryPanType(MercuryPanTypesEnum.Gold, Resources.Gold),
                        new MercuryPanType(MercuryPanTypesEnum.GoldHermetic, Resources.GoldHermetic),
                        new MercuryPanType(MercuryPanTypesEnum.Copper, Resources.Copper),
                        new MercuryPanType(MercuryPanTypesEnum.Platinum, Resources.Platinum),
                        new MercuryPanType(MercuryPanTypesEnum.Graphite, Resources.Graphite),
                        new MercuryPanType(MercuryPanTypesEnum.SFIAluminum, Resources.SFIAluminum),
                        new MercuryPanType(MercuryPanTypesEnum.Other,Resources.Other)
                    };
                }
                // The display names are taken from resources when the list is first built, so a
                // later culture change does not relabel the cached entries.
                return _panTypeList;
            }
        }

        /// <summary>
        /// Gets the default pan type for this instrument
        /// </summary>
        public override MercuryPanType GetDefaultPanType()
        {
            // Returns a new object on each call rather than the TzeroAluminum entry held in
            // PanTypesList, so a reference comparison against that list does not match.
            return new MercuryPanType(MercuryPanTypesEnum.TzeroAluminum, Resources.TzeroAluminum);
        }

        /// <summary>
        /// Returns the instrument id associated with a GUI pan type
        /// </summary>
        /// <param name="mercuryPanType"></param>
        /// <returns></returns>
        public override int MercuryPanToInstrumentId(MercuryPanType mercuryPanType)
        {
            // The pan's PanType is turned into text and parsed back as a MercuryPanTypesEnum
            // member name, giving that member's integer value. Text that is not a member name
            // makes Enum.Parse throw ArgumentException.
            return (int)Enum.Parse(typeof(MercuryPanTypesEnum), mercuryPanType.PanType.ToString());
        }

        /// <summary>
        /// Returns the list of RTS for this instrument that should be used for the selected user level
        /// </summary>
        /// <param name="userLevel">the user level</param>
        /// <returns>the list of RTS ids</returns>
        public override List<int> GetRealTimeSignalList(ApplicationUserLevel userLevel)
        {
            // User levels not named in the switch fall through and receive this empty list.
            List<int> rtsList = new List<int>();

            // Super_User, Advanced and Standard get nearly every signal; Operator, Restricted and
            // Lab_Manager get a short list that depends on the fitted hardware.
            switch (userLevel)
            {
                case ApplicationUserLevel.Super_User:
                case ApplicationUserLevel.Advanced:
                case ApplicationUserLevel.Standard:
                    // Every DSCSignalIds value except Unknown and FerroIsothermalArearResult is
                    // kept, in enum value order. Cast<int> unboxes each value, which works only
                    // because the enum's underlying type is int.
                    rtsList.AddRange(Enum.GetValues(typeof(DSCSignalIds)).Cast<object>().Where(value => ((DSCSignalIds)value != DSCSignalIds.Unknown) && ((DSCSignalIds)value != DSCSignalIds.FerroIsothermalArearResult)).Cast<int>());
                    break;
                case ApplicationUserLevel.Operator:
                case ApplicationUserLevel.Restricted:
                case ApplicationUserLevel.Lab_Manager:
                    //Testing flowpath signal
                    if ((this.FEP as DSCFEPNode).CellType != CellTypes.DscPressure)
                        rtsList.Add((int)DSCSignalIds.TestingGdmFlowPathReading);
                    // Ids are appended in a fixed order, so the resulting list order is stable for
                    // a given hardware setup.
                    rtsList.Add((int)DSCSignalIds.Temperature);
                    rtsList.Add((int)DSCSignalIds.FlowReadback);
                    rtsList.Add((int)DSCSignalIds.FlowSetpoint);
                    rtsList.Add((int)DSCSignalIds.HcvApplied);
                    rtsList.Add((int)DSCSignalIds.DifferentialSignal);
                    // Reference-side heater power is likewise left out for the pressure cell.
                    if ((this.FEP as DSCFEPNode).CellType != CellTypes.DscPressure)
                        rtsList.Add((int)DSCSignalIds.ReferenceSideHeaterPower);

                    rtsList.Add((int)DSCSignalIds.TzcTemperature);

                    // Sample temperature is offered only with T4P or T4P_Res heat flow; T1 and
                    // other heat-flow types omit it.
                    if (DscCortex.HeatFlowType == MercuryHeatFlowType.T4P || DscCortex.HeatFlowType == MercuryHeatFlowType.T4P_Res)
                        rtsList.Add((int)DSCSignalIds.SampleTemperature);

                    rtsList.Add((int)DSCSignalIds.HeatFlow);
                    rtsList.Add((int)DSCSignalIds.CalibratedHeatFlow);
                    rtsList.Add((int)DSCSignalIds.GeneratedPower);
                    rtsList.Add((int)DSCSignalIds.FelAppliedState);


                    // From here on the additions match GetAccessoryBasedSignals, in the same
                    // order; a change to either list should be mirrored in the other. PCA throws
                    // if there is no PCA-role node.
                    if (PCA.IsEnabled)
                    {
                        rtsList.Add((int)DSCSignalIds.PCAInletPressure);
                        rtsList.Add((int)DSCSignalIds.PCAOutletPressure);
                    }

                    // Second-stage cooler state appears only with the LqnPlus cooler.
                    if ((this.FEP as DSCFEPNode).CoolerType == MercuryCoolerTypeEnum.LqnPlus)
                        rtsList.Add((int)DSCSignalIds.StateOfSecondStageCooler);

                    // Pressure-cell status appears only when the FEP reports a pressure cell.
                    if ((this.FEP as DSCFEPNode).CellType == CellTypes.DscPressure)
                        rtsList.Add((int)DSCSignalIds.PressureCellStatus);
                    break;
            }

            // The list is new on each call, so callers own it.
            return rtsList;
        }

        /// <summary>
        ///   returns the temperature signal id for this instrument
        /// </summary>
        public override int GetTemperatureEnum()
        {
            // Multi-sample instruments report the TZC temperature as the main temperature;
            // single-sample ones report the plain temperature signal.
            return IsMultiSample ? (int)DSCSignalIds.TzcTemperature : (int)DSCSignalIds.Temperature;
        }

        /// <summary>
        ///   returns the control temperature signal id for this instrument
        /// </summary>
        public override int GetControlTemperatureEnum()
        {
            // Unlike GetTemperatureEnum, the control temperature does not depend on IsMultiSample.
            return (int)DSCSignalIds.TzcTemperatureSetpoint;
        }

        /// <summary>
        ///   returns the weight signal id for this instrument
        /// </summary>
        public override int GetWeightEnum()
        {
            // -1 is the sentinel for having no weight signal; it matches CanTare returning false.
            return -1;  //no weight in DSC
        }

        public override string GetSignalEnumToString(int signalEnum)
        {
            // Same conversion as SignalIdToName: an undefined id yields its digits as text instead
            // of throwing.
            return ((DSCSignalIds)signalEnum).ToString();
        }

        public override int MaxPanNumber
        {
            // Upper bound for pan numbers on this instrument, paired with MinPanNumber 0.
            get { return 54; }
        }

        public override int MinPanNumber
        {
            get { return 0; }
        }

        public override List<int> MfgSignals
        {
            get
            {
                // ToList copies the shared SignalLists array, so callers can edit the returned
                // list without altering SignalLists.
                return IsMultiSample ? SignalLists.MsManufacturingSignals.ToList() : SignalLists.ManufacturingSignals.ToList();
            }
        }
        /// <summary>
        /// Collects the signals that exist only because of optional hardware: PCA pressures, the
        /// LqnPlus second-stage cooler and the pressure cell.
        /// </summary>
        public override List<int> GetAccessoryBasedSignals()
        {
            var ret = new List<int>();

            // The PCA property throws NotSupportedException when no PCA-role node exists, so this
            // method requires that node.
            if (PCA.IsEnabled)
            {
                ret.Add((int)DSCSignalIds.PCAInletPressure);
                ret.Add((int)DSCSignalIds.PCAOutletPressure);
            }

            // The as-cast yields null if FEP is not a DSCFEPNode, so this line expects a DSC FEP.
            if ((FEP as DSCFEPNode).CoolerType == MercuryCoolerTypeEnum.LqnPlus)
                ret.Add((int)DSCSignalIds.StateOfSecondStageCooler);

            if ((FEP as DSCFEPNode).CellType == CellTypes.DscPressure)
                ret.Add((int)DSCSignalIds.PressureCellStatus);

            // Returns an empty list when none of the three accessories apply.
            return ret;
        }

        public override bool CanTare
        {
            // DSC has no balance, so taring is never offered.
            get { return false; }
        }

        /// <summary>
        /// gets the idle temperature for this instrument
        /// </summary>
        /// <returns>the idle temperature in degree C</returns>
        public override float GetIdleTemperature()
        {
            // The idle temperature is whatever standby temperature the FEP node currently reports;
            // no DSC-specific default is applied.
            return FEP.StandbyTemperature;
        }

        /// <summary>
        /// gets the default GDM Flow for this instrument
        /// </summary>
        /// <returns>the default GDM flow</returns>
        public override float GetDefaultGdmFlow()
        {
            // Fixed default, independent of cell or cooler type.
            return 50f;
        }

        /// <summary>
        /// Returns a boolean flag indicating whether the instrument can run an 
        /// experiment, and for the retval = false case, an out param describing 
        /// what the current criteria is preventing the instrument from running
        /// </summary>
        /// <returns>the flag</returns>
        public override bool ValidateInstrumentCanRun()
        {
            //always check nodes
            foreach (IMercuryNode node in Nodes)
            {
                // Checks are ordered, and the first failing one sets CanRunString and CanRun and
                // returns. The message shown is therefore always the first problem found. An
                // online, required node that is not ready blocks the run.
                if (node.IsOnline && node.RequiredForExperiment && !node.IsReadyForExperiment)
                {

                    // The message is the node's localized name followed by the localized "not
                    // ready" text.
                    CanRunString = String.Format("{0} {1}", node.LocalizedName, Resources.NotReady);
                    CanRun = false;
                    return false;
                }
                else if (!node.IsOnline && node.RequiredForExperiment)
                {
                    // An offline required node blocks the run, with one exception: the FEP when
                    // its cell type is anything other than DscStandard. For example, an offline
                    // FEP reporting a pressure cell passes this check.
                    if (!(node.Role == MercuryNodeRole.FEP && (this.FEP as DSCFEPNode).CellType != CellTypes.DscStandard))
                    {
                        CanRunString = String.Format("{0} {1}", node.LocalizedName, Resources.Offline);
                        CanRun = false;
                        return false;
                    }
                }
            }

            // With the autosampler online and enabled, the run is blocked when the DSCASNode
            // reports no tray. A disabled or offline autosampler skips this check.
            if (AutoSampler.IsOnline && AutoSampler.IsEnabled && !(AutoSampler as DSCASNode).TrayPresent)
            {
                CanRunString = Resources.AutosamplerTrayIsMissing;
                CanRun = false;
                return false;
            }

            var fepNode = FEP as DSCFEPNode;
            // The quench cooler requires T1 heat flow. This is an else-if chain, so at most one of
            // the quench, pressure-cell and LqnPlus branches is examined per call.
            if (fepNode.CoolerType == MercuryCoolerTypeEnum.QuenchCooler && DscCortex.HeatFlowType != MercuryHeatFlowType.T1)
            {
                CanRunString = Resources.QuenchCoolerNotCompatible;
                CanRun = false;
                return false;
            }
            else if (fepNode.CellType == CellTypes.DscPressure && DscCortex.HeatFlowType != MercuryHeatFlowType.T1)
            {
                // A pressure cell also requires T1 heat flow; this branch is reached only when the
                // quench-cooler condition did not hold.
                CanRunString = Resources.PressureCellOnlyCompatibleInT1HeatFlow;
                CanRun = false;
                return false;
            }
            else if (fepNode.CoolerType == MercuryCoolerTypeEnum.LqnPlus)
            {
                // For LqnPlus the tank level is tested before the LNP online and ready checks, so
                // an empty tank is reported even when the LNP is also offline. Reading LNP throws
                // when no LN2P node exists.
                if (LNP.TankLevel < 0.01)
                {
                    CanRunString = Resources.LiquidNitrogenTankEmpty;
                    CanRun = false;
                    return false;
                }
                else if (!LNP.IsOnline)
                {
                    // Reached only when the tank level is at least 0.01.
                    CanRunString = Resources.LN2POffline;
                    CanRun = false;
                    return false;
                }
                else if (!LNP.IsReadyForExperiment)
                {
                    CanRunString = Resources.LN2PNotReady;
                    CanRun = false;
                    return false;
                }
            }

            // Pressure cell plus LqnPlus is rejected on its own here. A pressure cell under T1
            // with an LqnPlus cooler gets through the LNP checks above and stops at this line.
            if (fepNode.CellType == CellTypes.DscPressure && fepNode.CoolerType == MercuryCoolerTypeEnum.LqnPlus)
            {
                CanRunString = Resources.PressureCellAndLN2PIncompatible;
                CanRun = false;
                return false;
            }
            else if (PCA.IsEnabled && (FEP as DSCFEPNode).CellType == CellTypes.DscPressure)
            {
                CanRunString = Resources.PCANotCompatiblePressure;
                CanRun = false;
                return false;
            }
            else if (PCA.IsEnabled && DscCortex.HeatFlowType == MercuryHeatFlowType.T1)
            {
                CanRunString = Resources.PCANotCompatibleT1;
                CanRun = false;
                return false;
            }
            else if (PCA.IsEnabled && fepNode.CoolerType == MercuryCoolerTypeEnum.LqnPlus)
            {
                CanRunString = Resources.PCANotCompatibleLN2P;
                CanRun = false;
                return false;
            }
            else if (Cortex.InstrumentIsBusy)
            {
                CanRunString = Cortex.ProgressMode.ToString();
                CanRun = false;
                return false;
            }

            //-----------------done looking for checkpoints that would stop the run

            CanRun = true;

            // CanRun is set to true only after every check above has passed.
            return true;
        }


        /// <summary>
        /// No test mode is restricted on DSC.
        /// </summary>
        public override bool CanRunMode(MercuryTestMode mode, out string localizedReason)
        {
            // default implementation says that all modes are legal to run
            localizedReason = "";

            return true;
        }


        /// <summary>
        /// Only one segment case is rejected: an air-cool segment on a pressure cell.
        /// </summary>
        public override bool CanRunSegment(InstrumentItemSegment segment, out string localizedReason)
        {
            localizedReason = "";

            // Both the segment id and the MercuryAirCoolSegment type must match. Another segment
            // class carrying the AIRCOOL_SEG id is allowed.
            if (segment.Id == (uint)DscSpecificSegmentId.AIRCOOL_SEG && (FEP as DSCFEPNode).CellType == CellTypes.DscPressure
                 && segment is MercuryAirCoolSegment)
            {
                localizedReason = Resources.AirCoolNotSupportedOnPressureCell;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only one pan type case is rejected: High Volume pans under T4P heat flow.
        /// </summary>
        public override bool CanRunPanType(MercuryPanTypesEnum panType, out string localizedReason)
        {
            localizedReason = "";


            // Only plain T4P is tested, so High Volume pans are still accepted under T4P_Res or
            // T1.
            if ((DscCortex.HeatFlowType == MercuryHeatFlowType.T4P) && (panType == MercuryPanTypesEnum.HighVolume))
            {
                localizedReason = Resources.HighVolumePanTypeNotValidInT4PHeatFlow;
                return false;
            }

            return true;
        }

        #endregion

        #region Construction

        /// <summary>
        /// Constructor that accepts injected Comms interface
        /// </summary>
        /// <param name="comms">the IMercuryCommsEx object to use to talk to the instrument</param>
        public DSCInstrument(IMercuryCommsEx comms) : base(comms)
        {
            // Runs after the base constructor, which receives the injected comms object.
            Initialize();
        }

        /// <summary>
        /// Default constructor that creates an instance of the IMercuryCommsEx interface to use
        /// </summary>
        public DSCInstrument() : base()
        {
            // Same setup as the injecting constructor; only the comms source differs.
            Initialize();
        }

        /// <summary>
        /// Installs the DSC limits and settings objects. It also sets the application-wide segment
        /// factory to this instance, so the most recently constructed DSCInstrument is the one that
        /// CreateSegmentForId is called on.
        /// </summary>
        private void Initialize()
        {
            // set the instrument's limits implementation object
            Limits = new DSCInstrumentLimits(this);

            // set the instrument's settings object
            Settings = new DSCInstrumentSettings();

            // set the segment factory for the app (to handle instrument segments)
            InstrumentItemSegmentFactorySingleton.SegmentFactory = this;

            // Subscribing here means every constructed instance reloads settings on each
            // transition to Connected.
            ConnectionStateChanged += DSCInstrument_ConnectionStateChanged;
        }

        /// <summary>
        /// Only the Connected state triggers any work; all other states are ignored.
        /// </summary>
        private void DSCInstrument_ConnectionStateChanged(MercuryDeviceSupport.InstrumentConnectionState newState)
        {
            if (newState == MercuryDeviceSupport.InstrumentConnectionState.Connected)
            {
                // Loading runs on a background task the handler does not wait for, so Settings may
                // be replaced after the event has returned.
                Task.Factory.StartNew(() =>
                {
                    // When LoadSettingsFile reports failure, fresh DSC defaults replace the
                    // current settings instead of keeping whatever was loaded before.
                    if (!LoadSettingsFile())
                    {
                        Settings = new DSCInstrumentSettings();
                    }
                });
            }
        }

        /// <summary>
        /// Derived multi-sample classes override this to switch the temperature signal, the
        /// manufacturing signal list and the autosampler node created in InitializeDefinitions.
        /// </summary>
        public virtual bool IsMultiSample { get { return false; } }
            #endregion

        #region Initialization Methods

        /// <summary>
        /// Fixed internal type name, unlike the localized GetInstrumentTypeUserString.
        /// </summary>
        public override string InstrumentTypeName
        {
            get { return "Mercury DSC"; }
        }

        /// <summary>
        /// initializes the instrument status, command, and node objects. must be implemented in derived class
        /// </summary>
        protected override void InitializeDefinitions()
        {
            // The base definitions are registered first, and the DSC status and command
            // definitions are appended after them.
            base.InitializeDefinitions();

            // Each status definition pairs a name with a prototype status object; all five here
            // use the same uint.MaxValue and true arguments.
            StatusDefinitions.Add(new StatusDefinition("DSCFEPCriticalStatus",
                                                        new DSCFEPCriticalStatus(),
                                                        uint.MaxValue,
                                                        true
                                                        ));
            StatusDefinitions.Add(new StatusDefinition("DSCFCMRmsPowerStatus",
                                                        new DSCFCMRmsPowerStatus(),
                                                        uint.MaxValue,
                                                        true));
            StatusDefinitions.Add(new StatusDefinition("DSCFCMBoardStatus",
                                                        new DSCFCMBoardStatus(),
                                                        uint.MaxValue,
                                                        true));
            StatusDefinitions.Add(new StatusDefinition("DSCFCMCurrentAndVoltageReadingsStatus",
                                                        new DSCFCMCurrentAndVoltageReadingsStatus(),
                                                        uint.MaxValue,
                                                        true));
            StatusDefinitions.Add(new StatusDefinition("DSCFCMSStateStatus",
                                                        new DSCFCMSStateStatus(),
                                                        uint.MaxValue,
                                                        true));

            // Dispatch definitions send a command and expect either an empty response object or
            // none (null). Exchange definitions pair the command with a response prototype to be
            // filled. Every definition here uses a ResponseTimeout of 10000.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                        "DSCCmdGDMSetSampleGasInputAction",
                                                         new DSCCmdGDMSetSampleGasInputAction(),
                                                         new MercuryEmptyResponse(),
                                                         (uint)DSCCommandIds.SETSOURCEONEGASTYPE,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // The GDM gas-type commands are the only ones here registered with a concrete command
            // id; the rest use uint.MaxValue.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                        "DSCCmdGDMSetSourceTwoGasTypeAction",
                                                         new DSCCmdGDMSetSourceTwoGasTypeAction(),
                                                         new MercuryEmptyResponse(),
                                                         (uint)DSCCommandIds.SETSOURCETWOGASTYPE,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // Uses the same class as the CommandSetProcedure procedure type built in
            // GetProcedureOfType, with no response prototype.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetProcedureAction",
                                                         new DSCCmdSetProcedureAction(false),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // The get-procedure exchange uses a DSCCmdGetProcedureAction instance both as the
            // command and as the response prototype.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                        "DSCCmdGetProcedureAction",
                                                         new DSCCmdGetProcedureAction(true),
                                                         new DSCCmdGetProcedureAction(true),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // From here the calibration data commands come in Get/Set pairs: each Get is an
            // Exchange with a matching response type, and each Set is a Dispatch with no response.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                        "DSCCmdGetTZeroCalibrationCommand",
                                                         new DSCCmdGetTZeroCalibrationCommand(),
                                                         new DSCCmdGetTZeroCalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetTZeroCalibrationCommand",
                                                         new DSCCmdSetTZeroCalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetPanFactorsCommand",
                                                         new DSCCmdGetPanFactorsCommand(),
                                                         new DSCCmdGetPanFactorsResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetPanFactorsCommand",
                                                         new DSCCmdSetPanFactorsCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // Einstein constants and heat-flow type follow the same Get/Set pattern as the
            // calibration commands.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetEinsteinConstantsCommand",
                                                         new DSCCmdGetEinsteinConstantsCommand(),
                                                         new DSCCmdGetEinsteinConstantsResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetEinsteinConstantsCommand",
                                                         new DSCCmdSetEinsteinConstantsCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetHeatFlowTypeCommand",
                                                         new DSCCmdGetHeatFlowTypeCommand(),
                                                         new DSCCmdGetHeatFlowTypeResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetHeatFlowTypeCommand",
                                                         new DSCCmdSetHeatFlowTypeCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetCellConstantCalibrationCommand",
                                                         new DSCCmdGetCellConstantCalibrationCommand(),
                                                         new DSCCmdGetCellConstantCalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetCellConstantCalibrationCommand",
                                                         new DSCCmdSetCellConstantCalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // Temperature and T1 calibration tables are read and written by their own pairs,
            // matching the calibration procedures built in GetProcedureOfType.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetTemperatureCalibrationCommand",
                                                         new DSCCmdGetTemperatureCalibrationCommand(),
                                                         new DSCCmdGetTemperatureCalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetTemperatureCalibrationCommand",
                                                         new DSCCmdSetTemperatureCalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetT1CalibrationCommand",
                                                         new DSCCmdGetT1CalibrationCommand(),
                                                         new DSCCmdGetT1CalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetT1CalibrationCommand",
                                                         new DSCCmdSetT1CalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // E-curve and heat-capacity calibrations (direct and reversing) each have their own
            // Get/Set pair.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetECurveCommand",
                                                         new DSCCmdGetECurveCommand(),
                                                         new DSCCmdGetECurveResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetECurveCommand",
                                                         new DSCCmdSetECurveCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetHeatCapacityCalibrationCommand",
                                                         new DSCCmdGetHeatCapacityCalibrationCommand(),
                                                         new DSCCmdGetHeatCapacityCalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetHeatCapacityCalibrationCommand",
                                                         new DSCCmdSetHeatCapacityCalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetRevHeatCapacityCalibrationCommand",
                                                         new DSCCmdGetRevHeatCapacityCalibrationCommand(),
                                                         new DSCCmdGetRevHeatCapacityCalibrationResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetRevHeatCapacityCalibrationCommand",
                                                         new DSCCmdSetRevHeatCapacityCalibrationCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // The cooler-between-runs setting is stored on the instrument and read back through
            // this exchange.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetLeaveCoolerOnBetweenRunsCommand",
                                                         new DSCCmdGetLeaveCoolerOnBetweenRunsCommand(),
                                                         new DSCCmdGetLeaveCoolerOnBetweenRunsResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetLeaveCoolerOnBetweenRunsCommand",
                                                         new DSCCmdSetLeaveCoolerOnBetweenRunsCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // FEP E-cal and extended E-cal are registered Set first, then Get, the reverse of the
            // earlier pairs; registration order has no effect on pairing.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetFEPEcalCommand",
                                                         new DSCCmdSetFEPEcalCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetFEPEcalCommand",
                                                         new DSCCmdGetFEPEcalCommand(),
                                                         new DSCCmdGetFEPEcalResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetFEPExtendedEcalCommand",
                                                         new DSCCmdSetFEPExtendedEcalCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdGetFEPExtendedEcalCommand",
                                                         new DSCCmdGetFEPExtendedEcalCommand(),
                                                         new DSCCmdGetFEPExtendedEcalResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // The FEP cooler type can be written and read back; DSCFEPNode.CoolerType drives many
            // of the checks in this class.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                         "DSCCmdSetFEPCoolerTypeCommand",
                                                         new DSCCmdSetFEPCoolerTypeCommand(),
                                                         null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(
                                                         InstrumentCommandType.Exchange,
                                                         "DSCCmdGetFEPCoolerTypeCommand",
                                                         new DSCCmdGetFEPCoolerTypeCommand(),
                                                         new DSCCmdGetFEPCoolerTypeResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            // The LNP autofill pair closes the list and has the same shape as the other Get/Set
            // pairs.
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Exchange,
                                                         "DSCCmdLNPGetAutoFillCommand",
                                                         new DSCCmdLNPGetAutoFillCommand(),
                                                         new DSCCmdLNPGetAutoFillResponse(),
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });
            CommandDefinitions.Add(new CommandDefinition(InstrumentCommandType.Dispatch,
                                                          "DSCCmdLNPSetAutoFillCommand",
                                                          new DSCCmdLNPSetAutoFillCommand(),
                                                          null,
                                                         uint.MaxValue,
                                                         int.MaxValue)
                                { ResponseTimeout = 10000 });


            // One node per role; the LNP, DscFEP and PCA properties and the base Cortex and FEP
            // lookups find these instances by role.
            var nodeList = new List<IMercuryNode>()
                                      {
                                          new DSCCortexNode(this),
                                          new MercuryGDMNode(this),
                                          new DSCFEPNode(this),
                                          new MercuryFCMNode(this),
                                          IsMultiSample ? new DSCMultiSampleASNode(this) : new DSCASNode(this),
                                          new DscLnpNode(this),
                                          new DscPCANode(this)
                                      };
            // Replaces the node collection as a whole.
            Nodes = nodeList;
        }

        /// <summary>
        /// The id is treated as a DSC-specific segment id; eight ids map to DSC FEP command segment
        /// classes, and any other value goes to the base factory.
        /// </summary>
        public override InstrumentItemSegment CreateSegmentForId(UInt32 id)
        {
            InstrumentItemSegment ret;
            // Casting never fails, so ids outside the DSC enum simply reach the default branch.
            var specId = (DscSpecificSegmentId)id;
            switch (specId)
            {
                case DscSpecificSegmentId.EQUILIBRATE:
                    ret = new DSCCmdFEPEquilibrateSegment();
                    break;
                case DscSpecificSegmentId.ISOTHERMAL:
                    ret = new DSCCmdFEPIsothermalSegment();
                    break;
                case DscSpecificSegmentId.RAMP:
                    ret = new DSCCmdFEPRampSegment();
                    break;
                case DscSpecificSegmentId.INITIALTEMP:
                    ret = new DSCCmdFEPInitialTemperatureSegment();
                    break;
                case DscSpecificSegmentId.JUMP:
                    ret = new DSCCmdFEPJumpSegment();
                    break;
                case DscSpecificSegmentId.MODULATEDTEMPERATURE:
                    ret = new DSCCmdFEPModulateTemperatureSegment();
                    break;
                case DscSpecificSegmentId.STEP:
                    ret = new DSCCmdFEPStepSegment();
                    break;
                case DscSpecificSegmentId.INCREMENT:
                    ret = new DSCCmdFEPIncrementSegment();
                    break;
                default:
                    // The base factory decides what to build for shared or unknown ids.
                    ret = base.CreateSegmentForId(id);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Passes through the base list unchanged; the DSC-specific segments are produced only
        /// through CreateSegmentForId.
        /// </summary>
        public override List<InstrumentItemSegment> SupportedSegmentInstances { get { return base.SupportedSegmentInstances; } }

        #endregion
    }
}
