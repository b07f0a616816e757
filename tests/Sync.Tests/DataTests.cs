/*
 * Checks where the service configuration finds RemoteServiceConfig.xml and which server it picks,
 * how the sync folder follows from the active server, and how the LiteDB repositories for
 * settings, features and database files store and return data. Most tests write a config with one
 * endpoint named srv into root/empower and then build a MigrationContainer that resolves
 * everything from that file, which puts the database at empower/data/srv/empower.db. The
 * configuration tests instead build ServiceConfiguration directly over FolderApplicationInfo. That
 * class splits the test root into a user folder and a machine folder, so both places a config can
 * sit are covered.
 */
using System.IO.Abstractions;
using Autofac;
using caltevia.Common.Logging.NLog;
using caltevia.empower.DataClient.AccessContracts.Extensions;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Implementation;
using Caltevia.Empower.DataClient.Shared.Model;
using Caltevia.Empower.DataClient.Shared.Model.Settings;
using Caltevia.Empower.DataClient.Sync.Migration.MigrationIoC;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using LiteDB;
using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// Paths, service configuration and the local LiteDB stores.
/// </summary>
public class DataTests
{
    /// <summary>
    /// Name of the single endpoint and of the active server that CreateContainer writes; it is also
    /// the last folder of the sync directory, and so of DbFile.
    /// </summary>
    private const string Server = "srv";

    [Fact]
    public void MigrationContainer_ResolvesOrchestratorAndEveryMigration_WithOneSharedConfiguration()
    {
        using var root = new TestDataRoot();
        using var container = CreateContainer(root);

        Assert.NotNull(container.Instance.Resolve<IMigrationOrchestrator>());
        // Thirteen is the number of migrations the container registers, so adding or removing one
        // changes this count.
        Assert.Equal(13, container.Instance.Resolve<IEnumerable<IMigration>>().Count());

        // The data path migrations invalidate through IServiceConfigurationInvalidator; everyone else must see it.
        var configuration = container.Instance.Resolve<IServiceConfiguration>();
        Assert.Same(configuration, container.Instance.Resolve<IServiceConfigurationInvalidator>());
        // The sync directory is the config file's folder, then data, then the active server's
        // name: root/empower/data/srv.
        Assert.Equal(Path.Combine(root.Path, "empower", "data", Server), configuration.ActiveServerSyncDirectory);
    }

    /// <summary>
    /// With no local file present, the machine-wide one is found. The choice is cached, so a local
    /// file written later changes nothing until InvalidateConfigurationFileDirectory clears the
    /// cache.
    /// </summary>
    [Fact]
    public void Configuration_LocalFileWinsOverMachineWide_AndIsReadAgainOnlyAfterInvalidationOrWithoutCache()
    {
        using var root = new TestDataRoot();
        var applicationInfo = new FolderApplicationInfo(root.Path);
        var configuration = new ServiceConfiguration(applicationInfo, new FileSystem(), new NLogWrapper());

        // Here GetApplicationDataPath(true) is root/machine/empower, and the returned value is the
        // full file path, which is compared with ConfigurationFileDirectory.
        var machineFile = WriteConfig(applicationInfo.GetApplicationDataPath(true), "machine", Endpoint("machine"));
        Assert.Equal(machineFile, configuration.ConfigurationFileDirectory);
        Assert.Equal("machine", configuration.GetActiveServerEndpoint().ServerName);

        // A local file now exists too, but the cached choice still points at the machine file and
        // its endpoint.
        var localFile = WriteConfig(applicationInfo.GetApplicationDataPath(false), "local", Endpoint("local"));
        Assert.Equal(machineFile, configuration.ConfigurationFileDirectory);
        Assert.Equal("machine", configuration.GetActiveServerEndpoint().ServerName);

        configuration.InvalidateConfigurationFileDirectory();
        // After invalidation the file is looked up again and the local one wins over the
        // machine-wide one.
        Assert.Equal(localFile, configuration.ConfigurationFileDirectory);
        Assert.Equal("local", configuration.GetActiveServerEndpoint().ServerName);
        // The sync directory follows the newly chosen file: root/user/empower/data/local.
        Assert.Equal(Path.Combine(applicationInfo.GetApplicationDataPath(false), "data", "local"), configuration.ActiveServerSyncDirectory);

        // Overwrites the local file with active server second and two endpoints, without
        // invalidating.
        WriteConfig(applicationInfo.GetApplicationDataPath(false), "second", Endpoint("local"), Endpoint("second"));
        // The default call still returns local, so the endpoints read earlier are kept as well as
        // the folder. ConfigCacheMode.None reads the new file and gets second, and the Local mode
        // lists both endpoints of the new file.
        Assert.Equal("local", configuration.GetActiveServerEndpoint().ServerName);
        Assert.Equal("second", configuration.GetActiveServerEndpoint(ConfigCacheMode.None).ServerName);
        Assert.Equal(new[] { "local", "second" }, configuration.GetServerEndpoints(ConfigCacheMode.Local).Select(e => e.ServerName));
    }

