namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;

/// <summary>
/// What a migration asks of the next sync.
/// </summary>
public interface IMigrationResult
{
    bool FullSyncRequired { get; set; }

    bool IncrementalSyncRequired { get; }
}
