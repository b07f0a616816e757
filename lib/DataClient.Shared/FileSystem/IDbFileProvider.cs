namespace Caltevia.Empower.DataClient.Shared.FileSystem;

/// <summary>
/// Names one local database file.
/// </summary>
public interface IDbFileProvider
{
    string GetDbFilePath();

    /// <summary>
    /// Deletes the file if it exists.
    /// </summary>
    void DeleteFile();
}
