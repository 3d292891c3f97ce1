/*
 * Reads and writes user message notifications through the context's UserMessageNotifications set
 * with EF Core. Stored rows become UserMessageAreaNotification through ToNotification, and go the
 * other way through ToPersistenceModel or UpdateFrom. Each write first loads or adds a tracked row
 * and then calls SaveChangesAsync once. A missing id gives false or null, not an exception.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.MessageArea;

namespace Lordetro.Em2s.Application.MessageArea;

internal class MessageAreaManagementRepository(MessageAreaUserMessageNotificationContext context)
    : IMessageAreaManagementRepository

{
    /// <summary>
    /// Returns false when no row has the id. SingleOrDefaultAsync throws if more than one row
    /// matches.
    /// </summary>
    public async Task<bool> DeleteAsync(Guid id, CancellationToken cancellationToken = default)
    {
        var notification = await context.UserMessageNotifications.SingleOrDefaultAsync(x => x.Id == id, cancellationToken);

        if (notification == null)
        {
            return false;
        }

        context.UserMessageNotifications.Remove(notification);
        await context.SaveChangesAsync(cancellationToken);

        return true;
    }

    public async Task<UserMessageAreaNotification?> GetAsync(Guid id, CancellationToken cancellationToken = default)
    {
        var notification = await context.UserMessageNotifications.SingleOrDefaultAsync(x => x.Id == id, cancellationToken);

        // Returns null when no row has the id.
        return notification?.ToNotification();
    }

    public async Task<IReadOnlyCollection<UserMessageAreaNotification>> GetAsync(UserMessageAreaNotificationQuery query, CancellationToken cancellationToken = default)
    {

        // A null query.Time becomes DateTime.MinValue, so every row passes. Otherwise only rows
        // whose EndDate is at or after that time are kept.
        var notifications = await context.UserMessageNotifications
                                         .Where(n => n.EndDate >= (query.Time ?? DateTime.MinValue))
                                         .Select(x => x.ToNotification())
                                         .ToListAsync(cancellationToken);


        return notifications;
    }


    public async Task<UserMessageAreaNotification> CreateAsync(UserMessageAreaNotification notification,
        CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(notification);

        // The id is created here and passed to ToPersistenceModel, rather than taken from the
        // incoming notification.
        var id = Guid.NewGuid();

        var newNotification = notification.ToPersistenceModel(id);

        await context.UserMessageNotifications.AddAsync(newNotification, cancellationToken);
        await context.SaveChangesAsync(cancellationToken);

        // Converts the saved row back, so the caller receives the generated id.
        return newNotification.ToNotification();
    }


    public async Task<UserMessageAreaNotification?> UpdateAsync(UserMessageAreaNotification notification,
        CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(notification);

        var notificationPersistenceModel =
            await context.UserMessageNotifications.SingleOrDefaultAsync(x => x.Id == notification.Id, cancellationToken);

        if (notificationPersistenceModel == null)
        {
            // An unknown id returns null, while the system message repository's update throws.
            return default;
        }

        notificationPersistenceModel.UpdateFrom(notification);
        await context.SaveChangesAsync(cancellationToken);

        // Returns the caller's object, not a fresh read of the stored row.
        return notification;
    }
}
