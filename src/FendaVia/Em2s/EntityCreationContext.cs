using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Given to <see cref="EntityBase.Create"/>.
/// </summary>
public sealed record EntityCreationContext(IConfigurationApplication Application, IConfigurationRepository Repository, EntityBase Entity);
