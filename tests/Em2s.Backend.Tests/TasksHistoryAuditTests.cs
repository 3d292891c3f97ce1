/*
 * Integration tests for the task-history and audit-log repositories, run against the shared
 * backend database. Each test saves records with fixed UTC timestamps and reads them back through
 * the repositories' query methods. The tests then assert on round-tripped values, on which records
 * a time window selects and on how many records a purge removes. Query results are filtered and
 * sorted on the client so that records left by other tests cannot change the assertions.
 */
using Newtonsoft.Json.Linq;
using FendaVia.Em2s.Execution;
using Lordetro.Em2s.Application.Foundation.Audit;
using Lordetro.Em2s.Application.Web.API.Tasks;

namespace Em2s.Backend.Tests;

[Collection(BackendCollection.Name)]
public sealed class TasksHistoryAuditTests(BackendFixture fixture) : ScopedTests(fixture)
{

    /// <summary>
    /// Builds a UTC instant on 1 May of the given year, offset by fractional hours; for example,
    /// At(2021, 10.5) is 10:30 UTC.
    /// </summary>
    private static DateTime At(int year, double hours) => new DateTime(year, 5, 1, 0, 0, 0, DateTimeKind.Utc).AddHours(hours);

    private async Task<TaskHistory> SaveRunAsync(string name, DateTime start, DateTime? end)
    {
        // Duration is null when the run has no end time. Every run is saved as Completed,
        // including open ones, so only EndTime marks a run as unfinished.
        var run = new TaskHistory
        {
            TaskId = Guid.NewGuid(), Name = name, StartTime = start, EndTime = end, Duration = end - start, Status = TaskInstanceStatus.Completed,
            Metadata = new Dictionary<string, object> { ["k"] = "v" }, Logs = [new TaskLog(start, "go")],
        };
        await New<ITasksHistoryRepository>().SaveTaskHistoryAsync(run);
        return run;
    }

    /// <summary>
    /// Sorting by name gives the assertions a fixed order whatever order the repository returns
    /// rows in.
    /// </summary>
    private async Task<TaskHistory[]> RunsAsync(DateTime from, DateTime to) =>
        [.. (await New<ITasksHistoryRepository>().QueryTasksHistoriesAsync(new TasksHistoryQueryCriteria { QueryStartTime = from, QueryEndTime = to })).OrderBy(r => r.Name)];

    // Year 2021 here and 2001 below: each purge then removes only its own test's runs.
    [Fact]
    public async Task Tasks_history_save_query_and_purge()
    {
        await SaveRunAsync("r1", At(2021, 10), At(2021, 10.5));
        await SaveRunAsync("r2", At(2021, 10.75), At(2021, 11));

        var runs = await RunsAsync(At(2021, 9), At(2021, 12));
        Assert.Equal(["r1", "r2"], runs.Select(r => r.Name));
        // With results sorted by name, index 0 is r1.
        var r1 = runs[0];
        Assert.Equal((At(2021, 10), DateTimeKind.Utc, At(2021, 10.5), TimeSpan.FromMinutes(30), TaskInstanceStatus.Completed),
            (r1.StartTime, r1.StartTime.Kind, r1.EndTime, r1.Duration, r1.Status));
        // Metadata is read back as a Newtonsoft JObject rather than the dictionary that was saved,
        // so the value is reached by indexing the JObject.
        Assert.Equal(("v", "go"), ((string)((JObject)r1.Metadata!)["k"]!, r1.Logs!.Single().Message));

        // Only r1 counts toward the cutoff of 10:36: r1 ended at 10:30, while r2 runs from 10:45
        // to 11:00.
        Assert.Equal(1, await New<ITasksHistoryRepository>().DeleteTasksHistoriesAsync(At(2021, 10.6)));
        Assert.Equal(["r2"], (await RunsAsync(At(2021, 9), At(2021, 12))).Select(r => r.Name));
    }

