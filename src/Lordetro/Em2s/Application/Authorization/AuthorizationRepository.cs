/*
 * Maps authorization data between domain objects and an Entity Framework Core context: profiles
 * with their permission ids, per-user profile assignments grouped by hierarchy node, and per-user
 * roles. Every write method that finds its data ends with a single SaveChangesAsync call, so all
 * of its adds and removals are saved together. The two Set methods replace a user's rows: existing
 * rows are marked for removal and the new rows are added before that one save. The list and
 * grouping reads load rows with ToListAsync first, then group and map them in memory.
 */
namespace Lordetro.Em2s.Application.Authorization
{
    using Microsoft.EntityFrameworkCore;
    using FendaVia.Em2s;
    using Lordetro.Em2s.Application.Foundation.Authorization;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    internal sealed class AuthorizationRepository : IAuthorizationRepository
    {
        /// <summary>
        /// Every method reads and writes through this one context, so entities it tracks persist
        /// across calls on the same repository instance.
        /// </summary>
        private readonly DbAuthorizationContext context;

        /// <summary>
        /// Initialize a new instance of <see cref="AuthorizationRepository"/>.
        /// </summary>
        /// <param name="context">An instance of <see cref="DbAuthorizationContext"/>.</param>
        public AuthorizationRepository(DbAuthorizationContext context)
        {
            this.context = context;
        }

        public async Task CreateProfileAsync(UserDefinedProfile profile)
        {
            // The profile and its permission link rows are added as one graph, and each link row
            // carries the profile's Id. For example, Permissions ["a","b"] becomes two link rows,
            // both with ProfileId set to profile.Id.
            await context.Profile.AddAsync(new PersistedProfile
            {
                Id = profile.Id,
                Name = profile.DisplayName,
                Permissions = [.. profile.Permissions.Select(permissionId => new PersistedProfilePermission
                {
                    ProfileId = profile.Id,
                    PermissionId = permissionId,
                })],
            });

            await context.SaveChangesAsync();
        }

        public async Task UpdateProfileAsync(UserDefinedProfile profile)
        {
            // SingleAsync throws when no profile has this Id, unlike the delete and get methods.
            // The Include loads the existing link rows so that the Clear below acts on them.
            var currentProfile = await context.Profile.Include(p => p.Permissions)
                                                      .SingleAsync(persistedProfile => persistedProfile.Id == profile.Id);

            currentProfile.Name = profile.DisplayName;
            // Clearing the loaded collection and then adding one row per incoming id replaces the
            // whole permission set instead of merging with it.
            currentProfile.Permissions.Clear();

            foreach (var permissionId in profile.Permissions)
            {
                currentProfile.Permissions.Add(new PersistedProfilePermission
                {
                    ProfileId = profile.Id,
                    PermissionId = permissionId,
                });
            }

            await context.SaveChangesAsync();
        }

        public async Task<bool> DeleteProfileAsync(string profileId)
        {
            // Permissions are included so they can be cleared before the profile is removed.
            var profile = await context.Profile.Include(p => p.Permissions)
                                               .SingleOrDefaultAsync(persistedProfile => persistedProfile.Id == profileId);

            // Returns false, with nothing saved, when no profile has this Id.
            if (profile is null)
            {
                return false;
            }

            profile.Permissions.Clear();

            context.Profile.Remove(profile);

            // User assignments naming this profile are removed in the same save, so no user
            // assignment points at the deleted profile.
            var associations = await context.UserProfile.Where(up => up.ProfileId == profileId).ToListAsync();
            context.UserProfile.RemoveRange(associations);

            await context.SaveChangesAsync();

            return true;
        }

        public async Task<UserDefinedProfile?> GetProfileAsync(string profileId)
        {
            var profile = await context.Profile.Include(p => p.Permissions)
                                               .SingleOrDefaultAsync(profile => profile.Id == profileId);

            // Returns null rather than throwing when the Id matches no profile.
            if (profile is null)
            {
                return null;
            }

            return new UserDefinedProfile
            {
                Id = profile.Id,
                DisplayName = profile.Name,
                Permissions = [.. profile.Permissions.Select(permission => permission.PermissionId)],
            };
        }

        public async Task<IReadOnlyCollection<UserDefinedProfile>> GetProfilesAsync(UserDefinedProfileQuery query)
        {
            // An empty Ids collection makes the condition true for every row, so all profiles are
            // returned. Otherwise only profiles whose Id is listed are returned, and unknown ids
            // are skipped. Mapping runs after ToListAsync, in memory.
            return [.. (await context.Profile.Where(p => !query.Ids.Any() || query.Ids.Contains(p.Id))
                                             .Include(p => p.Permissions)
                                             .ToListAsync())
                                             .Select(profile => new UserDefinedProfile
                                             {
                                                 Id = profile.Id,
                                                 DisplayName = profile.Name,
                                                 Permissions = [.. profile.Permissions.Select(permission => permission.PermissionId)]
                                             })];
        }

        public async Task<IReadOnlyDictionary<string, HierarchyNodeProfileAssociation[]>> GetAllUserEntityProfilesAsync()
        {
            // Rows are grouped first by user, then by node within each user. For example, rows
            // (u1,n1,p1), (u1,n1,p2) and (u1,n2,p1) give u1 → [n1:[p1,p2], n2:[p1]]. Users with no
            // rows do not appear as keys.
            return (await context.UserProfile.ToListAsync())
                                             .GroupBy(up => up.UserId)
                                             .ToDictionary(gu => gu.Key,
                                                           gu => gu.GroupBy(e => new
                                                           {
                                                               e.EntityId
                                                           },
                                                           e => e.ProfileId)
                                                           .Select(g => new HierarchyNodeProfileAssociation(g.Key.EntityId, [.. g]))
                                                           .ToArray());
        }

        public async Task<IReadOnlyDictionary<string, string[]>> GetAllUserRolesAsync()
        {
            // Role ids are kept as stored, one entry per row, with no Distinct step.
            return (await context.UserRole.ToListAsync())
                                          .GroupBy(ur => ur.UserId, ur => ur.RoleId)
                                          .ToDictionary(g => g.Key, g => g.ToArray());
        }

        public async Task<HierarchyNodeProfileAssociation[]> GetUserEntityProfilesAsync(string userId)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

            // Uses the same node grouping as GetAllUserEntityProfilesAsync, for one user only. The
            // result is an empty array when the user has no rows.
            return (await context.UserProfile.Where(up => up.UserId == userId)
                                             .ToListAsync())
                                             .GroupBy(e => new
                                             {
                                                 e.EntityId
                                             },
                                             e => e.ProfileId)
                                             .Select(g => new HierarchyNodeProfileAssociation(g.Key.EntityId, [.. g]))
                                             .ToArray();
        }

