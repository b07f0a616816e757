/*
 * Rewrites Guid-typed identifiers in the main LiteDB file as strings across seven collections,
 * with a backup copy guarding the work. Execute first asks GetIsMigrationNeeded, which samples the
 * first document of each collection through HasToBeMigrated. If any collection needs work, it
 * copies the database file aside, opens it once and runs each per-collection Migrate method in
 * turn. Each of those methods rechecks its own collection, rebuilds every document with converted
 * fields and hands the list to MigrateCollection, which swaps in a replacement collection. The
 * backup is deleted only after all collections succeed; after an exception it stays on disk, and
 * the next run's BackupDbFile restores from it before trying again.
 */
using LiteDB;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Model;
using Caltevia.Empower.DataClient.Shared.Model.Library;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using caltevia.Common.Core.Logging;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

/// <summary>
/// Converts id properties to strings so that LiteDb persists them as string
/// instead of binary type.
/// </summary>
public class PrefixIdMigration : MigrationBase
{
    /// <summary>
    /// LiteDB's primary key field name. Most collections convert this field, and HasToBeMigrated
    /// probes it for Element, Favorite, Folder and PresentationElement.
    /// </summary>
    private const string ID_FIELD_NAME = "_id";

    private readonly IFileSystem _fileSystem;
    private readonly ILogWrapper _logWrapper;

    /// <summary>
    /// Main database file location, created with DbFileProviderType.Empower; every connection this
    /// class opens uses this file.
    /// </summary>
    private readonly IDbFileProvider _empowerFileProvider;
    /// <summary>
    /// Location of the safety copy, created with DbFileProviderType.Backup; BackupDbFile writes it
    /// and RemoveBackupDbFile deletes it after a successful run.
    /// </summary>
    private readonly IDbFileProvider _backupFileProvider;

    public PrefixIdMigration(
        Func<DbFileProviderType, IDbFileProvider> createDbFileProvider,
        IFileSystem fileSystem,
        ILogWrapper logWrapper)
    {
        _fileSystem = fileSystem;
        _logWrapper = logWrapper;

        _empowerFileProvider = createDbFileProvider.Invoke(DbFileProviderType.Empower);
        _backupFileProvider = createDbFileProvider.Invoke(DbFileProviderType.Backup);
    }

