namespace caltevia.empower.DataClient.Plugins.Contracts.Services;

/// <summary>
/// The program's services that a plug-in may use.
/// </summary>
public interface IPluginServiceProvider
{
    /// <summary>
    /// Makes browser windows in which a plug-in can let the user sign in.
    /// </summary>
    IPluginWebBrowserFactory WebBrowserFactory { get; }
}
