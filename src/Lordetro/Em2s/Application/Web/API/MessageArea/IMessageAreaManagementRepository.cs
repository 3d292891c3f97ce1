/*
 * Storage contract for user-written notices. GetAsync by id and UpdateAsync may return null, and
 * DeleteAsync returns a bool, while CreateAsync returns a non-nullable notice.
 */
namespace Lordetro.Em2s.Application.Web.API.MessageArea;

public interface IMessageAreaManagementRepository
{
    Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default);

    Task<UserMessageAreaNotification?> GetAsync(Guid id, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query, CancellationToken cancellationToken = default);

    Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default);

    Task<UserMessageAreaNotification?> UpdateAsync(UserMessageAreaNotification notification, CancellationToken cancellationToken = default);
}
