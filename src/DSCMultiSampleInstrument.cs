using CalroVex.InstrumentSupportComms;

namespace CalroVex.InstrumentMercuryDSC
{
    /// <summary>
    /// This class models the multi-sample DSC instrument (the DSC with the 3 sample position tray)
    /// </summary>
    public class DSCMultiSampleInstrument : DSCInstrument
    {
        /// <summary>
        /// Constructor that accepts injected Comms interface
        /// </summary>
        /// <param name="comms">the IMercuryCommsEx object to use to talk to the instrument</param>
        public DSCMultiSampleInstrument(IMercuryCommsEx comms) : base(comms)
        {
        }

        /// <summary>
        /// The multi-sample instrument is a multi holder instrument
        /// </summary>
        public override bool IsMultiSample { get { return true; } }
    }
}
