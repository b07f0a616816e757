using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Services;
using caltevia.empower.DataClient.Plugins.Contracts.Token;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using System.IO.Abstractions;

namespace Caltevia.Empower.DataClient.Sync.Shared.Plugin;

/// <summary>
/// Hands plug-ins the services it was built with; the host program supplies the browser
/// factory, since the windows belong to it.
/// </summary>
public abstract class PluginServiceProviderBase : IPluginServiceProvider
{
    protected PluginServiceProviderBase(
        IApplicationInfo applicationInfo,
        IServiceConfiguration serviceConfiguration,
        ITokenStore tokenStore,
        IFileSystem fileSystem,
        ILocalCallbackUriProvider localCallbackUriProvider)
    {
        ApplicationInfo = applicationInfo;
        ServiceConfiguration = serviceConfiguration;
        TokenStore = tokenStore;
        FileSystem = fileSystem;
        LocalCallbackUriProvider = localCallbackUriProvider;
    }

    public IApplicationInfo ApplicationInfo { get; }

    public IServiceConfiguration ServiceConfiguration { get; }

    public ITokenStore TokenStore { get; }

    public IFileSystem FileSystem { get; }

    public ILocalCallbackUriProvider LocalCallbackUriProvider { get; }

    /// <summary>
    /// Asks the host program for a factory on each get.
    /// </summary>
    public IPluginWebBrowserFactory WebBrowserFactory => GetPluginWebBrowserFactory();

    protected abstract IPluginWebBrowserFactory GetPluginWebBrowserFactory();
}
