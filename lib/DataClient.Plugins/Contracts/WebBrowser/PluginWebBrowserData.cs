namespace caltevia.empower.DataClient.Plugins.Contracts.WebBrowser;

/// <summary>
/// The result of a plug-in's browser window.
/// </summary>
public class PluginWebBrowserData
{
    public Uri Uri { get; set; }

    public string Body { get; set; }

    public PluginBrowserResultState State { get; set; }
}
