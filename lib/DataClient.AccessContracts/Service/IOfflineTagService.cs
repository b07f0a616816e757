namespace caltevia.empower.DataClient.AccessContracts.Service;

/// <summary>
/// The tags of the library, for use without a connection.
/// </summary>
public interface IOfflineTagService
{
    /// <summary>
    /// Loads the library's tags into the local cache.
    /// </summary>
    Task GetAllTagsInLibrary();
}
