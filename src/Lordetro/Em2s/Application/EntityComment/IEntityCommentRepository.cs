/*
 * Declares how entity comments are stored: create, query by criteria, read, update, and delete one
 * or many. The alias names the comment type because the enclosing namespace already uses the name
 * EntityComment.
 */
using Lordetro.Em2s.Domain.Core.Foundation;
using Comment = Lordetro.Em2s.Domain.Core.Foundation.EntityComment;

namespace Lordetro.Em2s.Application.EntityComment
{
    public interface IEntityCommentRepository
    {
        Task<Comment> CreateAsync(Comment comment, CancellationToken cancellationToken = default);

        Task<IReadOnlyCollection<Comment>> GetCommentsAsync(EntityCommentCriteria criteria, CancellationToken cancellationToken = default);

        /// <summary>
        /// Null when no comment has the id.
        /// </summary>
        Task<Comment?> GetCommentAsync(Guid commentId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Null when no comment has the id.
        /// </summary>
        Task<Comment?> UpdateAsync(Comment comment, CancellationToken cancellationToken = default);

        Task DeleteAsync(Guid commentId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike the other members, this token has no default and must be passed.
        /// </summary>
        Task DeleteManyAsync(IEnumerable<Guid> commentToDeleteIds, CancellationToken cancellationToken);
    }
}
