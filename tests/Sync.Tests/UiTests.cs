/*
 * Tests drive the tray's shared commands, several view models and the branding provider against
 * hand-written fakes. They check results through the SyncState values recorded from
 * SyncStateChanged, through counters on SyncRequested and SettingsMenuCloseRequested, and through
 * files under a TestDataRoot folder. xUnit builds a new UiTests instance for each test, so the
 * fields, fakes and event subscriptions never carry over from one test to the next. Every test
 * that touches disk creates its TestDataRoot first, so the sync directory and configuration file
 * sit in a temporary folder that is removed when the test ends.
 */
using System.IO.Abstractions;
using System.Windows.Input;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.empower.DataClient.Common.Contracts.ServerConfiguration;
using caltevia.empower.DataClient.Common.Info;
using caltevia.empower.UI.Common.Branding;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.LiteDBAccess.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Model.Settings;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Implementation;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Events;
using Caltevia.Empower.DataClient.Sync.Properties;
using Caltevia.Empower.DataClient.Sync.ViewModels;
using Humanizer.Bytes;
using LiteDB;
using Xunit;

namespace Caltevia.Empower.DataClient.Sync.Tests;

/// <summary>
/// The tray's commands and panels on the paths that touch no WPF type.
/// </summary>
public class UiTests
{
    /// <summary>
    /// One event object serves the commands under test and the test's own listeners, so what a
    /// command raises is seen here.
    /// </summary>
    private readonly SyncStateEvents _stateEvents = new();
    private readonly SyncUiEvents _uiEvents = new();
    private readonly FakeTokenHandler _tokenHandler = new();
    private readonly FakeConfiguration _configuration = new();
    /// <summary>
    /// Every state raised during the test, in order; the assertions compare the whole sequence, not
    /// just the last value.
    /// </summary>
    private readonly List<SyncState> _states = new();

    public UiTests()
    {
        // The lock guards the list because the clear-cache test waits for its state
        // asynchronously, so the handler may run off the test thread.
        _stateEvents.SyncStateChanged += (_, n) => { lock (_states) { _states.Add(n.SyncState); } };
    }

    /// <summary>
    /// Each call wires a new provider to this test's shared fakes; FakeApplicationInfo sends
    /// application data to the temp folder while the file system is real.
    /// </summary>
    private SharedCommandProvider CreateCommands() =>
        new(_stateEvents, _uiEvents, _tokenHandler, _configuration, new FakeApplicationInfo(), new FileSystem(), new FakeLog());

    [Fact]
    public void RequestAndCancelCommandsShowTheirPanels()
    {
        var commands = CreateCommands();
        // Each pair holds a command and the single state it must raise; the order matters because
        // the assertion compares sequences.
        var expected = new (ICommand Command, SyncState State)[]
        {
            (commands.ExitApplicationCommand, SyncState.RunningConfirmExitRequest),
            (commands.ConfirmCancelCommand, SyncState.NotRunningNoError),
            (commands.FullApplicationResetRestartRequestCommand, SyncState.RunningCleanupRequest),
            (commands.FullApplicationResetCancelCommand, SyncState.NotRunningNoError),
            (commands.ClearLocalCacheRequestCommand, SyncState.RunningClearRequest),
            (commands.ClearLocalCacheCancelCommand, SyncState.NotRunningNoError),
        };

        // Commands run in array order, so a command that raised no state, or two, would shift
        // every later entry and fail the comparison.
        foreach (var (command, _) in expected)
        {
            command.Execute(null);
        }

        Assert.Equal(expected.Select(e => e.State), _states);
    }

    [Fact]
    public void SignOutDeletesTheTokenAndShowsTheLoggedOutPanel()
    {
        CreateCommands().SignOutCommand.Execute(null);

        // Deleted counts calls, so 1 shows the token was deleted exactly once.
        Assert.Equal(1, _tokenHandler.Deleted);
        Assert.Equal(new[] { SyncState.NotRunningLoggedOut }, _states);
    }

    [Fact]
    public void SyncAsksForASyncAndCloseMenuClosesTheMenu()
    {
        var syncRequests = 0;
        var menuCloses = 0;
        // Plain counters on the events show each command raised its event once and touched nothing
        // else.
        _stateEvents.SyncRequested += () => syncRequests++;
        _uiEvents.SettingsMenuCloseRequested += () => menuCloses++;
        var commands = CreateCommands();

        commands.SyncCommand.Execute(null);
        commands.CloseMenuCommand.Execute(null);

        Assert.Equal((1, 1), (syncRequests, menuCloses));
        // Neither command may change the sync state.
        Assert.Empty(_states);
    }

