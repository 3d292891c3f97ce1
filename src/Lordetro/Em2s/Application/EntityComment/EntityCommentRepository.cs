/*
 * Stores and reads entity comments through EntityCommentContext, translating between the domain
 * EntityComment record and the EntityCommentDb row. Each write maps domain fields onto a row and
 * calls SaveChangesAsync once. Reads map rows back through ToEntityComment, which turns a missing
 * row into null. Listing first builds a query with time-window filters and the ordering from
 * WithSortCriteria. It then applies the hierarchy and id filters in memory while enumerating the
 * results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using FendaVia.Em2s.Hierarchies;

namespace Lordetro.Em2s.Application.EntityComment
{
    internal class EntityCommentRepository : IEntityCommentRepository
    {
        private readonly EntityCommentContext _context;

        public EntityCommentRepository(EntityCommentContext context)
        {
            _context = context;
        }

        public async Task<Lordetro.Em2s.Domain.Core.Foundation.EntityComment> CreateAsync(
            Lordetro.Em2s.Domain.Core.Foundation.EntityComment comment,
            CancellationToken cancellationToken = default)
        {
            _ = ValidationHelper.IsNotNull(comment, nameof(comment));

            var newComment = new EntityCommentDb
            {
                Id = comment.Id,
                Category = comment.Category,
                Title = comment.Title,
                Content = comment.Content,
                EntityId = comment.EntityId,
                StartTime = comment.StartTime,
                EndTime = comment.EndTime,
                CreatedBy = comment.CreatedBy,
                CreatedDate = comment.CreatedDate,
                LastAuthor = comment.LastAuthor,
                ModifiedAt = comment.ModifiedAt,
            };

            _ = _context.Add(newComment);
            _ = await _context.SaveChangesAsync(cancellationToken);

            // Id is read from the saved row after SaveChangesAsync, so the returned copy carries
            // the key that was actually stored. Every other field comes from the input record.
            return comment with { Id = newComment.Id };
        }

        public Task<IReadOnlyCollection<Lordetro.Em2s.Domain.Core.Foundation.EntityComment>> GetCommentsAsync(
            Lordetro.Em2s.Domain.Core.Foundation.EntityCommentCriteria criteria,
            CancellationToken cancellationToken = default)
        {
            _ = ValidationHelper.IsNotNull(criteria, nameof(criteria));

            // Every returned comment must belong to one of these hierarchy ids. If the node yields
            // none, the result is empty.
            var hierarchyNodesIds = criteria.HierarchyNode.GetNodeHierarchyIds().ToHashSet();
            // A null or empty id list means no id filter at all, not "match nothing".
            var commentsIds = criteria.CommentsIds is { Count: > 0 } ? criteria.CommentsIds.ToHashSet() : null;

            IQueryable<EntityCommentDb> query = _context.EntityComments;

            if (criteria.StarTime.HasValue)
            {
                // Keeps comments whose window overlaps the requested one, treating a null end as
                // open. The comparison is strict: for a requested start of 10:00, a comment ending
                // at 10:00 is dropped, while one ending at 10:01 or with no end is kept.
                query = query.Where(c => c.EndTime == null || c.EndTime > criteria.StarTime);
            }

            if (criteria.EndTime.HasValue)
            {
                // Mirror rule on the other side: a comment must start strictly before the
                // requested end, or have no start.
                query = query.Where(c => c.StartTime == null || c.StartTime < criteria.EndTime);
            }

            var comments = new List<Lordetro.Em2s.Domain.Core.Foundation.EntityComment>();

            // Enumerating runs the query synchronously, so every row that passes the time filters
            // is loaded. The hierarchy and id checks happen here in memory, and the query's order
            // is preserved in the result.
            foreach (var entity in WithSortCriteria(query, criteria.SortCriteria))
            {
                if (!hierarchyNodesIds.Contains(entity.EntityId))
                {
                    continue;
                }

                if (commentsIds == null || commentsIds.Contains(entity.Id))
                {
                    comments.Add(ToEntityComment(entity));
                }
            }

            // The work is already finished at this point, so a completed task wraps the list.
            return Task.FromResult<IReadOnlyCollection<Lordetro.Em2s.Domain.Core.Foundation.EntityComment>>(comments);
        }

        /// <summary>
        /// With no criteria, comments are ordered by start time, then by end time. A chosen field
        /// sorts by that field alone, with no tie-breaker. A field value not listed falls through
        /// to the unsorted query.
        /// </summary>
        private static IQueryable<EntityCommentDb> WithSortCriteria(
            IQueryable<EntityCommentDb> comments,
            EntityCommentSortCriteria? sortCriteria)
        {
            if (sortCriteria == null)
            {
                return comments.OrderBy(c => c.StartTime)
                    .ThenBy(c => c.EndTime);
            }

            return sortCriteria.Field switch
            {
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.Category => ApplySortDirection(comments, c => c.Category, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.Content => ApplySortDirection(comments, c => c.Content, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.CreatedBy => ApplySortDirection(comments, c => c.CreatedBy, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.CreationDate => ApplySortDirection(comments, c => c.CreatedDate, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.LastAuthor => ApplySortDirection(comments, c => c.LastAuthor, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.EndTime => ApplySortDirection(comments, c => c.EndTime, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.ModifiedAt => ApplySortDirection(comments, c => c.ModifiedAt, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.StartTime => ApplySortDirection(comments, c => c.StartTime, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.Title => ApplySortDirection(comments, c => c.Title, sortCriteria.Ascending),
                Lordetro.Em2s.Domain.Core.Foundation.EntityCommentSortField.Id => ApplySortDirection(comments, c => c.Id, sortCriteria.Ascending),
                _ => comments,
            };
        }

        /// <summary>
        /// Generic over the key type so each selector reaches OrderBy with its own type, for
        /// example Guid for Id or string for Title.
        /// </summary>
        private static IOrderedQueryable<EntityCommentDb> ApplySortDirection<TKey>(
            IQueryable<EntityCommentDb> comments,
            System.Linq.Expressions.Expression<Func<EntityCommentDb, TKey>> keySelector,
            bool ascending)
        {
            return ascending ? comments.OrderBy(keySelector) : comments.OrderByDescending(keySelector);
        }

        public async Task<Lordetro.Em2s.Domain.Core.Foundation.EntityComment?> GetCommentAsync(
            Guid commentId,
            CancellationToken cancellationToken = default)
        {
            _ = ValidationHelper.IsValidId(commentId, nameof(commentId));

            // FindAsync looks up the row by primary key. A missing id yields null, which
            // ToEntityComment passes through, so callers get null rather than an error.
            var comment = await _context.EntityComments.FindAsync(new object[] { commentId }, cancellationToken);

            return ToEntityComment(comment);
        }

        public async Task<Lordetro.Em2s.Domain.Core.Foundation.EntityComment?> UpdateAsync(
            Lordetro.Em2s.Domain.Core.Foundation.EntityComment comment,
            CancellationToken cancellationToken = default)
        {
            _ = ValidationHelper.IsNotNull(comment, nameof(comment));

            var existingComment = await _context.EntityComments.FindAsync(new object[] { comment.Id }, cancellationToken);

            if (existingComment == null)
            {
                // No row has this id, so nothing is saved and null signals that to the caller.
                return null;
            }

            // Id, CreatedBy and CreatedDate are not copied, so they keep their stored values. The
            // returned record therefore shows those stored values, not the ones in the input.
            existingComment.Category = comment.Category;
            existingComment.Title = comment.Title;
            existingComment.Content = comment.Content;
            existingComment.EntityId = comment.EntityId;
            existingComment.StartTime = comment.StartTime;
            existingComment.EndTime = comment.EndTime;
            existingComment.LastAuthor = comment.LastAuthor;
            existingComment.ModifiedAt = comment.ModifiedAt;

            _ = _context.Update(existingComment);
            _ = await _context.SaveChangesAsync(cancellationToken);

            return ToEntityComment(existingComment);
        }

        public async Task DeleteAsync(Guid commentId, CancellationToken cancellationToken = default)
        {
            _ = ValidationHelper.IsValidId(commentId, nameof(commentId));

            var comment = await _context.EntityComments
                .FindAsync(new object[] { commentId }, cancellationToken);

            if (comment == null)
            {
                // Deleting an id that does not exist does nothing.
                return;
            }

            _ = _context.EntityComments.Remove(comment);
            _ = await _context.SaveChangesAsync(cancellationToken);
        }

        public async Task DeleteManyAsync(IEnumerable<Guid> commentToDeleteIds, CancellationToken cancellationToken)
        {
            // The set collapses duplicate ids, and ids with no matching row are simply ignored.
            var idsToDelete = commentToDeleteIds.ToHashSet();

            // Every stored comment is loaded and checked against the set. Removals are only marked
            // here, and the single save below writes them all together.
            foreach (var comment in _context.EntityComments)
            {
                if (idsToDelete.Contains(comment.Id))
                {
                    _context.EntityComments.Remove(comment);
                }
            }

            _ = await _context.SaveChangesAsync(cancellationToken);
        }

        /// <summary>
        /// Null in gives null out, which is how GetCommentAsync returns null for a missing id.
        /// </summary>
        private static Lordetro.Em2s.Domain.Core.Foundation.EntityComment? ToEntityComment(EntityCommentDb? comment)
        {
            if (comment == null)
            {
                return null;
            }

            return new Lordetro.Em2s.Domain.Core.Foundation.EntityComment
            {
                Id = comment.Id,
                Category = comment.Category,
                Title = comment.Title,
                Content = comment.Content,
                EntityId = comment.EntityId,
                StartTime = comment.StartTime,
                EndTime = comment.EndTime,
                CreatedBy = comment.CreatedBy,
                CreatedDate = comment.CreatedDate,
                LastAuthor = comment.LastAuthor,
                ModifiedAt = comment.ModifiedAt,
            };
        }
    }
}
