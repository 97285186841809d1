/*
 * Derives from the PrismUtility module base, with an initialization step that does nothing.
 */
using CalroVex.PrismUtility;

namespace CalroVex.InstrumentMercuryDSC
{
   internal class Module : CalroVex.PrismUtility.Module
   {
      /// <summary>
      /// This override skips the base Initialize because it never calls base.
      /// </summary>
      public override void Initialize()
      {
      }
   }
}
