using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;

namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

/// <summary>
/// A migration's result; by default it asks for no sync.
/// </summary>
public class MigrationResult : IMigrationResult
{
    public bool FullSyncRequired { get; set; }

    public bool IncrementalSyncRequired { get; set; }
}
