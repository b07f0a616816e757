using Autofac;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Implementation;
using Caltevia.Empower.DataClient.Shared.LocalService;
using caltevia.empower.UI.Common.Branding;

namespace Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;

/// <summary>
/// The service configuration (one instance, so an invalidation reaches every user), the manifest state,
/// the local data service's context and the branding colour.
/// </summary>
public class ConfigurationModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        builder.RegisterType<ServiceConfiguration>().As<IServiceConfiguration>().As<IServiceConfigurationInvalidator>().SingleInstance();
        builder.RegisterType<LastKnownManifestManager>().As<ILastKnownManifestManager>();
        builder.RegisterType<LocalServiceContextProvider>().As<ILocalServiceContextProvider>().SingleInstance();
        builder.RegisterType<BrandingColorProvider>().As<IBrandingColorProvider>();
    }
}
