// Stand-in for the maker's CalroVex.MercuryDeviceSupport assembly (not available here):
// command and status definitions, the result of a command, generic actions and gets.
using CalroVex.InstrumentSupport;

namespace CalroVex.MercuryDeviceSupport
{
    public enum InstrumentConnectionState
    {
        Disconnected,
        Connected
    }

    public enum InstrumentCommandResult
    {
        Success,
        Failed,
        NotDefined
    }

    public enum InstrumentCommandType
    {
        Dispatch,
        Exchange,
        Execution,
        Information,
        Action
    }

    public enum ConnectAs
    {
        SendReceive,
        SendOnly
    }

    /// <summary>A command sent to the instrument, with its outcome once answered.</summary>
    public class InstrumentCommand
    {
        public InstrumentCommand(IInstrumentItem request, string commandKey)
        {
            CommandKey = commandKey;
        }

        public string CommandKey { get; private set; }

        public InstrumentCommandResult Result { get; internal set; }

        public int ErrorCode { get; internal set; }

        public InstrumentItemBase Response { get; internal set; }
    }

    /// <summary>How a command is sent and what answers it.</summary>
    public class CommandDefinition
    {
        public CommandDefinition(InstrumentCommandType type, string key, InstrumentItemBase request, InstrumentItemBase response = null,
                                 uint id = uint.MaxValue, int nodeAddress = int.MaxValue)
        {
            Type = type;
            Key = key;
            Request = request;
            Response = response;
            Id = id == uint.MaxValue ? request.Id : id;
        }

        public CommandDefinition(InstrumentCommandType type, string key, InstrumentItemBase request, InstrumentItemBase response,
                                 uint id, ConnectAs connectAs, int responseTimeout)
            : this(type, key, request, response, id)
        {
            ResponseTimeout = responseTimeout;
        }

        public InstrumentCommandType Type { get; private set; }

        public string Key { get; private set; }

        public uint Id { get; private set; }

        public InstrumentItemBase Request { get; private set; }

        public InstrumentItemBase Response { get; private set; }

        public int ResponseTimeout { get; set; }
    }

    /// <summary>A status the instrument accepts.</summary>
    public class StatusDefinition
    {
        public StatusDefinition(string name, IMercuryStatus status, uint id, bool keepAsState)
        {
            Name = name;
            Status = status;
        }

        public string Name { get; private set; }

        public IMercuryStatus Status { get; private set; }
    }

    /// <summary>An action known only by its id.</summary>
    public class MercuryGenericAction : InstrumentItemBase
    {
        private readonly string _key;

        public MercuryGenericAction(uint id, string key)
        {
            Id = id;
            _key = key;
        }

        public override string Key => _key;
    }

    /// <summary>Published when the instrument has completed an action.</summary>
    public class MercuryActionStatus : MercuryStatus
    {
        public InstrumentItemBase Command { get; set; }
    }
}

namespace CalroVex.MercuryDeviceSupport.Commands
{
    /// <summary>A get known only by its id.</summary>
    public class MercuryGenericGet : InstrumentItemBase
    {
        private readonly string _key;

        public MercuryGenericGet(uint id, string key)
        {
            Id = id;
            _key = key;
        }

        public override string Key => _key;
    }
}