    [Fact]
    public async Task Tasks_history_keeps_runs_overlapping_the_window_and_never_purges_unfinished_runs()
    {
        await SaveRunAsync("a overlaps start", At(2001, 9.5), At(2001, 10.25));
        await SaveRunAsync("b before", At(2001, 8), At(2001, 9));
        await SaveRunAsync("c open inside", At(2001, 10.5), null);
        await SaveRunAsync("d open before", At(2001, 9), null);
        await SaveRunAsync("e overlaps end", At(2001, 10.75), At(2001, 12));
        await SaveRunAsync("f after", At(2001, 11.5), At(2001, 12));
        await SaveRunAsync("g spans", At(2001, 9), At(2001, 12));

        // The window is 10:00–11:00. b ends at 9:00 and f starts at 11:30, so both fall outside. d
        // is open but started at 9:00, and this query leaves it out, while c, which opened inside
        // the window, is returned.
        Assert.Equal(["a overlaps start", "c open inside", "e overlaps end", "g spans"], (await RunsAsync(At(2001, 10), At(2001, 11))).Select(r => r.Name));

        // All five finished runs (a, b, e, f, g) end before the midnight cutoff. Runs c and d have
        // no end time and survive the purge.
        Assert.Equal(5, await New<ITasksHistoryRepository>().DeleteTasksHistoriesAsync(At(2001, 24)));
        Assert.Equal(["c open inside", "d open before"], (await RunsAsync(At(2001, 0), At(2001, 24))).Select(r => r.Name));
    }

    /// <summary>
    /// The audit table is shared, so results are narrowed to this test's unique user before
    /// ordering by log time.
    /// </summary>
    private async Task<AuditLogModel[]> LogsAsync(string user, DateTime? from, DateTime? to) =>
        [.. (await New<IAuditLogRepository>().GetLogsAsync(new AuditLogQuery { StartTime = from, EndTime = to })).Where(l => l.User == user).OrderBy(l => l.LogTime)];

    [Fact]
    public async Task Audit_log_create_and_get_by_time_range()
    {
        var user = $"audit-{Guid.NewGuid()}";
        await New<IAuditLogRepository>().CreateAsync(new AuditLogModel { User = user, LogTime = At(2020, 10), CategoryKey = "cat", ActionKey = "save", Parameters = ["p", 2] });
        await New<IAuditLogRepository>().CreateAsync(new AuditLogModel { User = user, LogTime = At(2020, 11), CategoryKey = "cat", ActionKey = "delete" });

        var logs = await LogsAsync(user, At(2020, 9), At(2020, 12));
        Assert.Equal(["save", "delete"], logs.Select(l => l.ActionKey));
        Assert.Equal((At(2020, 10), DateTimeKind.Utc, "cat"), (logs[0].LogTime, logs[0].LogTime.Kind, logs[0].CategoryKey));
        // The integer parameter 2 comes back as a long, so the expected array uses 2L.
        Assert.Equal(new object[] { "p", 2L }, logs[0].Parameters);
        // A log saved without parameters reads back as an empty collection, not null.
        Assert.Empty(logs[1].Parameters);
    }

    [Fact]
    public async Task Audit_log_range_bounds_are_inclusive_and_a_missing_bound_is_open()
    {
        var user = $"audit-{Guid.NewGuid()}";
        await New<IAuditLogRepository>().CreateAsync(new AuditLogModel { User = user, LogTime = At(2020, 10), ActionKey = "first" });
        await New<IAuditLogRepository>().CreateAsync(new AuditLogModel { User = user, LogTime = At(2020, 11), ActionKey = "second" });

        // A window whose start and end both equal the log time still returns that log, which shows
        // both bounds are inclusive.
        Assert.Equal(["first"], (await LogsAsync(user, At(2020, 10), At(2020, 10))).Select(l => l.ActionKey));
        Assert.Equal(["second"], (await LogsAsync(user, At(2020, 11), null)).Select(l => l.ActionKey));
        Assert.Equal(["first"], (await LogsAsync(user, null, At(2020, 10.5))).Select(l => l.ActionKey));
        Assert.Equal(2, (await LogsAsync(user, null, null)).Length);
    }
}
