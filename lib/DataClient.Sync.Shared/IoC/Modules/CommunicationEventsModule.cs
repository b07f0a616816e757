/*
 * Registers each event hub as one shared instance under both its raise and its register interface.
 */
using Autofac;
using Caltevia.Empower.DataClient.Shared.EventHandlers;
using Caltevia.Empower.DataClient.Shared.SyncState;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The event hubs: one instance each, so raisers and listeners meet.
/// </summary>
public class CommunicationEventsModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        // Both interfaces come from one registration; separate registrations would give raisers
        // and listeners different instances, and events would reach no listener.
        builder.RegisterType<SyncStateEvents>().As<IRaiseSyncStateEvents>().As<IRegisterSyncStateEvents>().SingleInstance();
        builder.RegisterType<UploadEvents>().As<IRaiseUploadEvents>().As<IRegisterUploadEvents>().SingleInstance();
        builder.RegisterType<SyncProgressEvents>().As<IRaiseSyncProgressEvents>().As<IRegisterSyncProgressEvents>().SingleInstance();
    }
}
