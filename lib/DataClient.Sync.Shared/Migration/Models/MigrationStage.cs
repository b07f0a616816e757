namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

/// <summary>
/// When a migration runs: PreSyncEarly and Inital before the configuration check, Finalize after it.
/// </summary>
public enum MigrationStage
{
    PreSyncEarly,
    Inital,
    Finalize
}
