using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
   /// <summary>
   /// Mercury Dsc Pca Interface
   /// </summary>
   public interface IDscPcaNode : IMercuryNode
   {
      /// <summary>
      /// Toggle the PCA Shutter
      /// </summary>
      void ToggleShutter();

      /// <summary>
      /// Gets or Sets  enabled state
      /// </summary>
      bool IsEnabled { get; set; }

      /// <summary>
      /// Gets if alarm is on
      /// </summary>
      bool IsAlarmOn { get; }

      /// <summary>
      /// Gets if lamp is on
      /// </summary>
      bool IsLampOn { get; }

      /// <summary>
      /// Gets if shutter is open
      /// </summary>
      bool IsShutterOpen { get; }

      /// <summary>
      /// Gets if shutter is home
      /// </summary>
      bool IsShutterHome { get; }

      /// <summary>
      /// Gets if lamps is ready
      /// </summary>
      bool IsLampReady { get; }

      /// <summary>
      /// Gets if front panel is locked
      /// </summary>
      bool IsFrontPanelLocked { get; }

      /// <summary>
      /// Gets a value indicating whether PCA is in calibration
      /// </summary>
      bool IsInCalibration { get; }

      /// <summary>
      /// Gets if exposure is in fault
      /// </summary>
      bool IsExposureInFault { get; }

      /// <summary>
      /// Gets if PCA is available
      /// </summary>
      bool IsAvailable { get; }

      /// <summary>
      /// Does a manual PCA available check
      /// </summary>
      void ManuallyInitialize();

      /// <summary>
      /// Gets or sets whether or not to use a third party PCA (or power supply)
      /// </summary>
      bool UseThirdPartyPCA { get; set; }
   }
}
