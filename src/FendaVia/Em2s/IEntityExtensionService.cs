using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Applies the entity extensions: attached properties of new entities and the extension of
/// entities added to a repository.
/// </summary>
public interface IEntityExtensionService
{
    void CompleteAttachedProperties(EntityBase entity);

    void ExtendEntities(IConfigurationRepository repository, params IEntityBase[] entities);
}
