using Lordetro.Em2s.Domain.Core.Foundation;

namespace Lordetro.Em2s;

/// <summary>
/// The field comments are ordered by, and its direction.
/// </summary>
public record EntityCommentSortCriteria(EntityCommentSortField Field, bool Ascending);
