/*
 * Lets a runtime configuration register the SQL Server comment repository. The Configure method
 * hands the caller's action a builder over the runtime's services, and the Use method adds the
 * repository to those services.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.TimeSeries.DataSamples;

namespace FendaVia.Em2s.TimeSeries.CommentManagement;

/// <summary>
/// Registers the SQL Server repository of the comments on data samples.
/// </summary>
public static class DataSamplesCommentSqlRepositoryBuilderExtensions
{
    public static Em2sRuntimeOptions ConfigureTimeSeriesDataSamplesCommentRepository(this Em2sRuntimeOptions runtimeOptions, Action<TimeSeriesRepositoryBuilder> configure)
    {
        configure(new TimeSeriesRepositoryBuilder(runtimeOptions.Services));

        return runtimeOptions;
    }

    public static TimeSeriesRepositoryBuilder UseSqlDataSamplesCommentRepository(this TimeSeriesRepositoryBuilder builder, Action<TimeSeriesRepositoryOptions> configure)
    {
        // The configure action runs once, here at registration, and every transient instance
        // reuses the captured string.
        string connectionString = TimeSeriesRepositoryBuilder.GetConnectionString(configure);
        builder.Services.AddTransient<IDataSamplesCommentRepository>(_ => new SqlDataSamplesCommentRepository(connectionString));

        return builder;
    }
}
