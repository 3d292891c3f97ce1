/*
 * Answers predecessor and successor queries over time-series dependency rows, filtered to the
 * version the application context reports. Both public methods start from the same filtered query
 * in GetValidDependencies. They then match the given series on the target side (predecessors) or
 * the source side (successors), project the other side, drop duplicates and run the query
 * asynchronously.
 */
using Microsoft.EntityFrameworkCore;

using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries.Dependencies;

namespace Lordetro.Em2s.Application.TimeSeriesDependencies;

/// <summary>
/// Counts only the dependencies valid in the version of the application context: started at or
/// before it and not ended at or before it.
/// </summary>
internal sealed class TimeSeriesDependenciesRepository : ITimeSeriesDependenciesRepository
{
    private readonly TimeSeriesDependenciesContext context;
    private readonly IApplicationContext applicationContext;

    public TimeSeriesDependenciesRepository(TimeSeriesDependenciesContext context, IApplicationContext applicationContext)
    {
        this.context = context;
        this.applicationContext = applicationContext;
    }

    public async Task<IReadOnlyCollection<Guid>> GetPredecessorsIdentifiersAsync(Guid timeSeriesId)
    {
        // Several valid rows that link the same pair yield the id once, and a series with no valid
        // rows gives an empty array.
        return await this.GetValidDependencies()
                         .Where(dependency => dependency.TargetTimeSeriesId == timeSeriesId)
                         .Select(dependency => dependency.SourceTimeSeriesId)
                         .Distinct()
                         .ToArrayAsync();
    }

    public async Task<IReadOnlyCollection<Guid>> GetSuccessorsIdentifiersAsync(Guid timeSeriesId)
    {
        return await this.GetValidDependencies()
                         .Where(dependency => dependency.SourceTimeSeriesId == timeSeriesId)
                         .Select(dependency => dependency.TargetTimeSeriesId)
                         .Distinct()
                         .ToArrayAsync();
    }

    private IQueryable<TimeSeriesDependency> GetValidDependencies()
    {
        var versionId = this.applicationContext.Version.Id;

        // With version 5, a row started at 3 with no end counts. A row started at 3 and ended at 5
        // does not, since 5 > 5 is false, and neither does one started at 6. The version is read
        // on every call.
        return this.context.TimeSeriesDependencies.Where(dependency => dependency.StartVersionId <= versionId
                                                                       && (dependency.EndVersionId == null || dependency.EndVersionId > versionId));
    }
}
