/*
 * Checks the configuration version and simulation repositories against the fixture's database.
 * Versions round-trip their names, links to a previous version, descriptions, user and five
 * timestamps. Updates write nulls, and unknown ids raise not-found exceptions. Per-user version
 * operations are refused in this composition. Simulations are saved, renamed through Save with an
 * existing id, filtered by id, version and name, and deleted. Because other tests share the
 * database, the asserts filter down to the ids each test created.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class ConfigurationVersionSimulationTests(BackendFixture fixture) : ScopedTests(fixture)
{
    /// <summary>
    /// The start time has Kind Unspecified, yet reads come back as UTC. DateTime equality ignores
    /// Kind, so the value check and the separate Kind check below test two different things.
    /// </summary>
    private static readonly DateTime Start = new(2024, 1, 2, 3, 4, 5, DateTimeKind.Unspecified);

    /// <summary>
    /// Each timestamp is offset from Start by its own amount, so every read-back field can be
    /// matched to its source, e.g. LastValidationTime is Start plus 3 hours.
    /// SaveAllEntitiesRequired and UserId are always set.
    /// </summary>
    private static ConfigurationVersionInfo Version(int? id, int? previousId, string name, DateTime? end = null) =>
        new(id, previousId, name, Start, new ConfigurationVersionAdditionalInfo
        {
            EndDate = end, Description = name + " text", LastChangesTime = Start.AddHours(1), LastAutoConfigurationTime = Start.AddHours(2),
            LastValidationTime = Start.AddHours(3), SaveAllEntitiesRequired = true, UserId = "ann",
        });

    /// <summary>
    /// Get returns a list; SingleOrDefault turns a deleted id into null and throws if more than one
    /// version matched.
    /// </summary>
    private ConfigurationVersionInfo? Read(int id) => New<IConfigurationVersionRepository>().Get(new ConfigurationVersionCriteria { VersionId = id }).SingleOrDefault();

    [Fact]
    public void Configuration_versions_add_get_update_and_delete()
    {
        // Adding with a null id returns the new id, and v2 names v1 as its previous version.
        var v1 = New<IConfigurationVersionRepository>().Add(Version(null, null, "v1"));
        var v2 = New<IConfigurationVersionRepository>().Add(Version(null, v1, "v2", Start.AddDays(1)));
        // Saving a simulation on v1 is what makes v1 report IsLinkedToSimulations as true while v2
        // reports false.
        New<ISimulationRepository>().Save(new SimulationInfo(null, v1, "uses v1"));

        // Versions from other tests may be in the database, so only the two created ids are kept
        // before comparing.
        Assert.Equal([v1, v2], New<IConfigurationVersionRepository>().Get(new ConfigurationVersionCriteria()).Select(v => v.Id!.Value).Where(id => id == v1 || id == v2).Order());
        var read = Read(v1)!;
        Assert.Equal((true, "v1", "v1 text", true, "ann", (int?)null), (read.IsLinkedToSimulations, read.Name, read.Description, read.SaveAllEntitiesRequired, read.UserId, read.PreviousId));
        read = Read(v2)!;
        Assert.Equal((false, v1, Start.AddDays(1)), (read.IsLinkedToSimulations, read.PreviousId, read.EndDate));
        DateTime[] times = [read.StartDate, read.EndDate!.Value, read.LastChangesTime, read.LastAutoConfigurationTime, read.LastValidationTime!.Value];
        Assert.Equal([Start, Start.AddDays(1), Start.AddHours(1), Start.AddHours(2), Start.AddHours(3)], times);
        Assert.All(times, t => Assert.Equal(DateTimeKind.Utc, t.Kind));

        // The record copies clear EndDate and UserId, showing that Update writes nulls rather than
        // skipping them.
        New<IConfigurationVersionRepository>().Update(Version(v2, v1, "v2b") with { AdditionalInfo = Version(v2, v1, "v2b").AdditionalInfo with { EndDate = null, UserId = null } });
        read = Read(v2)!;
        Assert.Equal(("v2b", "v2b text", (DateTime?)null, (string?)null), (read.Name, read.Description, read.EndDate, read.UserId));

        // Deleting v2 leaves v1, its previous version, still readable.
        New<IConfigurationVersionRepository>().Delete(v2);
        Assert.Null(Read(v2));
        Assert.NotNull(Read(v1));
    }

    [Fact]
    public void Configuration_versions_report_missing_ids_and_refuse_user_operations_on_PostgreSql()
    {
        // Adding and then deleting produces an id that no longer exists.
        var absent = New<IConfigurationVersionRepository>().Add(Version(null, null, "gone"));
        New<IConfigurationVersionRepository>().Delete(absent);

        Assert.Null(Read(absent));
        // Updating or deleting a missing version throws ConfigurationVersionNotFoundException
        // instead of doing nothing.
        Assert.Throws<ConfigurationVersionNotFoundException>(() => New<IConfigurationVersionRepository>().Update(Version(absent, null, "x")));
        Assert.Throws<ConfigurationVersionNotFoundException>(() => New<IConfigurationVersionRepository>().Delete(absent));
        var user = new ConfigurationUser("ann");
        // Each per-user operation throws NotSupportedException in this composition.
        Assert.Throws<NotSupportedException>(() => New<IConfigurationVersionRepository>().GetUserModificationStats(user));
        Assert.Throws<NotSupportedException>(() => New<IConfigurationVersionRepository>().CloseUserVersion(user));
        Assert.Throws<NotSupportedException>(() => New<IConfigurationVersionRepository>().ResetUserModifications(user));
    }

    /// <summary>
    /// Renders each simulation as "id:versionId:name" so that order and every field are compared in
    /// one array.
    /// </summary>
    private string[] Simulations(SimulationCriteria criteria) =>
        [.. New<ISimulationRepository>().Get(criteria).Select(s => $"{s.Id}:{s.ConfigurationVersionId}:{s.Name}")];

    [Fact]
    public void Simulations_save_get_and_delete()
    {
        var version = New<IConfigurationVersionRepository>().Add(Version(null, null, "sims"));
        var s1 = New<ISimulationRepository>().Save(new SimulationInfo(null, version, "first"));
        var s2 = New<ISimulationRepository>().Save(new SimulationInfo(null, version, "second"));

        Assert.Equal([$"{s1}:{version}:first", $"{s2}:{version}:second"], Simulations(new SimulationCriteria { VersionId = version }));
        // Saving with an existing id updates that simulation and returns the same id.
        Assert.Equal(s1, New<ISimulationRepository>().Save(new SimulationInfo(s1, version, "renamed")));
        Assert.Equal([$"{s1}:{version}:renamed"], Simulations(new SimulationCriteria { SimulationId = s1 }));

        New<ISimulationRepository>().Delete(new Simulation(s1));
        Assert.Equal([$"{s2}:{version}:second"], Simulations(new SimulationCriteria { VersionId = version }));
    }

    [Fact]
    public void Simulations_filter_by_name_and_report_missing_ids()
    {
        var version = New<IConfigurationVersionRepository>().Add(Version(null, null, "sims"));
        var name = $"sim-{Guid.NewGuid()}";
        var s1 = New<ISimulationRepository>().Save(new SimulationInfo(null, version, name));
        var s2 = New<ISimulationRepository>().Save(new SimulationInfo(null, version, "other"));

        // Both filters must match. Shifting the version id by 1000 moves it away from the real
        // version, so the same name finds nothing.
        Assert.Equal([$"{s1}:{version}:{name}"], Simulations(new SimulationCriteria { Name = name }));
        Assert.Empty(Simulations(new SimulationCriteria { Name = name, VersionId = version + 1000 }));
        var all = New<ISimulationRepository>().Get(new SimulationCriteria()).Select(s => s.Id!.Value).ToArray();
        // An unfiltered Get returns the simulations in ascending id order.
        Assert.Equal(all.Order(), all);
        Assert.Contains(s2, all);

        New<ISimulationRepository>().Delete(new Simulation(s2));
        // Once a simulation is deleted, both deleting it again and saving with its id throw
        // SimulationNotFoundException; Save does not recreate it.
        Assert.Throws<SimulationNotFoundException>(() => New<ISimulationRepository>().Delete(new Simulation(s2)));
        Assert.Throws<SimulationNotFoundException>(() => New<ISimulationRepository>().Save(new SimulationInfo(s2, version, "again")));
    }
}
