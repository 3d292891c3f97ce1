namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The configuration version a repository or a query works in.
/// </summary>
public record ConfigurationVersion(int Id);
