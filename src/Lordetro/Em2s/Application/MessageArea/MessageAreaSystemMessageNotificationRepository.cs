/*
 * Stores and queries system message notifications with EF Core. CreateAsync gives each
 * notification a new Guid, saves it and returns it converted back through ToModel. GetAsync builds
 * the database query from optional filters, loads the matching rows, and then filters them by
 * attributes in memory. UpdateAsync loads the row by id, copies the fields across with UpdateFrom
 * and saves, throwing ObjectNotFoundException when no row matches.
 */
using Microsoft.EntityFrameworkCore;
using FendaVia.Em2s;
using FendaVia.Em2s.Data;
using Lordetro.Em2s.Application.Foundation.MessageArea;

namespace Lordetro.Em2s.Application.MessageArea;

internal class MessageAreaSystemMessageNotificationRepository(MessageAreaSystemMessageNotificationContext context)
    : IMessageAreaSystemMessageNotificationRepository
{
    public async Task<SystemMessageNotificationModel> CreateAsync(SystemMessageNotificationModel notificationModel,
        CancellationToken cancellationToken = default)
    {
        var id = Guid.NewGuid();
        var notificationPersistenceModel = notificationModel.ToPersistenceModel(id);

        await context.SystemMessageNotifications.AddAsync(notificationPersistenceModel, cancellationToken);
        await context.SaveChangesAsync(cancellationToken);

        return notificationPersistenceModel.ToModel();
    }


    public async Task<IReadOnlyCollection<SystemMessageNotificationModel>> GetAsync(
        SystemMessageAreaNotificationQuery query, CancellationToken cancellationToken = default)
    {
        // A filter is added only when its query field is set, so an empty query returns every row.
        IQueryable<SystemMessageNotificationPersistenceModel> queryable = context.SystemMessageNotifications.AsQueryable();

        if (query.Id.HasValue)
        {
            queryable = queryable.Where(n => n.Id == query.Id);
        }

        if (query.HierarchyNodeId.HasValue)
        {
            queryable = queryable.Where(n => n.HierarchyNodeId == query.HierarchyNodeId);
        }

        if (query.Time.HasValue)
        {
            queryable = queryable.Where(n => n.EndDate >= query.Time);
        }

        // Neither a null nor an empty key list adds a filter. One key compares for equality, and
        // several keys use Contains, which EF Core translates to an IN list.
        if (query.DefinitionKeys is not null && query.DefinitionKeys.Any())
        {
            queryable = query.DefinitionKeys.Count == 1
                ? queryable.Where(n => n.DefinitionKey == query.DefinitionKeys.First())
                : queryable.Where(n => query.DefinitionKeys.Contains(n.DefinitionKey));
        }

        // The filters above run in the database. The attribute filter below runs on the loaded
        // list.
        var notificationList = await queryable.ToListAsync(cancellationToken);

        IEnumerable<SystemMessageNotificationPersistenceModel> filteredResult = notificationList;

        // Each query attribute must match some attribute of the row on both key and value, and
        // rows with null Attributes are dropped. For example, query {a=1, b=2} keeps a row holding
        // a=1, b=2, c=3 but drops a row holding only a=1.
        if(query.Attributes?.Count > 0)
        {
            filteredResult = notificationList.Where(n => query.Attributes.All(qa => n.Attributes?.Any(x => qa.Key == x.Key && qa.Value == x.Value) == true));
        }

        return filteredResult.Select(n => n.ToModel()).ToList();
    }

    public async Task UpdateAsync(SystemMessageNotificationModel notificationModel,
        CancellationToken cancellationToken = default)
    {
        ValidationHelper.IsNotNull(notificationModel);

        // An unknown id throws instead of returning, so callers must handle
        // ObjectNotFoundException.
        SystemMessageNotificationPersistenceModel notification = await context.SystemMessageNotifications
            .SingleOrDefaultAsync(r => r.Id == notificationModel.Id, cancellationToken)
            ?? throw new ObjectNotFoundException($"System message notification with {notificationModel.Id}");

        notification.UpdateFrom(notificationModel);

        await context.SaveChangesAsync(cancellationToken);
    }
}
