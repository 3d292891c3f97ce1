namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Messages of the configuration repositories.
/// </summary>
internal static class ConfigurationResources
{
    public const string ConfigurationVersionDoesNotExist = "The configuration version {0} does not exist.";
}
