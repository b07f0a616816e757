namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Publishing side of the upload events, used by the upload service.
/// </summary>
public interface IRaiseUploadEvents
{
    void RaiseUploadEnqueued(UploadEnqueuedEventArguments arguments);

    void RaiseUploadStarted(UploadSyncStateEventArguments arguments);

    void RaiseUploadFinished(UploadSyncStateEventArguments arguments);

    void RaiseUploadFailed(UploadSyncStateEventArguments arguments);
}
