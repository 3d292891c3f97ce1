namespace FendaVia.Em2s;

public static class FeatureManagementConstants
{
    /// <summary>
    /// The configuration section that feature management reads its flags from.
    /// </summary>
    public const string FeaturesSectionKey = "Features";
}
