using Microsoft.Extensions.Options;
using Npgsql;
using FendaVia.Em2s.TimeSeries;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

/// <summary>
/// Holds the one Npgsql data source of the time-series database, built on first use from
/// <see cref="TimeSeriesRepositoryOptions"/> with the time-series composite types mapped.
/// </summary>
internal sealed class Em2sNpgsqlDataSourceProvider : IDisposable
{
    private readonly Lazy<NpgsqlDataSource> dataSource;

    public Em2sNpgsqlDataSourceProvider(IOptions<TimeSeriesRepositoryOptions> options)
    {
        this.dataSource = new(() => new NpgsqlDataSourceBuilder(options.Value.ConnectionString).MapPostgreSqlTimeSeriesCompositeTypes().Build());
    }

    public NpgsqlDataSource DataSource => this.dataSource.Value;

    public void Dispose()
    {
        if (this.dataSource.IsValueCreated)
        {
            this.dataSource.Value.Dispose();
        }
    }
}
