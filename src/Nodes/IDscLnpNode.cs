using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
   /// <summary>
   /// Mercury LNP5 Interface
   /// </summary>
   public interface IDscLnpNode : IMercuryNode
   {
      /// <summary>
      /// Gets if autofill is enabled
      /// </summary>
      bool AutoFillEnabled { get; }

      /// <summary>
      /// Gets percentage which when crossed, should initiate fill
      /// </summary>
      float AutoFillTriggerPercent { get; }

      /// <summary>
      /// Gets a value indicating whether the pump is on
      /// </summary>
      bool PumpOn { get; }

      /// <summary>
      /// Gets a value indicating whether the pump is filling
      /// </summary>
      bool PumpFilling { get; }

      /// <summary>
      /// Gets the tank level in percentage
      /// </summary>
      float TankLevel { get; }

      /// <summary>
      /// Gets LNP Status
      /// </summary>
      DSCLNPStatus Status { get; }

      /// <summary>
      /// Gets or sets if a run should be prevented when the level is below 5%.
      /// </summary>
      bool PreventRunIfLessThan5Percent { get; set; }

      /// <summary>
      /// Set tank level as empty
      /// </summary>
      void SetTankLevelAsEmpty();

      /// <summary>
      /// Set tank level as full
      /// </summary>
      void SetTankLevelAsFull();

      /// <summary>
      /// Sets the pump to fill
      /// </summary>
      /// <param name="fill">True to set Pump to fill</param>
      void SetPumpFill(bool fill);

      /// <summary>
      /// Turn the pump on/off
      /// </summary>
      /// <param name="on">True to turn on</param>
      void TurnOnOffPump(bool on);

      /// <summary>
      /// Set the Auto filling
      /// </summary>
      /// <param name="on">true to turn on</param>
      /// <param name="percentTrigger">trigger percent</param>
      void SetAutoFill(bool on, float percentTrigger);

      /// <summary>
      /// Initiates full calibration
      /// </summary>
      void InitiateFullCalibration();

      /// <summary>
      /// Sets the full counts
      /// </summary>
      /// <param name="counts">Counts received from full calibration</param>
      void SetFullCounts(int counts);

      /// <summary>
      /// Sets the empty coutns
      /// </summary>
      /// <param name="counts">Counts received from empty calibration</param>
      void SetEmptyCounts(int counts);
   }
}
