namespace Caltevia.Empower.DataClient.Service.Contracts.Sync;

/// <summary>
/// The program version stored by the last migration run, and whether that run asked for a sync.
/// </summary>
public interface ISyncVersionProvider
{
    bool GetIsSyncRequired();

    void SetIsSyncRequired(bool syncRequired);

    /// <summary>
    /// Null when no migration run has finished yet.
    /// </summary>
    Version GetLastSyncVersion();

    void SetLastSyncVersion(Version version);
}
