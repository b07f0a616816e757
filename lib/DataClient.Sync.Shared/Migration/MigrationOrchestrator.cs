using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Shared.Migration;

/// <summary>
/// Runs the migrations of a stage in registration order. Inital runs the PreSyncEarly then the
/// Inital migrations; Finalize runs the Finalize ones and then stores this program's version.
/// A requested full or incremental sync is stored, so that a sync provider resolved later sees it.
/// </summary>
public class MigrationOrchestrator : IMigrationOrchestrator
{
    private readonly IEnumerable<IMigration> _migrations;
    private readonly ISyncVersionProvider _syncVersionProvider;
    private readonly ILogWrapper _logWrapper;

    public MigrationOrchestrator(IEnumerable<IMigration> migrations, ISyncVersionProvider syncVersionProvider, ILogWrapper logWrapper)
    {
        _migrations = migrations;
        _syncVersionProvider = syncVersionProvider;
        _logWrapper = logWrapper;
    }

    public async Task Migrate(MigrationStage stage)
    {
        var stages = stage == MigrationStage.Inital
            ? new[] { MigrationStage.PreSyncEarly, MigrationStage.Inital }
            : new[] { stage };
        var previousVersion = _syncVersionProvider.GetLastSyncVersion();
        var currentVersion = typeof(MigrationOrchestrator).Assembly.GetName().Version;
        // Inital opens a start's migration run, so a request left from an earlier run is dropped.
        var syncRequired = stage != MigrationStage.Inital && _syncVersionProvider.GetIsSyncRequired();

        foreach (var migrationStage in stages)
        {
            foreach (var migration in _migrations.Where(m => m.MigrationStage == migrationStage))
            {
                var name = migration.GetType().Name;
                if (!await migration.ShouldExecute(previousVersion, currentVersion))
                {
                    _logWrapper.Trace("Migration {0} skipped.", name);
                    continue;
                }

                _logWrapper.Info("Migration {0} started.", name);
                var result = await migration.Execute();
                if (result.FullSyncRequired || result.IncrementalSyncRequired)
                {
                    _logWrapper.Info("Migration {0} requires a sync.", name);
                    syncRequired = true;
                }
            }
        }

        _syncVersionProvider.SetIsSyncRequired(syncRequired);
        if (stage == MigrationStage.Finalize)
        {
            _syncVersionProvider.SetLastSyncVersion(currentVersion);
        }
    }
}