    /// <summary>
    /// Cases in order: no file gives no config folder and no endpoint; an active name that matches
    /// no endpoint gives none; a blank Url still yields the endpoint but with HasNoServerEndpoint
    /// set; an IsLocal endpoint without a Url is not flagged; cut-off XML yields no endpoint
    /// although the file exists.
    /// </summary>
    [Theory]
    [InlineData(null, null, false)]
    [InlineData("<RemoteServiceConfig ActiveServer=\"other\"><ServerEndpoint Name=\"srv\" Url=\"https://server.example/\" /></RemoteServiceConfig>", null, false)]
    [InlineData("<RemoteServiceConfig ActiveServer=\"srv\"><ServerEndpoint Name=\"srv\" Url=\" \" /></RemoteServiceConfig>", "srv", true)]
    [InlineData("<RemoteServiceConfig ActiveServer=\"srv\"><ServerEndpoint Name=\"srv\" IsLocal=\"True\" /></RemoteServiceConfig>", "srv", false)]
    [InlineData("<RemoteServiceConfig ActiveServer=\"srv\"><ServerEndpoint Name=\"srv\"", null, false)]
    public void Configuration_ActiveEndpoint_MissingFileEntryOrAddress(string xml, string expectedServer, bool expectedHasNoServerEndpoint)
    {
        using var root = new TestDataRoot();
        var applicationInfo = new FolderApplicationInfo(root.Path);
        if (xml != null)
        {
            Directory.CreateDirectory(applicationInfo.GetApplicationDataPath(false));
            File.WriteAllText(Path.Combine(applicationInfo.GetApplicationDataPath(false), "RemoteServiceConfig.xml"), xml);
        }

        var configuration = new ServiceConfiguration(applicationInfo, new FileSystem(), new NLogWrapper());
        var active = configuration.GetActiveServerEndpoint();

        // A config folder is reported whenever the file exists, even when it cannot be parsed.
        Assert.Equal(xml == null, configuration.ConfigurationFileDirectory == null);
        Assert.Equal(expectedServer, active?.ServerName);
        // A sync directory exists exactly when an active endpoint was found.
        Assert.Equal(expectedServer == null, configuration.ActiveServerSyncDirectory == null);
        // When no endpoint is found it counts as false.
        Assert.Equal(expectedHasNoServerEndpoint, active?.HasNoServerEndpoint ?? false);
    }

