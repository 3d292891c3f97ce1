/*
 * Holds the user of one service scope. GetUser returns null until SetUser has been called.
 */
namespace FendaVia.Em2s.Configuration;

internal sealed class ScopedConfigurationUserIdentityProvider : IScopedConfigurationUserIdentityProvider
{
    private ConfigurationUser? user;

    public ConfigurationUser GetUser()
    {
        return this.user!;
    }

    public void SetUser(ConfigurationUser user)
    {
        this.user = user;
    }
}
