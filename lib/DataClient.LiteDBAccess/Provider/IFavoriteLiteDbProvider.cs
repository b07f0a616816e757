namespace Caltevia.Empower.DataClient.LiteDBAccess.Provider;

/// <summary>
/// Favourites in the synced library database.
/// </summary>
public interface IFavoriteLiteDbProvider
{
    /// <summary>
    /// True when a favourite of the old kind, pointing at a presentation, is stored.
    /// </summary>
    bool ExistsOldPresentationFavorites();

    /// <summary>
    /// Deletes every favourite of the old kind.
    /// </summary>
    void CleanUpOldPresentationFavorites();
}
