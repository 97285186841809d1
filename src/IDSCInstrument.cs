using System.ComponentModel;
using CalroVex.InstrumentMercuryDsc.Nodes;
using CalroVex.InstrumentSupport;

namespace CalroVex.InstrumentMercuryDSC
{
   /// <summary>
   /// Mercury Dsc instrument interface
   /// </summary>
   public interface IDSCInstrument : IMercuryInstrument, IMercuryInstrumentBase, INotifyPropertyChanged,
      IInstrumentItemSegmentFactory
   {

      /// <summary>
      /// Gets the Dsc Cortex
      /// </summary>
      IDSCCortexNode DscCortex { get; }

      /// <summary>
      /// Gets the lnp
      /// </summary>
      IDscLnpNode LNP { get; }

      /// <summary>
      /// Gets the pca
      /// </summary>
      IDscPcaNode PCA { get; }

      /// <summary>
      /// Gets the dsc fep
      /// </summary>
      DSCFEPNode DscFEP { get; }

      /// <summary>
      /// if the instrument is a multiholder liquid instrument
      /// </summary>
      bool IsMultiSample { get; }
   }
}
