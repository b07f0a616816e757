namespace caltevia.empower.DataClient.Common.Contracts;

/// <summary>
/// Where the program keeps its data, and how it works with it.
/// </summary>
public interface IApplicationInfo
{
    /// <summary>
    /// True when the library is synced to a local cache (the default panel then shows its figures).
    /// </summary>
    bool ModeWithLocalCache { get; }

    /// <summary>
    /// The machine-wide (global) or the user's application data folder.
    /// </summary>
    string GetBaseApplicationDataPath(bool global);

    /// <summary>
    /// The program's own folder below the base application data folder.
    /// </summary>
    string GetApplicationDataPath(bool global);
}
