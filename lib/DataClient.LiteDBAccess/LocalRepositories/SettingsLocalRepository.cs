/*
 * Keeps name–value settings in one database file: the cache writer upserts each setting keyed by
 * its name, and both readers load the whole collection, map each document back to a Setting and
 * filter in memory. Reads give an empty result and Clear does nothing when the file is missing.
 */
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Model.Settings;
using LiteDB;

namespace Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;

/// <summary>
/// Settings in the "Setting" collection: one document per setting, _id = Name, plus Value.
/// </summary>
public class SettingsLocalRepository : LiteDbRepositoryBase, ISettingsLocalRepository
{
    private const string COLLECTION_NAME = "Setting";

    public SettingsLocalRepository(DbFileProviderType type, Func<DbFileProviderType, IDbFileProvider> createDbFileProvider)
        : base(type, createDbFileProvider)
    {
    }

    public Task<IEnumerable<Setting>> GetAllSettings() =>
        Task.FromResult(Read(db => Find(db, _ => true), Enumerable.Empty<Setting>()));

    public Task<IEnumerable<Setting>> GetFilteredSettings(SettingsFilterOptions filterOptions)
    {
        // A null options object or a null id list returns every setting; an empty list returns
        // none.
        var names = filterOptions?.SettingIds;

        return Task.FromResult(Read(db => Find(db, s => names == null || names.Contains(s.Name)), Enumerable.Empty<Setting>()));
    }

    public Task CreateOrUpdateCache(IEnumerable<Setting> settings)
    {
        Write(db =>
        {
            var collection = db.GetCollection(COLLECTION_NAME);
            foreach (var setting in settings)
            {
                // A setting already stored under the same name is overwritten, so with duplicate
                // names in the input the last one wins; stored settings absent from the input
                // remain.
                collection.Upsert(new BsonDocument { ["_id"] = setting.Name, ["Value"] = setting.Value });
            }
        });

        return Task.CompletedTask;
    }

    public Task Clear()
    {
        Read(db => db.DropCollection(COLLECTION_NAME), false);

        return Task.CompletedTask;
    }

    private static IEnumerable<Setting> Find(LiteDatabase db, Func<Setting, bool> predicate) =>
        db.GetCollection(COLLECTION_NAME).FindAll()
            .Select(d => new Setting { Name = d["_id"].AsString, Value = d["Value"].AsString })
            .Where(predicate)
            .ToList();
}
