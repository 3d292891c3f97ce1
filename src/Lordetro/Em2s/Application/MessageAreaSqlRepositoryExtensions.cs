/*
 * Registers the message-area SQL storage: the user-notice and system-notice EF contexts, both set
 * up by the one options delegate, and the management and system-notification repositories as
 * scoped services. ConfigureMessageAreaSqlRepository forwards to AddMessageAreaSqlRepository on
 * the runtime options' service collection. It then returns the same options so calls can be
 * chained.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Foundation.MessageArea;
using Lordetro.Em2s.Application.MessageArea;
using Lordetro.Em2s.Application.Web.API.MessageArea;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class MessageAreaSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureMessageAreaSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddMessageAreaSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddMessageAreaSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<MessageAreaUserMessageNotificationContext>(optionsAction);
        // AddDbContext applies the delegate to each context type separately, so both contexts get
        // the same provider and connection settings.
        services.AddDbContext<MessageAreaSystemMessageNotificationContext>(optionsAction);
        // Scoped to match the lifetime of the contexts from AddDbContext.
        services.AddScoped<IMessageAreaManagementRepository, MessageAreaManagementRepository>();
        services.AddScoped<IMessageAreaSystemMessageNotificationRepository, MessageAreaSystemMessageNotificationRepository>();

        return services;
    }
}
