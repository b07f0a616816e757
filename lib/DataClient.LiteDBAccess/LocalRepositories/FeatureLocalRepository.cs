/*
 * Reads and drops the "Feature" collection of one database file, answering with already completed
 * tasks; both operations go through the base Read, so neither creates the file.
 */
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
    private const string COLLECTION_NAME = "Feature";

    public FeatureLocalRepository(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
        : base(type, createDbFileProvider)
    {
    }

    public Task<List<Feature>> GetAllFeatures() =>
        Task.FromResult(Read(db => db.GetCollection<Feature>(COLLECTION_NAME).FindAll().ToList(), new List<Feature>()));

    public Task RemoveCache()
    {
        // Because this goes through Read rather than Write, a missing file or no active server
        // makes the drop a no-op instead of an exception.
        Read(db => db.DropCollection(COLLECTION_NAME), false);

        return Task.CompletedTask;
    }
}
