namespace Caltevia.Empower.DataClient.Sync.Models.WebBrowser;

/// <summary>
///     states of webbrowser results
/// </summary>
public enum BrowserResultState
{
    /// <summary>
    ///     Indicates a positive outcome.
    /// </summary>
    Success,

    /// <summary>
    ///     Indicates that the user canceled the request.
    /// </summary>
    UserCancel
}
