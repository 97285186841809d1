using System.Linq;
using CalroVex.InstrumentMercuryDSC;
using CalroVex.InstrumentMercuryDsc.ProcedureClasses;
using CalroVex.InstrumentMercuryTypes.Segments;
using CalroVex.InstrumentSupport;
using Xunit;

namespace CalroVex.InstrumentMercuryDsc.Tests
{
    public class ProcedureTests
    {
        [Fact]
        public void StandardRampHasEquilibrateRampAndCortexBasicSignals()
        {
            var instrument = new DSCInstrument();

            var procedure = instrument.GetProcedureOfType(MercuryProcedureType.StandardRamp, 400, -90);

            var segments = procedure.ToList();
            Assert.Equal(2, segments.Count);
            Assert.Equal(-90f, ((MercuryEquilibrateSegment)segments[0]).EquilibrateTemperature);
            var ramp = (MercuryRampSegment)segments[1];
            Assert.Equal(10f, ramp.DegreesPerMinute);
            Assert.Equal(400f, ramp.FinalTemperature);
            Assert.Equal(SignalLists.FundamentalListCommon, procedure.SignalSection);
        }
    }
}
