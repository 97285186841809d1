using System;

namespace CalroVex.InstrumentMercuryDsc.Nodes
{
   /// <summary>
   /// Interface definition for the multicell autosampler
   /// </summary>
   public interface IMultiDSCAutoSampler : IDSCAutoSampler
   {
      /// <summary>
      /// Gets the location on the sensor to return the sample B "empty" pan to
      /// </summary>
      int SampleBReturnLocation { get; }

      /// <summary>
      /// Gets the location on the sensor to return the sample C "empty" pan to
      /// </summary>
      int SampleCReturnLocation { get; }

      /// <summary>
      /// Initiates the load sequence for transferring a single pan from tray to the sensor
      /// </summary>
      /// <param name="trayLocation">The sample carrier index in the tray</param>
      /// <param name="sensorLocation">The sensor index that the transfer should occur to</param>
      /// <param name="closeLidAtEnd">Indicates whether or not the lid should be closed at the end</param>
      /// <param name="onCompletion">The callback, which is called upon compleation of the command</param>
      /// <returns>true if the transfer was initiated otherwise false</returns>
      bool LoadPan(int trayLocation, int sensorLocation, bool closeLidAtEnd, Action<bool> onCompletion = null);

      /// <summary>
      /// Initiates the unload sequence for transferring a pan from the sensor to the tray
      /// </summary>
      /// <param name="sensorLocation">The sensor index that the transfer should occur from</param>
      /// <param name="trayLocation">The tray index with the transfer should occur to</param>
      /// <param name="onCompletion">The callback, which is called upon compleation of the command</param>
      /// <param name="closeLid">Indicates whether or not the lid should be closed at the end</param>
      /// <returns>true if the transfer was initiated otherwise false</returns>
      bool UnloadPan(int sensorLocation, int trayLocation, Action<bool> onCompletion = null, bool closeLid = true);
   }
}
