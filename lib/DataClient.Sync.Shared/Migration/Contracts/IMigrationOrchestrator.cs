using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;

/// <summary>
/// Runs the registered migrations of a start-up stage.
/// </summary>
public interface IMigrationOrchestrator
{
    Task Migrate(MigrationStage stage);
}
