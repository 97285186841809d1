using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentSupportComms;
using CalroVex.MercuryDeviceSupport;
using Xunit;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    /// <summary>Connects instruments to the device stand-in and waits for what they do in the background.</summary>
    internal static class TestSupport
    {
        public const string Cell = "DSCCmdGetFEPCellInfoCommand";
        public const string Cooler = "DSCCmdGetFEPCoolerTypeCommand";
        public const string Gas = "DSCCmdGetPressureGasTypeCommand";
        public const string HeatFlow = "DSCCmdGetHeatFlowTypeCommand";
        public const string PcaEnabled = "DSCCmdPCAGetEnabledAction";

        /// <summary>Waits until the condition holds; fails after five seconds.</summary>
        public static void Eventually(Func<bool> condition, string what = "condition")
        {
            // Polls every 10 ms. A condition that never holds ends in a failed assertion after
            // 5000 ms.
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.ElapsedMilliseconds < 5000, "timed out waiting for " + what);
                Thread.Sleep(10);
            }
        }

        /// <summary>Connects the instrument and waits until its online nodes have read their values.</summary>
        public static T Connected<T>(T instrument) where T : DSCInstrument
        {
            // Only works on instruments built on DscDeviceStandIn; anything else throws
            // InvalidCastException here.
            var device = (DscDeviceStandIn)instrument.Comms;
            instrument.Connect();
            // Offline nodes are skipped; waiting on them would always time out.
            Eventually(() => instrument.Nodes.All(n => !n.IsOnline || n.IsInitialized), "node init");
            // the FEP reads its values in the background after its Init; its last read is the cell info
            if (instrument.FEP.IsOnline)
            {
                // The same key as Cell. Seeing it sent means the FEP's background reads have
                // reached their last step.
                Eventually(() => device.Received.Any(c => c.Key == "DSCCmdGetFEPCellInfoCommand"), "FEP init");
            }

            Thread.Sleep(50);
            return instrument;
        }

        /// <summary>A device stand-in answering the given (get key, property, value) triples.</summary>
        public static DscDeviceStandIn Device(params object[] answers)
        {
            var device = new DscDeviceStandIn();
            // Arguments come in threes. A count that is not a multiple of three throws
            // IndexOutOfRangeException, and a non-string key or property throws
            // InvalidCastException.
            for (var i = 0; i < answers.Length; i += 3)
            {
                device.Answer((string)answers[i], (string)answers[i + 1], answers[i + 2]);
            }

            return device;
        }

        /// <summary>A connected instrument on a device answering the triples, its autosampler tray in place.</summary>
        public static DSCInstrument Connect(params object[] answers)
        {
            var instrument = Connected(new DSCInstrument(Device(answers)));
            // Published after connecting, so tray presence is in place before the test starts.
            Stand(instrument).Publish(new MercuryASStatus { TrayPresent = true });
            return instrument;
        }

        public static DscDeviceStandIn Stand(DSCInstrument instrument)
        {
            return (DscDeviceStandIn)instrument.Comms;
        }

        public static int Count(DscDeviceStandIn device, string key)
        {
            return device.Received.Count(c => c.Key == key);
        }

        /// <summary>Makes both changes before either send runs; the device refuses the first send and accepts the second.</summary>
        public static void RefuseTheFirstOfTwo(DscDeviceStandIn device, string key, Action first, Action second)
        {
            device.Fail(key, InstrumentCommandResult.Failed, 1);
            var sends = new ConcurrentExclusiveSchedulerPair();
            // Task.Factory inside this task uses the current scheduler, the exclusive one. So the
            // reset to Success cannot run before second() returns, and it queues after the first
            // send and before the second.
            new TaskFactory(sends.ExclusiveScheduler).StartNew(() =>
            {
                first();
                Task.Factory.StartNew(() => device.Fail(key, InstrumentCommandResult.Success, 0));
                second();
            }).Wait();
            // Drains the queued sends before returning, so callers see both sends' results.
            sends.Complete();
            sends.Completion.Wait();
        }
    }
}
