using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Model;

namespace Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;

/// <summary>
/// The old feature store: the "Feature" collection, documents with FeatureKey, FeatureName and OnRibbon.
/// </summary>
public class FeatureLocalRepository : LiteDbRepositoryBase, IFeatureLocalRepository
{
    private const string CollectionName = "Feature";

    public FeatureLocalRepository(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
        : base(type, createDbFileProvider)
    {
    }

    public Task<List<Feature>> GetAllFeatures() =>
        Task.FromResult(Read(db => db.GetCollection<Feature>(CollectionName).FindAll().ToList(), new List<Feature>()));

    public Task RemoveCache()
    {
        Read(db => db.DropCollection(CollectionName), false);

        return Task.CompletedTask;
    }
}