    [Fact]
    public async Task ClearLocalCacheEmptiesTheSyncDirectoryAndSyncFromScratchThenSyncs()
    {
        using var root = new TestDataRoot();
        var syncDirectory = Path.Combine(root.Path, "data", "Server");
        // A nested folder plus a top-level file means clearing must remove both folders and files.
        Directory.CreateDirectory(Path.Combine(syncDirectory, "Data", "Upload"));
        File.WriteAllText(Path.Combine(syncDirectory, "empower.db"), "x");
        _configuration.ActiveServerSyncDirectory = syncDirectory;
        var synced = new TaskCompletionSource();
        // TrySetResult, not SetResult, so a second sync request does not throw.
        _stateEvents.SyncRequested += () => synced.TrySetResult();
        var commands = CreateCommands();

        // The wait is set up before the command runs, so the state cannot be missed if it is
        // raised at once.
        var cleared = WaitForState(SyncState.NotRunningNoError);
        commands.ClearLocalCacheCommand.Execute(null);
        // WaitAsync throws a TimeoutException after ten seconds instead of hanging the run.
        await cleared.WaitAsync(TimeSpan.FromSeconds(10));

        // The directory itself must survive, holding nothing, after RunningClearProcessing then
        // NotRunningNoError, and clearing alone must not request a sync.
        Assert.True(Directory.Exists(syncDirectory));
        Assert.Empty(Directory.EnumerateFileSystemEntries(syncDirectory));
        Assert.Equal(new[] { SyncState.RunningClearProcessing, SyncState.NotRunningNoError }, _states);
        Assert.False(synced.Task.IsCompleted);

        // The directory is refilled so that the from-scratch path has something to delete before
        // it asks for a sync.
        File.WriteAllText(Path.Combine(syncDirectory, "empower.db"), "x");
        commands.SyncFromScratchCommand.Execute(null);
        await synced.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // By the time the sync is requested the directory must already be empty.
        Assert.Empty(Directory.EnumerateFileSystemEntries(syncDirectory));
    }

    [Fact]
    public void SaveProgressTextFollowsTheItems()
    {
        var viewModel = new SaveProgressControlViewModel(new FakeLog());
        // The text is recorded before any item is added, to cover the empty start.
        var texts = new List<string> { viewModel.NoOfFilesToUploadText };

        viewModel.ItemsToUpload.Add(new SaveProgressItemViewModel { Path = "a" });
        texts.Add(viewModel.NoOfFilesToUploadText);
        viewModel.ItemsToUpload.Add(new SaveProgressItemViewModel { Path = "b" });
        texts.Add(viewModel.NoOfFilesToUploadText);
        viewModel.ItemsToUpload.Clear();
        texts.Add(viewModel.NoOfFilesToUploadText);

        // The text must follow the collection's count both ways: none, one, the plural form with
        // 2, and back to none after Clear.
        Assert.Equal(new[]
        {
            SyncResources.Sync_NothingToSave,
            SyncResources.Sync_SavingElement,
            string.Format(SyncResources.Sync_SavingElements, 2),
            SyncResources.Sync_NothingToSave,
        }, texts);
    }

    [Fact]
    public void DefaultPanelCountsElementsAndSizesTheSyncDirectoryWithoutTopLevelOutput()
    {
        using var root = new TestDataRoot();
        var syncDirectory = Path.Combine(root.Path, "Server");
        Directory.CreateDirectory(syncDirectory);
        // The using block closes the database before the panel reads it.
        using (var db = new LiteDatabase(Path.Combine(syncDirectory, "empower.db")))
        {
            var elements = db.GetCollection("Element");
            for (var i = 0; i < 3; i++)
            {
                elements.Insert(new BsonDocument { ["Name"] = "e" + i });
            }
        }

        // Files under Data, nested Output included, count 200 + 300 = 500 bytes; the 5000-byte
        // file in the top-level Output folder must be left out.
        WriteFile(syncDirectory, "Data/a.bin", 200);
        WriteFile(syncDirectory, "Data/Output/b.bin", 300);
        WriteFile(syncDirectory, "Output/big.bin", 5000);
        _configuration.ActiveServerSyncDirectory = syncDirectory;
        var viewModel = CreateDefaultPanel();

        Assert.Equal("3", viewModel.ElementCountString);
        // The database file's size is set by LiteDB, not by the test, so it is measured; if it
        // were 8192 bytes the expected size would be ByteSize of 8692 bytes.
        var rootFilesSize = Directory.GetFiles(syncDirectory).Sum(f => new FileInfo(f).Length);
        Assert.Equal(new ByteSize(rootFilesSize + 500).ToString("#.#"), viewModel.CombinedElementSizeString);
    }

