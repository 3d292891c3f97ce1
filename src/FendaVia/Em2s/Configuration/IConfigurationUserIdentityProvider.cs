namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Gives the user the configuration is read and written for.
/// </summary>
public interface IConfigurationUserIdentityProvider
{
    ConfigurationUser GetUser();
}
