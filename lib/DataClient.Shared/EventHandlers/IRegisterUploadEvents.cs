namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// Subscription side of the upload events.
/// </summary>
public interface IRegisterUploadEvents
{
    event Action<UploadEnqueuedEventArguments> UploadEnqueued;

    event Action<UploadSyncStateEventArguments> UploadStarted;

    event Action<UploadSyncStateEventArguments> UploadFinished;

    event Action<UploadSyncStateEventArguments> UploadFailed;
}
