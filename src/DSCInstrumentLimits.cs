/*
 * Works out the temperature range a DSC instrument may use, based on its front-end node's cooler
 * and cell type, the cortex node's pressure gas, lid and camera settings, and whether the PCA node
 * is enabled. The constructor sets wide starting limits and subscribes to the PCA node's property
 * changes. A change to PCA IsEnabled or to cortex CameraEnabled recomputes the limits on a
 * separate task through UpdateLimits. UpdateLimits narrows the range step by step with Math.Max
 * and Math.Min, refreshes MaxServiceTemperature from GetMaxServiceUserTemperature, and raises a
 * change notification only when min or max moved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentMercury;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryDsc.Nodes;
using Actions = CalroVex.InstrumentMercuryTypesDsc.Actions;

namespace CalroVex.InstrumentMercuryDSC
{
    public class DSCInstrumentLimits : MercuryInstrumentLimits
    {
        public DSCInstrumentLimits(IMercuryInstrument instrument)
            : base(instrument)
        {
            // These starting values hold until UpdateLimits runs and recomputes them from node
            // state.
            base.MinTemperature = -180;
            base.MaxTemperature = 725;
            base.MaxServiceTemperature = 725f;

            ((DSCInstrument)_instrument).PCA.PropertyChanged += PCA_PropertyChanged;
        }

        /// <summary>
        /// The property name is tested inside the task, so every PCA notification starts a task,
        /// but only an IsEnabled change leads to a recompute.
        /// </summary>
        void PCA_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                if (e.PropertyName == "IsEnabled")
                {
                    UpdateLimits();
                }
            });
        }

        /// <summary>
        /// The base handler sees every cortex change first; CameraEnabled also triggers a recompute
        /// here, because the glass-lid cap below depends on it.
        /// </summary>
        protected override void Cortex_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.Cortex_PropertyChanged(sender, e);

            Task.Factory.StartNew(() =>
            {
                if (e.PropertyName == "CameraEnabled")
                {
                    UpdateLimits();
                }
            });
        }

        /// <summary>
        /// Updates instrument limits...
        /// NOTE: this logic should be replicated for user programs!!
        /// </summary>
        protected override void UpdateLimits()
        {
            // Each node is found by its role in a list snapshot of the instrument's nodes, fresh
            // on every call.
            var fep = ((DSCInstrument)_instrument).Nodes.ToList().Find(n => n.Role == MercuryNodeRole.FEP) as DSCFEPNode;
            var cortex = ((DSCInstrument)_instrument).Nodes.ToList().Find(n => n.Role == MercuryNodeRole.CORTEX) as DSCCortexNode;
            var PCA = ((DSCInstrument)_instrument).Nodes.ToList().Find(x => x.Role == MercuryNodeRole.PCA) as DscPCANode;

            // These defaults stay when the cooler type matches none of the cases below.
            float temp_max = 725;
            float temp_min = -180;

            //BASED ON COOLER
            switch (fep.CoolerType)
            {
                // The cooler sets both bounds outright; for example, RCSLF gives -40 to 400.
                case MercuryCoolerTypeEnum.Ambient:
                    temp_min = 20f;
                    temp_max = 725f;
                    break;
                case MercuryCoolerTypeEnum.RCSLF:
                    temp_min = -40;
                    temp_max = 400;
                    break;
                case MercuryCoolerTypeEnum.RCSLN2:
                    temp_min = -90;
                    temp_max = 550;
                    break;
                case MercuryCoolerTypeEnum.SCALF:
                    temp_min = -120;
                    temp_max = 400;
                    break;
                case MercuryCoolerTypeEnum.SCAN2:
                    temp_min = -180;
                    temp_max = 550;
                    break;
                case MercuryCoolerTypeEnum.RCSLCO2:
                    temp_min = -180;
                    temp_max = 550;
                    break;

            }
            //BASED ON CELL TYPE
            switch (fep.CellType)
            {
                // The cell type can only tighten the range, using Max on min and Min on max. RCSLF
                // with a standard cell keeps -40 to 400.
                case Actions.Commands.FEP.CellTypes.DscStandard:
                    temp_min = Math.Max(temp_min, -180);
                    temp_max = Math.Min(temp_max, 725);
                    break;
                case Actions.Commands.FEP.CellTypes.Unknown:
                    temp_min = Math.Max(temp_min, -180);
                    temp_max = Math.Min(temp_max, 725);
                    break;
                // For a pressure cell, the maximum also depends on the gas selected on the cortex
                // node. SCAN2 (-180 to 550) with Hydrogen gives Min(550, 350) = 350.
                case Actions.Commands.FEP.CellTypes.DscPressure:
                    temp_min = Math.Max(temp_min, -180);
                    switch (cortex.SelectedPressureCellGasType)
                    {
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Air:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Helium:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Argon:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Nitrogen:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.CO2:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Unspecified:
                            temp_max = Math.Min(temp_max, 550);
                            break;
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Hydrogen:
                        case Actions.Commands.CORTEX.DscPressureGasTypesEnum.Weight:
                            temp_max = Math.Min(temp_max, 350);
                            break;
                        default :
                            temp_max = Math.Min(temp_max, 725);
                            break;
                    }
                    break;
                // Every cooler path leaves temp_max at 725 or below, so Min with 1195 keeps the
                // cooler value and only the -180 floor applies.
                case Actions.Commands.FEP.CellTypes.TGA:
                    temp_min = Math.Max(temp_min, -180);
                    temp_max = Math.Min(temp_max, 1195);
                    break;
            }

            //BASED ON LID TYPE
            float temp_max_lid = 725;
            // The lid bounds start at the widest range, so they constrain nothing unless the
            // glass-lid condition below holds.
            float temp_min_lid = -180;
            if (cortex.CameraEnabled == false && cortex.LidType == MercuryLidTypeEnum.GlassLid && cortex.CameraEnabled == false)
            {
                temp_min_lid = -180;
                temp_max_lid = 400;
            }

            // Worked example: Ambient cooler (20 to 725), standard cell, glass lid and camera off
            // give 20 to 400.
            var max = Math.Min(temp_max, temp_max_lid);
            var min = Math.Max(temp_min, temp_min_lid);

            // An enabled PCA clamps the range further to -50 to 250, so the example above becomes
            // 20 to 250.
            if (PCA.IsEnabled)
            {
                max = Math.Min(max, 250);
                min = Math.Max(min, -50);
            }

            // The service maximum is refreshed on every call, whether or not min and max change
            // below.
            base.MaxServiceTemperature = GetMaxServiceUserTemperature();

            // The float comparison is exact; a null property name signals, by the
            // INotifyPropertyChanged convention, that all properties may have changed.
            if (!(max.Equals(base.MaxTemperature)) || !(min.Equals(base.MinTemperature)))
            {
                base.MaxTemperature = max;
                base.MinTemperature = min;
                base.RaisePropertyChanged(null);
            }
        }

        /// <summary>
        /// Uses the same node lookups as UpdateLimits but returns only an upper bound. For pressure
        /// cells the cooler is skipped and gas is not considered, so a pressure cell with Hydrogen
        /// gets a service maximum of 725 before the lid and PCA caps, while UpdateLimits gives 350.
        /// </summary>
        protected override float GetMaxServiceUserTemperature()
        {
            float temp_max = 725;
            var fep = ((DSCInstrument)_instrument).Nodes.ToList().Find(n => n.Role == MercuryNodeRole.FEP) as DSCFEPNode;
            var cortex = ((DSCInstrument)_instrument).Nodes.ToList().Find(n => n.Role == MercuryNodeRole.CORTEX) as DSCCortexNode;
            var PCA = ((DSCInstrument)_instrument).Nodes.ToList().Find(x => x.Role == MercuryNodeRole.PCA) as DscPCANode;

            //BASED ON COOLER
            if (fep.CellType != Actions.Commands.FEP.CellTypes.DscPressure)
            {
                // Outside pressure cells, the cooler sets the maximum, with the same values
                // UpdateLimits uses.
                switch (fep.CoolerType)
                {
                    case MercuryCoolerTypeEnum.Ambient:
                        temp_max = 725;
                        break;
                    case MercuryCoolerTypeEnum.RCSLF:
                        temp_max = 400;
                        break;
                    case MercuryCoolerTypeEnum.RCSLN2:
                        temp_max = 550;
                        break;
                    case MercuryCoolerTypeEnum.SCALF:
                        temp_max = 400;
                        break;
                    case MercuryCoolerTypeEnum.SCAN2:
                    case MercuryCoolerTypeEnum.RCSLCO2:
                        temp_max = 550;
                        break;
                }
            }

            //BASED ON CELL TYPE
            switch (fep.CellType)
            {
                case Actions.Commands.FEP.CellTypes.DscStandard:
                    temp_max = Math.Min(temp_max, 725);
                    break;
                case Actions.Commands.FEP.CellTypes.Unknown:
                    temp_max = Math.Min(temp_max, 725);
                    break;
                case Actions.Commands.FEP.CellTypes.DscPressure:
                    // With pressureMax at 725, temp_max stays 725 for pressure cells, because the
                    // cooler step was skipped.
                    float pressureMax = 725;
                    temp_max = Math.Min(temp_max, pressureMax);
                    break;
                case Actions.Commands.FEP.CellTypes.TGA:
                    temp_max = Math.Min(temp_max, 1195);
                    break;
            }

            // A glass lid with the camera off caps the service maximum at 400, matching the lid
            // step in UpdateLimits.
            float lidMaxTemp = 725;
            //BASED ON LID TYPE
            if (cortex.CameraEnabled == false && cortex.LidType == MercuryLidTypeEnum.GlassLid && cortex.CameraEnabled == false)
            {
                lidMaxTemp = 400;
            }

            var max = Math.Min(temp_max, lidMaxTemp);

            // An enabled PCA caps the service maximum at 250, as in UpdateLimits.
            if (PCA.IsEnabled)
            {
                max = Math.Min(max, 250);
            }

            return max;
        }

        /// <summary>
        /// Removes the PCA handler while the instrument reference is still set, then hands off to
        /// the base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (_instrument != null)
            {
                ((DSCInstrument)_instrument).PCA.PropertyChanged -= PCA_PropertyChanged;
            }
            base.Dispose();
        }
    }
}
