namespace Lordetro.Em2s.Application.Web.API.Workspace;

/// <summary>
/// An analytic view, stored whole as JSON with its owner, visibility and node as columns.
/// </summary>
public class AnalyticView
{
    public Guid Id { get; set; }

    public string? Owner { get; set; }

    public bool IsPublic { get; set; }

    public Guid HierarchyNodeId { get; set; }
}
