namespace Lordetro.Em2s.Application.Dashboard.Widgets;

/// <summary>
/// A dashboard as stored whole in the RawDashboard column.
/// </summary>
public class AquavizDashboard
{
    public Guid DashboardId { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public bool IsReadOnly { get; set; }

    /// <summary>
    /// The hierarchy node the dashboard is attached to.
    /// </summary>
    public Guid HierarchyNodeId { get; set; }

    public List<string> Tags { get; set; } = [];

    public string Period { get; set; } = string.Empty;

    public string TimeMode { get; set; } = string.Empty;

    /// <summary>
    /// Custom attributes such as "Owner"; queries match on them.
    /// </summary>
    public Dictionary<string, string>? Attributes { get; set; }
}
