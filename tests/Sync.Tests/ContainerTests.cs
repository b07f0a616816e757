/*
 * Builds the start-up container the way the loader does and checks that it can produce each
 * service the loader and the web startup ask for. BuildLoaderContainer passes the orchestrator one
 * populate action with the authentication, activation and manifest modules and a default
 * command-line settings instance, then an optional second action, and builds the container. The
 * second test depends on that order: it expects a registration made in the later action to be the
 * one resolved, not the default from the modules.
 */
using Autofac;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.AccessContracts.Plugins;
using caltevia.empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.Empower.DataClient.Manifest;
using caltevia.Empower.DataClient.Manifest.IoC;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Service.Sync;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.LocalService;
using Caltevia.Empower.DataClient.Sync.IoC.Modules;
using Caltevia.Empower.DataClient.Sync.Shared.Activation;
using Caltevia.Empower.DataClient.Sync.Shared.IoC;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// The container Loader builds through RegistrationOrchestrator. WindowsAuthenticationModule,
/// SyncUiModule and PluginModule are left out: each touches WPF, registering the Dispatcher or a
/// type whose constructor takes it, and Autofac reads constructors when the container is built.
/// </summary>
public class ContainerTests
{
    /// <summary>
    /// When additionalPopulateAction is given, it reaches the orchestrator only after the default
    /// modules, so anything it registers comes later than the defaults for the same service.
    /// </summary>
    private static IContainer BuildLoaderContainer(Action<ContainerBuilder> additionalPopulateAction = null)
    {
        IRegistrationOrchestrator orchestrator = new RegistrationOrchestrator();
        orchestrator.PopulateBuilder(builder =>
        {
            builder.RegisterModule<CustomAuthenticationModule>();
            builder.RegisterModule<ActivationModule>();
            builder.RegisterModule<ManifestModule>();
            // Made with no arguments, so every switch keeps its default value; the first test
            // checks at its end that this instance can be resolved.
            builder.RegisterInstance<ICommandLineSettings>(new CommandLineSettings());
        });

        if (additionalPopulateAction != null)
        {
            orchestrator.PopulateBuilder(additionalPopulateAction);
        }

        return orchestrator.BuildContainer();
    }

    [Fact]
    public void ResolvesEveryServiceThatLoaderAndStartupResolve()
    {
        // Held by using for the whole test, so whatever it sets up lasts until the last assertion
        // and is disposed afterwards.
        using var root = new TestDataRoot();
        using var container = BuildLoaderContainer();

        // The repositories and file providers are registered as factories taking a
        // DbFileProviderType, so the factory is called here; this checks that an instance is
        // actually built, not only that the factory resolves.
        Assert.NotNull(container.Resolve<Func<DbFileProviderType, ISettingsLocalRepository>>()(DbFileProviderType.Primary));
        Assert.NotNull(container.Resolve<Func<DbFileProviderType, IDbFileProvider>>()(DbFileProviderType.Backup));
        Assert.NotNull(container.Resolve<IServiceConfiguration>());
        Assert.NotNull(container.Resolve<ISolutionActivationService>());
        Assert.NotNull(container.Resolve<IManifestDataRequestManager>());
        Assert.NotNull(container.Resolve<IFirstMetadataSyncFinishedService>());
        Assert.NotNull(container.Resolve<ISyncVersionProvider>());
        Assert.NotNull(container.Resolve<ILocalServiceContextProvider>());
        Assert.NotNull(container.Resolve<SyncScheduler>());
        Assert.NotNull(container.Resolve<CacheCleanupScheduler>());
        Assert.NotNull(container.Resolve<IHealthChecker>());
        Assert.NotNull(container.Resolve<IApplicationInfo>());
        Assert.NotNull(container.Resolve<IOfflineTagService>());
        Assert.NotNull(container.Resolve<ISyncFileManager>());
        // Its plug-in host comes from PluginModule.
        Assert.True(container.IsRegistered<IPluginService>());
        Assert.NotNull(container.Resolve<IUploadService>());
        Assert.NotNull(container.Resolve<IBinaryDownloadService>());
        Assert.NotNull(container.Resolve<ICommandLineSettings>());
    }

    [Fact]
    public void LaterPopulateActionOverridesTheDefaults()
    {
        using var root = new TestDataRoot();
        var uploadService = new OtherUploadService();
        // The instance arrives through the second populate action, after the default
        // IUploadService registration; Assert.Same then shows that this later registration is the
        // one resolved.
        using var container = BuildLoaderContainer(builder => builder.RegisterInstance<IUploadService>(uploadService));

        Assert.Same(uploadService, container.Resolve<IUploadService>());
    }

    /// <summary>
    /// Both methods do nothing, because the test only compares this object by reference.
    /// </summary>
    private sealed class OtherUploadService : IUploadService
    {
        public void StartUploadTimer()
        {
        }

        public void StopUploadTimer()
        {
        }
    }
}
