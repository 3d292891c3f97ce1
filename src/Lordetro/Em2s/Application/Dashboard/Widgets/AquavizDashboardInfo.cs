namespace Lordetro.Em2s.Application.Dashboard.Widgets;

/// <summary>
/// The descriptive part of a dashboard, read from the same JSON as the dashboard itself.
/// </summary>
public class AquavizDashboardInfo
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

    public string? Period { get; set; }

    public string TimeMode { get; set; } = string.Empty;
}
