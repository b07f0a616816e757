using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using System;
using System.Threading.Tasks;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

public class ProductManifestMigration : MigrationBase
{
    private readonly ILastKnownManifestManager _manifestManager;
    private readonly IManifestConfigurationProvider _manifestConfigurationProvider;
    public ProductManifestMigration(ILastKnownManifestManager manifestManager, IManifestConfigurationProvider manifestConfigurationProvider)
    {
        _manifestManager = manifestManager;
        _manifestConfigurationProvider = manifestConfigurationProvider;
    }
    public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion) => Task.FromResult(true);
    public override async Task<IMigrationResult> Execute()
    {
        var handledManifestConfiguration = _manifestManager.GetLastKnownProductManifestConfiguration();
        var currentManifestConfiguration = await _manifestConfigurationProvider.GetProductManifestConfiguration();

        IMigrationResult migrationResult = new MigrationResult();
        // A full resync is requested only when a data kind switches from off to on. Turning one
        // off, or leaving it unchanged, leaves FullSyncRequired false.
        if (currentManifestConfiguration.SyncAdditionalData && !handledManifestConfiguration.SyncAdditionalData ||
            currentManifestConfiguration.SyncEavData && !handledManifestConfiguration.SyncEavData ||
            currentManifestConfiguration.SyncMailsData && !handledManifestConfiguration.SyncMailsData)
        {
            migrationResult.FullSyncRequired = true;
        }

        // The configuration is recorded on every start, so the next start does not request
        // another full resync for the same change, and a kind turned off is seen when it is
        // turned on again.
        _manifestManager.SetLastKnownManifestConfiguration(currentManifestConfiguration);

        return migrationResult;
    }
}
