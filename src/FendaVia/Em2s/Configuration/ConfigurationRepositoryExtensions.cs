using FendaVia.Em2s.Data;
using FendaVia.Em2s.Entities;

namespace FendaVia.Em2s.Configuration;

public static class ConfigurationRepositoryExtensions
{
    /// <summary>
    /// The entity with this id as the repository sees it.
    /// </summary>
    /// <exception cref="ObjectNotFoundException">No such entity in the version for the user.</exception>
    public static EntityBase Get(this IConfigurationRepository repository, Guid id)
    {
        return (EntityBase?)repository.Get(new ObjectCriteria { ObjectIds = { id } }).SingleOrDefault()
               ?? throw new ObjectNotFoundException($"The entity {id} does not exist.");
    }
}