    [Fact]
    public async Task Settings_ReadWithoutDatabase_UpsertByName_FilterAndClear()
    {
        using var root = new TestDataRoot();
        using var container = CreateContainer(root);
        var createRepository = container.Instance.Resolve<Func<DbFileProviderType, ISettingsLocalRepository>>();
        var primary = createRepository(DbFileProviderType.Primary);

        // The first start reads the settings before anything was synced: no error, and no file is made.
        Assert.Empty(await primary.GetAllSettings());
        Assert.False(File.Exists(DbFile(root)));

        // Written through the LOCAL provider and read through Primary, so both are expected to
        // reach the same database file. The list holds a twice and the later value 2 is kept,
        // which leaves three settings; the empty value of b is stored as it is.
        await createRepository(DbFileProviderType.LOCAL).CreateOrUpdateCache(
            [NamedSetting("a", "1"), NamedSetting("b", ""), NamedSetting("a", "2"), NamedSetting(SyncSettings.CorePlatformType, "Enterprise")]);

        var all = (await primary.GetAllSettings()).ToList();
        Assert.Equal(3, all.Count);
        Assert.Equal("2", all.Single(s => s.Name == "a").Value);
        Assert.Equal("", all.Single(s => s.Name == "b").Value);
        // GetSettingValue parses the stored text Enterprise into the enum value.
        Assert.Equal(CorePlatformType.Enterprise, all.GetSettingValue<CorePlatformType>(SyncSettings.CorePlatformType));
        // Requested ids that are not stored, such as missing, are skipped rather than returned as
        // empty settings.
        Assert.Equal(new[] { "b" }, (await primary.GetFilteredSettings(new SettingsFilterOptions { SettingIds = ["b", "missing"] })).Select(s => s.Name));

        await primary.Clear();
        Assert.Empty(await primary.GetAllSettings());
    }

    /// <summary>
    /// Parsing ignores case and accepts numbers: enterprise and 1 give Enterprise, while 7, an
    /// unknown name and a missing setting all fall back to Classic.
    /// </summary>
    [Theory]
    [InlineData("enterprise", CorePlatformType.Enterprise)]
    [InlineData("1", CorePlatformType.Enterprise)]
    [InlineData("7", CorePlatformType.Classic)]
    [InlineData("Unknown", CorePlatformType.Classic)]
    [InlineData(null, CorePlatformType.Classic)]
    public void GetSettingValue_FallsBackToClassicForMissingOrUnknownValues(string value, CorePlatformType expected)
    {
        // A null value here stands for no setting in the list at all, not for a setting whose
        // value is null.
        var settings = value == null ? new List<Setting>() : [NamedSetting(SyncSettings.CorePlatformType, value)];

        Assert.Equal(expected, settings.GetSettingValue<CorePlatformType>(SyncSettings.CorePlatformType));
    }

    [Fact]
    public async Task FeatureStores_VersionsAreKeptApartAndReplacedWhole()
    {
        using var root = new TestDataRoot();
        using var container = CreateContainer(root);
        var tree = container.Instance.Resolve<Func<DbFileProviderType, IFeatureTreeLocalRepository>>()(DbFileProviderType.V1);
        var oldFeatures = container.Instance.Resolve<Func<DbFileProviderType, IFeatureLocalRepository>>()(DbFileProviderType.V1);

        Assert.Equal(0, await tree.GetMaxFeatureTreeVersion());
        Assert.Empty(await oldFeatures.GetAllFeatures());

        // Each call replaces the elements of one version: version 0 gets a and b, version 2 gets
        // c, and version 1 gets an empty list.
        await tree.CreateOrUpdateFeatureCache([TreeElement("a"), TreeElement("b")], 0);
        await tree.CreateOrUpdateFeatureCache([TreeElement("c", "slides")], 2);
        await tree.CreateOrUpdateFeatureCache([], 1);

        // The highest version written is 2, even though version 1 was written after it.
        Assert.Equal(2, await tree.GetMaxFeatureTreeVersion());
        Assert.Equal(new[] { "a", "b" }, (await tree.GetAllFeatures(0, new FeatureFilterOptions())).Select(e => e.Id));
        // Version 1, written empty, and version 5, never written, both read back as empty.
        Assert.Empty(await tree.GetAllFeatures(1, new FeatureFilterOptions()));
        Assert.Empty(await tree.GetAllFeatures(5, new FeatureFilterOptions()));
        var stored = Assert.Single(await tree.GetAllFeatures(2, new FeatureFilterOptions()));
        Assert.True(stored.IsEnabled);
        // The product ids are stored with the element and read back as a list.
        Assert.Equal(new[] { "slides" }, stored.ProductIds);

        // Writing version 2 again drops c instead of adding d to it.
        await tree.CreateOrUpdateFeatureCache([TreeElement("d")], 2);
        Assert.Equal(new[] { "d" }, (await tree.GetAllFeatures(2, new FeatureFilterOptions())).Select(e => e.Id));

        // The old feature is written with LiteDB straight into the Feature collection of the same
        // database file, without going through the repository.
        using (var database = new LiteDatabase(DbFile(root)))
        {
            database.GetCollection<Feature>("Feature").Insert(new Feature { FeatureKey = "k", FeatureName = "n", OnRibbon = true });
        }

        var feature = Assert.Single(await oldFeatures.GetAllFeatures());
        Assert.Equal(("k", "n", true), (feature.FeatureKey, feature.FeatureName, feature.OnRibbon));
        // Removing the old feature cache leaves the feature tree at version 2.
        await oldFeatures.RemoveCache();
        Assert.Empty(await oldFeatures.GetAllFeatures());
        Assert.Equal(2, await tree.GetMaxFeatureTreeVersion());
    }

