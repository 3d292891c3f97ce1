/*
 * The row shape for one stored system message notification. A null Attributes value is how the
 * mapping code stores an empty map.
 */
namespace Lordetro.Em2s.Application.MessageArea;

internal class SystemMessageNotificationPersistenceModel
{
    public Guid Id { get; init; }

    public string DefinitionKey { get; set; } = string.Empty;

    public NotificationSeverity Severity { get; set; }

    public DateTime EndDate { get; set; }

    public string JsonParameters { get; set; } = string.Empty;
    
    public Guid? HierarchyNodeId { get; set; }
    
    public IReadOnlyDictionary<string, string>? Attributes { get; set; }
}
