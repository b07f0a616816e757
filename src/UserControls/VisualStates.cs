namespace Caltevia.Empower.DataClient.Sync.UserControls;

/// <summary>
///     Status of control.
/// </summary>
public static class VisualStates
{
    /// <summary>
    ///     Visibility group
    /// </summary>
    public const string GroupVisibility = "VisibilityStates";

    /// <summary>
    ///     Visible state
    /// </summary>
    public const string StateVisible = "Visible";

    /// <summary>
    ///     Hidden state
    /// </summary>
    public const string StateHidden = "Hidden";
}
