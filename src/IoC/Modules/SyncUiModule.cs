using Autofac;
using IdentityModel.OidcClient.Browser;
using Caltevia.Empower.DataClient.Sync.Events;
using Caltevia.Empower.DataClient.Sync.ViewModels;
using Caltevia.Empower.DataClient.Sync.Views;

namespace Caltevia.Empower.DataClient.Sync.IoC.Modules;

/// <summary>
///     Autofac module for registering UI dependencies
/// </summary>
public class SyncUiModule : Module
{
    /// <summary>
    /// Add all UI services to registration
    /// </summary>
    /// <param name="builder">The autofac container builder.</param>
    protected override void Load(ContainerBuilder builder)
    {
        // IBrowser is the OidcClient browser abstraction, so sign-in pages open in
        // LoginWebBrowser.
        builder.RegisterType<LoginWebBrowser>().As<IBrowser>();
        builder.RegisterType<ViewModelLocator>().AsSelf().SingleInstance();

        // One shared command provider, resolvable both as itself and as every interface it
        // implements.
        builder.RegisterType<SharedCommandProvider>().AsSelf()
            .AsImplementedInterfaces().SingleInstance();

        // Both the raise and register interfaces map to one shared instance; separate instances
        // would leave subscribers never hearing raised events.
        builder.RegisterType<SyncUiEvents>().As<IRaiseSyncUiEvents, IRegisterSyncUiEvents>()
            .SingleInstance();
        base.Load(builder);
    }
}
