using FendaVia.Em2s.Configuration;

namespace FendaVia.Em2s;

/// <summary>
/// Given to <see cref="EntityBase.OnSaved"/>.
/// </summary>
public sealed record EntitySavedContext(IConfigurationApplication Application);
