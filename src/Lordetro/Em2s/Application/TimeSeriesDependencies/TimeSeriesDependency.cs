namespace Lordetro.Em2s.Application.TimeSeriesDependencies;

using System.ComponentModel.DataAnnotations.Schema;

/// <summary>
/// Represents a time series dependency.
/// </summary>
[Table("TimeSeriesDependencies", Schema = "em2s")]
public record TimeSeriesDependency
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    public Guid Id
    {
        // No [Key] attribute is set here, so Entity Framework Core takes this property as the key
        // through its Id naming convention.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the source time series unique identifier.
    /// </summary>
    public Guid SourceTimeSeriesId
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the target time series unique identifier.
    /// </summary>
    public Guid TargetTimeSeriesId
    {
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the version Id in the Source TS at which the dependency starts.
    /// </summary>
    public int StartVersionId
    {
        // Non-nullable, so every dependency always has a start version in the source series.
        get;
        set;
    }

    /// <summary>
    /// Gets or sets the version Id in the Source TS at which the dependency ends.
    /// </summary>
    public int? EndVersionId
    {
        // Nullable, unlike StartVersionId, so a dependency can be stored with only a start
        // version.
        get;
        set;
    }
}
