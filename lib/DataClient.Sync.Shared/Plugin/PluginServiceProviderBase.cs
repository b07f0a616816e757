using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Services;
using caltevia.empower.DataClient.Plugins.Contracts.Token;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using System.IO.Abstractions;

namespace Caltevia.Empower.DataClient.Sync.Shared.Plugin;

/// <summary>
/// Hands plug-ins the browser factory, which the host program supplies, since the windows belong to it.
/// </summary>
public abstract class PluginServiceProviderBase : IPluginServiceProvider
{
    /// <summary>
    /// Takes the services a plug-in may be handed; nothing asks for them, so none is kept.
    /// </summary>
    protected PluginServiceProviderBase(
        IApplicationInfo applicationInfo,
        IServiceConfiguration serviceConfiguration,
        ITokenStore tokenStore,
        IFileSystem fileSystem,
        ILocalCallbackUriProvider localCallbackUriProvider)
    {
    }

    /// <summary>
    /// Asks the host program for a factory on each get.
    /// </summary>
    public IPluginWebBrowserFactory WebBrowserFactory => GetPluginWebBrowserFactory();

    protected abstract IPluginWebBrowserFactory GetPluginWebBrowserFactory();
}