    [Fact]
    public void BackupDbFile_LiesBesideTheDatabase_AndDeleteRemovesOnlyIt()
    {
        using var root = new TestDataRoot();
        using var container = CreateContainer(root);
        var createFileProvider = container.Instance.Resolve<Func<DbFileProviderType, IDbFileProvider>>();
        // The Empower provider gives the main database path, and Backup gives empower-backup.db in
        // the same folder.
        var databaseFile = createFileProvider(DbFileProviderType.Empower).GetDbFilePath();
        var backup = createFileProvider(DbFileProviderType.Backup);

        Assert.Equal(DbFile(root), databaseFile);
        Assert.Equal(Path.Combine(Path.GetDirectoryName(databaseFile), "empower-backup.db"), backup.GetDbFilePath());

        // The files are made by hand, because no repository has created the database yet.
        Directory.CreateDirectory(Path.GetDirectoryName(databaseFile));
        File.WriteAllText(databaseFile, "db");
        File.Copy(databaseFile, backup.GetDbFilePath());
        // Only the backup file is deleted; the main database beside it must stay.
        backup.DeleteFile();
        Assert.False(File.Exists(backup.GetDbFilePath()));
        Assert.True(File.Exists(databaseFile));
    }

    /// <summary>
    /// The config is written first so that the container's services find the srv endpoint.
    /// </summary>
    private static MigrationContainer CreateContainer(TestDataRoot root)
    {
        WriteConfig(Path.Combine(root.Path, "empower"), Server, Endpoint(Server));

        return new MigrationContainer();
    }

    private static string DbFile(TestDataRoot root) => Path.Combine(root.Path, "empower", "data", Server, "empower.db");

    private static string Endpoint(string name) => $"<ServerEndpoint Name=\"{name}\" Url=\"https://{name}.example/\" />";

    /// <summary>
    /// Makes the folder, overwrites any RemoteServiceConfig.xml already in it, and returns the
    /// file's full path.
    /// </summary>
    private static string WriteConfig(string folder, string activeServer, params string[] endpoints)
    {
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, "RemoteServiceConfig.xml");
        File.WriteAllText(file, $"<RemoteServiceConfig ActiveServer=\"{activeServer}\">{string.Concat(endpoints)}</RemoteServiceConfig>");

        return file;
    }

    private static Setting NamedSetting(string name, string value) => new() { Name = name, Value = value };

    private static FeatureTreeElement TreeElement(string id, params string[] productIds) =>
        new() { Id = id, Name = id, IsEnabled = true, ProductIds = productIds.ToList() };

    /// <summary>
    /// Application data folders below the test's own folder: "user" for the local, "machine" for the machine-wide one.
    /// </summary>
    private sealed class FolderApplicationInfo(string root) : IApplicationInfo
    {
        /// <summary>
        /// Fixed to true for every test that uses this class.
        /// </summary>
        public bool ModeWithLocalCache => true;

        public string GetBaseApplicationDataPath(bool global) => Path.Combine(root, global ? "machine" : "user");

        public string GetApplicationDataPath(bool global) => Path.Combine(GetBaseApplicationDataPath(global), "empower");
    }
}
