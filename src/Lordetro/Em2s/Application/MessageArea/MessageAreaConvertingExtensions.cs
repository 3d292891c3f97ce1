/*
 * Converts user and system message notifications between their API-side types and their EF
 * persistence models, in both directions. The ToPersistenceModel methods build a new row whose Id
 * the caller chooses. The UpdateFrom methods copy every field except Id onto an existing row, and
 * ToNotification and ToModel rebuild the API objects. For system notifications, the parameter list
 * is flattened to a string through ParametersSerialization, and an empty attribute map is stored
 * as null. The reverse mapping turns that null back into an empty dictionary.
 */
using Lordetro.Em2s.Application.Foundation.MessageArea;
using Lordetro.Em2s.Application.Web.API.MessageArea;

namespace Lordetro.Em2s.Application.MessageArea;

internal static class MessageAreaConvertingExtensions
{
    /// <summary>
    /// The row key comes from the id argument, not from the notification, so the caller decides the
    /// identity of a new row.
    /// </summary>
    public static UserMessageNotificationPersistenceModel ToPersistenceModel(
        this UserMessageAreaNotification notification, Guid id) =>
        new()
        {
            Id = id,
            Message = notification.Message,
            Severity = notification.Severity,
            StartDate = notification.StartDate,
            EndDate = notification.EndDate
        };

    public static UserMessageAreaNotification ToNotification(this UserMessageNotificationPersistenceModel model) =>
        UserMessageAreaNotification.Create(
            model.Id,
            model.Message,
            model.Severity,
            model.StartDate,
            model.EndDate);

    /// <summary>
    /// Id is deliberately left alone, so only the content fields change and the row keeps its
    /// existing key.
    /// </summary>
    public static void UpdateFrom(
        this UserMessageNotificationPersistenceModel model, UserMessageAreaNotification notification)
    {
        model.Message = notification.Message;
        model.Severity = notification.Severity;
        model.StartDate = notification.StartDate;
        model.EndDate = notification.EndDate;
    }

    /// <summary>
    /// A null Attributes value on the row becomes a new empty dictionary, so consumers of the model
    /// never see null attributes.
    /// </summary>
    public static SystemMessageNotificationModel ToModel(
        this SystemMessageNotificationPersistenceModel persistenceModel) =>
        new()
        {
            Id = persistenceModel.Id,
            DefinitionKey = persistenceModel.DefinitionKey,
            Parameters = MapToParameters(persistenceModel.JsonParameters),
            Severity = persistenceModel.Severity,
            EndDate = persistenceModel.EndDate,
            HierarchyNodeId = persistenceModel.HierarchyNodeId,
            Attributes = persistenceModel.Attributes ?? new Dictionary<string, string>()
        };

    /// <summary>
    /// An empty attribute map is written as null. For example, Attributes {} gives a null column
    /// value, while {"a":"b"} is kept as it is. ToModel reverses this.
    /// </summary>
    public static SystemMessageNotificationPersistenceModel ToPersistenceModel(
        this SystemMessageNotificationModel model, Guid id) =>
        new()
        {
            Id = id,
            DefinitionKey = model.DefinitionKey,
            Severity = model.Severity,
            EndDate = model.EndDate,
            JsonParameters = MapToJsonParameters(model.Parameters),
            HierarchyNodeId = model.HierarchyNodeId,
            Attributes = model.Attributes.Any() ? model.Attributes : null
        };

    /// <summary>
    /// Mirrors ToPersistenceModel for an existing row: parameters are re-serialized, empty
    /// attributes become null, and the init-only Id is left alone.
    /// </summary>
    public static void UpdateFrom(
        this SystemMessageNotificationPersistenceModel persistenceModel, SystemMessageNotificationModel model)
    {
        persistenceModel.DefinitionKey = model.DefinitionKey;
        persistenceModel.EndDate = model.EndDate;
        persistenceModel.Severity = model.Severity;
        persistenceModel.JsonParameters = MapToJsonParameters(model.Parameters);
        persistenceModel.HierarchyNodeId = model.HierarchyNodeId;
        persistenceModel.Attributes = model.Attributes.Any() ? model.Attributes : null;
    }

    /// <summary>
    /// ToArray copies the read-only list into the array form that ParametersSerialization.Serialize
    /// takes.
    /// </summary>
    private static string MapToJsonParameters(IReadOnlyList<object> parameters)
    {
        return ParametersSerialization.Serialize(parameters.ToArray());
    }

    private static object[] MapToParameters(string jsonParameters)
    {
        return ParametersSerialization.Deserialize(jsonParameters);
    }
}