    /// <summary>
    /// Runs regardless of versions; whether any work is done is decided inside Execute by sampling
    /// the data itself.
    /// </summary>
    public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion) => Task.FromResult(true);

    public override Task<IMigrationResult> Execute()
    {
        // The check opens and disposes its own connection, so the file is closed again before
        // BackupDbFile copies it.
        if (!GetIsMigrationNeeded())
        {
            return Task.FromResult<IMigrationResult>(new MigrationResult());
        }

        try
        {
            // The backup is taken before the database is opened for writing; if an earlier run
            // failed, this step first restores the main file from that run's copy.
            BackupDbFile();

            // Checked again after the backup step so that no connection is opened on a missing
            // file; in that case an empty result is returned.
            if (!_fileSystem.File.Exists(_empowerFileProvider.GetDbFilePath()))
            {
                return Task.FromResult<IMigrationResult>(new MigrationResult());
            }

            // Migration:
            using (var database = new LiteDatabase(GetConnectionString()))
            {
                // Each Migrate call repeats its own need check, because GetIsMigrationNeeded only
                // reports that at least one collection needs work; collections that already hold
                // strings are skipped.
                MigrateElements(database);
                MigrateFavorites(database);
                MigrateFolders(database);
                MigratePresentationElements(database);
                MigrateLanguageGroups(database);
                MigrateTextContents(database);
                MigrateSignatures(database);
            }

            // Reached only when every collection migrated without an exception and the connection
            // has been disposed, so the untouched copy is no longer needed.
            RemoveBackupDbFile();
        }
        catch (Exception ex)
        {
            // The exception is logged and rethrown, and the backup file is left behind for the
            // restore in the next BackupDbFile.
            _logWrapper.Error(ex);

            throw;
        }

        return Task.FromResult<IMigrationResult>(new MigrationResult());
    }

    /// <summary>
    /// Returns false when the main file does not exist; otherwise returns true at the first
    /// collection whose sampled document still holds a Guid, with || skipping the remaining probes.
    /// </summary>
    private bool GetIsMigrationNeeded()
    {
        if (!_fileSystem.File.Exists(_empowerFileProvider.GetDbFilePath()))
        {
            return false;
        }

        using (var database = new LiteDatabase(GetConnectionString()))
        {
            return ElementsNeedMigration(database)
                || PresentationsNeedMigration(database)
                || FavoritesNeedMigration(database)
                || FoldersNeedMigration(database)
                || LanguageGroupsNeedMigration(database)
                || TextContentsNeedMigration(database)
                || SignaturesNeedMigration(database);
        }
    }

    private void BackupDbFile()
    {
        var mainFile = _empowerFileProvider.GetDbFilePath();
        var backupFile = _backupFileProvider.GetDbFilePath();

        // A copy left by an earlier failed run holds the untouched file, so it is put back over the
        // half-migrated one first. It is then deleted, so File.Copy, which does not overwrite,
        // cannot fail on an existing target.
        if (_fileSystem.File.Exists(backupFile))
        {
            _fileSystem.File.Copy(backupFile, mainFile, true);
        }

        RemoveBackupDbFile();

        if (_fileSystem.File.Exists(mainFile))
        {
            _fileSystem.File.Copy(mainFile, backupFile);
        }
    }

    private void RemoveBackupDbFile()
    {
        var backupFile = _backupFileProvider.GetDbFilePath();

        if (_fileSystem.File.Exists(backupFile))
        {
            _fileSystem.File.Delete(backupFile);
        }
    }

    private string GetConnectionString()
    {
        var connectionString = $"filename={_empowerFileProvider.GetDbFilePath()}; journal=false";

        // On macOS the connection is also opened in exclusive mode. For example, a path db/main.db
        // becomes "filename=db/main.db; journal=false;mode=exclusive"; on other platforms the
        // string ends after the journal setting.
        if(RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            connectionString += ";mode=exclusive";
        }

        return connectionString;
    }

    private void MigrateElements(LiteDatabase database)
    {
        if (!ElementsNeedMigration(database))
        {
            return;
        }

        var elementCollection = database.GetCollection("Element");

        // Converted documents are collected in memory first and written only after the whole
        // original collection has been read.
        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in elementCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            // RawValue.ToString() on a Guid value yields its text form, so the document is stored with a
            // string _id and a string FolderId. FolderId and BinarySet must be present in every
            // element, otherwise this throws.
            migratedDocument[ID_FIELD_NAME] = migratedDocument[ID_FIELD_NAME].RawValue.ToString();
            migratedDocument["FolderId"] = migratedDocument["FolderId"].RawValue.ToString();

            var binarySet = migratedDocument["BinarySet"].AsDocument;
            binarySet[ID_FIELD_NAME] = binarySet[ID_FIELD_NAME].RawValue.ToString();

            // ThumbnailId is optional: a null value is left as null, and only present values are
            // converted.
            if (!migratedDocument["ThumbnailId"].IsNull)
            {
                migratedDocument["ThumbnailId"] = migratedDocument["ThumbnailId"].RawValue.ToString();
            }

            documentsMigrated.Add(migratedDocument);
        }

        // After the swap, elementCollection still names "Element", so the indexes below are built
        // on the renamed collection. FolderId gets a non-unique index as well.
        MigrateCollection(database, "Element", documentsMigrated);

        elementCollection.EnsureIndex(ID_FIELD_NAME, false);
        elementCollection.EnsureIndex("FolderId", false);
    }

    private void MigrateFavorites(LiteDatabase database)
    {
        if (!FavoritesNeedMigration(database))
        {
            return;
        }

        var favoritesCollection = database.GetCollection("Favorite");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in favoritesCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            // Favorites convert only _id.
            migratedDocument[ID_FIELD_NAME] = migratedDocument[ID_FIELD_NAME].RawValue.ToString();

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "Favorite", documentsMigrated);

        favoritesCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    private void MigratePresentationElements(LiteDatabase database)
    {
        if (!PresentationsNeedMigration(database))
        {
            return;
        }

        var presentationsCollection = database.GetCollection("PresentationElement");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in presentationsCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            migratedDocument[ID_FIELD_NAME] = migratedDocument[ID_FIELD_NAME].RawValue.ToString();
            // PresentationElementId must be present in every document. ThumbnailId, FolderId and
            // FirstBinarySetId are converted only when they are not null.
            migratedDocument["PresentationElementId"] = migratedDocument["PresentationElementId"].RawValue.ToString();

            if (!migratedDocument["ThumbnailId"].IsNull)
            {
                migratedDocument["ThumbnailId"] = migratedDocument["ThumbnailId"].RawValue.ToString();
            }

            if (!migratedDocument["FolderId"].IsNull)
            {
                migratedDocument["FolderId"] = migratedDocument["FolderId"].RawValue.ToString();
            }

            if (!migratedDocument["FirstBinarySetId"].IsNull)
            {
                migratedDocument["FirstBinarySetId"] = migratedDocument["FirstBinarySetId"].RawValue.ToString();
            }

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "PresentationElement", documentsMigrated);

        presentationsCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    private void MigrateLanguageGroups(LiteDatabase database)
    {
        if (!LanguageGroupsNeedMigration(database))
        {
            return;
        }

        var languageGroupCollection = database.GetCollection("LanguageGroup");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in languageGroupCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            // Every entry of ElementIds is converted, so an array of three Guids becomes an array
            // of three strings, and an empty array stays empty. The group's own _id is left
            // untouched.
            var elementIdsCollection = migratedDocument["ElementIds"].AsArray;
            migratedDocument["ElementIds"] = new BsonArray(elementIdsCollection.Select(x => new BsonValue(x.RawValue.ToString())));

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "LanguageGroup", documentsMigrated);

        languageGroupCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    private void MigrateFolders(LiteDatabase database)
    {
        if (!FoldersNeedMigration(database))
        {
            return;
        }

        var foldersCollection = database.GetCollection("Folder");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in foldersCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            migratedDocument[ID_FIELD_NAME] = migratedDocument[ID_FIELD_NAME].RawValue.ToString();

            // A null ParentFolderId stays null; only a set parent reference is converted.
            if(!migratedDocument["ParentFolderId"].IsNull)
            {
                migratedDocument["ParentFolderId"] = migratedDocument["ParentFolderId"].RawValue.ToString();
            }

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "Folder", documentsMigrated);

        foldersCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    private void MigrateSignatures(LiteDatabase database)
    {
        if (!SignaturesNeedMigration(database))
        {
            return;
        }

        var signaturesCollection = database.GetCollection("Signature");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in signaturesCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            // Signatures keep their _id; only TemplateElementId is converted, and it must exist in
            // every document.
            migratedDocument["TemplateElementId"] = migratedDocument["TemplateElementId"].RawValue.ToString();

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "Signature", documentsMigrated);

        signaturesCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    private void MigrateTextContents(LiteDatabase database)
    {
        if (!TextContentsNeedMigration(database))
        {
            return;
        }

        var textContentsCollection = database.GetCollection("TextContent");

        var documentsMigrated = new List<BsonDocument>();

        foreach (var document in textContentsCollection.FindAll())
        {
            var migratedDocument = new BsonDocument();

            // Copy all properties:
            document.CopyTo(migratedDocument);

            // Only BinarySetId is converted here; it is the same field TextContentsNeedMigration
            // samples.
            migratedDocument["BinarySetId"] = migratedDocument["BinarySetId"].RawValue.ToString();

            documentsMigrated.Add(migratedDocument);
        }

        MigrateCollection(database, "TextContent", documentsMigrated);

        textContentsCollection.EnsureIndex(ID_FIELD_NAME, false);
    }

    /// <summary>
    /// Writes the converted documents into collectionName plus "_Migrate" (for example
    /// "Folder_Migrate"), then drops the original and renames the copy. A temporary collection left
    /// by an interrupted run is dropped first, so its stale documents are not mixed with the new
    /// ones. The original stays intact until the copy holds every document.
    /// </summary>
    private void MigrateCollection(LiteDatabase database, string collectionName, List<BsonDocument> migratedDocuments)
    {
        var tempName = collectionName + "_Migrate";

        if (database.CollectionExists(tempName))
        {
            database.DropCollection(tempName);
        }

        database.GetCollection(tempName).Insert(migratedDocuments);
        database.DropCollection(collectionName);
        database.RenameCollection(tempName, collectionName);
    }

    /// <summary>
    /// Looks only at the first document of the collection named after T, so the whole collection is
    /// judged by one sample, and a missing or empty collection needs no work. The field counts as
    /// unmigrated when it is a Guid, or an array whose first entry is a Guid.
    /// </summary>
    private bool HasToBeMigrated<T>(LiteDatabase database, string guidFieldName)
    {
        // typeof(T).Name must equal the name the matching Migrate method passes to GetCollection,
        // for example Element and "Element".
        var collectionName = typeof(T).Name;

        if (!database.CollectionExists(collectionName))
        {
            return false;
        }

        var document = database.GetCollection(collectionName).FindAll().FirstOrDefault();
        if (document == null || document.IsNull)
        {
            return false;
        }

        if (document[guidFieldName].IsGuid)
        {
            return true;
        }

        return document[guidFieldName].IsArray
            && document[guidFieldName].AsArray.Count > 0
            && document[guidFieldName].AsArray.First().IsGuid;
    }

    /// <summary>
    /// Each collection is probed on the same field that its Migrate method always converts.
    /// </summary>
    private bool SignaturesNeedMigration(LiteDatabase db) => HasToBeMigrated<Signature>(db, nameof(Signature.TemplateElementId));

    private bool TextContentsNeedMigration(LiteDatabase db) => HasToBeMigrated<TextContent>(db, nameof(TextContent.BinarySetId));

    private bool LanguageGroupsNeedMigration(LiteDatabase db) => HasToBeMigrated<LanguageGroup>(db, nameof(LanguageGroup.ElementIds));

    private bool FoldersNeedMigration(LiteDatabase db) => HasToBeMigrated<Folder>(db, ID_FIELD_NAME);

    private bool FavoritesNeedMigration(LiteDatabase db) => HasToBeMigrated<Favorite>(db, ID_FIELD_NAME);

    private bool PresentationsNeedMigration(LiteDatabase db) => HasToBeMigrated<PresentationElement>(db, ID_FIELD_NAME);

    private bool ElementsNeedMigration(LiteDatabase db) => HasToBeMigrated<Element>(db, ID_FIELD_NAME);
}
