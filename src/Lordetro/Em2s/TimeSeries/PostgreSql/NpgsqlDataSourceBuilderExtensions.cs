using Npgsql;

namespace Lordetro.Em2s.TimeSeries.PostgreSql;

internal static class NpgsqlDataSourceBuilderExtensions
{
    /// <summary>
    /// Maps the PostgreSQL composite types of the time-series schema to their CLR types. The
    /// schema of this code (PostgreSqlTimeSeriesContext) defines no composite type, so there is
    /// none to map; the data source is built as the connection string says.
    /// </summary>
    public static NpgsqlDataSourceBuilder MapPostgreSqlTimeSeriesCompositeTypes(this NpgsqlDataSourceBuilder builder)
    {
        return builder;
    }
}
