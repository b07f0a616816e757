using Autofac;
using caltevia.empower.DataClient.Plugins.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Logging;
using caltevia.empower.DataClient.Plugins.Contracts.Services;
using caltevia.empower.DataClient.Plugins.Contracts.Token;
using caltevia.empower.DataClient.Plugins.Host;
using caltevia.empower.DataClient.Plugins.Shared.Logging;
using caltevia.empower.DataClient.Plugins.Shared.Token;

namespace Caltevia.Empower.DataClient.Sync.IoC.Modules;

/// <summary>
///     Autofac module for registering Plugin IoC dependencies
/// </summary>
public class PluginModule : Module
{
    /// <summary>
    ///     Add all IoC services to registration
    /// </summary>
    /// <param name="builder">The autofac container builder.</param>
    protected override void Load(ContainerBuilder builder)
    {
        // The plugin host is a single instance, so every consumer shares one host and whatever
        // plugins it holds; the other plugin services here are created per resolve.
        builder.RegisterType<DotNetCorePluginHost>().As<IPluginHost>().SingleInstance();
        builder.RegisterType<PluginLogger>().As<IPluginLogger>();
        // Qualified with the Plugin namespace to pick the local implementation of the provider.
        builder.RegisterType<Plugin.PluginServiceProvider>().As<IPluginServiceProvider>();
        builder.RegisterType<LocalCallbackUriProvider>().As<ILocalCallbackUriProvider>();
        base.Load(builder);
    }
}
