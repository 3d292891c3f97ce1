/*
 * Tests the user and system message-area notification repositories against the shared database.
 * Notifications start at a fixed UTC day and end a given number of days later. Query helpers
 * narrow results to this test's own ids or node-tagged keys, because other tests write to the same
 * tables. ScalarAsync reads single raw columns with Npgsql, so the tests can check how severity
 * and empty attributes are actually stored, not just what the repositories return.
 */
using Npgsql;
using FendaVia.Em2s.Data;
using Lordetro.Em2s.Application;
using Lordetro.Em2s.Application.Foundation.MessageArea;
using Lordetro.Em2s.Application.Web.API.MessageArea;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class NotificationTests(BackendFixture fixture) : ScopedTests(fixture)
{
    private static readonly DateTime Day = new(2030, 6, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// The table and column names come only from this file's constants; the id is passed as a
    /// parameter.
    /// </summary>
    private async Task<object?> ScalarAsync(string table, string column, Guid id)
    {
        await using var connection = new NpgsqlConnection(this.Fixture.ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand($"SELECT \"{column}\" FROM em2s.\"{table}\" WHERE id = @id", connection);
        command.Parameters.AddWithValue("id", id);
        return await command.ExecuteScalarAsync();
    }

    private static UserMessageAreaNotification User(string message, NotificationSeverity severity, double endDays, Guid? id = null) =>
        UserMessageAreaNotification.Create(id ?? Guid.NewGuid(), message, severity, Day, Day.AddDays(endDays));

    /// <summary>
    /// Keeps only the given ids, because rows from other tests in the shared table may also match
    /// the time. Sorts them so the array comparison ignores query order.
    /// </summary>
    private async Task<Guid[]> UserIdsAsync(DateTime? time, params Guid[] mine) =>
        [.. (await New<IMessageAreaManagementRepository>().GetAsync(new UserMessageAreaNotificationQuery { Time = time })).Select(n => n.Id).Where(mine.Contains).Order()];

    [Fact]
    public async Task User_notifications_create_get_query_update_and_delete()
    {
        var given = Guid.NewGuid();
        var early = await New<IMessageAreaManagementRepository>().CreateAsync(User("early", NotificationSeverity.Information, 1, given));
        var late = await New<IMessageAreaManagementRepository>().CreateAsync(User("late", NotificationSeverity.Warning, 3));

        // The repository gives the created notification its own id and ignores the one supplied.
        Assert.NotEqual(given, early.Id);
        var read = await New<IMessageAreaManagementRepository>().GetAsync(late.Id);
        Assert.Equal(("late", NotificationSeverity.Warning, Day, DateTimeKind.Utc, Day.AddDays(3)), (read!.Message, read.Severity, read.StartDate, read.StartDate.Kind, read.EndDate));
        // At Day+2 the early notice (ending Day+1) has expired and the late one (ending Day+3) has
        // not.
        Assert.Equal([late.Id], await UserIdsAsync(Day.AddDays(2), early.Id, late.Id));

        // Updating with late.Id replaces the message, severity and end date of that stored notice.
        await New<IMessageAreaManagementRepository>().UpdateAsync(User("later", NotificationSeverity.Error, 4, late.Id));
        read = await New<IMessageAreaManagementRepository>().GetAsync(late.Id);
        Assert.Equal(("later", NotificationSeverity.Error, Day.AddDays(4)), (read!.Message, read.Severity, read.EndDate));

        Assert.True(await New<IMessageAreaManagementRepository>().DeleteAsync(early.Id));
        Assert.Null(await New<IMessageAreaManagementRepository>().GetAsync(early.Id));
    }

    [Fact]
    public async Task User_notifications_window_is_inclusive_severity_is_stored_by_position_and_absent_ids_are_reported()
    {
        var ended = await New<IMessageAreaManagementRepository>().CreateAsync(User("ended", NotificationSeverity.Error, 1));
        var open = await New<IMessageAreaManagementRepository>().CreateAsync(User("open", NotificationSeverity.Warning, 2));

        Assert.Equal(new[] { ended.Id, open.Id }.Order(), await UserIdsAsync(null, ended.Id, open.Id));
        // At exactly Day+1, the end of "ended", both notices still match, so the end bound is
        // inclusive; half a day later only "open" remains.
        Assert.Equal(new[] { ended.Id, open.Id }.Order(), await UserIdsAsync(Day.AddDays(1), ended.Id, open.Id));
        Assert.Equal([open.Id], await UserIdsAsync(Day.AddDays(1.5), ended.Id, open.Id));
        // Severity is stored as its enum position: the test expects Error as 2 and Warning as 1.
        Assert.Equal(2, await ScalarAsync("MessageAreaUserMessageNotification", "Severity", ended.Id));
        Assert.Equal(1, await ScalarAsync("MessageAreaUserMessageNotification", "Severity", open.Id));

        Assert.Null(await New<IMessageAreaManagementRepository>().GetAsync(Guid.NewGuid()));
        Assert.Null(await New<IMessageAreaManagementRepository>().UpdateAsync(User("x", NotificationSeverity.Error, 1)));
        Assert.False(await New<IMessageAreaManagementRepository>().DeleteAsync(Guid.NewGuid()));
    }

    private static SystemMessageNotificationModel System(string key, double endDays, Guid? node, Dictionary<string, string>? attributes = null) => new()
    {
        Id = Guid.NewGuid(), DefinitionKey = key, EndDate = Day.AddDays(endDays), HierarchyNodeId = node, Severity = NotificationSeverity.Warning,
        Parameters = ["x", 3], Attributes = attributes ?? [],
    };

    private async Task<string[]> KeysAsync(SystemMessageAreaNotificationQuery query) =>
        [.. (await New<IMessageAreaSystemMessageNotificationRepository>().GetAsync(query)).Select(n => n.DefinitionKey).Order()];

    [Fact]
    public async Task System_notifications_create_query_and_update()
    {
        var node = Guid.NewGuid();
        var first = await New<IMessageAreaSystemMessageNotificationRepository>().CreateAsync(System($"one-{node}", 1, node, new() { ["site"] = "north" }));
        await New<IMessageAreaSystemMessageNotificationRepository>().CreateAsync(System($"two-{node}", 2, node));

        Assert.Equal([$"one-{node}", $"two-{node}"], await KeysAsync(new SystemMessageAreaNotificationQuery { HierarchyNodeId = node }));
        var read = (await New<IMessageAreaSystemMessageNotificationRepository>().GetAsync(new SystemMessageAreaNotificationQuery { Id = first.Id })).Single();
        Assert.Equal((NotificationSeverity.Warning, Day.AddDays(1), DateTimeKind.Utc, "north"), (read.Severity, read.EndDate, read.EndDate.Kind, read.Attributes["site"]));
        // The int parameter 3 is read back as the long 3L.
        Assert.Equal(new object[] { "x", 3L }, read.Parameters);

        read.DefinitionKey = $"three-{node}";
        read.Severity = NotificationSeverity.Error;
        read.Attributes = new Dictionary<string, string> { ["site"] = "south" };
        await New<IMessageAreaSystemMessageNotificationRepository>().UpdateAsync(read);
        read = (await New<IMessageAreaSystemMessageNotificationRepository>().GetAsync(new SystemMessageAreaNotificationQuery { Id = first.Id })).Single();
        Assert.Equal(($"three-{node}", NotificationSeverity.Error, "south"), (read.DefinitionKey, read.Severity, read.Attributes["site"]));
    }

    [Fact]
    public async Task System_notifications_filter_by_time_keys_and_attributes_and_store_severity_position_and_empty_attributes_as_null()
    {
        var node = Guid.NewGuid();
        string a = $"a-{node}", b = $"b-{node}", c = $"c-{node}";
        await New<IMessageAreaSystemMessageNotificationRepository>().CreateAsync(System(a, 1, node, new() { ["site"] = "north", ["kind"] = "x" }));
        await New<IMessageAreaSystemMessageNotificationRepository>().CreateAsync(System(b, 2, node, new() { ["site"] = "north" }));
        var bare = await New<IMessageAreaSystemMessageNotificationRepository>().CreateAsync(System(c, 3, node));

        // At Day+2, a (ending Day+1) is excluded while b (ending exactly Day+2) is included.
        Assert.Equal([b, c], await KeysAsync(new SystemMessageAreaNotificationQuery { HierarchyNodeId = node, Time = Day.AddDays(2) }));
        Assert.Equal([b], await KeysAsync(new SystemMessageAreaNotificationQuery { DefinitionKeys = [b] }));
        Assert.Equal([a, c], await KeysAsync(new SystemMessageAreaNotificationQuery { DefinitionKeys = [a, c] }));
        // Every requested attribute must match: a and b both have site=north, only a also has
        // kind=x, and no notice has site=south.
        Assert.Equal([a, b], await KeysAsync(new SystemMessageAreaNotificationQuery { HierarchyNodeId = node, Attributes = new Dictionary<string, string> { ["site"] = "north" } }));
        Assert.Equal([a], await KeysAsync(new SystemMessageAreaNotificationQuery { HierarchyNodeId = node, Attributes = new Dictionary<string, string> { ["site"] = "north", ["kind"] = "x" } }));
        Assert.Empty(await KeysAsync(new SystemMessageAreaNotificationQuery { HierarchyNodeId = node, Attributes = new Dictionary<string, string> { ["site"] = "south" } }));

        Assert.Empty(bare.Attributes);
        Assert.Equal(DBNull.Value, await ScalarAsync("MessageAreaSystemMessageNotification", "Attributes", bare.Id));
        Assert.Equal(1, await ScalarAsync("MessageAreaSystemMessageNotification", "Severity", bare.Id));
        // The notification built here has a new random id, so the system repository throws
        // ObjectNotFoundException where the user repository returned null.
        await Assert.ThrowsAsync<ObjectNotFoundException>(() => New<IMessageAreaSystemMessageNotificationRepository>().UpdateAsync(System(a, 1, node)));
    }
}
