namespace Lordetro.Em2s.Application.Web.API.Dashboard;

/// <summary>
/// Dashboards whose attributes contain every custom attribute (and, when given, on the node).
/// </summary>
public class DashboardQuery
{
    public Dictionary<string, string>? CustomAttributes { get; set; }

    public Guid? HierarchyNodeId { get; set; }
}
