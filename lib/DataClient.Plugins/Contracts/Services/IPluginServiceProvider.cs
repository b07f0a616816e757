using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Plugins.Contracts.Token;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using System.IO.Abstractions;

namespace caltevia.empower.DataClient.Plugins.Contracts.Services;

/// <summary>
/// The program's services that a plug-in may use.
/// </summary>
public interface IPluginServiceProvider
{
    IApplicationInfo ApplicationInfo { get; }

    IServiceConfiguration ServiceConfiguration { get; }

    ITokenStore TokenStore { get; }

    IFileSystem FileSystem { get; }

    ILocalCallbackUriProvider LocalCallbackUriProvider { get; }

    /// <summary>
    /// Makes browser windows in which a plug-in can let the user sign in.
    /// </summary>
    IPluginWebBrowserFactory WebBrowserFactory { get; }
}
