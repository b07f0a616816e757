namespace caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;

/// <summary>
/// How a plug-in's browser window ended.
/// </summary>
public enum PluginBrowserResultState
{
    Success,
    Cancelled
}
