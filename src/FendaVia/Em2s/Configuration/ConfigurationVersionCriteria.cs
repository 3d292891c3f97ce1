namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Selects configuration versions; without a version id, all of them.
/// </summary>
public class ConfigurationVersionCriteria
{
    public int? VersionId { get; set; }
}
