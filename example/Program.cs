/*
 * Sets up canned answers on the device object for five commands, builds the instrument over it and
 * connects. It then waits for node initialization and the cell type, publishes a tray status and
 * prints what was read. Finally it prints a standard ramp procedure built from the temperature
 * limits and whether the instrument can run. The answers and the handler come before Connect, so
 * reads made while connecting find them.
 */
using System;
using System.Linq;
using System.Threading;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryTypes.Statuses;
using CalroVex.InstrumentMercuryTypesDsc.Actions.Commands.FEP;
using CalroVex.InstrumentSupport;
using CalroVex.InstrumentSupportComms;

namespace CalroVex.InstrumentMercuryDsc.Example
{
    /// <summary>
    /// Does the host application's part: creates the instrument on the device stand-in, connects it,
    /// waits for its nodes to read their values and prints what the instrument read and offers.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var device = new DscDeviceStandIn();
            device.Answer("DSCCmdGetFEPCoolerTypeCommand", "CoolerType", MercuryCoolerTypeEnum.RCSLN2);
            device.Answer("DSCCmdGetFEPCellInfoCommand", "CellType", CellTypes.DscStandard);
            device.Answer("DSCCmdGetFEPCellInfoCommand", "CellSerialNumber", "DSC1-0042");
            device.Answer("DSCCmdGetHeatFlowTypeCommand", "HeatFlowType", MercuryHeatFlowType.T1);
            device.Answer("DSCCmdGetFEPStandbyTemperatureCommand", "StandbyTemp", 40f);

            var instrument = new DSCInstrument(device);
            var cellRead = new ManualResetEventSlim();
            // The handler is attached before Connect so a CellType change raised while connecting
            // is not missed.
            instrument.DscFEP.PropertyChanged += (sender, e) => { if (e.PropertyName == "CellType") cellRead.Set(); };

            instrument.Connect();
            // Offline nodes are skipped, so only online ones must report initialized; after 5000
            // ms SpinUntil returns false, which is ignored.
            SpinWait.SpinUntil(() => instrument.Nodes.All(n => !n.IsOnline || n.IsInitialized), 5000);
            // On timeout Wait returns false and the run continues, so the cell lines may print
            // unread values.
            cellRead.Wait(5000);
            device.Publish(new MercuryASStatus { TrayPresent = true });

            Console.WriteLine("Instrument:        " + instrument.InstrumentTypeName);
            Console.WriteLine("Heat flow type:    " + instrument.DscCortex.HeatFlowType + " (licensed " + instrument.DscCortex.LicensedHeatFlowType + ")");
            Console.WriteLine("Cooler:            " + instrument.DscFEP.CoolerType);
            Console.WriteLine("Cell:              " + instrument.DscFEP.CellType + " " + instrument.DscFEP.CellSerialNumber);
            Console.WriteLine("Standby:           " + instrument.GetIdleTemperature() + " °C");
            Console.WriteLine("Limits:            " + instrument.Limits.MinTemperature + " .. " + instrument.Limits.MaxTemperature + " °C");

            var procedure = instrument.GetProcedureOfType(MercuryProcedureType.StandardRamp, instrument.Limits.MaxTemperature, instrument.Limits.MinTemperature);
            Console.WriteLine("Ramp procedure:");
            foreach (var segment in procedure)
            {
                // Only properties declared directly on InstrumentItemBase are excluded; properties
                // from any class above it are still listed.
                Console.WriteLine("  " + segment.GetType().Name + " " + string.Join(", ", segment.GetType().GetProperties()
                    .Where(p => p.DeclaringType != typeof(InstrumentItemBase)).Select(p => p.Name + "=" + p.GetValue(segment))));
            }

            Console.WriteLine("  signals: " + string.Join(", ", procedure.SignalSection));

            var canRun = instrument.ValidateInstrumentCanRun();
            // CanRunString is appended only when the instrument cannot run.
            Console.WriteLine("Can run:           " + canRun + (canRun ? "" : " (" + instrument.CanRunString + ")"));
        }
    }
}
