namespace Lordetro.Em2s.Application.Dashboard.Widgets;

/// <summary>
/// A dashboard as stored whole in the RawDashboard column: its descriptive part and its attributes.
/// </summary>
public class AquavizDashboard : AquavizDashboardInfo
{
    /// <summary>
    /// Custom attributes such as "Owner"; queries match on them.
    /// </summary>
    public Dictionary<string, string>? Attributes { get; set; }
}
