namespace Lordetro.Em2s.Application.Web.API.Settings;

public interface IUserSettingsRepository
{
    /// <summary>
    /// False when the user has no stored settings.
    /// </summary>
    bool DeleteUserSettings(string userId);

    /// <summary>
    /// Default settings when none are stored.
    /// </summary>
    UserSettings? GetUserSettings(string userId);

    void UpdateUserSettings(string userId, UserSettings userSettings);
}
