/*
 * Registers the repository and database services on the runtime options' service collection. When
 * the configuration is stateless, it sets up Marten on PostgreSQL with the entity serializer and
 * registers the document repository, query handlers and stateless repositories. Otherwise it
 * registers the SQL-backed configuration factory and bulk edition provider. Both branches then add
 * the migration startup task, the database singleton and the migrator. In the Marten setup, every
 * EntityBase subtype listed in the model metadata is mapped into one document hierarchy under the
 * alias "entities".
 */
using Marten;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Data;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Geography;
using FendaVia.Em2s.Metadata;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.Runtime.Configuration;
using FendaVia.Em2s.Runtime.Database;
using Lordetro.Em2s.Application.Foundation.Infrastructure.Stateless;
using System.Diagnostics.CodeAnalysis;

namespace Lordetro.Em2s.Application;

/// <summary>
/// Defines the <see cref="RuntimePostgresRepositoryExtensions" />.
/// </summary>
[ExcludeFromCodeCoverage]
internal static class RuntimePostgresRepositoryExtensions
{
    /// <summary>
    /// The ConfigureDefaultRuntimeSqlRepository.
    /// </summary>
    /// <param name="runtimeOptions">The runtimeOptions<see cref="Em2sRuntimeOptions"/>.</param>
    /// <param name="context">The context<see cref="InfrastructureInitializationContext"/>.</param>
    /// <returns>The <see cref="Em2sRuntimeOptions"/>.</returns>
    public static Em2sRuntimeOptions ConfigureDefaultRuntimeSqlRepository(this Em2sRuntimeOptions runtimeOptions, InfrastructureInitializationContext context)
    {
        // Only the stateless branch uses context.ConnectionString; the other branch never reads
        // it.
        if (runtimeOptions.Configuration.IsStateless())
        {
            // Marten is registered only in this branch, so the document repository and the query
            // handlers below rely on it being present.
            runtimeOptions.Services.AddAndConfigureMarten(context.ConnectionString);
            runtimeOptions.Services.AddTransient<IEntityDocumentRepository, EntityDocumentRepository>();
            // Open generic registrations; the container closes them for each requested entity
            // type.
            runtimeOptions.Services.AddTransient(typeof(EntitiesByIdQueryHandler<>));
            runtimeOptions.Services.AddTransient(typeof(EntitiesByTypeQueryHandler<>));
            runtimeOptions.Services.AddTransient<EntitiesHierarchyQueryHandler>();
            runtimeOptions.Services.AddTransient<GetComputedSeriesSourcesQueryHandler>();
            runtimeOptions.Services.AddTransient<GetComputedSeriesTargetsQueryHandler>();
            // Transient here, while the non-stateless branch registers its factory as a singleton.
            runtimeOptions.Services.AddTransient<IConfigurationRepositoriesFactory, StatelessConfigurationRepositoriesFactory>();
            runtimeOptions.Services.AddTransient<IExecutionRepository, StatelessExecutionRepository>();
            runtimeOptions.Services.AddTransient<IBulkEditionHierarchyEntityProviderRepository, StatelessBulkEditionHierarchyEntityProviderRepository>();
        }
        else
        {
            // A singleton, so one factory instance serves the whole application in this mode.
            runtimeOptions.Services.AddSingleton<IConfigurationRepositoriesFactory, ConfigurationRepositoriesFactory>();
            runtimeOptions.Services.AddTransient<IBulkEditionHierarchyEntityProviderRepository, FendaVia.Em2s.Data.Sql.SqlBulkEditionHierarchyEntityProviderRepository>();
        }

        // Registered in both modes, after the branch-specific services.
        runtimeOptions.Services.AddTransient<IStartupTask, DatabaseMigrationTask>();
        runtimeOptions.Services.AddSingleton<IEm2sSqlDatabase, Em2sSqlDatabase>();
        runtimeOptions.Services.AddTransient<IDatabaseMigrator, DatabaseMigrator>();

        // Returns the same options object so that configuration calls can be chained.
        return runtimeOptions;
    }

    private static void AddAndConfigureMarten(this IServiceCollection services, string connectionString)
    {
        // This is the absolute, simplest way to integrate Marten into your
        // .NET application with Marten's default configuration
        services.AddMarten(connectionString)
            .UseLightweightSessions();

        // All of the Marten configuration
        // options are available too
        services.ConfigureMarten((provider, options) =>
        {
            // These are resolved when Marten builds its options, so both services must be
            // registered, or GetRequiredService throws at that point.
            IModelMetadata modelMetadata = provider.GetRequiredService<IModelMetadata>();
            ITextGeometryServices textGeometryServices = provider.GetRequiredService<ITextGeometryServices>();

            // Replaces Marten's default serializer, so all entity documents pass through
            // Em2sEntitiesDocumentSerializer.
            options.Serializer(new Em2sEntitiesDocumentSerializer(modelMetadata, textGeometryServices));
            // With AutoCreate.None, Marten creates and alters no tables, so the em2s schema
            // objects must already exist.
            options.AutoCreateSchemaObjects = JasperFx.AutoCreate.None;
            options.DatabaseSchemaName = "em2s";

            // EntityBase itself and metadata types not derived from it are skipped. For example,
            // metadata holding EntityBase, a subclass of it and an unrelated type yields one
            // MappedType, for the subclass.
            MappedType[] subclasses = modelMetadata.Types.Where(a => a.ClrType != typeof(EntityBase) && typeof(EntityBase).IsAssignableFrom(a.ClrType))
                    .Select(t => new MappedType(t.ClrType))
                    .ToArray();

            // All subclasses are stored with EntityBase in the same document storage, identified
            // by DocumentId.
            options.Schema
                .For<EntityBase>()
                .Identity(e => e.DocumentId)
                .DocumentAlias("entities")
                .AddSubClassHierarchy(subclasses);
        });
    }
}
