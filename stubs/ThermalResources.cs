// Stand-in for the maker's CalroVex.ThermalResources assembly (not available here):
// the localized strings the DSC module shows, as plain English text.
namespace CalroVex.ThermalResources.Properties
{
    /// <summary>
    /// Each display string is a fixed English literal that is the same on every read, with no
    /// resource lookup and no culture, so text shown or logged here never changes with the user's
    /// language; SecondaryPurgeWhenLidOpen and LeaveCoolerOnBetweenRuns carry a {0} placeholder for
    /// string.Format.
    /// </summary>
    public static class Resources
    {
        public static string DSC => "DSC";
        public static string None => "None";
        public static string TzeroAluminum => "Tzero Aluminum";
        public static string TzeroAluminumHermetic => "Tzero Aluminum Hermetic";
        public static string TzeroAluminumPinHoleHermetic => "Tzero Aluminum Pin Hole Hermetic";
        public static string TzeroAlodAluminumHermetic => "Tzero Alodined Aluminum Hermetic";
        public static string TZeroAluminumLowMass => "Tzero Aluminum Low Mass";
        public static string Aluminum => "Aluminum";
        public static string AluminumHermetic => "Aluminum Hermetic";
        public static string AluminumPinHoleHermetic => "Aluminum Pin Hole Hermetic";
        public static string AlodAluminumHermetic => "Alodined Aluminum Hermetic";
        public static string HighVolume => "High Volume";
        public static string PressureCapsule => "Pressure Capsule";
        public static string Gold => "Gold";
        public static string GoldHermetic => "Gold Hermetic";
        public static string Copper => "Copper";
        public static string Platinum => "Platinum";
        public static string Graphite => "Graphite";
        public static string SFIAluminum => "SFI Aluminum";
        public static string Other => "Other";
        public static string NotReady => "not ready";
        public static string Offline => "offline";
        public static string AutosamplerTrayIsMissing => "The autosampler tray is missing";
        public static string QuenchCoolerNotCompatible => "The quench cooler is only compatible with T1 heat flow";
        public static string PressureCellOnlyCompatibleInT1HeatFlow => "The pressure cell is only compatible with T1 heat flow";
        public static string LiquidNitrogenTankEmpty => "The liquid nitrogen tank is empty";
        public static string LN2POffline => "The LN2P is offline";
        public static string LN2PNotReady => "The LN2P is not ready";
        public static string PressureCellAndLN2PIncompatible => "The pressure cell and the LN2P are incompatible";
        public static string PCANotCompatiblePressure => "The PCA is not compatible with the pressure cell";
        public static string PCANotCompatibleT1 => "The PCA is not compatible with T1 heat flow";
        public static string PCANotCompatibleLN2P => "The PCA is not compatible with the LN2P";
        public static string AirCoolNotSupportedOnPressureCell => "Air cool is not supported on the pressure cell";
        public static string HighVolumePanTypeNotValidInT4PHeatFlow => "High volume pans are not valid in T4P heat flow";
        public static string SecondaryPurgeWhenLidOpen => "Secondary purge when lid open set to {0}";
        public static string LeaveCoolerOnBetweenRuns => "Leave cooler on between runs set to {0}";
        public static string LN2P => "LN2P";
        public static string PCA => "PCA";
    }
}
