/*
 * Exercises the authorization repository against the fixture's database. Profiles are created,
 * read, queried by id, updated and deleted; user roles and per-node profile sets are stored and
 * replaced; and deleting a profile removes it from the node assignments of the users who held it.
 * Every call resolves a fresh repository in its own scope through New, so each assert reads what
 * an earlier scope wrote to the store. Ids carry a random suffix because all classes in the
 * collection share one database, so rows from other tests may be present.
 */
using Lordetro.Em2s.Application.Foundation.Authorization;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class AuthorizationTests(BackendFixture fixture) : ScopedTests(fixture)
{
    /// <summary>
    /// Each call opens a new scope, so nothing carries over between calls except what the store
    /// itself keeps.
    /// </summary>
    private IAuthorizationRepository New() => this.New<IAuthorizationRepository>();

    /// <summary>
    /// Gives ids unique across tests that share the database, e.g. Id("p1") yields "p1-" followed
    /// by a new Guid.
    /// </summary>
    private static string Id(string prefix) => $"{prefix}-{Guid.NewGuid()}";

    /// <summary>
    /// Builds a string that does not depend on order: nodes sorted by id, each followed by its
    /// sorted profiles, e.g. "n1:pA,pB;n2:pB". Two sets returned in different orders therefore
    /// still compare equal.
    /// </summary>
    private static string Show(IEnumerable<HierarchyNodeProfileAssociation> associations) =>
        string.Join(";", associations.OrderBy(a => a.NodeId).Select(a => $"{a.NodeId}:{string.Join(",", a.Profiles.Order())}"));

    [Fact]
    public async Task Profiles_crud_user_roles_and_user_node_profiles()
    {
        string p1 = Id("p1"), p2 = Id("p2"), user = Id("user");
        Guid n1 = Guid.NewGuid(), n2 = Guid.NewGuid();
        await New().CreateProfileAsync(new UserDefinedProfile { Id = p1, DisplayName = "Ops", Permissions = ["read", "write"] });
        await New().CreateProfileAsync(new UserDefinedProfile { Id = p2, DisplayName = "View", Permissions = ["read"] });

        var profile = await New().GetProfileAsync(p1);
        Assert.Equal("Ops:read,write", $"{profile!.DisplayName}:{string.Join(",", profile.Permissions.Order())}");
        // The query by ids returns exactly the two profiles. They are sorted before comparing
        // because the order the store returns is not part of the contract.
        Assert.Equal([p1, p2], (await New().GetProfilesAsync(new UserDefinedProfileQuery { Ids = [p1, p2] })).Select(p => p.Id).Order());

        // Update replaces the permission list whole: afterwards "read" is gone and "admin" is
        // present.
        await New().UpdateProfileAsync(new UserDefinedProfile { Id = p1, DisplayName = "Ops2", Permissions = ["write", "admin"] });
        profile = await New().GetProfileAsync(p1);
        Assert.Equal("Ops2:admin,write", $"{profile!.DisplayName}:{string.Join(",", profile.Permissions.Order())}");

        // The duplicate "r1" collapses, so the stored roles behave as a set, as the two-entry
        // assert below shows.
        await New().SetUserRolesAsync(user, "r1", "r2", "r1");
        Assert.Equal(["r1", "r2"], (await New().GetUserRolesAsync(user)).Order());
        Assert.Equal(["r1", "r2"], (await New().GetAllUserRolesAsync())[user].Order());

        // Stores two node associations for the user, one with two profiles and one with a single
        // profile.
        await New().SetUserEntityProfilesAsync(user, new(n1, [p1, p2]), new(n2, [p2]));
        var expected = Show([new(n1, [p1, p2]), new(n2, [p2])]);
        Assert.Equal(expected, Show(await New().GetUserEntityProfilesAsync(user)));
        Assert.Equal(expected, Show((await New().GetAllUserEntityProfilesAsync())[user]));

        Assert.True(await New().DeleteProfileAsync(p2));
        Assert.Null(await New().GetProfileAsync(p2));
    }

    [Fact]
    public async Task Profile_deletion_removes_its_user_assignments_and_sets_replace_what_was_stored()
    {
        string kept = Id("kept"), gone = Id("gone"), u1 = Id("u1"), u2 = Id("u2");
        Guid node = Guid.NewGuid();
        await New().CreateProfileAsync(new UserDefinedProfile { Id = kept, Permissions = ["a"] });
        await New().CreateProfileAsync(new UserDefinedProfile { Id = gone, Permissions = ["a", "b"] });
        // The first user holds both profiles on the node; the second holds only the one about to
        // be deleted.
        await New().SetUserEntityProfilesAsync(u1, new HierarchyNodeProfileAssociation(node, [kept, gone]));
        await New().SetUserEntityProfilesAsync(u2, new HierarchyNodeProfileAssociation(node, [gone]));

        Assert.True(await New().DeleteProfileAsync(gone));
        // After the deletion the first user keeps only the surviving profile. The second user's
        // only assignment is gone, and that user drops out of the all-users map entirely rather
        // than staying with an empty entry.
        Assert.Equal(Show([new(node, [kept])]), Show(await New().GetUserEntityProfilesAsync(u1)));
        Assert.Empty(await New().GetUserEntityProfilesAsync(u2));
        Assert.False((await New().GetAllUserEntityProfilesAsync()).ContainsKey(u2));
        Assert.Contains(kept, (await New().GetProfilesAsync(new UserDefinedProfileQuery())).Select(p => p.Id));

        // Calling with no associations clears the user's set, which shows that each call replaces
        // what was stored instead of merging into it.
        await New().SetUserEntityProfilesAsync(u1);
        Assert.Empty(await New().GetUserEntityProfilesAsync(u1));
        await New().SetUserRolesAsync(u1, "r1");
        await New().SetUserRolesAsync(u1, "r2");
        Assert.Equal(["r2"], await New().GetUserRolesAsync(u1));
        await New().SetUserRolesAsync(u1);
        Assert.Empty(await New().GetUserRolesAsync(u1));

        // For absent ids, delete returns false and get returns null, while update throws
        // InvalidOperationException instead of creating the profile.
        Assert.False(await New().DeleteProfileAsync(Id("absent")));
        Assert.Null(await New().GetProfileAsync(Id("absent")));
        await Assert.ThrowsAsync<InvalidOperationException>(() => New().UpdateProfileAsync(new UserDefinedProfile { Id = Id("absent") }));
    }
}
