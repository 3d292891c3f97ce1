/*
 * Contract for storing system message notifications: CreateAsync returns a notification model,
 * GetAsync returns those matching a query, and UpdateAsync writes changes back; each accepts a
 * cancellation token.
 */
namespace Lordetro.Em2s.Application.Foundation.MessageArea;

public interface IMessageAreaSystemMessageNotificationRepository
{
    Task<SystemMessageNotificationModel> CreateAsync(SystemMessageNotificationModel notificationModel, CancellationToken cancellationToken = default);

    Task<IReadOnlyCollection<SystemMessageNotificationModel>> GetAsync(SystemMessageAreaNotificationQuery query, CancellationToken cancellationToken = default);

    Task UpdateAsync(SystemMessageNotificationModel notificationModel, CancellationToken cancellationToken = default);
}
