/*
 * Caches feature-tree elements per version: a write upserts one document per version, a read maps
 * that version's Elements back to objects, and the largest stored _id gives the newest version.
 * Writes throw without an active server; reads fall back to empty results.
 */
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Model;
using LiteDB;

namespace Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;

/// <summary>
/// The "FeatureTree" collection: one document per feature-tree version, _id = version, Elements = the
/// elements of that version. A stored version counts even when it has no elements.
/// </summary>
public class FeatureTreeLocalRepository : LiteDbRepositoryBase, IFeatureTreeLocalRepository
{
    private const string COLLECTION_NAME = "FeatureTree";
    private const string ELEMENTS_FIELD = "Elements";

    public FeatureTreeLocalRepository(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
        : base(type, createDbFileProvider)
    {
    }

    public Task CreateOrUpdateFeatureCache(IEnumerable<FeatureTreeElement> featureTreeElements, int featureTreeVersion)
    {
        var elements = new BsonArray(featureTreeElements.Select(e => BsonMapper.Global.ToDocument(e)));
        // Upsert keyed by the version replaces that version's whole element list; documents of
        // other versions stay as they are.
        Write(db => db.GetCollection(COLLECTION_NAME).Upsert(new BsonDocument { ["_id"] = featureTreeVersion, [ELEMENTS_FIELD] = elements }));

        return Task.CompletedTask;
    }

    public Task<IEnumerable<FeatureTreeElement>> GetAllFeatures(int featureTreeVersion, FeatureFilterOptions filterOptions)
    {
        // For a version never stored, FindById gives null and the null-conditional makes the whole
        // chain null, which the line below turns into an empty list.
        var elements = Read(
            db => db.GetCollection(COLLECTION_NAME).FindById(featureTreeVersion)?[ELEMENTS_FIELD].AsArray
                .Select(e => BsonMapper.Global.ToObject<FeatureTreeElement>(e.AsDocument))
                .ToList(),
            null);

        return Task.FromResult<IEnumerable<FeatureTreeElement>>(elements ?? new List<FeatureTreeElement>());
    }

    /// <summary>
    /// DefaultIfEmpty gives 0 for an empty collection and Read gives 0 for a missing file; with
    /// versions 3 and 7 stored the result is 7.
    /// </summary>
    public Task<int> GetMaxFeatureTreeVersion() =>
        Task.FromResult(Read(db => db.GetCollection(COLLECTION_NAME).FindAll().Select(d => d["_id"].AsInt32).DefaultIfEmpty(0).Max(), 0));
}
