/*
 * Keeps each user's settings as one JSON string in a row keyed by user id, through the EF Core
 * context. Every method checks the id, then finds the row by primary key; reads deserialize it,
 * updates serialize and insert or overwrite it, and deletes remove it, with writes ending in
 * SaveChanges.
 */
namespace Lordetro.Em2s.Application.Settings;

using System.Text.Json;
using FendaVia.Em2s;
using Lordetro.Em2s.Application.Web.API.Settings;

/// <summary>
/// Defines a repository for users settings management.
/// </summary>
/// <param name="context">The entity framework core <see cref="UserSettingsContext"/> used for data access.</param>
internal class UserSettingsRepository(UserSettingsContext context) : IUserSettingsRepository
{
    /// <inheritdoc />
    public bool DeleteUserSettings(string userId)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

        var dbUserSettings = context.UserSettings.Find(userId);

        // A missing row gives false instead of an error, so deleting twice returns true and then
        // false.
        if (dbUserSettings is null)
        {
            return false;
        }

        context.UserSettings.Remove(dbUserSettings);
        context.SaveChanges();
        return true;
    }

    /// <inheritdoc />
    public UserSettings? GetUserSettings(string userId)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

        var dbUserSettings = context.UserSettings.Find(userId);

        // A missing row or blank JSON yields default settings, so callers get an object despite
        // the nullable return type.
        var userSettings = string.IsNullOrWhiteSpace(dbUserSettings?.JsonSettings) ? new UserSettings() : JsonSerializer.Deserialize<UserSettings>(dbUserSettings.JsonSettings);
        // Deserialize returns null for the JSON literal null, which also falls back to defaults.
        userSettings ??= new UserSettings();
        return userSettings;
    }

    /// <inheritdoc />
    public void UpdateUserSettings(string userId, UserSettings userSettings)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));
        ValidationHelper.IsNotNull(userSettings, nameof(userSettings));

        var dbUserSettings = context.UserSettings.Find(userId);

        // With no row yet, a new one is added, so this call acts as an upsert.
        if (dbUserSettings is null)
        {
            dbUserSettings = new DbUserSettings
            {
                UserId = userId,
                JsonSettings = JsonSerializer.Serialize(userSettings),
            };

            context.UserSettings.Add(dbUserSettings);
        }
        else
        {
            dbUserSettings.JsonSettings = JsonSerializer.Serialize(userSettings);
            context.UserSettings.Update(dbUserSettings);
        }

        context.SaveChanges();
    }
}
