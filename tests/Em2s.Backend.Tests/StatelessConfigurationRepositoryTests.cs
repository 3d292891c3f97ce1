/*
 * Declares test entity types and the Repo helpers, then tests the stateless configuration
 * repository, which stores entities as documents in mt_doc_entities. Each row carries a start
 * version, an optional end version and a user. Repo.Open binds a repository to one version and
 * user, New and Save create and commit entities, and Get reads them back by ObjectCriteria. The
 * tests cover criteria matching, version splits on update, reference clearing and cascades on
 * delete, the order of callbacks and published events, and DeleteAll across versions.
 */
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using Lordetro.Em2s.Bus;

namespace Em2s.Backend.Tests.Stateless;

public class Site : EntityBase
{
}

public class Meter : EntityBase
{
    /// <summary>
    /// Records the lifecycle callbacks the repository invokes, in order; the tests clear it between
    /// phases.
    /// </summary>
    public List<string> Log = [];

    public string? Code { get; set; }

    public EntityReference SiteReference { get; set; } = new();

    public EntityCollection Links { get; set; } = new();

    /// <summary>
    /// Marked for execution-state persistence; the execution-state test shows these two properties
    /// are kept and Name is not.
    /// </summary>
    [ExecutionPersistable]
    public double? Level { get; set; }

    [ExecutionPersistable]
    public string? State { get; set; }

    public override void Save(EntitySavingContext context) => this.Log.Add("Save");

    public override void OnSaved(EntitySavedContext context) => this.Log.Add("OnSaved");

    public override void Delete(EntityDeletionContext context) => this.Log.Add("Delete");
}

public class SubMeter : Meter
{
}

public class Series : TimeSeriesBase<double>
{
}

internal static class Repo
{
    /// <summary>
    /// The user is set in the scope before the repository is created for the version; u1 is the
    /// default user for every helper.
    /// </summary>
    public static IConfigurationRepository Open(IServiceProvider services, int version, string user = "u1")
    {
        using var scope = services.CreateScope();
        scope.ServiceProvider.GetRequiredService<IScopedConfigurationUserIdentityProvider>().SetUser(new(user));
        return scope.ServiceProvider.GetRequiredService<IConfigurationRepositoriesFactory>().CreateConfigurationRepository(new(version));
    }

    /// <summary>
    /// The setter runs before Add, so values such as Code or references are already in place when
    /// the entity is added.
    /// </summary>
    public static T New<T>(this IConfigurationRepository repository, string name, Guid? parent = null, Action<T>? set = null)
        where T : EntityBase
    {
        var entity = (T)repository.CreateEntity(new(typeof(T), parent, name));
        set?.Invoke(entity);
        repository.Add(entity);
        return entity;
    }

    public static void Save(this IConfigurationRepository repository) => repository.SaveChanges(new());

    /// <summary>
    /// Sorted so comparisons ignore the order in which a query returns entities.
    /// </summary>
    public static Guid[] Ids(this IEnumerable<IObjectBase> entities) => [.. entities.Select(e => e.Id).Order()];

    public static Guid[] Ids(params IObjectBase[] entities) => entities.Ids();

    /// <summary>
    /// Resolves the service in a scope set to the version and user, as a request would.
    /// </summary>
    public static async Task<TResult> In<TService, TResult>(IServiceProvider services, int version, Func<TService, Task<TResult>> action, string user = "u1")
        where TService : notnull
    {
        using var scope = services.CreateScope();
        var provider = scope.ServiceProvider;
        provider.GetRequiredService<IScopedConfigurationUserIdentityProvider>().SetUser(new(user));
        // The version context is set before TService is resolved on the next line, so a service
        // resolved here can see this version and user.
        provider.GetRequiredService<IScopedApplicationContext>().SetContext(new(provider.GetRequiredService<IRootServiceProvider>(), new(version)));
        return await action(provider.GetRequiredService<TService>());
    }
}

