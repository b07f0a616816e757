/*
 * Builds an Autofac container on first use and holds it for the life of this object: a set of
 * migrations registered as IMigration, the shared service modules, manifest and local-repository
 * types, and the parsed command-line settings. Callers resolve services such as
 * IMigrationOrchestrator through Instance, and Dispose releases the container if it was ever
 * built.
 */
using System;
using Autofac;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Implementation;
using Caltevia.Empower.DataClient.Sync.Migration.Migrations;
using Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Info;

namespace Caltevia.Empower.DataClient.Sync.Migration.MigrationIoC
{
    public class MigrationContainer : IDisposable
    {
        private IContainer _instance;
        /// <summary>
        /// Build runs only on the first read; later reads return the same container, so every
        /// resolve shares one set of registrations and singletons.
        /// </summary>
        public IContainer Instance => _instance ?? (_instance = Build());

        /// <summary>
        /// Does nothing if Instance was never read, since no container exists yet.
        /// </summary>
        public void Dispose() => _instance?.Dispose();

        private IContainer Build()
        {
            var builder = new ContainerBuilder();
            // Registered before the modules, so if a module also registers IApplicationInfo or
            // IApplicationPathProvider, the module's later registration becomes the default.
            RegisterMigrations(builder);

            builder.RegisterModule<LogModule>();
            builder.RegisterModule<CommonTypesModule>();
            builder.RegisterModule<ConfigurationModule>();
            builder.RegisterModule<RegistryModule>();
            builder.RegisterModule<CommunicationEventsModule>();
            builder.RegisterModule<DbFileProviderModule>();
            builder.RegisterModule<CacheModule>();
            builder.RegisterModule<ServiceModule>();

            builder.RegisterType<ManifestPathProvider>().As<IManifestPathProvider>();
            builder.RegisterType<ManifestJsonReader>().As<IManifestJsonReader>();
            // One provider instance is shared by every consumer in this container; the other types
            // here get a new instance per resolve.
            builder.RegisterType<ManifestConfigurationProvider>().As<IManifestConfigurationProvider>().SingleInstance();
            builder.RegisterType<MigrationOrchestrator>().As<IMigrationOrchestrator>();
            builder.RegisterType<SettingsLocalRepository>().As<ISettingsLocalRepository>();
            builder.RegisterType<FeatureLocalRepository>().As<IFeatureLocalRepository>();
            builder.RegisterType<FeatureTreeLocalRepository>().As<IFeatureTreeLocalRepository>();

            // The settings object is captured when Build runs, so it reflects whatever
            // CommandLineSettingsProvider holds at the first Instance access.
            builder.RegisterInstance(CommandLineSettingsProvider.Instance.CommandLineSettings).As<ICommandLineSettings>();

            return builder.Build();
        }

        private void RegisterMigrations(ContainerBuilder builder)
        {
            // PreserveExistingDefaults keeps the first migration as the default for a single
            // IMigration, while resolving all IMigration services returns every migration in
            // registration order.
            builder.RegisterType<MachineWideCalteviaToEmpowerDataPathMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<LocalCalteviaToEmpowerDataPathMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<ProductManifestMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<CustomizingMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<ApplicationInfo>().As<IApplicationInfo>();
            builder.RegisterType<ApplicationPathProvider>().As<IApplicationPathProvider>();
            builder.RegisterType<EmpowerSevenCleanup>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<SlidesSyncBinaryDataMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<SlidesSyncBrandingDataMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<PresentationFavoritesMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<PrefixIdMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<SettingsMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<FirstMetadataSyncFinishedMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<DeleteFullEnvironmentMigration>().As<IMigration>().PreserveExistingDefaults();
            builder.RegisterType<FeatureTreeMigration>().As<IMigration>().PreserveExistingDefaults();
        }
    }
}
