namespace Lordetro.Em2s.Application.EntityStates;

/// <summary>
/// Property states per entity and simulation; -1 is the live (non-simulation) state.
/// </summary>
public interface IEntityStatesRepository
{
    /// <summary>
    /// Only the stored states of the given properties are returned.
    /// </summary>
    Task<IReadOnlyCollection<EntityState>> GetStatesAsync(Guid entityId, IReadOnlyCollection<EntityProperty> properties, int simulationId = -1, CancellationToken? cancellationToken = default);

    /// <summary>
    /// Adds or replaces each state.
    /// </summary>
    Task SetStatesAsync(Guid entityId, IReadOnlyCollection<EntityState> states, int simulationId = -1, CancellationToken? cancellationToken = default);
}