public class StatelessConfigurationRepositoryTests(BackendFixture fixture) : IClassFixture<BackendFixture>
{
    // Each test works in versions of its own: a query in a version sees no rows started later.
    [Fact]
    public void Creates_adds_and_gets_by_criteria_with_the_reference_names()
    {
        using var r = Repo.Open(fixture.Services, 1);
        var site = r.New<Site>("Site A");
        r.Save();
        // Only m1 gets a Code and a SiteReference through the setter; m2 and m3 go through
        // CreateEntity and AddRange instead.
        var m1 = r.New<Meter>("M1", site.Id, m => (m.Code, m.SiteReference.Id) = ("ab-1", site.Id));
        var m2 = (Meter)r.CreateEntity(new(typeof(Meter), site.Id, "M2"));
        var m3 = (SubMeter)r.CreateEntity(new(typeof(SubMeter), site.Id, "M3"));
        m2.Code = "XY-2";
        r.AddRange([m2, m3]);
        r.Save();

        Assert.Equal(site.Id, m1.ParentId);
        Assert.Equal(Repo.Ids(m1, m2, m3), r.Get(new() { Types = { typeof(Meter) } }).Ids());
        Assert.Equal(Repo.Ids(m1), r.Get(new() { Properties = { new("Code", "ab-1") } }).Ids());
        Assert.Equal(Repo.Ids(m2), r.Get(new() { Properties = { new("Code", "y-", ObjectPropertyOperatorCriteria.Contains) } }).Ids());
        // m3's Code was never set, so it matches null; the type filter keeps the site out.
        Assert.Equal(Repo.Ids(m3), r.Get(new() { Types = { typeof(Meter) }, Properties = { new("Code", null) } }).Ids());
        Assert.Equal(Repo.Ids(m1, m2, m3), r.Get(new() { Types = { typeof(Meter) }, Properties = { new("Conflicted", false) } }).Ids());
        Assert.Equal(Repo.Ids(m1), r.Get(new() { Properties = { new("SiteReference", site.Id, IsEntityReference: true) } }).Ids());
        // A Contains match against null is rejected with InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => r.Get(new() { Properties = { new("Code", null, ObjectPropertyOperatorCriteria.Contains) } }));
        // All three meters match although only m1 sets SiteReference, so the parent link also
        // counts for ReferenceId.
        Assert.Equal(Repo.Ids(m1, m2, m3), r.Get(new() { ReferenceId = site.Id }).Ids());
        Assert.Equal(Repo.Ids(site), r.Get(new ObjectCriteria().WithParent(null)).Ids());

        var children = r.Get(new ObjectCriteria { IncludeEntityReferencesParentName = true }.WithParent(site.Id)).Cast<Meter>().ToArray();
        Assert.Equal(Repo.Ids(m1, m2, m3), children.Ids());
        Assert.All(children, m => Assert.Equal("Site A", m.ParentReference.Name));
        Assert.Null(children.Single(m => m.Id == m1.Id).SiteReference.Name);
        var named = (Meter)r.Get(new() { ObjectIds = { m1.Id }, IncludeEntityReferencesName = true }).Single();
        Assert.Equal(("Site A", site.Id), (named.SiteReference.Name, named.SiteReference.Id));
    }

    [Fact]
    public async Task Update_overwrites_in_its_version_and_splits_in_a_later_one()
    {
        var r = Repo.Open(fixture.Services, 11);
        var site = r.New<Site>("S0");
        r.Save();
        site.Name = "S1";
        r.Update(site);
        r.Save();
        r.Dispose();
        // Creating and updating in the same version leaves one open row: name S1, start 11, no
        // end, user u1.
        Assert.Equal(["S1|11||u1"], await this.RowsAsync(site.Id));

        using (r = Repo.Open(fixture.Services, 12))
        {
            var stored = r.Get(site.Id);
            stored.Name = "S2";
            r.Update(stored);
            // Updating the same entity twice before saving still yields a single S2 row.
            r.Update(stored);
            r.Save();
        }

        // After the version-12 update, the rows are a copy of S1 closed at 12, the original open
        // S1 row from 11, and S2 starting at 12.
        Assert.Equal(["S1|11|12|u1", "S1|11||u1", "S2|12||u1"], await this.RowsAsync(site.Id));
        string Name(int version, string user = "u1")
        {
            using var repository = Repo.Open(fixture.Services, version, user);
            return Assert.Single(repository.Get(new() { ObjectIds = { site.Id } })).Name!;
        }

        // Version 13 inherits S2, but user u2 in version 12 still sees S1, so the split rows are
        // visible only to the user who made them.
        Assert.Equal(("S1", "S2", "S2", "S1"), (Name(11), Name(12), Name(13), Name(12, "u2")));
    }

