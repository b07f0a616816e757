namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Upload folders that were queued for upload.
/// </summary>
public class UploadEnqueuedEventArguments
{
    public UploadEnqueuedEventArguments(IEnumerable<string> enqueuedPaths)
    {
        EnqueuedPaths = enqueuedPaths;
    }

    /// <summary>
    /// Full paths of the queued upload folders.
    /// </summary>
    public IEnumerable<string> EnqueuedPaths { get; }
}
