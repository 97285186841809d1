using System;

namespace CalroVex.InstrumentMercuryDsc.Annotations
{
   /// <summary>
   /// image of <see cref="ImplicitUseKindFlags"/>
   /// </summary>
   [Flags]
   public enum ImplicitUseTargetFlags
   {
      /// <summary>
      /// Default
      /// </summary>
      Default = Itself,

      /// <summary>
      /// Itself 
      /// </summary>
      Itself = 1,

      /// <summary>
      /// Members
      /// </summary>
      Members = 2,

      /// <summary>
      /// withmembers
      /// </summary>
      WithMembers = Itself | Members
   }
}