    [Fact]
    public void DefaultPanelShowsNaWithoutDatabaseOrSyncDirectory()
    {
        using var root = new TestDataRoot();
        // A sync directory with no empower.db must give n/a for the element count.
        _configuration.ActiveServerSyncDirectory = root.Path;
        var withoutDatabase = CreateDefaultPanel().ElementCountString;

        // With no sync directory at all, both the count and the size fall back to n/a.
        _configuration.ActiveServerSyncDirectory = null;
        var viewModel = CreateDefaultPanel();

        Assert.Equal(("n/a", "n/a", "n/a"), (withoutDatabase, viewModel.ElementCountString, viewModel.CombinedElementSizeString));
    }

    [Fact]
    public void ServerEntryOffersToBecomeDefaultOnlyWhenItIsNot()
    {
        var endpoint = new FakeEndpoint("Server");
        // The checker reports version 2.1, so this entry must count as online and show the version
        // after its name.
        var entry = new ServerEndpointViewModel(endpoint, false, new FakeChecker(new Version(2, 1)), new FakeLog());
        object sender = null;
        entry.DefaultServerSet += (s, _) => sender = s;

        Assert.True(entry.SetDefaultServerCommand.CanExecute(null));
        entry.SetDefaultServerCommand.Execute(null);
        Assert.Same(entry, sender);

        // A null version means offline and a bare name, and an entry that is already the default
        // cannot execute the command.
        var defaultEntry = new ServerEndpointViewModel(endpoint, true, new FakeChecker(null), new FakeLog());
        Assert.False(defaultEntry.SetDefaultServerCommand.CanExecute(null));

        Assert.Equal(("Server (2.1)", true), (entry.ServerName, entry.IsOnline));
        Assert.Equal(("Server", false), (defaultEntry.ServerName, defaultEntry.IsOnline));
    }

