namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The details of a configuration version besides its identity, name and start date.
/// </summary>
public record ConfigurationVersionAdditionalInfo
{
    public DateTime? EndDate { get; init; }

    public string Description { get; init; } = string.Empty;

    /// <summary>
    /// Gets whether a simulation uses the version; read only, never stored.
    /// </summary>
    public bool IsLinkedToSimulations { get; init; }

    public DateTime LastChangesTime { get; init; }

    public DateTime LastAutoConfigurationTime { get; init; }

    public DateTime? LastValidationTime { get; init; }

    public bool SaveAllEntitiesRequired { get; init; }

    public string? UserId { get; init; }
}
