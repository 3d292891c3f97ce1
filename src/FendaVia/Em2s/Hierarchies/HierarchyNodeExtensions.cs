namespace FendaVia.Em2s.Hierarchies;

public static class HierarchyNodeExtensions
{
    /// <summary>
    /// The node's id followed by the ids of all its descendants, depth first.
    /// </summary>
    public static IEnumerable<Guid> GetNodeHierarchyIds(this HierarchyNode node)
    {
        return node.Children.SelectMany(GetNodeHierarchyIds).Prepend(node.Id);
    }
}
