using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc.Statuses;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
   /// <summary>
   /// Mercury Dsc Autosampler Interface
   /// </summary>
   public interface IDSCAutoSampler : IMercuryReferenceAutoSampler, IMercuryAutoSampler, IMercuryNode
   {
      /// <summary>
      /// Gets or sets the lid status
      /// </summary>
      MercuryMoveLidState LidStatus { get; set; }

      /// <summary>
      /// Gets User Autosampler calibration points
      /// </summary>
      AutoSamplerPositionData UserCalibrationPoints { get; }

      /// <summary>
      /// Apply Mfg Default Locations to User Calibration locations
      /// </summary>
      /// <returns>True if Successful</returns>
      bool ApplyMfgDefaultsToUserCalibration();

      /// <summary>
      /// Apply cal pts to the current user cal points
      /// </summary>
      /// <param name="points">The points.</param>
      /// <returns>true if operation is successful</returns>
      bool ApplyCalPointsToUserCalibration(AutoSamplerPositionData points);

      /// <summary>
      /// Gets User Multi Autosampler calibration points
      /// </summary>
      DscMultiSampleAutoSamplerPositionData UserMultiSampleCalibrationPoints { get; }

      /// <summary>
      /// Apply cal pts to the current user multi cal points
      /// </summary>
      /// <param name="points">The points.</param>
      /// <returns>true if operation is successful</returns>
      bool ApplyCalPointsToUserCalibration(DscMultiSampleAutoSamplerPositionData points);


      /// <summary>
      /// Gets the extended autosampler status
      /// </summary>
      DscASExtendedStatus ExtendedStatus { get; }

      /// <summary>
      /// Gets the autosampler status
      /// </summary>
      MercuryASStatus AsStatus { get; }

      /// <summary>
      /// Gets or sets the autosampler service status
      /// </summary>
      DscASamplerServiceStatus ServiceStatus { get; set; }
   }
}
