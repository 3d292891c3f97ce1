using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Given to <see cref="EntityBase.Delete"/>.
/// </summary>
public sealed record EntityDeletionContext(IConfigurationApplication Application);
