// Stand-in for the maker's CalroVex.InstrumentSupportComms assembly (not available here):
// the link between the instrument object and the device.
using System;
using System.Collections.Generic;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentSupportComms
{
    public interface IMercuryCommsEx
    {
        event Action<InstrumentConnectionState> ConnectionStateChanged;

        event Action<IMercuryStatus> StatusReceived;

        /// <summary>The instrument's settings file; null when it has none.</summary>
        byte[] SettingsFile { get; }

        bool HasNode(MercuryNodeRole role);

        void Connect();

        /// <summary>Sends a command defined under the key and answers the device's reply.</summary>
        CommsReply Exchange(string key, InstrumentItemBase request, InstrumentItemBase response);
    }

    /// <summary>The device's answer: its result and the values of the response, property by property.</summary>
    public class CommsReply
    {
        public InstrumentCommandResult Result { get; set; }

        public int ErrorCode { get; set; }

        public Dictionary<string, object> Values { get; set; } = new Dictionary<string, object>();

        /// <summary>The segments of a procedure answered: their ids and values.</summary>
        public List<Tuple<uint, Dictionary<string, object>>> Segments { get; set; }
    }
}
