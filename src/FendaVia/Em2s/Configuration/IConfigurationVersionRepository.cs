namespace FendaVia.Em2s.Configuration;

/// <summary>
/// Stores the configuration versions and a user's pending modifications to them.
/// </summary>
public interface IConfigurationVersionRepository
{
    /// <summary>
    /// Returns the id of the added version.
    /// </summary>
    int Add(ConfigurationVersionInfo version);

    ConfigurationVersionInfo[] Get(ConfigurationVersionCriteria criteria);

    /// <summary>
    /// Throws <see cref="ConfigurationVersionNotFoundException"/> for a missing version.
    /// </summary>
    void Update(ConfigurationVersionInfo version);

    /// <summary>
    /// Throws <see cref="ConfigurationVersionNotFoundException"/> for a missing version.
    /// </summary>
    void Delete(int id);

    /// <summary>
    /// Ends the user's open configuration version.
    /// </summary>
    void CloseUserVersion(ConfigurationUser user);

    UserModificationStats GetUserModificationStats(ConfigurationUser user);

    /// <summary>
    /// Discards the user's pending modifications.
    /// </summary>
    void ResetUserModifications(ConfigurationUser user);
}
