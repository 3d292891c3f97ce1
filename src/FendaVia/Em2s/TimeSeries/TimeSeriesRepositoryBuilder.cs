using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s.TimeSeries;

/// <summary>
/// What the Use… methods of a time-series repository configuration register on.
/// </summary>
public class TimeSeriesRepositoryBuilder
{
    public TimeSeriesRepositoryBuilder(IServiceCollection services)
    {
        this.Services = services;
    }

    public IServiceCollection Services { get; }

    /// <summary>
    /// The connection string that the given configuration sets.
    /// </summary>
    internal static string GetConnectionString(Action<TimeSeriesRepositoryOptions> configure)
    {
        var options = new TimeSeriesRepositoryOptions();
        configure(options);
        return options.ConnectionString;
    }
}
