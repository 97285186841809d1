using System.ComponentModel;
using CalroVex.InstrumentMercuryTypesDsc;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.CORTEX;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
   /// <summary>
   /// Mercury Dsc Cortex Interface
   /// </summary>
   public interface IDSCCortexNode : IMercuryCortex, INotifyPropertyChanged, ICortexSignalSelection
   {
      /// <summary>
      /// Gets or sets the exotherm detection direction
      /// </summary>
      MercuryExothermDirectionEnum ExothermDirection { get; set; }

      /// <summary>
      /// Gets or sets the SecondaryPurge state when the Lid is open
      /// </summary>
      MercurySecondaryPurgeWhenLidOpenEnum SecondaryPurgeWhenLidOpen { get; set; }

      /// <summary>
      /// When 'ON' the Cooler is left on between runs
      /// </summary>
      MercuryLeaveCoolerOnBetweenRunsEnum LeaveCoolerOnBetweenRuns { get; set; }

      /// <summary>
      /// Used to turn the cooler on.  BUT its only useful during FIDAS
      /// </summary>
      bool CoolerOn { get; set; }

      /// <summary>
      /// Gets or sets if the cortex should turn the cooler off on experiment end when an error occured
      /// </summary>
      bool TurnOffCoolerOnExperimentEndInError { get; set; }

      /// <summary>
      /// Gets or sets if the mc4 is licensed for long or extended heat flow
      /// </summary>
      MercuryHeatFlowType HeatFlowType { get; set; }

      /// <summary>
      /// Gets if the 'Current License' of the MC4 the is licensed for long or extended heat flow
      /// </summary>
      MercuryHeatFlowType LicensedHeatFlowType { get; }

      /// <summary>
      /// Gets or sets the T1 Correction mode.
      /// </summary>
      /// <value>The T1 correction mode.</value>
      T1CorrectionModeEnum T1CorrectionMode { get; set; }

      /// <summary>
      /// Gets or sets if the Dsc should wait for the cooler to get ready before starting a run
      /// </summary>
      /// <value>The wait for cooler readiness.</value>
      bool WaitForCoolerReadiness { get; set; }

      /// <summary>
      /// Gets or sets the selected pressure cell heat capacity gas type for the run.
      /// </summary>
      /// <value>The type of the selected pressure cell gas.</value>
      DscPressureGasTypesEnum SelectedPressureCellGasType { get; set; }
      /// <summary>
      /// Gets or sets if the camera (Hfm's fid signal) is enabled
      /// </summary>
      bool CameraEnabled { get; set; }

      /// <summary>
      /// Set filter constants for delta t signals: Hea and Hfm
      /// </summary>
      /// <param name="command">Command holding the signal, sampling rate, filter section index, filter type and constant values</param>
      bool SetFilterConstants(DSCCmdSetDeltaTFilterSignalCommand command);

      /// <summary>
      /// Gets previously saved filter for a particular signal (and corresponding sampling rate), filter type, filter section index and coefficient values 
      /// </summary>
      /// <param name="signal">Signal Id: Hea/Hfm</param>
      DSCCmdGetDeltaTFilterSignalResponse GetFilterConstants(DSCSignalIds signal);
   }
}
