// Stand-in for the sync file manager, which manages the files of the synced data. Instead it
// answers whether a first full sync completed from whether the synced database file exists.
using System.IO.Abstractions;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;

namespace Caltevia.Empower.DataClient.Service.Contracts.Sync;

/// <summary>
/// Looks for the synced database on disk.
/// </summary>
public class SyncFileManager : ISyncFileManager
{
    private readonly Func<DbFileProviderType, IDbFileProvider> _dbFileProviderFactory;
    private readonly IFileSystem _fileSystem;
    private readonly ILogWrapper _logWrapper;

    public SyncFileManager(Func<DbFileProviderType, IDbFileProvider> dbFileProviderFactory, IFileSystem fileSystem, ILogWrapper logWrapper)
    {
        _dbFileProviderFactory = dbFileProviderFactory;
        _fileSystem = fileSystem;
        _logWrapper = logWrapper;
    }

    public Task<bool> FirstFullSyncCompleted()
    {
        var completed = _fileSystem.File.Exists(_dbFileProviderFactory(DbFileProviderType.Empower).GetDbFilePath());
        _logWrapper.Info("Sync file manager stand-in: first full sync completed = {0} (synced database present).", completed);

        return Task.FromResult(completed);
    }
}
