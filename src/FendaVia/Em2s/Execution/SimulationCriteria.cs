namespace FendaVia.Em2s.Execution;

/// <summary>
/// Unset members add no filter.
/// </summary>
public class SimulationCriteria
{
    public int? SimulationId { get; set; }

    public int? VersionId { get; set; }

    public string? Name { get; set; }
}
