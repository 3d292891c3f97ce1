/*
 * Reads and writes serialized property values for an entity, keyed by entity id, property name and
 * simulation id, with -1 as the default simulation. Reads filter rows in the database, then
 * deserialize each value in memory with the requested property's type. Writes update or add one
 * row per state and save once at the end.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;

namespace Lordetro.Em2s.Application.EntityStates;

internal class EntityStatesRepository : IEntityStatesRepository
{
    /// <summary>
    ///     Constructor.
    /// </summary>
    /// <param name="context">The context.</param>
    public EntityStatesRepository(EntityStatesContext context)
    {
        this.context = context;
    }

    public Task<IReadOnlyCollection<EntityState>> GetStatesAsync(Guid entityId,
        IReadOnlyCollection<EntityProperty> properties, int simulationId = -1, CancellationToken? cancellationToken = default)
    {
        // AsEnumerable moves the join into memory against the caller's list; rows for unrequested
        // properties are dropped, and requested properties without a row yield no state.
        var states = context.EntityStates
            .Where(e => e.Id == entityId && e.SimulationId == simulationId)
            .AsEnumerable()
            .Join(properties, state => state.Property, p => p.Name,
                (state, property) => new EntityState(property.Name, JsonConvert.DeserializeObject(state.Value, property.Type)))
            .ToArray();

        return Task.FromResult<IReadOnlyCollection<EntityState>>(states);
    }

    /// <inheritdoc />
    public async Task SetStatesAsync(Guid entityId,
        IReadOnlyCollection<EntityState> states,
        int simulationId = -1,
        CancellationToken? cancellationToken = default)
    {
        foreach (var state in states)
        {
            // Key values must follow the declared PrimaryKey order: Id, Property, SimulationId.
            var entity = await context.FindAsync<EntityStatesDb>(entityId, state.Property, simulationId);

            if (entity is not null)
            {
                entity.Value = JsonConvert.SerializeObject(state.Value);
                context.Update(entity);
            }
            else
            {
                context.Add(new EntityStatesDb
                {
                    Id = entityId, Property = state.Property, SimulationId = simulationId, Value = JsonConvert.SerializeObject(state.Value)
                });
            }
        }

        // One save after the loop stores every added or updated row together.
        await context.SaveChangesAsync();
    }

    private readonly EntityStatesContext context;
}
