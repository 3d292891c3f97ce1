using Marten;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s.Entities;

/// <summary>
/// Picks the rows a user sees in a version. A row with no EndVersionId is an open row. A closing
/// row (written by Update or Delete) copies the row it closes, with EndVersionId set to the version
/// it stops applying in and UserId set to the user who closed it. An open row is a change of its
/// user when that user closed a row of the entity in the version the open row starts.
/// </summary>
public static class EntityVersionQueryableExtensions
{
    /// <summary>
    /// Keeps the user's own rows and the other users' open rows that are not changes: the changes
    /// and closings of other users stay theirs.
    /// </summary>
    public static IQueryable<EntityBase> OfUser(this IQueryable<EntityBase> entities, ConfigurationUser user)
    {
        return Load(entities).GroupBy(entity => entity.Id)
                             .SelectMany(rows => rows.Where(row => row.UserId == user.UserId
                                                                   || (row.EndVersionId is null && !rows.Any(closing => closing.UserId == row.UserId && closing.EndVersionId == row.StartVersionId))))
                             .ToArray()
                             .AsQueryable();
    }

    /// <summary>
    /// Keeps, per entity, the open row that applies in the version: started at or before it and not
    /// closed by a closing row of the same start that ends at or before it (a closing row does not
    /// close the row its own user wrote in the version it ends in). Applied after
    /// <see cref="OfUser"/>, whose rows leave one such row per entity, or none when the entity is
    /// deleted in the version.
    /// </summary>
    public static IQueryable<EntityBase> OfVersion(this IQueryable<EntityBase> entities, int versionId)
    {
        return Load(entities).GroupBy(entity => entity.Id)
                             .SelectMany(rows => rows.Where(row => row.EndVersionId is null
                                                                   && row.StartVersionId <= versionId
                                                                   && !rows.Any(closing => closing.EndVersionId <= versionId
                                                                                           && closing.StartVersionId == row.StartVersionId
                                                                                           && !(closing.UserId == row.UserId && closing.EndVersionId == row.StartVersionId))))
                             .ToArray()
                             .AsQueryable();
    }

    /// <summary>
    /// Marten reads only asynchronously; other queryables are already in memory.
    /// </summary>
    private static IEnumerable<EntityBase> Load(IQueryable<EntityBase> entities)
    {
        return entities is EnumerableQuery<EntityBase> ? entities : AsyncHelper.RunSynchronously(() => entities.ToListAsync());
    }
}
