/*
 * Creates StatelessConfigurationRepository instances for a given ConfigurationVersion. The
 * constructor holds injected services for each repository it creates. Each creation call passes
 * these services and the version along, plus the user that the identity provider returns at that
 * moment. The repositories therefore share services but each carries its own version and user.
 * Auto-configuration requests take the same creation path.
 */
using Marten;
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Metadata;
using Lordetro.Em2s.Bus;

namespace Lordetro.Em2s.Application.Foundation.Infrastructure.Stateless
{
    internal class StatelessConfigurationRepositoriesFactory : IConfigurationRepositoriesFactory
    {
        private readonly IRootServiceProvider rootServiceProvider;
        private readonly IDocumentStore documentStore;
        private readonly IConfigurationApplication configurationApplication;
        private readonly IEntityExtensionService entityExtensionService;
        private readonly IInternalEventBus eventBus;
        private readonly IModelMetadata modelMetadata;
        private readonly IConfigurationUserIdentityProvider configurationUserIdentityProvider;

        public StatelessConfigurationRepositoriesFactory(IRootServiceProvider rootServiceProvider,
                                                         IDocumentStore documentStore,
                                                         IConfigurationApplication configurationApplication,
                                                         IEntityExtensionService entityExtensionService,
                                                         IInternalEventBus eventBus,
                                                         IModelMetadata modelMetadata,
                                                         IConfigurationUserIdentityProvider configurationUserIdentityProvider)
        {
            this.rootServiceProvider = rootServiceProvider;
            this.documentStore = documentStore;
            this.configurationApplication = configurationApplication;
            this.entityExtensionService = entityExtensionService;
            this.eventBus = eventBus;
            this.modelMetadata = modelMetadata;
            this.configurationUserIdentityProvider = configurationUserIdentityProvider;
        }

        /// <summary>
        /// Resolves IConfigurationApplication from the root service provider on every access rather
        /// than returning the instance injected into the constructor.
        /// </summary>
        public IConfigurationApplication Application => rootServiceProvider.GetRequiredService<IConfigurationApplication>();

        public IConfigurationRepository CreateConfigurationRepository(ConfigurationVersion version)
        {
            // GetUser() is called once per repository created, so a repository keeps the user
            // current at its creation even if the identity provider later returns another.
            return new StatelessConfigurationRepository(rootServiceProvider, documentStore, configurationApplication, entityExtensionService, eventBus,
                modelMetadata, version, configurationUserIdentityProvider.GetUser());
        }

        public IConfigurationRepository CreateConfigurationRepositoryForAutoConfiguration(ConfigurationVersion version)
        {
            // Delegates unchanged, so an auto-configuration repository is built with the same
            // services and current user as a normal one.
            return CreateConfigurationRepository(version);
        }
    }
}
