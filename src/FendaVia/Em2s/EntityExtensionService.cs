using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// This back end defines no entity extension, so there is nothing to attach or extend.
/// </summary>
internal sealed class EntityExtensionService : IEntityExtensionService
{
    public void CompleteAttachedProperties(EntityBase entity)
    {
    }

    public void ExtendEntities(IConfigurationRepository repository, params IEntityBase[] entities)
    {
    }
}
