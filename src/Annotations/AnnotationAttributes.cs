using System;

namespace CalroVex.InstrumentMercuryDsc.Annotations
{
   /// <summary>
   /// Indicates that the value of the marked element can never be null
   /// </summary>
   [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
   public sealed class NotNullAttribute : Attribute
   {
   }

   /// <summary>
   /// Indicates that a parameter or a method result is a path to a file or folder
   /// </summary>
   [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Method | AttributeTargets.Property)]
   public class PathReferenceAttribute : Attribute
   {
   }

   /// <summary>
   /// Indicates that the marked method raises INotifyPropertyChanged.PropertyChanged for the property it is called from
   /// </summary>
   [AttributeUsage(AttributeTargets.Method)]
   public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
   {
   }
}