    [Fact]
    public void ChoosingAnotherServerMakesItTheActiveOneAndSyncs()
    {
        using var root = new TestDataRoot();
        // The file goes under the redirected data folder, where the real ApplicationInfo and
        // ServiceConfiguration are expected to find it.
        var file = Path.Combine(root.Path, "empower", "RemoteServiceConfig.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // Two endpoints with A active, so switching to B has something to change.
        File.WriteAllText(file, "<RemoteServiceConfig ActiveServer=\"A\"><ServerEndpoint Name=\"A\" Url=\"https://a.example.com/\" />" +
            "<ServerEndpoint Name=\"B\" Url=\"https://b.example.com/\" /></RemoteServiceConfig>");
        var configuration = new ServiceConfiguration(new ApplicationInfo(), new FileSystem(), new FakeLog());
        var syncRequests = 0;
        _stateEvents.SyncRequested += () => syncRequests++;
        // Only the configuration, checker, log, events and flag are real; the nulls hold because
        // switching servers does not reach those dependencies.
        var settings = new SyncSettingsViewModel(null, null, null, null, null, configuration, new FakeChecker(null), null,
            new FakeLog(), _stateEvents, _stateEvents, _uiEvents, null, false);
        // The entries follow the order of the endpoints in the file.
        var (a, b) = (settings.ServerEndpoints[0], settings.ServerEndpoints[1]);

        b.SetDefaultServerCommand.Execute(null);

        // The choice must reach the file on disk as well as the in-memory configuration.
        Assert.Contains("ActiveServer=\"B\"", File.ReadAllText(file));
        Assert.Equal("B", configuration.GetActiveServerEndpoint().ServerName);
        // A loses the default flag, B gains it, and one sync is requested.
        Assert.Equal((false, true, 1), (a.IsDefault, b.IsDefault, syncRequests));
    }

    [Fact]
    public async Task BrandingColourComesFromTheSettingsOrTheDefault()
    {
        using var root = new TestDataRoot();
        _configuration.ActiveServerSyncDirectory = root.Path;
        var fileSystem = new FileSystem();
        // The local function builds a repository over the test's sync directory for any file type,
        // the same factory shape the provider takes.
        ISettingsLocalRepository CreateRepository(DbFileProviderType type) =>
            new SettingsLocalRepository(type, t => new DbFileProvider(t, _configuration, fileSystem));
        var provider = new BrandingColorProvider(CreateRepository);
        // Read before any setting exists, so this is the default colour.
        var defaultColour = await provider.GetBrandingColorString();

        // The setting is written to the Primary cache, so the next read must return it instead of
        // the default.
        await CreateRepository(DbFileProviderType.Primary).CreateOrUpdateCache(
            new[] { new Setting { Name = "client.core.BrandingColor", Value = "#123456" } });

        Assert.Equal((await provider.GetDefaultBrandingColorString(), "#123456"), (defaultColour, await provider.GetBrandingColorString()));
    }

    private DefaultControlViewModel CreateDefaultPanel() =>
        new(null, new FakeRegistry(), _configuration, new FakeLog(), new FileSystem(), _uiEvents, new StringAnonymizer());

    /// <summary>
    /// The returned task completes on the first matching state; the handler stays subscribed and
    /// TrySetResult ignores later matches.
    /// </summary>
    private Task WaitForState(SyncState state)
    {
        var reached = new TaskCompletionSource();
        _stateEvents.SyncStateChanged += (_, n) =>
        {
            if (n.SyncState == state)
            {
                reached.TrySetResult();
            }
        };
        return reached.Task;
    }

    /// <summary>
    /// Writes a zero-filled file of the given length, creating any missing parent folders first.
    /// </summary>
    private static void WriteFile(string directory, string relativePath, int length)
    {
        var path = Path.Combine(directory, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, new byte[length]);
    }

    /// <summary>
    /// Discards every log call so tests produce no output.
    /// </summary>
    private sealed class FakeLog : ILogWrapper
    {
        public void Trace(string message, params object[] args) { }
        public void Info(string message, params object[] args) { }
        public void Warn(string message, params object[] args) { }
        public void Warn(Exception exception, string message, params object[] args) { }
        public void Error(string message, params object[] args) { }
        public void Error(Exception exception, string message, params object[] args) { }
        public void Error(Exception exception) { }
    }

    private sealed class FakeTokenHandler : ITokenHandler
    {
        public int Deleted { get; private set; }
        public void DeleteToken() => Deleted++;
    }

    private sealed record FakeEndpoint(string ServerName) : IServerEndpoint
    {
        public bool IsLocal => false;
        public bool HasNoServerEndpoint => false;
    }

    /// <summary>
    /// Returns a null configuration folder and a null browser cache folder; the sync directory is
    /// whatever a test assigns.
    /// </summary>
    private sealed class FakeConfiguration : IServiceConfiguration
    {
        public string ConfigurationFileDirectory => null;
        public string ActiveServerSyncDirectory { get; set; }
        public string WebBrowserCoreCacheDirectory => null;
        /// <summary>
        /// Always a single endpoint named "Server", whatever cache mode is asked for.
        /// </summary>
        public IServerEndpoint GetActiveServerEndpoint(ConfigCacheMode cacheMode = ConfigCacheMode.Local) => new FakeEndpoint("Server");
        public IEnumerable<IServerEndpoint> GetServerEndpoints(ConfigCacheMode cacheMode) => new[] { GetActiveServerEndpoint() };
        /// <summary>
        /// Throws NotSupportedException, so any test that reaches server switching through this
        /// fake fails.
        /// </summary>
        public void SetActiveServer(string serverName) => throw new NotSupportedException();
    }

    private sealed class FakeApplicationInfo : IApplicationInfo
    {
        public bool ModeWithLocalCache => true;
        public string GetBaseApplicationDataPath(bool global) => Path.GetTempPath();
        public string GetApplicationDataPath(bool global) => Path.Combine(Path.GetTempPath(), "empower");
    }

    private sealed class FakeRegistry : IRegistryAccessor
    {
        /// <summary>
        /// No last sync date is ever known.
        /// </summary>
        public DateTime? GetLastSyncDate(string serverName) => null;
        public bool IsSingleSignOnUsingOSPrimaryAccountDisabled() => false;
    }

    /// <summary>
    /// Each instance returns the version it was built with; null stands for a server that does not
    /// answer.
    /// </summary>
    private sealed class FakeChecker(Version version) : IWebEndpointChecker
    {
        public Task<Version> GetApiVersion(IServerEndpoint serverEndpoint) => Task.FromResult(version);
    }
}
