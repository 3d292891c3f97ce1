/*
 * Tests three stores through the fixture's composition: dashboards, analytic views and per-user
 * settings. Dashboards are filtered by node and custom attributes. Saving an existing id replaces
 * the stored row, while UpdateInfoAsync changes name, node and tags but keeps the attributes.
 * Analytic views are filtered by node, id, public flag and user: a user sees their own views plus
 * other users' public ones. User settings are stored as a JSON object that each update replaces
 * whole. Unknown ids give null or false from reads and deletes, while malformed keys throw.
 */
using System.Text.Json;
using Lordetro.Em2s.Application.Dashboard.Widgets;
using Lordetro.Em2s.Application.Web.API.Dashboard;
using Lordetro.Em2s.Application.Web.API.Settings;
using Lordetro.Em2s.Application.Web.API.Workspace;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class DashboardWorkspaceSettingsTests(BackendFixture fixture) : ScopedTests(fixture)
{

    /// <summary>
    /// Each board gets a fresh id, fixed tags and period, and either the given attributes or null
    /// for a board with none.
    /// </summary>
    private static AquavizDashboard Board(Guid node, string name, Dictionary<string, string>? attributes) =>
        new() { DashboardId = Guid.NewGuid(), HierarchyNodeId = node, Name = name, Tags = ["t"], Period = "P1D", Attributes = attributes };

    /// <summary>
    /// Queries by custom attributes and node and returns the names sorted, so asserts do not depend
    /// on the store's order.
    /// </summary>
    private async Task<string[]> NamesAsync(Dictionary<string, string>? attributes, Guid? node) =>
        [.. (await New<IDashboardRepository>().GetAsync(new DashboardQuery { CustomAttributes = attributes, HierarchyNodeId = node })).Select(d => d.Name).Order()];

    [Fact]
    public async Task Dashboards_save_get_query_infos_update_info_and_delete()
    {
        var node = Guid.NewGuid();
        var a = Board(node, "A", new() { ["Owner"] = "ann", ["Site"] = "north" });
        await New<IDashboardRepository>().SaveAsync(a);
        await New<IDashboardRepository>().SaveAsync(Board(node, "B", new() { ["Owner"] = "bob", ["Site"] = "north" }));

        Assert.Equal("A", (await New<IDashboardRepository>().GetAsync(a.DashboardId)).Name);
        Assert.Equal(["A", "B"], await NamesAsync(new() { ["Site"] = "north" }, node));
        Assert.Equal(["A", "B"], (await New<IDashboardRepository>().GetDashboardInfoAsync([node])).Select(d => d.Name).Order());

        // The info carries no attributes, yet the read-back board keeps its "Owner" attribute, so
        // this update leaves attributes alone while replacing name and tags.
        await New<IDashboardRepository>().UpdateInfoAsync(new AquavizDashboardInfo { DashboardId = a.DashboardId, Name = "A2", HierarchyNodeId = node, Tags = ["u"] });
        var updated = await New<IDashboardRepository>().GetAsync(a.DashboardId);
        Assert.Equal(("A2", "ann", "u"), (updated.Name, updated.Attributes!["Owner"], updated.Tags.Single()));

        Assert.True(await New<IDashboardRepository>().DeleteAsync(a.DashboardId));
        Assert.Null(await New<IDashboardRepository>().GetAsync(a.DashboardId));
    }

    [Fact]
    public async Task Dashboards_upsert_filter_by_owner_and_attributes_and_report_absent_ids()
    {
        Guid node = Guid.NewGuid(), node2 = Guid.NewGuid();
        var board = Board(node, "A", new() { ["Owner"] = "ann", ["Site"] = "s" });
        await New<IDashboardRepository>().SaveAsync(board);
        // This board has no attributes, so it matches only queries without an attribute filter.
        await New<IDashboardRepository>().SaveAsync(Board(node, "Bare", null));
        await New<IDashboardRepository>().SaveAsync(Board(node, "Other", new() { ["Owner"] = "ann", ["Site"] = "t" }));

        board.Name = "A2";
        board.HierarchyNodeId = node2;
        board.Attributes = new() { ["Owner"] = "bob", ["Site"] = "s" };
        // Saving the same id again upserts: the board moves to node2, is renamed, and its
        // attributes are replaced.
        await New<IDashboardRepository>().SaveAsync(board);

        // Every listed attribute must match. The new owner and site find the moved board, but the
        // old owner with that site finds nothing, so the earlier attributes were not kept.
        Assert.Equal(["A2"], await NamesAsync(new() { ["Owner"] = "bob", ["Site"] = "s" }, node2));
        Assert.Empty(await NamesAsync(new() { ["Owner"] = "ann", ["Site"] = "s" }, node2));
        // On the first node only "Other" is still owned by the first owner, since the moved board
        // no longer counts there.
        Assert.Equal(["Other"], await NamesAsync(new() { ["Owner"] = "ann" }, node));
        Assert.Empty(await NamesAsync(new() { ["Owner"] = "bob" }, node));
        // A null attribute filter returns every dashboard on the node, including the one without
        // attributes.
        Assert.Equal(["Bare", "Other"], await NamesAsync(null, node));
        Assert.Equal(["Bare", "Other"], (await New<IDashboardRepository>().GetDashboardInfoAsync([node])).Select(d => d.Name).Order());

        Assert.False(await New<IDashboardRepository>().DeleteAsync(Guid.NewGuid()));
        Assert.Null(await New<IDashboardRepository>().GetAsync(Guid.NewGuid()));
        // Unlike Get (null) and Delete (false), UpdateInfoAsync on an unknown id throws
        // KeyNotFoundException.
        await Assert.ThrowsAsync<KeyNotFoundException>(() => New<IDashboardRepository>().UpdateInfoAsync(new AquavizDashboardInfo { DashboardId = Guid.NewGuid() }));
    }

    /// <summary>
    /// Builds a view with a fresh id and the given owner, public flag and node.
    /// </summary>
    private static AnalyticView View(string? owner, bool isPublic, Guid node) => new() { Id = Guid.NewGuid(), Owner = owner, IsPublic = isPublic, HierarchyNodeId = node };

    private async Task<Guid[]> ViewIdsAsync(AnalyticViewQuery query) => [.. (await New<IAnalyticViewRepository>().GetAsync(query)).Select(v => v.Id)];

    [Fact]
    public async Task Analytic_views_save_get_query_and_delete()
    {
        Guid n1 = Guid.NewGuid(), n2 = Guid.NewGuid();
        AnalyticView annPrivate = View("ann", false, n1), bobPublic = View("bob", true, n2), bobPrivate = View("bob", false, n1);
        foreach (var view in new[] { annPrivate, bobPublic, bobPrivate })
        {
            await New<IAnalyticViewRepository>().SaveAsync(view);
        }

        var read = await New<IAnalyticViewRepository>().GetAsync(annPrivate.Id);
        Assert.Equal(("ann", n1), (read.Owner, read.HierarchyNodeId));
        var ids = await ViewIdsAsync(new AnalyticViewQuery { User = "ann", HierarchyNodeIds = [n1, n2] });
        // The user query returns the user's own private view and the other user's public view, but
        // not the other user's private view on n1.
        Assert.Equal(new HashSet<Guid> { annPrivate.Id, bobPublic.Id }, ids.ToHashSet());

        Assert.True(await New<IAnalyticViewRepository>().DeleteAsync(annPrivate.Id));
        Assert.Null(await New<IAnalyticViewRepository>().GetAsync(annPrivate.Id));
    }

    [Fact]
    public async Task Analytic_views_filter_keep_the_owner_on_upsert_and_report_absent_ids()
    {
        Guid n1 = Guid.NewGuid(), n2 = Guid.NewGuid();
        AnalyticView ann = View("ann", true, n1), bob = View("bob", false, n2);
        await New<IAnalyticViewRepository>().SaveAsync(ann);
        await New<IAnalyticViewRepository>().SaveAsync(bob);

        // The public-flag filter alone keeps only the public view out of both nodes.
        Assert.Equal([ann.Id], await ViewIdsAsync(new AnalyticViewQuery { IsPublic = true, HierarchyNodeIds = [n1, n2] }));
        Assert.Equal([bob.Id], await ViewIdsAsync(new AnalyticViewQuery { Id = bob.Id }));
        Assert.Equal([bob.Id], await ViewIdsAsync(new AnalyticViewQuery { HierarchyNodeIds = [n2] }));
        // Without a user or public filter, both views come back whatever their flags.
        Assert.Equal(2, (await ViewIdsAsync(new AnalyticViewQuery { HierarchyNodeIds = [n1, n2] })).Length);

        ann.Owner = null;
        ann.IsPublic = false;
        await New<IAnalyticViewRepository>().SaveAsync(ann);
        // After the upsert with a null owner and public set to false, the original owner's query
        // still finds the view and the other user's query does not. Yet the read below reports a
        // null Owner.
        Assert.Equal([ann.Id], await ViewIdsAsync(new AnalyticViewQuery { User = "ann", HierarchyNodeIds = [n1] }));
        Assert.Empty(await ViewIdsAsync(new AnalyticViewQuery { User = "bob", HierarchyNodeIds = [n1] }));
        Assert.Null((await New<IAnalyticViewRepository>().GetAsync(ann.Id)).Owner);

        Assert.Null(await New<IAnalyticViewRepository>().GetAsync(Guid.NewGuid()));
        Assert.False(await New<IAnalyticViewRepository>().DeleteAsync(Guid.NewGuid()));
        // Guid.Empty is rejected with ArgumentException, while an unknown id only gives null.
        await Assert.ThrowsAsync<ArgumentException>(() => New<IAnalyticViewRepository>().GetAsync(Guid.Empty));
    }

    /// <summary>
    /// Builds settings from JSON text so the round trip can be compared as text.
    /// </summary>
    private static UserSettings Settings(string json) => JsonSerializer.Deserialize<UserSettings>(json)!;

    [Fact]
    public void User_settings_update_get_and_delete()
    {
        var user = $"user-{Guid.NewGuid()}";
        New<IUserSettingsRepository>().UpdateUserSettings(user, Settings("""{"theme":"dark","size":3}"""));

        // Serializing the read-back settings reproduces the stored JSON exactly, including
        // property order.
        Assert.Equal("""{"theme":"dark","size":3}""", JsonSerializer.Serialize(New<IUserSettingsRepository>().GetUserSettings(user)));
        Assert.True(New<IUserSettingsRepository>().DeleteUserSettings(user));
        // After a delete, Get returns an object with empty Settings rather than null.
        Assert.Empty(New<IUserSettingsRepository>().GetUserSettings(user)!.Settings);
    }

    [Fact]
    public void User_settings_are_replaced_whole_and_absent_users_give_defaults_and_false()
    {
        var user = $"user-{Guid.NewGuid()}";
        New<IUserSettingsRepository>().UpdateUserSettings(user, Settings("""{"theme":"dark"}"""));
        New<IUserSettingsRepository>().UpdateUserSettings(user, Settings("""{"lang":"fr"}"""));

        // The second update replaced the first whole: "theme" is gone instead of being merged with
        // "lang".
        Assert.Equal("""{"lang":"fr"}""", JsonSerializer.Serialize(New<IUserSettingsRepository>().GetUserSettings(user)));
        Assert.Empty(New<IUserSettingsRepository>().GetUserSettings("nobody-" + user)!.Settings);
        Assert.False(New<IUserSettingsRepository>().DeleteUserSettings("nobody-" + user));
        // An unknown user gets empty settings and a delete that returns false; a blank user key
        // throws ArgumentException.
        Assert.Throws<ArgumentException>(() => New<IUserSettingsRepository>().UpdateUserSettings(" ", new UserSettings()));
    }
}
