/*
 * Runs the start-up migrations against files and LiteDB data laid out under each test's own
 * folder, then checks what they leave behind. AppData is root/empower, SyncDir is its data/srv
 * folder, and Vendor is an older root-level empower folder that the path migrations move data out
 * of. Most tests run one stage through MigrationContainer and IMigrationOrchestrator.Migrate, then
 * read the result from a new container, as the main container does after migrating. The others
 * build a single migration, often over a TestAppInfo that points the data folders elsewhere, and
 * call ShouldExecute and Execute directly.
 */
using System.IO.Abstractions;
using Autofac;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.Common.Logging.NLog;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Info;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Shared.Configuration;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Implementation;
using Caltevia.Empower.DataClient.Shared.Model;
using Caltevia.Empower.DataClient.Shared.Model.Settings;
using Caltevia.Empower.DataClient.Sync.Migration.MigrationIoC;
using Caltevia.Empower.DataClient.Sync.Migration.Migrations;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using LiteDB;
using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// The start-up migrations on data each test makes in its own application data folder.
/// </summary>
public sealed class MigrationTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance of the class for each test, so each test gets its own root,
    /// which Dispose removes.
    /// </summary>
    private readonly TestDataRoot _root = new();

    public void Dispose() => _root.Dispose();

    private string AppData => Path.Combine(_root.Path, "empower");

    private string SyncDir => Path.Combine(AppData, "data", "srv");

    private string Vendor => Path.Combine(_root.Path, "Example Vendor", "empower");

    /// <summary>
    /// Version of the assembly that holds MigrationOrchestrator. The orchestrator passes it as the
    /// current version and stores it after Finalize.
    /// </summary>
    private static Version ProgramVersion => typeof(MigrationOrchestrator).Assembly.GetName().Version;

    /// <summary>
    /// Each run builds and disposes its own container, so two calls behave like two program starts.
    /// </summary>
    private static async Task Migrate(MigrationStage stage)
    {
        using var container = new MigrationContainer();
        await container.Instance.Resolve<IMigrationOrchestrator>().Migrate(stage);
    }

    /// <summary>
    /// Resolves from a fresh migration container, as the main container does after migrating.
    /// </summary>
    private static T Use<T>(Func<IContainer, T> use)
    {
        // The container is disposed when use returns, so use must return a value that is still
        // valid without the container.
        using var container = new MigrationContainer();
        return use(container.Instance);
    }

    /// <summary>
    /// Joins the parts into one path, creates its folder, writes the text over any file already
    /// there, and returns the path.
    /// </summary>
    private static string Touch(string text, params string[] parts)
    {
        var path = Path.Combine(parts);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// isLocal is written through bool's ToString, as True or False; with no folder given, the file
    /// goes into AppData.
    /// </summary>
    private void WriteConfig(bool isLocal = false, string folder = null) =>
        Touch($"<RemoteServiceConfig ActiveServer=\"srv\"><ServerEndpoint Name=\"srv\" Url=\"https://example.com/\" IsLocal=\"{isLocal}\" /></RemoteServiceConfig>",
            folder ?? AppData, "RemoteServiceConfig.xml");

    private LiteDatabase OpenDb()
    {
        Directory.CreateDirectory(SyncDir);
        return new LiteDatabase(Path.Combine(SyncDir, "empower.db"));
    }

    /// <summary>
    /// Names are sorted ordinally, so upper case comes first: LocalServiceConfig.json and
    /// RemoteServiceConfig.xml sort before data.
    /// </summary>
    private static string[] Names(string directory) =>
        Directory.GetFileSystemEntries(directory).Select(Path.GetFileName).Order(StringComparer.Ordinal).ToArray();

    [Fact]
    public async Task Orchestrator_RunsStagesInRegistrationOrder_StoresVersionAfterFinalize_AndKeepsSyncRequest()
    {
        var ran = new List<string>();
        var seen = new List<Version>();
        var provider = new SyncVersionProvider(new ApplicationInfo(), new FileSystem());
        // The migrations are listed out of stage order. The test expects every PreSyncEarly
        // migration to run before the Inital one, list order to hold within a stage, and any
        // migration whose ShouldExecute returns false to be skipped.
        IMigration[] migrations =
        [
            new FakeMigration("final", ran, seen),
            new FakeMigration("early", ran, seen, MigrationStage.PreSyncEarly),
            new FakeMigration("inital", ran, seen, MigrationStage.Inital, incremental: true),
            new FakeMigration("skipped", ran, seen, MigrationStage.Inital, run: false),
            new FakeMigration("early2", ran, seen, MigrationStage.PreSyncEarly)
        ];
        var orchestrator = new MigrationOrchestrator(migrations, provider, new NLogWrapper());

        // Migrate(Inital) runs early, early2 and inital; final keeps MigrationBase's default stage
        // and runs only on Finalize.
        await orchestrator.Migrate(MigrationStage.Inital);
        Assert.Equal(["early", "early2", "inital"], ran);
        // No version is stored yet, so every ShouldExecute receives null as the previous version.
        Assert.All(seen, v => Assert.Null(v));
        Assert.Null(provider.GetLastSyncVersion());
        // inital returned IncrementalSyncRequired, so a sync request is recorded.
        Assert.True(provider.GetIsSyncRequired());

        ran.Clear();
        await orchestrator.Migrate(MigrationStage.Finalize);
        Assert.Equal(["final"], ran);
        Assert.True(provider.GetIsSyncRequired());
        // The program version is stored only after Finalize, and the sync request survives that
        // stage.
        Assert.Equal(ProgramVersion, provider.GetLastSyncVersion());

        // The next start passes the stored version, and a run without requests clears the request.
        seen.Clear();
        // A new orchestrator over the same provider acts as the next start.
        await new MigrationOrchestrator([new FakeMigration("early", ran, seen, MigrationStage.PreSyncEarly)], provider, new NLogWrapper())
            .Migrate(MigrationStage.Inital);
        Assert.Equal([ProgramVersion], seen);
        // No migration ran with IncrementalSyncRequired this time, so the stored request is
        // cleared.
        Assert.False(provider.GetIsSyncRequired());
    }

    [Fact]
    public async Task LocalDataPathMigration_MovesConfigAndDataOnce()
    {
        // The vendor folder gets the remote config, the local service config, an unrelated file
        // and a database under data/srv.
        WriteConfig(folder: Vendor);
        Touch("{}", Vendor, "LocalServiceConfig.json");
        Touch("x", Vendor, "other.txt");
        Touch("db", Vendor, "data", "srv", "empower.db");

        await Migrate(MigrationStage.Inital);

        // Only the two config files and the data folder move to AppData. other.txt stays behind,
        // and migrated.flag is written into the vendor folder.
        Assert.Equal(["LocalServiceConfig.json", "RemoteServiceConfig.xml", "data"], Names(AppData));
        Assert.True(File.Exists(Path.Combine(SyncDir, "empower.db")));
        Assert.Equal(["migrated.flag", "other.txt"], Names(Vendor));
        // A fresh container finds the config at its new place and reads srv as the active server.
        Assert.Equal("srv", Use(c => c.Resolve<IServiceConfiguration>().GetActiveServerEndpoint().ServerName));

        // The flag file keeps a second start from moving anything.
        Touch("later", Vendor, "LocalServiceConfig.json");
        await Migrate(MigrationStage.Inital);
        // The file written after the first run stays in the vendor folder, and AppData keeps the
        // content moved the first time.
        Assert.True(File.Exists(Path.Combine(Vendor, "LocalServiceConfig.json")));
        Assert.Equal("{}", File.ReadAllText(Path.Combine(AppData, "LocalServiceConfig.json")));
    }

    [Fact]
    public async Task DataPathMigration_KeepsExistingFilesAndFolders_AndMovesClashesBeside()
    {
        Touch("new", AppData, "LocalServiceConfig.json");
        Touch("new", SyncDir, "keep.txt");
        Touch("old", Vendor, "LocalServiceConfig.json");
        Touch("old", Vendor, "data", "srv", "moved.txt");
        Touch("top", Vendor, "data", "top.txt");

        await Migrate(MigrationStage.Inital);

        // A file with no counterpart in AppData moves across unchanged.
        Assert.Equal("top", File.ReadAllText(Path.Combine(AppData, "data", "top.txt")));
        Assert.Equal("new", File.ReadAllText(Path.Combine(AppData, "LocalServiceConfig.json")));
        // On a name clash the existing AppData file wins, and the vendor copy is kept beside it
        // with .bck added to its name.
        Assert.Equal("old", File.ReadAllText(Path.Combine(AppData, "LocalServiceConfig.json.bck")));
        Assert.Equal(["keep.txt"], Names(SyncDir));
        // A clashing folder moves beside the existing one with -bck added, so data/srv-bck holds
        // moved.txt while srv keeps only keep.txt.
        Assert.Equal(["moved.txt"], Names(SyncDir + "-bck"));
        // The vendor data folder is gone once its content has moved.
        Assert.False(Directory.Exists(Path.Combine(Vendor, "data")));
    }

    [Fact]
    public async Task MachineWideDataPathMigration_MovesTheGlobalVendorFolder()
    {
        var global = Path.Combine(_root.Path, "global");
        // Machine-wide paths point to root/global and local ones to the root itself, so anything
        // written to the local AppData would show up.
        var appInfo = new TestAppInfo(g => g ? global : _root.Path);
        var migration = new MachineWideCalteviaToEmpowerDataPathMigration(new NLogWrapper(), appInfo,
            new ServiceConfiguration(appInfo, new FileSystem(), new NLogWrapper()), new StringAnonymizer());
        WriteConfig(folder: Path.Combine(global, "Example Vendor", "empower"));

        Assert.Equal(MigrationStage.PreSyncEarly, migration.MigrationStage);
        // ShouldExecute is called with no previous version.
        Assert.True(await migration.ShouldExecute(null, ProgramVersion));
        await migration.Execute();

        Assert.True(File.Exists(Path.Combine(global, "empower", "RemoteServiceConfig.xml")));
        // The local AppData folder is never created; only the machine-wide folder is moved.
        Assert.False(Directory.Exists(AppData));
    }

    [Fact]
    public async Task CustomizingMigration_ReplacesTheSyncDirectoryOfALocalEndpoint()
    {
        WriteConfig(isLocal: true);
        Touch("old", SyncDir, "old.txt");
        Touch("new", AppData, "data", "_newCustomizing", "new.txt");

        await Migrate(MigrationStage.Finalize);

        // _newCustomizing no longer sits in data, and its content has taken the place of srv's old
        // content.
        Assert.Equal(["srv"], Names(Path.Combine(AppData, "data")));
        Assert.Equal(["new.txt"], Names(SyncDir));
    }

    [Fact]
    public async Task CustomizingMigration_RollsBackWhenTheNewFolderCannotBeMoved()
    {
        WriteConfig(isLocal: true);
        Touch("old", SyncDir, "old.txt");
        var newCustomizing = Path.GetDirectoryName(Touch("new", AppData, "data", "_newCustomizing", "new.txt"));
        var migration = Use(c => c.Resolve<IEnumerable<IMigration>>().OfType<CustomizingMigration>().Single());

        // ShouldExecute still sees the new folder, which is deleted before Execute so that the
        // move has nothing to move.
        Assert.True(await migration.ShouldExecute(null, ProgramVersion));
        Directory.Delete(newCustomizing, true);
        await migration.Execute();

        // srv holds its old file again, and data contains nothing besides srv.
        Assert.Equal(["srv"], Names(Path.Combine(AppData, "data")));
        Assert.Equal(["old.txt"], Names(SyncDir));
    }

    [Fact]
    public async Task DeleteFullEnvironmentMigration_WithFullReset_WipesSyncDataAndAsksForAFullSync()
    {
        WriteConfig();
        Touch("db", SyncDir, "empower.db");
        using var container = new MigrationContainer();
        var c = container.Instance;
        var flag = c.Resolve<IFirstMetadataSyncFinishedService>();
        // The flag is set first so the test can see the migration clear it.
        await flag.SetIsFirstMetadataSyncFinished();
        // The migration is built by hand to pass FullReset = true, instead of the container's own
        // command-line settings.
        var migration = new DeleteFullEnvironmentMigration(c.Resolve<IFileSystem>(), new CommandLineSettings { FullReset = true },
            c.Resolve<IServiceConfiguration>(), flag, c.Resolve<ILogWrapper>());

        // It runs through an orchestrator so that the sync request the migration raises reaches
        // the version provider.
        await new MigrationOrchestrator([migration], c.Resolve<ISyncVersionProvider>(), c.Resolve<ILogWrapper>()).Migrate(MigrationStage.Finalize);

        Assert.False(Directory.Exists(SyncDir));
        Assert.False(await flag.GetIsFirstMetadataSyncFinished());
        // A fresh container still sees the request, so it is kept on disk and not only in memory.
        Assert.True(Use(x => x.Resolve<ISyncVersionProvider>().GetIsSyncRequired()));
    }

    [Fact]
    public async Task EmpowerSevenCleanup_RemovesOldFilesFoldersAndLogs()
    {
        Touch("x", AppData, "Config.dat");
        Touch("x", AppData, "SyncData", "a.bin");
        Touch("x", AppData, "Logs", "old.log");
        Touch("x", AppData, "Logs", "keep.txt");
        Touch("x", AppData, "other.txt");
        // The program log path is read from the file target in NLogSync.config, rendered with an
        // empty log event; the cleanup must leave that file alone.
        var config = new NLog.Config.XmlLoggingConfiguration(Path.Combine(AppContext.BaseDirectory, "NLogSync.config"));
        var programLog = Touch("x", ((NLog.Targets.FileTarget)config.FindTargetByName("file")).FileName.Render(NLog.LogEventInfo.CreateNullEvent()));

        await Migrate(MigrationStage.Finalize);

        // Config.dat and SyncData are removed and other.txt stays; LastKnownManifest.json and
        // SyncVersion.txt appear after the Finalize run.
        Assert.Equal(["LastKnownManifest.json", "Logs", "SyncVersion.txt", "other.txt"], Names(AppData));
        // old.log is removed from Logs while keep.txt stays, Sync appears next to it, and the
        // rendered program log still exists.
        Assert.Equal(["Sync", "keep.txt"], Names(Path.Combine(AppData, "Logs")));
        Assert.True(File.Exists(programLog));
    }

    [Fact]
    public async Task FirstMetadataSyncFinishedMigration_SetsTheFlagOnlyWhenADataFolderHoldsADatabase()
    {
        var flag = () => Use(c => c.Resolve<IFirstMetadataSyncFinishedService>().GetIsFirstMetadataSyncFinished().Result);
        Touch("x", AppData, "data", "a", "readme.txt");

        await Migrate(MigrationStage.Finalize);
        // A data folder that holds only a text file does not count as having a database.
        Assert.False(flag());

        // The upper-case file name still counts, so the match on the database name ignores case.
        Touch("db", AppData, "data", "b", "EMPOWER.DB");
        await Migrate(MigrationStage.Finalize);
        Assert.True(flag());
    }

    [Fact]
    public async Task PrefixIdMigration_StoresGuidIdsAsText()
    {
        WriteConfig();
        Guid id = Guid.NewGuid(), folder = Guid.NewGuid(), binary = Guid.NewGuid(), element = Guid.NewGuid();
        using (var db = OpenDb())
        {
            // The Guids are stored as BSON guid values in _id, in a foreign key, in a nested
            // document's id and in an array; ThumbnailId is null.
            db.GetCollection("Element").Insert(new BsonDocument
            {
                ["_id"] = id, ["FolderId"] = folder, ["BinarySet"] = new BsonDocument { ["_id"] = binary }, ["ThumbnailId"] = BsonValue.Null
            });
            db.GetCollection("LanguageGroup").Insert(new BsonDocument { ["_id"] = 1, ["ElementIds"] = new BsonArray(new BsonValue(element)) });
        }

        // An earlier run failed after dropping a collection: its backup holds the untouched file.
        File.Copy(Path.Combine(SyncDir, "empower.db"), Path.Combine(SyncDir, "empower-backup.db"));
        using (var db = OpenDb())
        {
            // The main file loses Element, so only the backup still holds that document.
            db.DropCollection("Element");
        }

        await Migrate(MigrationStage.Finalize);

        using (var db = OpenDb())
        {
            // The document comes back although Element was dropped from the main file, which shows
            // the migration starts again from the backup before converting.
            var migrated = db.GetCollection("Element").FindAll().Single();
            Assert.Equal(id.ToString(), migrated["_id"].AsString);
            Assert.Equal(folder.ToString(), migrated["FolderId"].AsString);
            Assert.Equal(binary.ToString(), migrated["BinarySet"]["_id"].AsString);
            // Null ids stay null and are not turned into text.
            Assert.True(migrated["ThumbnailId"].IsNull);
            Assert.Equal(element.ToString(), db.GetCollection("LanguageGroup").FindById(1)["ElementIds"][0].AsString);
        }

        // After a successful run no backup file is left beside the database.
        Assert.Equal(["empower.db"], Names(SyncDir));
    }

    [Fact]
    public async Task PresentationFavoritesMigration_RemovesOldPresentationFavorites()
    {
        WriteConfig();
        using (var db = OpenDb())
        {
            db.GetCollection("Favorite").Insert(new BsonDocument { ["_id"] = "old", ["PresentationElementId"] = "p" });
            db.GetCollection("Favorite").Insert(new BsonDocument { ["_id"] = "new", ["ElementId"] = "e" });
        }

        await Migrate(MigrationStage.Finalize);

        using (var db = OpenDb())
        {
            // Only the document that carries PresentationElementId is removed; the one with
            // ElementId stays.
            Assert.Equal(["new"], db.GetCollection("Favorite").FindAll().Select(d => d["_id"].AsString));
        }
    }

    [Fact]
    public async Task ProductManifestMigration_AsksForAFullSyncOnceWhenAManifestTurnsADataKindOn()
    {
        // The product manifest turns on SyncEavData while no last known manifest exists yet.
        Touch("{\"SyncEavData\": true}", AppData, "manifests", "product.json");

        await Migrate(MigrationStage.Inital);
        await Migrate(MigrationStage.Finalize);
        // The first start asks for a full sync and records the manifest as the last known one.
        Assert.True(Use(c => c.Resolve<ISyncVersionProvider>().GetIsSyncRequired()));
        Assert.True(Use(c => c.Resolve<ILastKnownManifestManager>().GetLastKnownProductManifestConfiguration().SyncEavData));

        await Migrate(MigrationStage.Inital);
        await Migrate(MigrationStage.Finalize);
        // The same manifest on the next start raises no request.
        Assert.False(Use(c => c.Resolve<ISyncVersionProvider>().GetIsSyncRequired()));

        // Turned off on one start and on again on a later one: the kind is synced in full again.
        foreach (var on in new[] { false, true })
        {
            Touch($"{{\"SyncEavData\": {on.ToString().ToLower()}}}", AppData, "manifests", "product.json");
            await Migrate(MigrationStage.Inital);
            await Migrate(MigrationStage.Finalize);
            // Switching the kind off raises no request, and switching it back on raises one.
            Assert.Equal(on, Use(c => c.Resolve<ISyncVersionProvider>().GetIsSyncRequired()));
        }
    }

    [Fact]
    public async Task SettingsMigration_RenamesLegacyKeys()
    {
        WriteConfig();
        using var container = new MigrationContainer();
        var settings = container.Instance.Resolve<Func<DbFileProviderType, ISettingsLocalRepository>>()(DbFileProviderType.LOCAL);
        // Written through the LOCAL provider; the same repository instance reads the result back.
        await settings.CreateOrUpdateCache(
        [
            new Setting { Name = "sync_intervall", Value = "30" },
            new Setting { Name = "SendFeedbackEmailAddress", Value = "a@example.com" },
            new Setting { Name = "userprofiles.EnableProfileSearch", Value = "true" },
            new Setting { Name = "client.custom", Value = "x" }
        ]);

        await Migrate(MigrationStage.Finalize);

        var renamed = (await settings.GetAllSettings()).ToDictionary(s => s.Name, s => s.Value);
        // Four settings go in and four come out: renamed keys replace the old ones without copies,
        // and an unknown key such as client.custom is kept.
        Assert.Equal(4, renamed.Count);
        Assert.Equal("true", renamed["client.shared.EAV.EnableProfileSearch"]);
        Assert.Equal("30", renamed["sync.core.SyncInterval"]);
        Assert.Equal("a@example.com", renamed["client.shared.SendFeedbackEmailAddress"]);
        Assert.Equal("x", renamed["client.custom"]);
    }

    [Fact]
    public async Task FeatureTreeMigration_BuildsVersion2FromOldFeatures_MergingDuplicates()
    {
        WriteConfig();
        using (var db = OpenDb())
        {
            var features = db.GetCollection("Feature");
            // empower.B appears twice, first off and then on. Of the last three keys only
            // empower.Tools.LayoutCleaner survives the migration.
            foreach (var (key, on) in new[]
            {
                ("empower.B", false), ("empower.A", true), ("empower.B", true), ("empower.Convert.ChooseTemplate", true),
                ("empower.ContentManagement.GoTo", true), ("empower.Tools.LayoutCleaner", true)
            })
            {
                features.Insert(new BsonDocument { ["FeatureKey"] = key, ["FeatureName"] = key, ["OnRibbon"] = on });
            }
        }

        await Migrate(MigrationStage.Finalize);

        using var container = new MigrationContainer();
        var tree = container.Instance.Resolve<Func<DbFileProviderType, IFeatureTreeLocalRepository>>()(DbFileProviderType.V1);
        Assert.Equal(2, await tree.GetMaxFeatureTreeVersion());
        var elements = (await tree.GetAllFeatures(2, new FeatureFilterOptions())).ToList();
        // ChooseTemplate and GoTo are left out, and the remaining ids come back in ordinal order.
        Assert.Equal(["empower.A", "empower.B", "empower.Tools.LayoutCleaner"], elements.Select(e => e.Id));
        // The duplicate B entries merge into one enabled element because one copy was on, while
        // LayoutCleaner comes out disabled although it was stored with OnRibbon true.
        Assert.Equal([true, true, false], elements.Select(e => e.IsEnabled));
        // Every element gets the same four product ids.
        Assert.All(elements, e => Assert.Equal(["docs", "mails", "sheets", "slides"], e.ProductIds));
        // The old Feature store is emptied once the tree has been built.
        Assert.Empty(await container.Instance.Resolve<Func<DbFileProviderType, IFeatureLocalRepository>>()(DbFileProviderType.V1).GetAllFeatures());
        Assert.True(container.Instance.Resolve<ISyncVersionProvider>().GetIsSyncRequired());
    }

    [Fact]
    public async Task FeatureTreeMigration_KeepsTheSolutionIdsOfAVersion1Store()
    {
        WriteConfig();
        var tree = Use(c => c.Resolve<Func<DbFileProviderType, IFeatureTreeLocalRepository>>()(DbFileProviderType.V1));
        // A version 1 tree element carries a solution id; after Finalize the version 2 element
        // must still carry it.
        await tree.CreateOrUpdateFeatureCache([new FeatureTreeElement { Id = "empower.A", IsEnabled = true, SolutionIds = ["s1"] }], 1);

        await Migrate(MigrationStage.Finalize);

        Assert.Equal(["s1"], (await tree.GetAllFeatures(2, new FeatureFilterOptions())).Single().SolutionIds);
    }

    [Fact]
    public async Task ShouldExecute_IsFalseWhenThereIsNothingToMigrate()
    {
        WriteConfig();
        // migrated.flag holds back the vendor path move, and the Logs folder holds no log file to
        // clean up.
        Touch("", Vendor, "migrated.flag");
        Touch("x", AppData, "Logs", "keep.txt");
        // _newCustomizing holds only a subfolder, and the endpoint starts out remote.
        Touch("", AppData, "data", "_newCustomizing", "sub", "file.txt");
        var backup = Path.GetDirectoryName(Touch("", AppData, "data", "_default_backup", "x"));
        using (var db = OpenDb())
        {
            // An old feature stored next to a version 2 tree is treated as already migrated.
            db.GetCollection("Feature").Insert(new BsonDocument { ["FeatureKey"] = "empower.A" });
        }

        using var container = new MigrationContainer();
        var c = container.Instance;
        await c.Resolve<Func<DbFileProviderType, IFeatureTreeLocalRepository>>()(DbFileProviderType.V1).CreateOrUpdateFeatureCache([], 2);
        await c.Resolve<IFirstMetadataSyncFinishedService>().SetIsFirstMetadataSyncFinished();
        // These four are expected to return true on every start even when there is nothing else to
        // do; every other registered migration must return false.
        Type[] always = [typeof(ProductManifestMigration), typeof(PresentationFavoritesMigration), typeof(PrefixIdMigration), typeof(SettingsMigration)];

        foreach (var migration in c.Resolve<IEnumerable<IMigration>>())
        {
            // The migration's type name is the assertion message, so a failure names the migration
            // that disagrees.
            Assert.True(always.Contains(migration.GetType()) == await migration.ShouldExecute(null, ProgramVersion), migration.GetType().Name);
        }

        // A local endpoint whose new customizing folder holds only subfolders, and a remote one, both skip;
        // a backup left from an interrupted run is removed on the way.
        WriteConfig(isLocal: true);
        Assert.False(await Use(x => x.Resolve<IEnumerable<IMigration>>().OfType<CustomizingMigration>().Single()).ShouldExecute(null, ProgramVersion));
        Assert.False(Directory.Exists(backup));
    }

    [Fact]
    public async Task SlidesSyncBinaryDataMigration_MovesEndpointFoldersOfTheLegacyLayout()
    {
        // One base folder serves both local and machine-wide calls.
        var appInfo = new TestAppInfo(_ => Path.Combine(_root.Path, "Made in Office\\"));
        var legacy = appInfo.GetApplicationDataPath(false);
        WriteConfig(folder: legacy);
        // The srv folder holds a user database, a stray file, thumbnails, binaries and
        // presentations; Presentations/b.bin clashes by name with BinaryFiles/b.bin.
        Touch("p", legacy, "srv", "UserPreferences.db");
        Touch("j", legacy, "srv", "junk.txt");
        Touch("a", legacy, "srv", "ThumbnailLarge", "a.png");
        Touch("b", legacy, "srv", "BinaryFiles", "b.bin");
        Touch("c", legacy, "srv", "Presentations", "c.pptx");
        Touch("d", legacy, "srv", "Presentations", "b.bin");
        Touch("o", legacy, "other", "o.txt");
        Touch("l", legacy, "Logs", "l.log");
        var migration = new SlidesSyncBinaryDataMigration(appInfo, new ManifestPathProvider(appInfo),
            new ServiceConfiguration(appInfo, new FileSystem(), new NLogWrapper()));

        Assert.True(await migration.ShouldExecute(null, ProgramVersion));
        await migration.Execute();

        // Only srv moves, into data/srv; other, Logs and the config stay where they were.
        Assert.Equal(["Logs", "RemoteServiceConfig.xml", "data", "other"], Names(legacy));
        var target = Path.Combine(legacy, "data", "srv");
        // junk.txt and the Presentations folder are gone, and the presentation files now sit in
        // BinaryFiles.
        Assert.Equal(["BinaryFiles", "ThumbnailLarge", "UserPreferences.db"], Names(target));
        Assert.Equal(["b.bin", "c.pptx"], Names(Path.Combine(target, "BinaryFiles")));
        // On the b.bin clash the copy from BinaryFiles wins over the one from Presentations.
        Assert.Equal("b", File.ReadAllText(Path.Combine(target, "BinaryFiles", "b.bin")));
    }

    [Fact]
    public async Task SlidesSyncBrandingDataMigration_KeepsOnlyTheDefaultPreferences()
    {
        var appInfo = new TestAppInfo(_ => Path.Combine(_root.Path, "Made in Office\\"));
        // The branding data is laid out in the machine-wide folder.
        var legacy = appInfo.GetApplicationDataPath(true);
        Touch("old", legacy, "default", "UserPreferences.db");
        Touch("x", legacy, "default", "extra.txt");
        Touch("x", legacy, "customer", "logo.png");
        Touch("x", legacy, "Temp", "keep.txt");
        Touch("{}", legacy, "manifests", "product.json");
        Touch("new", legacy, "data", "Branding", "UserPreferences.db");
        var migration = new SlidesSyncBrandingDataMigration(appInfo, new ManifestPathProvider(appInfo));

        Assert.True(await migration.ShouldExecute(null, ProgramVersion));
        await migration.Execute();

        // The default and customer folders are removed, while Temp, data and manifests stay.
        Assert.Equal(["Temp", "data", "manifests"], Names(legacy));
        // The old default UserPreferences.db replaces the one already in data/Branding.
        Assert.Equal("old", File.ReadAllText(Path.Combine(legacy, "data", "Branding", "UserPreferences.db")));
    }

    /// <summary>
    /// Records the previous version passed to each ShouldExecute call and the name of each
    /// migration that runs Execute, and asks for an incremental sync when told to.
    /// </summary>
    private sealed class FakeMigration : MigrationBase
    {
        private readonly string _name;
        private readonly List<string> _ran;
        private readonly List<Version> _seen;
        private readonly bool _run;
        private readonly bool _incremental;

        public FakeMigration(string name, List<string> ran, List<Version> seen, MigrationStage? stage = null, bool run = true, bool incremental = false)
        {
            (_name, _ran, _seen, _run, _incremental) = (name, ran, seen, run, incremental);
            // Without a stage argument, the migration keeps MigrationBase's default stage.
            MigrationStage = stage ?? MigrationStage;
        }

        public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion)
        {
            // Every call must receive the program's assembly version as the current version.
            Assert.Equal(ProgramVersion, currentSyncVersion);
            _seen.Add(previousSyncVersion);
            return Task.FromResult(_run);
        }

        public override Task<IMigrationResult> Execute()
        {
            _ran.Add(_name);
            return Task.FromResult<IMigrationResult>(new MigrationResult { IncrementalSyncRequired = _incremental });
        }
    }

    /// <summary>
    /// The function picks the base folder from the global flag, and the application folder is
    /// always its empower subfolder.
    /// </summary>
    private sealed class TestAppInfo(Func<bool, string> basePath) : IApplicationInfo
    {
        public bool ModeWithLocalCache => true;

        public string GetBaseApplicationDataPath(bool global) => basePath(global);

        public string GetApplicationDataPath(bool global) => Path.Combine(basePath(global), "empower");
    }
}
