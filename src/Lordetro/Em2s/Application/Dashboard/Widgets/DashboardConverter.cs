using System.Text.Json;

namespace Lordetro.Em2s.Application.Dashboard.Widgets;

/// <summary>
/// Converts dashboards to and from the JSON kept in the RawDashboard column.
/// </summary>
public static class DashboardConverter
{
    public static string Serialize(AquavizDashboard dashboard)
    {
        return JsonSerializer.Serialize(dashboard);
    }

    public static T Deserialize<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json)!;
    }
}
