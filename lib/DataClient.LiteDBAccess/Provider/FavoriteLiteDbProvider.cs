using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;

namespace Caltevia.Empower.DataClient.LiteDBAccess.Provider;

/// <summary>
/// The "Favorite" collection. An old presentation favourite is a favourite document that still carries a
/// PresentationElementId (favourites now point at library elements only).
/// </summary>
public class FavoriteLiteDbProvider : LiteDbRepositoryBase, IFavoriteLiteDbProvider
{
    private const string COLLECTION_NAME = "Favorite";
    private const string OLD_PRESENTATION_FAVORITE = "$.PresentationElementId != null";

    public FavoriteLiteDbProvider(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
        : base(type, createDbFileProvider)
    {
    }

    public bool ExistsOldPresentationFavorites() =>
        Read(db => db.GetCollection(COLLECTION_NAME).Exists(OLD_PRESENTATION_FAVORITE), false);

    public void CleanUpOldPresentationFavorites() =>
        Read(db => db.GetCollection(COLLECTION_NAME).DeleteMany(OLD_PRESENTATION_FAVORITE), 0);
}
