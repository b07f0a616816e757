using caltevia.empower.DataClient.Plugins.Shared.Tasks;

namespace caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;

/// <summary>
/// A browser window a plug-in drives until one of the end addresses is reached.
/// </summary>
public interface IWebBrowser
{
    LongRunningPluginTask<PluginWebBrowserData> NavigateAndGetResult(string startUrl, string[] endUrls);
}
