using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;

/// <summary>
/// One start-up migration step, run by the orchestrator in its stage.
/// </summary>
public interface IMigration
{
    MigrationStage MigrationStage { get; }

    /// <summary>
    /// Decides from the version stored at the last run (null on a first run) and this program's
    /// version whether Execute is called.
    /// </summary>
    Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion);

    Task<IMigrationResult> Execute();
}
