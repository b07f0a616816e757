namespace Caltevia.Empower.DataClient.Service.Contracts.Sync;

/// <summary>
/// Manages the files of the synced data.
/// </summary>
public interface ISyncFileManager
{
    /// <summary>
    /// Whether a full sync has completed once, so the synced data is there.
    /// </summary>
    Task<bool> FirstFullSyncCompleted();
}
