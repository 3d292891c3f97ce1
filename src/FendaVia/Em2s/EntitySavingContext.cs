using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Given to <see cref="EntityBase.Save"/> and to the entity's attached properties.
/// </summary>
public sealed record EntitySavingContext(IConfigurationApplication Application, IConfigurationRepository Repository, EntityBase Entity);
