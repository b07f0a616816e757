using caltevia.empower.DataClient.Common.Contracts;

namespace caltevia.empower.DataClient.Common.Info;

/// <summary>
/// The program's data folders: below the machine-wide (global) or the user's local application data folder.
/// </summary>
public class ApplicationInfo : IApplicationInfo
{
    private const string APPLICATION_FOLDER_NAME = "empower";

    /// <summary>
    /// The sync program always keeps the library in a local cache.
    /// </summary>
    public bool ModeWithLocalCache => true;

    /// <summary>
    /// The common (global) or local application data folder. It is not checked for existence, so a path is always returned.
    /// </summary>
    public string GetBaseApplicationDataPath(bool global)
    {
        var folder = global ? Environment.SpecialFolder.CommonApplicationData : Environment.SpecialFolder.LocalApplicationData;

        return Environment.GetFolderPath(folder, Environment.SpecialFolderOption.DoNotVerify);
    }

    /// <summary>
    /// The base folder plus "empower", where the data path migrations move the old data.
    /// </summary>
    public string GetApplicationDataPath(bool global) => Path.Combine(GetBaseApplicationDataPath(global), APPLICATION_FOLDER_NAME);
}
