// Stand-in for the maker's CalroVex.CommonComponents and CalroVex.PrismUtility assemblies (not available here):
// parameter checks, the method metadata attributes and the Prism module base.
using System;

namespace CalroVex.CommonComponents.General
{
    public static class CheckParameter
    {
        /// <summary>Refuses a null parameter.</summary>
        public static void ForNull(object parameter, string name)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(name ?? "parameter");
            }
        }

        /// <summary>Refuses the null result of an 'as' cast.</summary>
        public static void ForAsFailure(object castResult, string name)
        {
            if (castResult == null)
            {
                throw new ArgumentException("The parameter is not of the expected type", name ?? "parameter");
            }
        }
    }
}

namespace CalroVex.CommonComponents.General.PermissionsCommands.Metadata
{
    public enum MetadataUsageType
    {
        UserMethod,
        UserCalibrationTemperatureDsc,
        UserHiddenCalibration
    }

    public enum MercuryInstrumentModel
    {
        QDSC,
        DSCClassic,
        DSC2500,
        DSC25,
        DSCPlus
    }

    /// <summary>The instrument models a method is offered on.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MercuryInstrumentMethodAttribute : Attribute
    {
        public MercuryInstrumentMethodAttribute(params MercuryInstrumentModel[] models)
        {
            Models = models;
        }

        public MercuryInstrumentModel[] Models { get; private set; }
    }
}

namespace CalroVex.CommonComponents.General.PermissionsCommands.Directives
{
    using CalroVex.CommonComponents.General.PermissionsCommands.Metadata;

    /// <summary>Names a method for the permissions directives.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MercuryMethodAttribute : Attribute
    {
        public string DirectiveName { get; set; }

        public string DisplayName { get; set; }

        public MetadataUsageType UsageType { get; set; }
    }
}

namespace CalroVex.PrismUtility
{
    /// <summary>A module the host application loads.</summary>
    public abstract class Module
    {
        public abstract void Initialize();
    }
}
