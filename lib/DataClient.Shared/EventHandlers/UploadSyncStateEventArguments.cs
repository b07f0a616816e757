namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// One upload folder whose upload started, finished or failed.
/// </summary>
public class UploadSyncStateEventArguments
{
    public UploadSyncStateEventArguments(string path)
    {
        Path = path;
    }

    /// <summary>
    /// Full path of the upload folder, as it was enqueued.
    /// </summary>
    public string Path { get; }
}
