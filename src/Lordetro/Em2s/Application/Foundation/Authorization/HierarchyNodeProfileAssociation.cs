namespace Lordetro.Em2s.Application.Foundation.Authorization;

/// <summary>
/// The profiles a user holds on one hierarchy node.
/// </summary>
public record HierarchyNodeProfileAssociation(Guid NodeId, IReadOnlyCollection<string> Profiles);
