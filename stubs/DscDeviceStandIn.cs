// Stand-in for the DSC instrument itself (the device is not here): a plain in-process device behind
// IMercuryCommsEx that does no physics. What a set command sends is what the matching get (same name,
// Get for Set) answers afterwards, property by property; it records what it receives, can be made to fail
// a named command, says which nodes it has, publishes statuses and action completions on request, holds the
// settings file, keeps one set of autosampler calibration points per CalibrationSet and the last procedure sent.
using System;
using System.Collections.Generic;
using System.Linq;
using CalroVex.InstrumentMercuryTypes.Actions.Commands.AutoSampler;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.AutoSampler;
using CalroVex.InstrumentSupport;
using CalroVex.MercuryDeviceSupport;

namespace CalroVex.InstrumentSupportComms
{
    public class DscDeviceStandIn : IMercuryCommsEx
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, Dictionary<string, object>> _answers = new Dictionary<string, Dictionary<string, object>>();
        private readonly Dictionary<string, Tuple<InstrumentCommandResult, int>> _failures = new Dictionary<string, Tuple<InstrumentCommandResult, int>>();
        private readonly List<SentCommand> _received = new List<SentCommand>();
        private List<Tuple<uint, Dictionary<string, object>>> _procedure;

        public DscDeviceStandIn()
        {
            // the licence the device reports is the lowest until a test's own call says otherwise
            Answer("DSCCmdGetLicensedHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.Q2);
        }

        public event Action<InstrumentConnectionState> ConnectionStateChanged;

        public event Action<IMercuryStatus> StatusReceived;

        /// <summary>The nodes the device has; all of them unless the caller removes some.</summary>
        public HashSet<MercuryNodeRole> Nodes { get; } = new HashSet<MercuryNodeRole>((MercuryNodeRole[])Enum.GetValues(typeof(MercuryNodeRole)));

        public byte[] SettingsFile { get; set; }

        public Dictionary<CalibrationSet, AutoSamplerPositionData> CalibrationPoints { get; } = new Dictionary<CalibrationSet, AutoSamplerPositionData>();

        public Dictionary<CalibrationSet, DscMultiSampleAutoSamplerPositionData> MultiSampleCalibrationPoints { get; } = new Dictionary<CalibrationSet, DscMultiSampleAutoSamplerPositionData>();

        /// <summary>The commands received, in order, with their values.</summary>
        public IReadOnlyList<SentCommand> Received
        {
            get { lock (_lock) { return _received.ToList(); } }
        }

        public bool HasNode(MercuryNodeRole role)
        {
            return Nodes.Contains(role);
        }

        /// <summary>Gives the get of that name the value it answers for the property.</summary>
        public void Answer(string getKey, string property, object value)
        {
            lock (_lock)
            {
                Store(getKey, new Dictionary<string, object> { { property, value } });
            }
        }

        /// <summary>Makes the command of that name answer the result and error code; Success lets it work again.</summary>
        public void Fail(string key, InstrumentCommandResult result, int errorCode)
        {
            lock (_lock)
            {
                _failures[key] = Tuple.Create(result, errorCode);
            }
        }

        public void Connect()
        {
            ConnectionStateChanged?.Invoke(InstrumentConnectionState.Connected);
        }

        public void Publish(IMercuryStatus status)
        {
            StatusReceived?.Invoke(status);
        }

        /// <summary>Publishes the completion of the action with that id.</summary>
        public void CompleteAction(uint actionId)
        {
            Publish(new MercuryActionStatus { Command = new MercuryGenericAction(actionId, "GenericAction") });
        }

        public CommsReply Exchange(string key, InstrumentItemBase request, InstrumentItemBase response)
        {
            lock (_lock)
            {
                var values = InstrumentItemBase.ValuesOf(request);
                _received.Add(new SentCommand(key, request.Id, values));

                Tuple<InstrumentCommandResult, int> failure;
                if (_failures.TryGetValue(key, out failure) && failure.Item1 != InstrumentCommandResult.Success)
                {
                    return new CommsReply { Result = failure.Item1, ErrorCode = failure.Item2 };
                }

                var reply = new CommsReply();
                var procedure = request as IMercuryProcedure;
                if (procedure != null)
                {
                    _procedure = procedure.Select(s => Tuple.Create(s.Id, InstrumentItemBase.ValuesOf(s))).ToList();
                }
                else if (!CalibrationPointsExchanged(request, reply))
                {
                    var name = request.GetType().Name;
                    var at = name.IndexOf("Set", StringComparison.Ordinal);
                    if (at >= 0)
                    {
                        Store(name.Remove(at, 3).Insert(at, "Get"), values);
                    }

                    Dictionary<string, object> answer;
                    if (_answers.TryGetValue(key, out answer))
                    {
                        reply.Values = new Dictionary<string, object>(answer);
                    }
                }

                if (response is IMercuryProcedure && _procedure != null)
                {
                    reply.Segments = _procedure.Select(s => Tuple.Create(s.Item1, new Dictionary<string, object>(s.Item2))).ToList();
                }

                return reply;
            }
        }

        private bool CalibrationPointsExchanged(InstrumentItemBase request, CommsReply reply)
        {
            var set = request as MercuryAutoSamplerSetStoredCalibrations;
            var multiSet = request as DscMultiSampleAutoSamplerSetStoredCalibrations;
            var flash = request as MercuryAutoSamplerSetActiveCalFlash;
            var get = request as MercuryAutoSamplerGetStoredCalibrations;

            if (set != null)
            {
                CalibrationPoints[set.Destination] = set.CalibrationPoints;
            }
            else if (multiSet != null)
            {
                MultiSampleCalibrationPoints[multiSet.Destination] = multiSet.CalibrationPoints;
            }
            else if (flash != null)
            {
                Activate(CalibrationPoints, flash.Destination);
                Activate(MultiSampleCalibrationPoints, flash.Destination);
            }
            else if (get != null)
            {
                reply.Values["CalibrationPoints"] = CalibrationPoints.GetValueOrDefault(get.SelectedCalSet);
            }
            else if (request is DscMultiSampleAutoSamplerGetStoredCalibrations)
            {
                reply.Values["CalibrationPoints"] = MultiSampleCalibrationPoints.GetValueOrDefault(CalibrationSet.Active);
            }
            else
            {
                return false;
            }

            return true;
        }

        private static void Activate<T>(Dictionary<CalibrationSet, T> points, CalibrationSet source)
        {
            T active;
            if (points.TryGetValue(source, out active))
            {
                points[CalibrationSet.Active] = active;
            }
        }

        private void Store(string getKey, Dictionary<string, object> values)
        {
            Dictionary<string, object> answer;
            if (!_answers.TryGetValue(getKey, out answer))
            {
                _answers[getKey] = answer = new Dictionary<string, object>();
            }

            foreach (var value in values)
            {
                answer[value.Key] = value.Value;
            }
        }
    }

    /// <summary>A command the device received: the key it was defined under, its id and its values.</summary>
    public class SentCommand
    {
        public SentCommand(string key, uint id, IReadOnlyDictionary<string, object> values)
        {
            Key = key;
            Id = id;
            Values = values;
        }

        public string Key { get; private set; }

        public uint Id { get; private set; }

        public IReadOnlyDictionary<string, object> Values { get; private set; }
    }
}
