/*
 * Registers two services per dependency; SyncVersionProvider keeps no state beyond its injected
 * services, so every fresh instance sees the same files.
 */
using Autofac;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Shared.Implementation;
using caltevia.empower.DataClient.Common.Contracts;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The first-metadata-sync flag and the sync version.
/// </summary>
public class ServiceModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<FirstMetadataSyncFinishedService>().As<IFirstMetadataSyncFinishedService>();
        builder.RegisterType<SyncVersionProvider>().As<ISyncVersionProvider>();
    }
}
