/*
 * An EF Core context that exposes one set, EntityStates, of EntityStatesDb rows through Set<T>().
 */
using Microsoft.EntityFrameworkCore;

namespace Lordetro.Em2s.Application.EntityStates;

internal class EntityStatesContext : DbContext
{
    /// <inheritdoc />
    public EntityStatesContext(DbContextOptions<EntityStatesContext> options)
        : base(options)
    {
    }

    public DbSet<EntityStatesDb> EntityStates => Set<EntityStatesDb>();
}