        public async Task<string[]> GetUserRolesAsync(string userId)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

            // Distinct collapses repeated role rows, so two rows for r1 yield ["r1"].
            return (await context.UserRole.Where(up => up.UserId == userId)
                                          .ToListAsync())
                                          .Select(ur => ur.RoleId)
                                          .Distinct()
                                          .ToArray();
        }

        public async Task SetUserEntityProfilesAsync(string userId, params HierarchyNodeProfileAssociation[] entityProfiles)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

            // Every existing row for the user is marked for removal before any new row is added. A
            // null or empty argument therefore leaves the user with no assignments after the save.
            var allUserEntities = await context.UserProfile.Where(e => e.UserId == userId).ToListAsync();

            foreach (var userEntity in allUserEntities)
            {
                context.Remove(userEntity);
            }

            if (entityProfiles is not null)
            {
                foreach (var entityProfile in entityProfiles)
                {
                    // Each profile id under each node becomes one row. A node with an empty
                    // Profiles collection adds nothing.
                    foreach (var profileId in entityProfile.Profiles)
                    {
                        await context.UserProfile.AddAsync(new PersistedUserProfile
                        {
                            UserId = userId,
                            EntityId = entityProfile.NodeId,
                            ProfileId = profileId,
                        });
                    }
                }
            }

            await context.SaveChangesAsync();
        }

        public async Task SetUserRolesAsync(string userId, params string[] roles)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(userId, nameof(userId));

            // Works like SetUserEntityProfilesAsync: the user's existing roles are removed first,
            // so the call replaces them instead of merging.
            var allUserRoles = await context.UserRole.Where(e => e.UserId == userId).ToListAsync();

            foreach (var userRole in allUserRoles)
            {
                context.Remove(userRole);
            }

            if (roles is not null)
            {
                // Distinct keeps repeated ids from becoming repeated rows, so ["r1","r1"] stores a
                // single row.
                foreach (var roleId in roles.Distinct())
                {
                    await context.UserRole.AddAsync(new PersistedUserRole
                    {
                        UserId = userId,
                        RoleId = roleId,
                    });
                }
            }

            await context.SaveChangesAsync();
        }
    }
}
