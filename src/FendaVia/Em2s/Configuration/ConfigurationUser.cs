namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The user a configuration repository acts for.
/// </summary>
public record ConfigurationUser(string UserId);