    [Fact]
    public void Delete_clears_the_references_to_the_entity_and_deletes_its_attached_entities()
    {
        Site site, target, attached;
        Meter meter;
        AttachedEntityMapping mapping;
        using (var r = Repo.Open(fixture.Services, 21))
        {
            (site, target, attached) = (r.New<Site>("S"), r.New<Site>("T"), r.New<Site>("A"));
            meter = r.New<Meter>("M", null, m =>
            {
                m.SiteReference.Id = site.Id;
                m.Links.EntityReferenceCollection.Add(new EntityReference { Id = site.Id });
                m.Links.EntityReferenceCollection.Add(new EntityReference { Id = target.Id });
            });
            // The mapping attaches A to T, so deleting T must also remove A and the mapping
            // itself.
            mapping = r.New<AttachedEntityMapping>("Map", null, m => (m.EntityReference.Id, m.AttachedEntityReference.Id) = (target.Id, attached.Id));
            r.Save();
            r.Delete(target);
            var deleted = new List<string>();
            var options = new ConfigurationRepositorySaveChangesOptions();
            options.EntityDeleted += e => deleted.Add(e.Name!);
            r.SaveChanges(options);

            Assert.Equal(["A", "Map", "T"], deleted.Order());

            Assert.Empty(r.Get(new() { ObjectIds = { target.Id, mapping.Id, attached.Id } }));
            // Deleting T removes it from the Links collection but keeps the entry for the site.
            Assert.Equal([site.Id], ((Meter)r.Get(meter.Id)).Links.EntityReferenceCollection.Select(e => e.Id!.Value));
        }

        using (var r = Repo.Open(fixture.Services, 22))
        {
            r.Delete(r.Get(site.Id));
            r.Save();
            var cleared = (Meter)r.Get(meter.Id);
            // Deleting the site in version 22 clears the single reference and removes the last
            // link.
            Assert.Equal((null, 0), (cleared.SiteReference.Id, cleared.Links.EntityReferenceCollection.Count));
            Assert.Empty(r.Get(new() { ObjectIds = { site.Id } }));
        }

        using var earlier = Repo.Open(fixture.Services, 21);
        // Version 21 still holds the reference, so the version-22 delete did not change earlier
        // versions.
        Assert.Equal(site.Id, ((Meter)earlier.Get(meter.Id)).SiteReference.Id);
    }

    [Fact]
    public async Task SaveChanges_runs_the_callbacks_and_publishes_each_event_once()
    {
        var services = new ServiceCollection();
        // A private provider, so the recording handler is the one registered for the three entity
        // events.
        services.AddEm2sRuntime(fixture.Configuration);
        var seen = new Handler();
        services.AddSingleton<IInternalEventHandler<IEntitiesCreated>>(seen)
                .AddSingleton<IInternalEventHandler<IEntitiesDeleted>>(seen)
                .AddSingleton<IInternalEventHandler<IEntitiesUpdated>>(seen);
        await using var provider = services.BuildServiceProvider();
        using var r = Repo.Open(provider, 31);
        var (x, y) = (r.New<Meter>("x"), r.New<Meter>("y"));
        r.Save();
        seen.Log.Clear();
        x.Log.Clear();
        var z = r.New<Meter>("z");
        x.Name = "x2";
        r.Update(x);
        r.Delete(y);
        var calls = new List<string>();
        var options = new ConfigurationRepositorySaveChangesOptions();
        options.EntityAdded += e => calls.Add("added " + e.Name);
        options.EntityUpdated += e => calls.Add("updated " + e.Name);
        options.EntityDeleted += e => calls.Add("deleted " + e.Name);
        r.SaveChanges(options);

        // The option callbacks fire deletes first, then updates, then additions.
        Assert.Equal(["deleted y", "updated x2", "added z"], calls);
        // Each event kind is published once for the whole SaveChanges call, each naming only the
        // entity it concerns.
        Assert.Equal(["created z", "deleted y", "updated x2"], seen.Log);
        Assert.Equal(["Save", "OnSaved"], x.Log);
        Assert.Equal(["Save", "OnSaved"], z.Log);
        // A deleted entity gets only the Delete callback during this save.
        Assert.Equal(["Save", "OnSaved", "Delete"], y.Log);
    }

