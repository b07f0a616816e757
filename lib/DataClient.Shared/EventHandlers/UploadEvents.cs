namespace Caltevia.Empower.DataClient.Shared.EventHandlers;

/// <summary>
/// One shared instance carries the upload events from the upload service to the tray; handlers run
/// on the raiser's thread.
/// </summary>
public class UploadEvents : IRaiseUploadEvents, IRegisterUploadEvents
{
    public event Action<UploadEnqueuedEventArguments> UploadEnqueued;

    public event Action<UploadSyncStateEventArguments> UploadStarted;

    public event Action<UploadSyncStateEventArguments> UploadFinished;

    public event Action<UploadSyncStateEventArguments> UploadFailed;

    public void RaiseUploadEnqueued(UploadEnqueuedEventArguments arguments) => UploadEnqueued?.Invoke(arguments);

    public void RaiseUploadStarted(UploadSyncStateEventArguments arguments) => UploadStarted?.Invoke(arguments);

    public void RaiseUploadFinished(UploadSyncStateEventArguments arguments) => UploadFinished?.Invoke(arguments);

    public void RaiseUploadFailed(UploadSyncStateEventArguments arguments) => UploadFailed?.Invoke(arguments);
}
