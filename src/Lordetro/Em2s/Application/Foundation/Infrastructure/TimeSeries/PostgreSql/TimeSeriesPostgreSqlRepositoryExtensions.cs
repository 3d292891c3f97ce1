/*
 * Registers the PostgreSQL time series storage: repositories, value readers and converters,
 * managers, a migration startup task, options and an EF Core context backed by an Npgsql data
 * source. The options-level method works out which connection string to use from configuration and
 * hands it to the private service-collection overload. That overload gives the same string to both
 * TimeSeriesRepositoryOptions and the DbContext data source. Double values get dedicated
 * repositories, while every other value type falls to open generic binary implementations.
 */
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Npgsql;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.DataSamples;
using FendaVia.Em2s.TimeSeries.ForecastData;
using FendaVia.Em2s.TimeSeries.Instances;
using Lordetro.Em2s.TimeSeries.PostgreSql;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Forecast;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.History;
using Lordetro.Em2s.TimeSeries.PostgreSql.Binary.Observed;
using Lordetro.Em2s.TimeSeries.PostgreSql.Comments;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Forecast;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.History;
using Lordetro.Em2s.TimeSeries.PostgreSql.Scalar.Observed;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries.PostgreSql
{
    public static class TimeSeriesPostgreSqlRepositoryExtensions
    {
        internal static Em2sRuntimeOptions ConfigureTimeSeriesPostgreSqlRepository(this Em2sRuntimeOptions runtimeOptions)
        {
            var connectionString = runtimeOptions.Configuration.GetConnectionString("DefaultEm2sPostgresRepository");
            var databaseType = runtimeOptions.Configuration.GetDatabaseType();

            // No PostgreSQL connection string has been defined. Use the default one then, and only if the relational
            // database is not SQL Server (otherwise an exception is raised)
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                // For example, with no Postgres string and a SQL Server database the method
                // throws. With no Postgres string and any other database type, the general
                // DefaultEm2sRepository string is used instead.
                if (databaseType == DatabaseType.SqlServer)
                {
                    throw new ConfigurationErrorsException("DefaultEm2sPostgresRepository not defined in appsettings");
                }

                connectionString = runtimeOptions.Configuration.GetConnectionString("DefaultEm2sRepository");
            }

            runtimeOptions.Services.ConfigureTimeSeriesPostgreSqlRepository(connectionString);

            return runtimeOptions;
        }

        private static IServiceCollection ConfigureTimeSeriesPostgreSqlRepository(this IServiceCollection services, string connectionString)
        {
            // When the service type is exactly the double form, these closed registrations take
            // priority over the open generic ones below. Double series therefore use the dedicated
            // double repositories, while any other TValue is built from the binary generics.
            services.AddSingleton<ITimeSeriesRepository<double>, DoublePostgreSqlTimeSeriesRepository>();
            services.AddSingleton<IHistoryTimeSeriesRepository<double>, HistoryTimeSeriesDoublePostgreSqlRepository>();
            services.AddSingleton<ITimeSeriesInstanceRepository, PostgreSqlTimeSeriesInstanceRepository>();

            services.AddSingleton(typeof(ITimeSeriesRepository<>), typeof(BinaryPostgreSqlTimeSeriesRepository<>));
            services.AddSingleton(typeof(IHistoryTimeSeriesRepository<>), typeof(HistoryTimeSeriesBinariesPostgreSqlRepository<>));
            services.AddSingleton(typeof(IDataSampleValueConverter<>), typeof(BinaryDataSampleValueConverter<>));

            services.AddSingleton<ITimeSeriesForecastDataRepository<double>, DoublePostgreSqlTimeSeriesForecastDataRepository>();
            services.AddSingleton(typeof(ITimeSeriesForecastDataRepository<>), typeof(BinaryPostgreSqlTimeSeriesForecastDataRepository<>));

            services.AddSingleton<IValueReader<double>, DoubleValueReader>();
            services.AddSingleton(typeof(IValueReader<>), typeof(BinaryValueReader<>));

            // The managers are transient and fetch the singleton repositories from the provider on
            // each GetRepository call.
            services.AddTransient<ITimeSeriesDataContainerRepository, PostgreSqlTimeSeriesDataContainerRepository>();
            services.AddTransient<ITimeSeriesRepositoryManager, PostgreSqlTimeSeriesRepositoryManager>();
            services.AddTransient<ITimeSeriesForecastDataRepositoryManager, PostgreSqlTimeSeriesForecastDataRepositoryManager>();
            services.AddTransient<IDataSamplesCommentRepository, PostgreSqlDataSamplesCommentRepository>();

            // This task reads TimeSeriesRepositoryOptions to find its database, so the options
            // registration below must stay.
            services.AddTransient<IStartupTask, PostgreSqlTimeSeriesMigrationStartupTask>();

            services.AddSingleton<Em2sNpgsqlDataSourceProvider>();

            // The same connection string feeds the options read by the migration task and the
            // context's data source, so both reach the same database.
            services.AddOptions<TimeSeriesRepositoryOptions>()
                    .Configure(options => options.ConnectionString = connectionString);

            // The context is scoped but its options are a singleton, so this lambda, and the data
            // source it builds, run once rather than once per scope.
            services.AddDbContext<PostgreSqlTimeSeriesContext>(options =>
            {
                options.CreateNpgsqlDataSource(connectionString);
                // ManyServiceProvidersCreatedWarning is downgraded to a log entry here instead of
                // EF Core's default handling.
                options.ConfigureWarnings(b => b.Log(CoreEventId.ManyServiceProvidersCreatedWarning));
            }, ServiceLifetime.Scoped, ServiceLifetime.Singleton);

            // AppContext switches are process-wide, so turning on Npgsql's legacy timestamp
            // behaviour here affects every Npgsql use in the process, not only this context.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

            return services;
        }

        private static void CreateNpgsqlDataSource(this DbContextOptionsBuilder options, string connectionString)
        {
            var dataSourceBuilder = new NpgsqlDataSourceBuilder(connectionString);

            // Composite types must be mapped on the builder before Build, because the built data
            // source carries the mappings it was built with.
            dataSourceBuilder.MapPostgreSqlTimeSeriesCompositeTypes();

            options.UseNpgsql(dataSourceBuilder.Build())
                   .UseSnakeCaseNamingConvention();
        }
    }
}
