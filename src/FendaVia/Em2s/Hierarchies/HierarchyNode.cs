namespace FendaVia.Em2s.Hierarchies;

/// <summary>
/// A node of the hierarchy with its child nodes.
/// </summary>
public class HierarchyNode
{
    public Guid Id { get; init; }

    public IReadOnlyList<HierarchyNode> Children { get; init; } = [];
}
