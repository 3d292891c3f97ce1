/*
 * Registers the task history store for whichever database type the initialization context names.
 * The chosen provider context is registered, the base TasksHistoryContext is resolved to that same
 * scoped instance, and the repository is registered on top.
 */
using System.Diagnostics.CodeAnalysis;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;

using Lordetro.Em2s.Application.Web.API.Tasks;

namespace Lordetro.Em2s.Application.TasksHistory;

[ExcludeFromCodeCoverage]
internal static class TasksHistorySetupExtensions
{
    public static Em2sRuntimeOptions ConfigureTasksHistorySqlRepository(this Em2sRuntimeOptions runtimeOptions, InfrastructureInitializationContext context)
    {
        runtimeOptions.Services.AddTasksHistorySqlRepository(runtimeOptions.Configuration, context);
        return runtimeOptions;
    }

    public static IServiceCollection AddTasksHistorySqlRepository(this IServiceCollection services, IConfiguration configuration, InfrastructureInitializationContext context)
    {
        // Every type other than PostgreSql falls through to the SQL context.
        if (context.Type == DatabaseType.PostgreSql)
        {
            // Mapping the base type to the registered subclass lets the repository depend on
            // TasksHistoryContext alone.
            services
                .AddDbContext<PostgresTasksHistoryContext>(context.ContextBuilderAction)
                .AddScoped<TasksHistoryContext>(sp => sp.GetRequiredService<PostgresTasksHistoryContext>());
        }
        else
        {
            services
                .AddDbContext<SqlTasksHistoryContext>(context.ContextBuilderAction)
                .AddScoped<TasksHistoryContext>(sp => sp.GetRequiredService<SqlTasksHistoryContext>());
        }

        // The repository is transient but shares the scoped context within a scope.
        return services.AddTransient<ITasksHistoryRepository, TasksHistoryRepository>();
    }
}
