/*
 * An immutable comment in which every property is init-only. As a record it compares by the values
 * of all its properties, so a copy made with a with expression equals the original until a
 * property changes.
 */
namespace Lordetro.Em2s.Domain.Core.Foundation;

/// <summary>
/// A comment on an entity, optionally about a time span.
/// </summary>
public record EntityComment
{
    public Guid Id { get; init; }

    public string Category { get; init; } = string.Empty;

    public string Title { get; init; } = string.Empty;

    public string Content { get; init; } = string.Empty;

    public Guid EntityId { get; init; }

    public DateTime? StartTime { get; init; }

    public DateTime? EndTime { get; init; }

    public string CreatedBy { get; init; } = string.Empty;

    public DateTime CreatedDate { get; init; }

    public string LastAuthor { get; init; } = string.Empty;

    public DateTime? ModifiedAt { get; init; }
}
