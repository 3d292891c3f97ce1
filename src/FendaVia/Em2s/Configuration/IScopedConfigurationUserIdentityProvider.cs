namespace FendaVia.Em2s.Configuration;

/// <summary>
/// The user of a service scope, set by whoever opens the scope.
/// </summary>
public interface IScopedConfigurationUserIdentityProvider : IConfigurationUserIdentityProvider
{
    void SetUser(ConfigurationUser user);
}
