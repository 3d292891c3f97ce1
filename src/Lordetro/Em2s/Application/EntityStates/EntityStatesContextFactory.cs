/*
 * Hands BasePostgresDbContextFactory a delegate that builds EntityStatesContext from whatever
 * options the base class supplies; the class is excluded from coverage.
 */
using FendaVia.Em2s;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application.EntityStates;

[ExcludeFromCodeCoverage]
internal class EntityStatesContextFactory : BasePostgresDbContextFactory<EntityStatesContext>
{
    public EntityStatesContextFactory() : base(opt => new EntityStatesContext(opt)) { }
}
