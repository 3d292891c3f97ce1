/*
 * Checks the entity-state repository and the connector-status service through fresh instances
 * resolved per call. States are written per entity and per simulation, and read back for a
 * requested property list. StatesAsync flattens them into a sorted "Property=Value:TypeName"
 * string, so one assertion checks the stored value and its CLR type.
 */
using FendaVia.Em2s;
using Lordetro.Em2s.Application.EntityStates;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class EntityStatesConnectorStatusTests(BackendFixture fixture) : ScopedTests(fixture)
{
    private static readonly EntityProperty[] Properties = [new("Count", typeof(int)), new("Label", typeof(string))];

    /// <summary>
    /// -1 is the simulation read when a test gives none, and it matches what SetStatesAsync writes
    /// without a simulationId. A missing property gives no entry, and an unknown entity gives an
    /// empty string.
    /// </summary>
    private async Task<string> StatesAsync(Guid entity, int simulation = -1, EntityProperty[]? properties = null) =>
        string.Join(";", (await New<IEntityStatesRepository>().GetStatesAsync(entity, properties ?? Properties, simulation))
            .OrderBy(s => s.Property).Select(s => $"{s.Property}={s.Value}:{s.Value?.GetType().Name}"));

    [Fact]
    public async Task Entity_states_set_and_get()
    {
        var entity = Guid.NewGuid();
        await New<IEntityStatesRepository>().SetStatesAsync(entity, [new("Count", 5), new("Label", "x")]);

        Assert.Equal("Count=5:Int32;Label=x:String", await StatesAsync(entity));
    }

    [Fact]
    public async Task Entity_states_upsert_per_simulation_and_return_only_requested_stored_properties()
    {
        var entity = Guid.NewGuid();
        // "Other" is stored but is never requested, so no read returns it.
        await New<IEntityStatesRepository>().SetStatesAsync(entity, [new("Count", 5), new("Other", true)]);
        await New<IEntityStatesRepository>().SetStatesAsync(entity, [new("Count", 6)]);
        // Simulation 3 keeps its own values and does not change the default simulation's Count.
        await New<IEntityStatesRepository>().SetStatesAsync(entity, [new("Count", 9), new("Label", "sim")], simulationId: 3);

        Assert.Equal("Count=6:Int32", await StatesAsync(entity));
        Assert.Equal("Count=9:Int32;Label=sim:String", await StatesAsync(entity, 3));
        Assert.Equal("Label=sim:String", await StatesAsync(entity, 3, [Properties[1]]));
        Assert.Empty(await StatesAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task Connector_status_set_and_get()
    {
        var connector = Guid.NewGuid();
        await New<IConnectorStatusService>().SetConnectorStatusAsync(connector, ConnectorStatus.Connected);

        Assert.Equal(ConnectorStatus.Connected, await New<IConnectorStatusService>().GetConnectorStatusAsync(connector));
    }

    [Fact]
    public async Task Connector_status_is_the_default_when_absent_and_replaced_when_set_again()
    {
        var connector = Guid.NewGuid();
        // A connector with no stored row reports Unknown instead of failing.
        Assert.Equal(ConnectorStatus.Unknown, await New<IConnectorStatusService>().GetConnectorStatusAsync(connector));

        var service = New<IConnectorStatusService>();
        await service.SetConnectorStatusAsync(connector, ConnectorStatus.Connected);
        // A second set for the same connector replaces the first value instead of adding another
        // row.
        await service.SetConnectorStatusAsync(connector, ConnectorStatus.Disconnected);
        Assert.Equal(ConnectorStatus.Disconnected, await New<IConnectorStatusService>().GetConnectorStatusAsync(connector));
        await New<IConnectorStatusService>().SetConnectorStatusAsync(connector, ConnectorStatus.Connected);
        Assert.Equal(ConnectorStatus.Connected, await New<IConnectorStatusService>().GetConnectorStatusAsync(connector));
    }
}
