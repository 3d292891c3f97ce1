/*
 * Fields a comment list can be ordered by, paired with a direction in EntityCommentSortCriteria.
 */
namespace Lordetro.Em2s.Domain.Core.Foundation;

public enum EntityCommentSortField
{
    Id,
    Category,
    Title,
    Content,
    StartTime,
    EndTime,
    CreatedBy,
    CreationDate,
    LastAuthor,
    ModifiedAt,
}
