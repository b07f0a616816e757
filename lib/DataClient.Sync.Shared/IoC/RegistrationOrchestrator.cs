using Autofac;
using caltevia.empower.DataClient.AccessContracts.Dispatchers;
using caltevia.empower.DataClient.AccessContracts.Plugins;
using Caltevia.Empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.AccessContracts.Service;
using Caltevia.Empower.DataClient.RESTAccess.AutoDiscovery;
using Caltevia.Empower.DataClient.RESTAccess.SyncQueuing;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Service.Sync;
using Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC;

/// <summary>
/// Builds the program's container: the shared modules and the sync engine's services first, then
/// the collected actions in the order they were added, so a later registration overrides.
/// </summary>
public class RegistrationOrchestrator : IRegistrationOrchestrator
{
    private readonly List<Action<ContainerBuilder>> _populateActions = new();

    public void PopulateBuilder(Action<ContainerBuilder> populateAction) => _populateActions.Add(populateAction);

    public IContainer BuildContainer()
    {
        var builder = new ContainerBuilder();
        RegisterDefaults(builder);
        _populateActions.ForEach(populate => populate(builder));

        return builder.Build();
    }

    private static void RegisterDefaults(ContainerBuilder builder)
    {
        builder.RegisterModule<LogModule>();
        builder.RegisterModule<CommonTypesModule>();
        builder.RegisterModule<ConfigurationModule>();
        builder.RegisterModule<RegistryModule>();
        builder.RegisterModule<CommunicationEventsModule>();
        builder.RegisterModule<DbFileProviderModule>();
        builder.RegisterModule<CacheModule>();
        builder.RegisterModule<ServiceModule>();

        // Single instances: the sync scheduler and the upload service run timers for the whole
        // run, and the token handler's sign-out must be seen by every user of it.
        builder.RegisterType<SyncScheduler>().AsSelf().SingleInstance();
        builder.RegisterType<CacheCleanupScheduler>().AsSelf();
        builder.RegisterType<UploadService>().As<IUploadService>().SingleInstance();
        builder.RegisterType<TokenHandler>().As<ITokenHandler>().SingleInstance();
        builder.RegisterType<HealthChecker>().As<IHealthChecker>();
        builder.RegisterType<BinaryDownloadService>().As<IBinaryDownloadService>();
        builder.RegisterType<OfflineTagService>().As<IOfflineTagService>();
        builder.RegisterType<SyncFileManager>().As<ISyncFileManager>();
        builder.RegisterType<PluginService>().As<IPluginService>();
        builder.RegisterType<SyncIndexService>().As<ISyncIndexService>();
        builder.RegisterType<UserDispatcher>().As<IUserDispatcher>();
        builder.RegisterType<ServerAutoDiscovery>().As<IAutoDiscovery>();
        builder.RegisterType<TicketHandler>().As<ITicketHandler>();
        builder.RegisterType<WebEndpointChecker>().As<IWebEndpointChecker>();
    }
}
