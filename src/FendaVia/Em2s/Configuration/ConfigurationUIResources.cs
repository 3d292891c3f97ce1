namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Progress messages of the configuration repositories.
/// </summary>
public static class ConfigurationUIResources
{
    public const string ApplyChanges = "Applying changes";

    public const string SavingEntities = "Saving entities";
}
