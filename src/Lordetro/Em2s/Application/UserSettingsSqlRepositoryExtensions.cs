/*
 * Registers user settings persistence: UserSettingsContext with options from the caller and a
 * scoped repository over it. The runtime-options overload forwards to the service-collection
 * overload and returns the options for chaining.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime.Configuration;
using Lordetro.Em2s.Application.Settings;
using Lordetro.Em2s.Application.Web.API.Settings;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

[ExcludeFromCodeCoverage]
internal static class UserSettingsSqlRepositoryExtensions
{
    public static Em2sRuntimeOptions ConfigureUserSettingsSqlRepository(this Em2sRuntimeOptions runtimeOptions, Action<DbContextOptionsBuilder> dbContextOptions)
    {
        runtimeOptions.Services.AddUserSettingsSqlRepository(dbContextOptions);

        return runtimeOptions;
    }

    public static IServiceCollection AddUserSettingsSqlRepository(this IServiceCollection services, Action<DbContextOptionsBuilder> optionsAction)
    {
        // Repositories
        services.AddDbContext<UserSettingsContext>(optionsAction);
        // AddDbContext registers the context as scoped by default. A scoped repository therefore
        // gets the context instance of the same scope.
        services.AddScoped<IUserSettingsRepository, UserSettingsRepository>();

        return services;
    }
}
