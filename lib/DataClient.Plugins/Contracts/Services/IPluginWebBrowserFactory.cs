using caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;

namespace caltevia.empower.DataClient.Plugins.Contracts.Services;

/// <summary>
/// Makes browser windows for plug-ins.
/// </summary>
public interface IPluginWebBrowserFactory
{
    IWebBrowser GetPluginWebBrowser(string title);
}
