// Stand-in for the upload service, which uploads the elements saved into the active server's
// upload folder. Instead it uploads nothing, as there is no server to upload to: every 5 seconds it
// reports each new folder under <ActiveServerSyncDirectory>/Data/Upload (except Failed) as enqueued,
// started and failed, and moves it to Data/Upload/Failed, so the tray shows its failed balloon and
// warning and the saved element is kept.
using System.IO.Abstractions;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.EventHandlers;

namespace Caltevia.Empower.DataClient.AccessContracts.Service;

/// <summary>
/// Reports the upload folders as failed uploads and moves them to Data/Upload/Failed.
/// </summary>
public class UploadService : IUploadService, IDisposable
{
    private static readonly TimeSpan Interval = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Longer than the tray's 500 ms wait before it lists enqueued folders, so each step finds them.
    /// </summary>
    private static readonly TimeSpan StepDelay = TimeSpan.FromSeconds(1);

    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IRaiseUploadEvents _raiseUploadEvents;
    private readonly IFileSystem _fileSystem;
    private readonly ILogWrapper _logWrapper;
    private readonly HashSet<string> _reportedPaths = new(StringComparer.OrdinalIgnoreCase);
    private readonly object _timerLock = new();
    private Timer _timer;

    public UploadService(IServiceConfiguration serviceConfiguration, IRaiseUploadEvents raiseUploadEvents, IFileSystem fileSystem, ILogWrapper logWrapper)
    {
        _serviceConfiguration = serviceConfiguration;
        _raiseUploadEvents = raiseUploadEvents;
        _fileSystem = fileSystem;
        _logWrapper = logWrapper;
    }

    public void StartUploadTimer()
    {
        _logWrapper.Info("Upload service stand-in: nothing is uploaded; folders in Data/Upload are reported as failed and moved to Data/Upload/Failed.");

        lock (_timerLock)
        {
            _timer ??= new Timer(_ => OnTimer().DoNotAwait(_logWrapper), null, Interval, Timeout.InfiniteTimeSpan);
        }
    }

    public void StopUploadTimer()
    {
        lock (_timerLock)
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    public void Dispose() => StopUploadTimer();

    /// <summary>
    /// One tick at a time: the timer is armed again only after a tick ends.
    /// </summary>
    private async Task OnTimer()
    {
        try
        {
            await ReportNewUploadFolders();
        }
        catch (Exception e)
        {
            _logWrapper.Error(e);
        }
        finally
        {
            lock (_timerLock)
            {
                _timer?.Change(Interval, Timeout.InfiniteTimeSpan);
            }
        }
    }

    private async Task ReportNewUploadFolders()
    {
        var syncDirectory = _serviceConfiguration.ActiveServerSyncDirectory;
        var uploadDirectory = string.IsNullOrEmpty(syncDirectory) ? null : _fileSystem.Path.Combine(syncDirectory, "Data", "Upload");
        var paths = uploadDirectory != null && _fileSystem.Directory.Exists(uploadDirectory)
            ? _fileSystem.Directory.GetDirectories(uploadDirectory)
                .Where(p => !string.Equals(_fileSystem.Path.GetFileName(p), "Failed", StringComparison.OrdinalIgnoreCase))
                .ToList()
            : new List<string>();

        // Folders that are gone are forgotten, so a folder of the same name later is reported anew.
        _reportedPaths.IntersectWith(paths);
        var newPaths = paths.Where(_reportedPaths.Add).ToList();
        if (newPaths.Count == 0)
        {
            return;
        }

        _raiseUploadEvents.RaiseUploadEnqueued(new UploadEnqueuedEventArguments(newPaths));
        await Task.Delay(StepDelay);
        newPaths.ForEach(p => _raiseUploadEvents.RaiseUploadStarted(new UploadSyncStateEventArguments(p)));
        await Task.Delay(StepDelay);
        foreach (var path in newPaths)
        {
            MoveToFailed(path, _fileSystem.Path.Combine(uploadDirectory, "Failed"));
            _raiseUploadEvents.RaiseUploadFailed(new UploadSyncStateEventArguments(path));
        }
    }

    private void MoveToFailed(string path, string failedDirectory)
    {
        try
        {
            _fileSystem.Directory.CreateDirectory(failedDirectory);
            _fileSystem.Directory.Move(path, _fileSystem.Path.Combine(failedDirectory, _fileSystem.Path.GetFileName(path)));
        }
        catch (Exception e)
        {
            _logWrapper.Error(e, "The failed upload {0} could not be moved to {1}.", path, failedDirectory);
        }
    }
}
