using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Bus;

namespace FendaVia.Em2s.Runtime;

internal static class ConfigurationCoreServiceCollectionExtensions
{
    /// <summary>
    /// Registers the services the configuration repositories take from the runtime. The user and
    /// the application context are set per scope: the settable providers and the read-only views
    /// of one scope are the same instance.
    /// </summary>
    internal static IServiceCollection AddConfigurationCoreServices(this IServiceCollection services)
    {
        return services.AddSingleton<IModelMetadata, ModelMetadata>()
                       .AddSingleton<ITextGeometryServices, TextGeometryServices>()
                       .AddSingleton<IConfigurationApplication, ConfigurationApplication>()
                       .AddSingleton<IEntityExtensionService, EntityExtensionService>()
                       .AddSingleton<IInternalEventBus, InternalEventBus>()
                       .AddSingleton<IConfigurationRepositoryEntityCreationContextFactory, ConfigurationRepositoryEntityContextFactory>()
                       .AddSingleton<IConfigurationRepositoryEntitySavingContextFactory, ConfigurationRepositoryEntityContextFactory>()
                       .AddScoped<IScopedConfigurationUserIdentityProvider, ScopedConfigurationUserIdentityProvider>()
                       .AddScoped<IConfigurationUserIdentityProvider>(provider => provider.GetRequiredService<IScopedConfigurationUserIdentityProvider>())
                       .AddScoped<IScopedApplicationContext, ScopedApplicationContext>()
                       .AddScoped<IApplicationContext>(provider => provider.GetRequiredService<IScopedApplicationContext>());
    }
}
