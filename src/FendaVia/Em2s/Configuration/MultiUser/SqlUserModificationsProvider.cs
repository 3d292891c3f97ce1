/*
 * Answers which objects a user has removed or modified by passing the user id to the multi-user
 * context. It returns that context's ids as they come, with no filtering or caching of its own.
 */
namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// SQL Server user modifications, read by <see cref="MultiUserDbContext"/>.
/// </summary>
internal class SqlUserModificationsProvider : IUserModificationsProvider
{
    private readonly MultiUserDbContext context;

    public SqlUserModificationsProvider(MultiUserDbContext context)
    {
        this.context = context;
    }

    public IEnumerable<Guid> GetIdsOfObjectsRemovedByUser(string userId)
    {
        return this.context.GetIdsOfObjectsRemovedByUser(userId);
    }

    public IEnumerable<Guid> GetIdsOfObjectsModifiedByUser(string userId)
    {
        return this.context.GetIdsOfObjectsModifiedByUser(userId);
    }
}
