using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Shared.Migration;

/// <summary>
/// Base of the start-up migrations; a migration runs in the Finalize stage unless it sets another.
/// </summary>
public abstract class MigrationBase : IMigration
{
    public MigrationStage MigrationStage { get; protected set; } = MigrationStage.Finalize;

    public abstract Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion);

    public abstract Task<IMigrationResult> Execute();
}
