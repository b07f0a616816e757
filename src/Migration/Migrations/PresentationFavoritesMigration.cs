/*
 * Deletes outdated presentation favorites from the main LiteDB database on every start, through a
 * favorites provider bound to that database. When the database file does not exist, nothing is
 * touched. Any exception from the check or the cleanup is logged and swallowed, so Execute always
 * completes with a default result.
 */
using Caltevia.Empower.DataClient.LiteDBAccess.Provider;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using caltevia.Common.Core.Logging;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

public class PresentationFavoritesMigration : MigrationBase
{
    private readonly ILogWrapper _logWrapper;

    private readonly IFavoriteLiteDbProvider _favoriteLiteDbProvider;
    private readonly IDbFileProvider _empowerFileProvider;
    private readonly IFileSystem _fileSystem;

    public PresentationFavoritesMigration(
        Func<DbFileProviderType, IDbFileProvider> createDbFileProvider,
        Func<DbFileProviderType, IFavoriteLiteDbProvider> createFavoriteLiteDbProvider,
        ILogWrapper logWrapper,
        IFileSystem fileSystem)
    {
        _logWrapper = logWrapper;
        _fileSystem = fileSystem;
        _empowerFileProvider = createDbFileProvider.Invoke(DbFileProviderType.Empower);
        // Both factories receive DbFileProviderType.Empower, so the file check and the favorites
        // provider target the main database rather than the backup.
        _favoriteLiteDbProvider = createFavoriteLiteDbProvider.Invoke(DbFileProviderType.Empower);
    }

    public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion) => Task.FromResult(true);

    public override Task<IMigrationResult> Execute()
    {
        try
        {
            if (!_fileSystem.File.Exists(_empowerFileProvider.GetDbFilePath()))
            {
                return Task.FromResult<IMigrationResult>(new MigrationResult());
            }

            // Cleanup runs only when the provider reports old entries.
            if(_favoriteLiteDbProvider.ExistsOldPresentationFavorites())
            {
                _favoriteLiteDbProvider.CleanUpOldPresentationFavorites();
            }
        }
        catch (Exception ex)
        {
            // Failures are logged with context instead of being rethrown, and the result returned
            // below does not report them.
            _logWrapper.Error(ex, "Checking or deletion of old presentation favorites could not be performed successfully.");
        }

        return Task.FromResult<IMigrationResult>(new MigrationResult());
    }
}
