using System.IO.Abstractions;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace Caltevia.Empower.DataClient.Shared.FileSystem;

/// <summary>
/// The database files in the active server's sync directory: Empower, Primary, V1 and LOCAL all name the
/// synced empower.db, Backup names empower-backup.db beside it. The path follows the active server at each call.
/// </summary>
public class DbFileProvider : IDbFileProvider
{
    private const string DB_FILE_NAME = "empower.db";
    private const string BACKUP_DB_FILE_NAME = "empower-backup.db";

    private readonly DbFileProviderType _type;
    private readonly IServiceConfiguration _serviceConfiguration;
    private readonly IFileSystem _fileSystem;

    public DbFileProvider(DbFileProviderType type, IServiceConfiguration serviceConfiguration, IFileSystem fileSystem)
    {
        _type = type;
        _serviceConfiguration = serviceConfiguration;
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Null when no server is active.
    /// </summary>
    public string GetDbFilePath()
    {
        var directory = _serviceConfiguration.ActiveServerSyncDirectory;
        if (string.IsNullOrEmpty(directory))
        {
            return null;
        }

        return _fileSystem.Path.Combine(directory, _type == DbFileProviderType.Backup ? BACKUP_DB_FILE_NAME : DB_FILE_NAME);
    }

    public void DeleteFile()
    {
        var path = GetDbFilePath();
        if (path != null && _fileSystem.File.Exists(path))
        {
            _fileSystem.File.Delete(path);
        }
    }
}
