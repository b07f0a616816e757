using System.IO.Abstractions;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

/// <summary>
///     Sets a flag, that the first metadata-sync has been already finished (i.e. the empower application was already
///     finished successfully).
///     This is done for cases where the empower installation already existed, so that it would have re-downloaded all
///     data again after our change
///     to exclude small FE resources from the initial sync (thereby improving the empower loading speed for new users and
///     users with broken packages).
/// </summary>
public class FirstMetadataSyncFinishedMigration : MigrationBase
{
    /// <summary>
    /// Marks the first metadata sync as finished only when a data folder already holds a database
    /// file.
    /// </summary>
    private readonly IFirstMetadataSyncFinishedService _firstMetadataSyncFinishedService;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IFileSystem _fileSystem;

    private string DataDirectoryPath => _fileSystem.Path.Combine(_applicationInfo.GetApplicationDataPath(false), "data");

    public FirstMetadataSyncFinishedMigration(IFirstMetadataSyncFinishedService firstMetadataSyncFinishedService, IApplicationInfo applicationInfo, IFileSystem fileSystem)
    {
        _firstMetadataSyncFinishedService = firstMetadataSyncFinishedService;
        _applicationInfo = applicationInfo;
        _fileSystem = fileSystem;
    }

    public override async Task<bool> ShouldExecute(Version? previousSyncVersion, Version currentSyncVersion)
    {
        return !(await _firstMetadataSyncFinishedService.GetIsFirstMetadataSyncFinished());
    }

    public override async Task<IMigrationResult> Execute()
    {
        // If an existing metadata-database exists, its corresponding directory name has to exist in the data-directory.
        // That is because if the user has already finished the first metadata-sync once (and this is our migration),
        // we will not call the product-specific login method at all (hence, the backend cannot know our active product list).
        // Instead, we will only use the products (or "datasets", as the server calls them) that exist on the hard disk.
        var dataDirectoryInfo = new DirectoryInfo(DataDirectoryPath);
        // With no data folder there is no earlier installation, and the flag stays unset.
        if (!dataDirectoryInfo.Exists)
        {
            // There is no existing empower installation => do nothing.
            return new MigrationResult();
        }

        // Only the direct subfolders are searched; the first one that holds the database file sets
        // the flag and stops the search.
        foreach (var existingDataDirectory in dataDirectoryInfo.EnumerateDirectories())
        {
            // The file name is compared without regard to case.
            bool anyDatabaseAlreadyExisting = existingDataDirectory.EnumerateFiles().Any(x => string.Equals(x.Name, "empower.db", StringComparison.InvariantCultureIgnoreCase));
            if (anyDatabaseAlreadyExisting)
            {
                // There is an existing empower installation + we are finished with our migration.
                await _firstMetadataSyncFinishedService.SetIsFirstMetadataSyncFinished();

                return new MigrationResult();
            }
        }

        // There is an existing empower installation + we are not finished with our migration.
        // This makes sure, we wait until an existing user updates to a new version in which we save the datasets of every product to the hard disk,
        // so that we will call every product-specific login instead of the generic permission/active-products request
        // (that still returns the old product/dataset list for the generic OAuth product).
        return new MigrationResult();
    }
}
