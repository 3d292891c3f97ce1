/*
 * Runs the stateless entity query handlers, the time-series dependency handlers, the bulk-edition
 * descendant lookup and the execution-state repository. Data is built through the Repo helpers,
 * and each query is run through Repo.In in a fresh scope set to a configuration version and user.
 * The tests show that visibility depends on both: an entity added in a later version is hidden in
 * an earlier one. A deletion made by one user in a version is hidden from that user but not from
 * another. Dependency rows are written straight through their EF context with start and end
 * versions.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Data;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Application.TimeSeriesDependencies;

namespace Em2s.Backend.Tests.Stateless;

public class EntityQueryTests(BackendFixture fixture) : IClassFixture<BackendFixture>
{
    [Fact]
    public async Task Queries_entities_by_id_type_and_hierarchy()
    {
        // Declared outside the using blocks so the queries after the blocks can refer to the
        // created entities.
        Site site, root;
        Meter meter, gone, late;
        SubMeter sub;
        using (var r = Repo.Open(fixture.Services, 1))
        {
            (site, root) = (r.New<Site>("S"), r.New<Site>("R"));
            // The sites are saved before the meters that take site.Id as their parent.
            r.Save();
            (meter, sub, gone) = (r.New<Meter>("M", site.Id), r.New<SubMeter>("B", site.Id), r.New<Meter>("G", site.Id));
            r.Save();
        }

        // L is created in version 2 only, so the version-1 queries below must not return it.
        using (var r = Repo.Open(fixture.Services, 2))
        {
            late = r.New<Meter>("L", site.Id);
            r.Save();
        }

        using (var r = Repo.Open(fixture.Services, 1, "u2"))
        {
            r.Delete(r.Get(gone.Id));
            r.Save();
        }

        Task<Guid[]> ById(Guid id, int version = 1, string user = "u1") =>
            Repo.In<EntitiesByIdQueryHandler<Meter>, Guid[]>(fixture.Services, version, async h => (await h.ExecuteAsync(new(id))).Ids(), user);
        Assert.Equal(Repo.Ids(meter), await ById(meter.Id));
        Assert.Empty(await ById(late.Id));
        Assert.Equal(Repo.Ids(late), await ById(late.Id, 2));
        Assert.Empty(await ById(gone.Id, 1, "u2"));
        Assert.Equal(Repo.Ids(gone), await ById(gone.Id));

        // Querying by Meter also returns the SubMeter, and for user u1 it still includes the meter
        // deleted by u2; L is missing because it belongs to version 2.
        Assert.Equal(Repo.Ids(meter, sub, gone), await Repo.In<EntitiesByTypeQueryHandler<Meter>, Guid[]>(fixture.Services, 1, async h => (await h.ExecuteAsync(new())).Ids()));
        Assert.Equal(Repo.Ids(sub), await Repo.In<EntitiesByTypeQueryHandler<SubMeter>, Guid[]>(fixture.Services, 1, async h => (await h.ExecuteAsync(new())).Ids()));

        Task<Guid[]> Children(Guid? parent, params Type[] types) =>
            Repo.In<EntitiesHierarchyQueryHandler, Guid[]>(fixture.Services, 1, async h => (await h.ExecuteAsync(new(parent, types))).Ids());
        Assert.Equal(Repo.Ids(meter, sub, gone), await Children(site.Id));
        Assert.Equal(Repo.Ids(sub), await Children(site.Id, typeof(SubMeter)));
        // A null parent returns the root entities of version 1, which are the two sites.
        Assert.Equal(Repo.Ids(site, root), await Children(null));
    }
}

[Collection(BackendCollection.Name)]
public class EntityDependencyAndStateTests(BackendFixture fixture)
{
    [Fact]
    public async Task Computed_series_sources_and_targets_count_the_dependencies_valid_in_the_version()
    {
        Series a, b, c, d, e;
        Site site;
        using (var r = Repo.Open(fixture.Services, 1))
        {
            (a, b, c, d, e, site) = (r.New<Series>("a"), r.New<Series>("b"), r.New<Series>("c"), r.New<Series>("d"), r.New<Series>("e"), r.New<Site>("s"));
            r.Save();
        }

        using (var scope = fixture.Services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<TimeSeriesDependenciesContext>();
            TimeSeriesDependency Row(IObjectBase source, IObjectBase target, int start, int? end = null) =>
                new() { Id = Guid.NewGuid(), SourceTimeSeriesId = source.Id, TargetTimeSeriesId = target.Id, StartVersionId = start, EndVersionId = end };
            // Rows: a→c twice (a duplicate), b→c only from version 1 up to 2, a Site→c, c→d from
            // 1, and c→e from 3. The null end means the dependency stays open.
            context.AddRange(Row(a, c, 1), Row(a, c, 1), Row(b, c, 1, 2), Row(site, c, 1), Row(c, d, 1), Row(c, e, 3));
            await context.SaveChangesAsync();
        }

        Task<Guid[]> Sources(int version) =>
            Repo.In<GetComputedSeriesSourcesQueryHandler, Guid[]>(fixture.Services, version, async h => (await h.ExecuteAsync(new(c.Id))).Ids());
        Task<Guid[]> Targets(Series series, int version) =>
            Repo.In<GetComputedSeriesTargetsQueryHandler, Guid[]>(fixture.Services, version, async h => (await h.ExecuteAsync(new(series.Id))).Ids());
        // Version 1 sources of c are a and b: the duplicate a row yields one id and the Site
        // source does not appear.
        Assert.Equal(Repo.Ids(a, b), await Sources(1));
        // In version 2 the b→c row, which ends at 2, no longer counts, so the end version is
        // exclusive.
        Assert.Equal(Repo.Ids(a), await Sources(2));
        // c→e starts at version 3, so in version 2 only d is a target.
        Assert.Equal(Repo.Ids(d), await Targets(c, 2));
        Assert.Equal(Repo.Ids(d, e), await Targets(c, 3));
        Assert.Empty(await Targets(d, 3));
    }

    [Fact]
    public async Task Bulk_edition_finds_the_descendants_of_the_types()
    {
        Site root;
        Meter a, c, other;
        SubMeter b;
        // Builds R → A (Meter) → B (SubMeter) → C (Meter) and R2 → D, saving each level before
        // creating the next.
        using (var r = Repo.Open(fixture.Services, 1))
        {
            root = r.New<Site>("R");
            var root2 = r.New<Site>("R2");
            r.Save();
            (a, other) = (r.New<Meter>("A", root.Id), r.New<Meter>("D", root2.Id));
            r.Save();
            b = r.New<SubMeter>("B", a.Id);
            r.Save();
            c = r.New<Meter>("C", b.Id);
            r.Save();
        }

        Task<Guid[]> Descendants(Guid? node, params Type[] types) =>
            Repo.In<IBulkEditionHierarchyEntityProviderRepository, Guid[]>(fixture.Services, 1, async p => [.. (await p.GetAllDescendentEntitiesIdsAsync(types, node, default)).EntityIds.Order()]);
        // Descendants are found across levels (C is two below A), but B is left out when only
        // Meter is asked for even though SubMeter derives from it. D under R2 is also left out.
        Assert.Equal(Repo.Ids(a, c), await Descendants(root.Id, typeof(Meter)));
        // The starting node A itself is not returned, only entities below it.
        Assert.Equal(Repo.Ids(b, c), await Descendants(a.Id, typeof(Meter), typeof(SubMeter)));
        // A null node searches the whole version-1 tree of this collection's data.
        Assert.Equal(Repo.Ids(b), await Descendants(null, typeof(SubMeter)));
    }

    [Fact]
    public void Execution_state_saved_from_one_instance_fills_another()
    {
        var repository = fixture.Services.GetRequiredService<IExecutionRepository>();
        var saved = new SubMeter { Id = Guid.NewGuid(), Level = 1, State = "idle", Name = "kept" };
        // Saving twice for the same id keeps the second values, 4.5 and "run".
        repository.Save([saved]);
        (saved.Level, saved.State) = (4.5, "run");
        repository.Save([saved]);
        var filled = new SubMeter { Id = saved.Id };
        var other = new Meter { Id = Guid.NewGuid() };
        // Fill copies stored state onto entities by id; a Meter with no saved state is left with
        // null values.
        repository.Fill([filled, other]);

        // Only Level and State, the properties marked ExecutionPersistable on Meter, come back;
        // Name was not saved, so it stays null.
        Assert.Equal((4.5, "run", null), (filled.Level, filled.State, filled.Name));
        Assert.Equal((null, null), (other.Level, other.State));
    }
}
