namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// Unset members add no filter.
/// </summary>
public class AnalyticViewQuery
{
    public string? User { get; set; }

    public bool? IsPublic { get; set; }

    public Guid? Id { get; set; }

    public IReadOnlyCollection<Guid>? HierarchyNodeIds { get; set; }
}
