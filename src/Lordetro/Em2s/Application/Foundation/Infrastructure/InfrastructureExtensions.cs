/*
 * Registers the relational database layer on the runtime options. It adds one migration startup
 * task, picked by database type, then runs a fixed chain of SQL repository registrations that all
 * read from the same initialization context. Each step returns the runtime options, so the calls
 * compose and the chain's result goes back to the caller.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Lordetro.Em2s.Application.Foundation.Infrastructure.TimeSeries;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.TasksHistory;
using Lordetro.Em2s.Application.TimeSeriesDependencies;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure
{
    [ExcludeFromCodeCoverage]
    public static class InfrastructureExtensions
    {
        public static Em2sRuntimeOptions ConfigureDatabaseInfrastructure(this Em2sRuntimeOptions runtimeOptions, InfrastructureInitializationContext context)
        {
            // Only DatabaseType.PostgreSql selects the PostgreSQL migration task, and every other
            // value, SQL Server or not, falls through to SqlMigrationStartupTask. AddSingleton
            // appends a registration rather than replacing one, so other IStartupTask
            // registrations stay in place.
            if (context.Type == DatabaseType.PostgreSql)
            {
                runtimeOptions.Services.AddSingleton<IStartupTask, PostgreSqlMigrationStartupTask>();
            }
            else
            {
                runtimeOptions.Services.AddSingleton<IStartupTask, SqlMigrationStartupTask>();
            }

            // Most steps need only the context's builder action, while the default runtime,
            // configuration and tasks history steps take the whole context. The chain's final
            // result is returned so callers can keep chaining.
            return runtimeOptions.ConfigureDefaultRuntimeSqlRepository(context)
                                 .ConfigureWorkspaceSqlRepository(context.ContextBuilderAction)
                                 .ConfigureMessageAreaSqlRepository(context.ContextBuilderAction)
                                 .ConfigureDashboardSqlRepository(context.ContextBuilderAction)
                                 .ConfigureAuditLogSqlRepository(context.ContextBuilderAction)
                                 .ConfigureAuthorizationSqlRepository(context.ContextBuilderAction)
                                 .ConfigureEntityCommentSqlRepository(context.ContextBuilderAction)
                                 .ConfigureTimeSeriesDependenciesRepository(context.ContextBuilderAction)
                                 .ConfigureUserSettingsSqlRepository(context.ContextBuilderAction)
                                 .ConfigureEntityStatesSqlRepository(context.ContextBuilderAction)
                                 .ConfigureConnectorStatusSqlRepository(context.ContextBuilderAction)
                                 .ConfigureConfigurationSqlRepository(context)
                                 .ConfigureTasksHistorySqlRepository(context);
        }
    }
}
