using System;

namespace CalroVex.InstrumentMercuryDsc.Annotations
{
   /// <summary>
   /// Should be used on attributes and causes ReSharper
   /// to not mark symbols marked with such attributes
   /// as unused (as well as by other usage inspections)
   /// </summary>
   [Flags]
   public enum ImplicitUseKindFlags
   {
      /// <summary>
      /// Default
      /// </summary>
      Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

      /// <summary>
      /// Access
      /// </summary>
      Access = 1,

      /// <summary>
      /// Assign
      /// </summary>
      Assign = 2,

      /// <summary>
      /// InstantiatedWithFixedConstructorSignature
      /// </summary>
      InstantiatedWithFixedConstructorSignature = 4,

      /// <summary>
      /// InstantiatedNoFixedConstructorSignature
      /// </summary>
      InstantiatedNoFixedConstructorSignature = 8
   }
}
