/*
 * Chooses the time series storage backend at startup and registers it on the runtime options.
 */
using Microsoft.Extensions.Configuration;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.PostgreSql;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.Sql;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries
{
    [ExcludeFromCodeCoverage]
    public static class TimeSeriesRepositoryExtensions
    {
        public static Em2sRuntimeOptions ConfigureTimeSeriesRepositoryInfrastructure(this Em2sRuntimeOptions runtimeOptions, DatabaseType databaseType)
        {
            // PostgreSQL is chosen if either a dedicated Postgres connection string exists or the
            // relational database is PostgreSQL. For example, a SQL Server database with
            // DefaultEm2sPostgresRepository set still stores time series in PostgreSQL. Only a
            // non-PostgreSQL database with no such string uses the SQL Server backend.
            if (!string.IsNullOrWhiteSpace(runtimeOptions.Configuration.GetConnectionString("DefaultEm2sPostgresRepository")) || databaseType == DatabaseType.PostgreSql)
            {
                runtimeOptions.ConfigureTimeSeriesPostgreSqlRepository();
            }
            else
            {
                runtimeOptions.ConfigureTimeSeriesSqlServerRepository();
            }

            return runtimeOptions;
        }
    }
}
