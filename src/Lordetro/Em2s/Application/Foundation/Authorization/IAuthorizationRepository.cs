/*
 * Contract for storing user-defined permission profiles and, per user id, role names and the
 * profiles held on hierarchy nodes.
 */
namespace Lordetro.Em2s.Application.Foundation.Authorization;

public interface IAuthorizationRepository
{
    Task CreateProfileAsync(UserDefinedProfile profile);

    Task UpdateProfileAsync(UserDefinedProfile profile);

    /// <summary>
    /// Returns a bool rather than only completing, so callers learn the outcome of the delete.
    /// </summary>
    Task<bool> DeleteProfileAsync(string profileId);

    Task<UserDefinedProfile?> GetProfileAsync(string profileId);

    Task<IReadOnlyCollection<UserDefinedProfile>> GetProfilesAsync(UserDefinedProfileQuery query);

    /// <summary>
    /// All-users forms of GetUserEntityProfilesAsync and GetUserRolesAsync, with one array per
    /// string key.
    /// </summary>
    Task<IReadOnlyDictionary<string, HierarchyNodeProfileAssociation[]>> GetAllUserEntityProfilesAsync();

    Task<IReadOnlyDictionary<string, string[]>> GetAllUserRolesAsync();

    Task<HierarchyNodeProfileAssociation[]> GetUserEntityProfilesAsync(string userId);

    Task<string[]> GetUserRolesAsync(string userId);

    Task SetUserEntityProfilesAsync(string userId, params HierarchyNodeProfileAssociation[] entityProfiles);

    Task SetUserRolesAsync(string userId, params string[] roles);
}
