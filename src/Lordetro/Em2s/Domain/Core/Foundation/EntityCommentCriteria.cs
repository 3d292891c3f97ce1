using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Domain.Core.Foundation;

/// <summary>
/// Comments on the node or its descendants, overlapping the window when one is given.
/// </summary>
public record EntityCommentCriteria
{
    public HierarchyNode HierarchyNode { get; init; } = new();

    /// <summary>
    /// Null or empty means any id.
    /// </summary>
    public IReadOnlyCollection<Guid>? CommentsIds { get; init; }

    public DateTime? StarTime { get; init; }

    public DateTime? EndTime { get; init; }

    /// <summary>
    /// Null sorts by start time, then end time.
    /// </summary>
    public EntityCommentSortCriteria? SortCriteria { get; init; }
}
