namespace FendaVia.Em2s.Configuration.MultiUser;

/// <summary>
/// The objects a user has modified or removed and not yet committed.
/// </summary>
public interface IUserModificationsProvider
{
    IEnumerable<Guid> GetIdsOfObjectsRemovedByUser(string userId);

    IEnumerable<Guid> GetIdsOfObjectsModifiedByUser(string userId);
}
