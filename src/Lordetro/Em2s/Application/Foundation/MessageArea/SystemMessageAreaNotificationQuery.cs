namespace Lordetro.Em2s.Application.Foundation.MessageArea;

/// <summary>
/// Unset members add no filter; every given attribute must match.
/// </summary>
public class SystemMessageAreaNotificationQuery
{
    public Guid? Id { get; set; }

    public Guid? HierarchyNodeId { get; set; }

    public DateTime? Time { get; set; }

    public IReadOnlyList<string>? DefinitionKeys { get; set; }

    public IReadOnlyDictionary<string, string>? Attributes { get; set; }
}