    private async Task<string[]> RowsAsync(Guid id)
    {
        await using var connection = new NpgsqlConnection(fixture.ConnectionString);
        await connection.OpenAsync();
        // concat_ws joins Name, StartVersionId, EndVersionId and UserId; coalesce turns a missing
        // end version into an empty field, which yields rows like "S1|11||u1".
        await using var command = new NpgsqlCommand("SELECT concat_ws('|', data->>'Name', data->>'StartVersionId', coalesce(data->>'EndVersionId', ''), data->>'UserId') FROM em2s.mt_doc_entities WHERE data->>'Id' = @id", connection);
        command.Parameters.AddWithValue("id", id.ToString());
        await using var reader = await command.ExecuteReaderAsync();
        var rows = new List<string>();
        while (await reader.ReadAsync())
        {
            rows.Add(reader.GetString(0));
        }

        return [.. rows.Order(StringComparer.Ordinal)];
    }

    private sealed class Handler : IInternalEventHandler<IEntitiesCreated>, IInternalEventHandler<IEntitiesDeleted>, IInternalEventHandler<IEntitiesUpdated>
    {
        public List<string> Log { get; } = [];

        public Task HandleAsync(IEntitiesCreated @event) => this.Add("created", @event.Entities);

        public Task HandleAsync(IEntitiesDeleted @event) => this.Add("deleted", @event.Entities);

        public Task HandleAsync(IEntitiesUpdated @event) => this.Add("updated", @event.Entities);

        private Task Add(string kind, IEnumerable<EntityEventInfo> entities)
        {
            // Logs the event kind and the comma-joined names of its entities, giving entries such
            // as "created z".
            this.Log.Add($"{kind} {string.Join(",", entities.Select(e => e.Name))}");
            return Task.CompletedTask;
        }
    }
}

public class StatelessDeleteAllTests(BackendFixture fixture) : IClassFixture<BackendFixture>
{
    [Fact]
    public void DeleteAll_deletes_every_entity_of_the_version()
    {
        using var r = Repo.Open(fixture.Services, 1);
        var site = r.New<Site>("S");
        r.Save();
        for (var i = 0; i < 30; i++)
        {
            // Each meter references the site by both parent and SiteReference, so DeleteAll also
            // removes entities that point at each other.
            r.New<Meter>("M", site.Id, m => m.SiteReference.Id = site.Id);
        }

        r.Save();
        r.DeleteAll();
        r.Save();

        Assert.Empty(r.Get(new()));
    }

    [Fact]
    public void DeleteAll_in_a_later_version_deletes_split_and_renamed_entities_there_only()
    {
        Site plant, renamed;
        Meter child;
        // The versions are set up in the order 300 then 200, 201, so the version numbers do not
        // follow the order of creation.
        using (var r = Repo.Open(fixture.Services, 300))
        {
            plant = r.New<Site>("DA-P");
            r.Save();
            child = r.New<Meter>("DA-C", plant.Id);
            r.Save();
        }

        using (var r = Repo.Open(fixture.Services, 200))
        {
            renamed = r.New<Site>("DB-P");
            r.Save();
        }

        using (var r = Repo.Open(fixture.Services, 201))
        {
            var stored = r.Get(renamed.Id);
            stored.Name = "DB-P2";
            r.Update(stored);
            r.Save();
        }

        var added = new List<string>();
        // DeleteAll in version 202 removes the renamed DB-P2, and in version 301 it removes the
        // plant and its child.
        foreach (var version in new[] { 202, 301 })
        {
            using var r = Repo.Open(fixture.Services, version);
            r.DeleteAll();
            var options = new ConfigurationRepositorySaveChangesOptions();
            options.EntityAdded += e => added.Add(e.Name!);
            r.SaveChanges(options);
            Assert.Empty(r.Get(new()));
        }

        string Names(int version)
        {
            using var r = Repo.Open(fixture.Services, version);
            return string.Join(",", r.Get(new()).Select(e => e.Name).Order());
        }

        // No SaveChanges call raised EntityAdded, although deleting in a later version splits the
        // stored rows.
        Assert.Empty(added);
        // Versions 300, 200 and 201 still hold their entities under the names they had, so
        // DeleteAll touched only its own version.
        Assert.Equal(("DA-C,DA-P", "DB-P", "DB-P2"), (Names(300), Names(200), Names(201)));
    }
}
