using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using LiteDB;

namespace Caltevia.Empower.DataClient.LiteDBAccess;

/// <summary>
/// Opens the database file of one <see cref="DbFileProviderType"/> for each operation and closes it after.
/// Reads never create the file: without it (or without an active server) they give the empty result.
/// </summary>
public abstract class LiteDbRepositoryBase
{
    private readonly IDbFileProvider _dbFileProvider;

    protected LiteDbRepositoryBase(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
    {
        _dbFileProvider = createDbFileProvider(type);
    }

    protected T Read<T>(Func<LiteDatabase, T> read, T empty)
    {
        var path = _dbFileProvider.GetDbFilePath();
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return empty;
        }

        using var database = new LiteDatabase(path);

        return read(database);
    }

    /// <summary>
    /// Creates the folder and file when needed.
    /// </summary>
    protected void Write(Action<LiteDatabase> write)
    {
        var path = _dbFileProvider.GetDbFilePath();
        if (string.IsNullOrEmpty(path))
        {
            throw new InvalidOperationException("There is no active server, so there is no database to write to.");
        }

        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using var database = new LiteDatabase(path);
        write(database);
    }
}
