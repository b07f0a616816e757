/*
 * Drives the sync client's lifecycle in calls that must come in order. PreInitialize sets up NLog
 * and LogWrapper. Initialize builds the Autofac container and brings up the database, migrations,
 * plugins, activation, manifest and the local HTTP service as LoaderStartupOptions allow. Start
 * launches uploads and binary downloads. AcquireSingleInstanceLock guards against a second process
 * through a named mutex, and Shutdown stops the upload timer and the local web host. _initialized
 * links the phases: only a completed Initialize lets Start run, and Shutdown clears it again.
 */
using Autofac;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using caltevia.empower.DataClient.AccessContracts.Plugins;
using Caltevia.Empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.AccessContracts.Extensions;
using Caltevia.Empower.DataClient.Service.Contracts.Sync;
using Caltevia.Empower.DataClient.Service.Sync;
using Caltevia.Empower.DataClient.Shared;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.FileSystem;
using Caltevia.Empower.DataClient.Shared.Initializers;
using Caltevia.Empower.DataClient.Shared.LocalService;
using Caltevia.Empower.DataClient.Shared.Model;
using Caltevia.Empower.DataClient.Sync.IoC;
using Caltevia.Empower.DataClient.Sync.IoC.Modules;
using Caltevia.Empower.DataClient.Sync.Migration.MigrationIoC;
using Caltevia.Empower.DataClient.Sync.Shared.Activation;
using Caltevia.Empower.DataClient.Sync.Shared.IoC;
using Caltevia.Empower.DataClient.Sync.Shared.IoC.Modules;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using Caltevia.Empower.DataClient.Sync.StartupSettings;
using caltevia.Empower.DataClient.Manifest;
using caltevia.Empower.DataClient.Manifest.IoC;
using caltevia.Common.Core.Logging;
using caltevia.Common.Logging.NLog;
using caltevia.empower.DataClient.Common;
using caltevia.empower.DataClient.Common.Contracts;
using System;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;

namespace Caltevia.Empower.DataClient.Sync
{
    public class Loader
    {
        /// <summary>
        /// Set only by StartLocalService. Shutdown uses this pair to cancel the Kestrel host and
        /// wait for it.
        /// </summary>
        private CancellationTokenSource _serviceHandlerCancellationTokenSource;
        private Task _serviceHandlerTask;
        /// <summary>
        /// Kept in a field so the named mutex stays held by this process once WaitOne succeeds.
        /// </summary>
        private Mutex _mutex;
        private IUploadService _uploadService;
        private IFirstMetadataSyncFinishedService _firstMetadataSyncFinishedService;
        private ISettingsLocalRepository _settingsLocalRepository;
        private IWebHost _webHost;
        /// <summary>
        /// Set at the very end of a successful Initialize. Start refuses to run while it is false.
        /// </summary>
        private bool _initialized;

        public ILogWrapper LogWrapper { get; private set; }

        public IContainer ComponentContainer { get; private set; }

        /// <summary>
        /// A failure loading the given NLog file is swallowed, and InitLogger still runs in
        /// finally, so LogWrapper is set even when the file cannot be loaded. An empty or
        /// whitespace name skips the file entirely.
        /// </summary>
        public void PreInitialize(string loggingConfigFileName)
        {
            try
            {
                //depending on the start-up parameters the sync will be hosted in different formats so we load different config filter files
                if (!string.IsNullOrWhiteSpace(loggingConfigFileName))
                {
                    NLogHelper.InitLoggerFromConfigurationFile(loggingConfigFileName);
                }
            }
            catch (Exception) { }
            finally
            {
                InitLogger();
            }
        }

        private void InitLogger()
        {
            // Puts the App assembly version into NLog's global diagnostics context as esVersion,
            // where log layouts can include it in every entry.
            NLog.GlobalDiagnosticsContext.Set("esVersion", typeof(App).Assembly.GetName().Version.ToString());

            LogWrapper = new NLogWrapper();

            LogWrapper.Trace("Logging initialized.");
            LogWrapper.Info($"empower Sync started");
        }

        public async Task<bool> AcquireSingleInstanceLock()
        {
            try
            {
                //Check multiple start - for debugging set FullReset-Argument
                //or create mutex and wait to finish the old process
                if (CommandLineSettingsProvider.Instance.CommandLineSettings.FullReset)
                {
                    await Task.Delay(5000);
                }

                _mutex = new Mutex(false, $"caltevia_empower_Sync_MUTEX");

                // A zero timeout tests the lock without blocking. True means this process now owns
                // the mutex, and false means another process holds it. Any exception is logged and
                // also reported as false, which makes App shut down.
                return _mutex.WaitOne(0, false);
            }
            catch (Exception ex)
            {
                LogWrapper.Error(ex);

                return false;
            }
        }

        /// <summary>
        /// Any exception inside is logged and swallowed. The method then returns normally but
        /// leaves _initialized false, so a later Start throws.
        /// </summary>
        public async Task Initialize(LoaderStartupOptions options)
        {
            if (_initialized)
            {
                throw new InvalidOperationException("Initialize cannot be called twice.");
            }

            try
            {
                //Init Bson Serializer
                BsonInitializer.Initialize(LogWrapper);

                //Init deps
                InitializeContainerRegistration(options.AdditionalPopulateContainerAction);

                //We can only continue if the database contains the platformtype - this setting is only available in SKE, so we fall back to SK otherwise
                var createSettingsLocalRepository = ComponentContainer.Resolve<Func<DbFileProviderType, ISettingsLocalRepository>>();
                // The primary database is read first because its CorePlatformType setting decides
                // whether migrations run and how the manifest and first metadata sync are handled.
                _settingsLocalRepository = createSettingsLocalRepository(DbFileProviderType.Primary);
                var allSettings = await _settingsLocalRepository.GetAllSettings();
                var platformType = allSettings.GetSettingValue<CorePlatformType>(SyncSettings.CorePlatformType);

                if (platformType == CorePlatformType.Classic)
                {
                    // This writes into the caller's options object, so the change is still visible
                    // to the caller after Initialize returns.
                    options.UseMigrations = false;
                }

                // The migration container is separate from ComponentContainer. It is disposed once
                // both migration stages and the configuration check are done.
                using (var migrationContainer = new MigrationContainer())
                {
                    //Migration before stage: to 2.2
                    if (options.UseMigrations)
                    {
                        await RunMigration(migrationContainer, MigrationStage.Inital); 
                    }

                    //Check StartServer only after pre migration - migrations creates a dummy ApiServerEndpoint-Setting when nothing is there
                    if (!options.IgnoreMissingConfigFile)
                    {
                        // With IgnoreMissingConfigFile false, this call may end the process with
                        // exit code 1 before the Finalize stage runs.
                        EndProcessIfNoServiceConfig(migrationContainer, options.UseInteractiveStartupErrors);
                    }

                    //Migration after stage: from 2.2
                    if (options.UseMigrations)
                    {
                        await RunMigration(migrationContainer, MigrationStage.Finalize); 
                    }
                }

                //We can only do this after the migration
                await InstantiateSingletonServices(options.UseScheduler, options.UseUi);

                //Somehow language settings are not working (i.e de-DE, de-AT, de-CH are new for WPF and windows 10)
                SetSyncLocalizationCulture();

                //Do this after migration
                DeleteBackupDb();

                if (options.InitializePlugins)
                {
                    await InitializePlugins();
                }

                if (options.UseUi)
                {
                    //Sync activation - do this before warm up
                    var activationService = ComponentContainer.Resolve<ISolutionActivationService>();
                    await activationService.Activate();
                }

                //After activation scripts
                var manifestDataRequestManager = ComponentContainer.Resolve<IManifestDataRequestManager>();
                await manifestDataRequestManager.Initialize(platformType, options.SkipInitialManifestProcessing);

                //Some handling for ske, cause in ske it cant work in sk mode  was made in sk 2.4 (later set with event)
                _firstMetadataSyncFinishedService = ComponentContainer.Resolve<IFirstMetadataSyncFinishedService>();
                // Classic platforms mark the first metadata sync as finished right away. The reset
                // below comes after this call, so when ISyncVersionProvider reports a required
                // sync, the reset is the last of the two.
                if (platformType == CorePlatformType.Classic)
                {
                    await _firstMetadataSyncFinishedService.SetIsFirstMetadataSyncFinished();
                }

                var syncVersionProvider = ComponentContainer.Resolve<ISyncVersionProvider>();

                if(syncVersionProvider.GetIsSyncRequired())
                {
                    await _firstMetadataSyncFinishedService.ResetFirstMetadataSyncFinished();
                }

                //Local Service
                if (options.UseLocalDataService)
                {
                    await StartLocalService();
                }

                // The cache warm-up starts here in every case. Awaiting it is optional because
                // RunAsynchronousStartupTasks already catches and logs its errors.
                var task = RunAsynchronousStartupTasks();
                if (options.WaitForAsynchronousStartupTasks)
                {
                    await task;
                }
                else
                {
                    task.DoNotAwait(LogWrapper);
                }

                _initialized = true;
            }
            catch (Exception e)
            {
                LogWrapper.Error(e, "Unexpected error on sync startup.");
            }
        }

        /// <summary>
        /// Returns an already completed task. Uploads start only when UseUploads is set, while
        /// binary downloads always start. Errors are logged rather than thrown, except the
        /// InvalidOperationException for a missing Initialize.
        /// </summary>
        public Task Start(LoaderStartupOptions options)
        {
            if (!_initialized)
            {
                throw new InvalidOperationException("Initialize needs to be called first.");
            }

            try
            {
                if (options.UseUploads)
                {
                    //After activation
                    _uploadService = ComponentContainer.Resolve<IUploadService>();
                    _uploadService.StartUploadTimer();
                }

                var binaryDownloadService = ComponentContainer.Resolve<IBinaryDownloadService>();
                binaryDownloadService.StartDownload();
            }
            catch (Exception e)
            {
                LogWrapper.Error(e, "Unexpected error on sync startup.");
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true when no local host was started, or when it ended within 3000 ms of
        /// cancellation. Returns false on a timeout or any exception. Clearing _initialized stops
        /// Start from running again without a new Initialize.
        /// </summary>
        public bool Shutdown()
        {
            try
            {
                var serviceHandlerStopped = true;
                _uploadService?.StopUploadTimer();

                if (_serviceHandlerTask != null)
                {
                    _serviceHandlerCancellationTokenSource.Cancel();
                    serviceHandlerStopped = _serviceHandlerTask.Wait(3000);
                }

                _initialized = false;

                return serviceHandlerStopped;
            }
            catch (Exception e)
            {
                LogWrapper.Error(e);

                return false;
            }
        }

        private async Task RunMigration(MigrationContainer migrationContainer, MigrationStage stage)
        {
            var migrationOrchestrator = migrationContainer.Instance.Resolve<IMigrationOrchestrator>();
            await migrationOrchestrator.Migrate(stage);
        }

        /// <summary>
        /// Registers the default modules and the command-line settings instance through one
        /// PopulateBuilder call. The caller's extra action is passed in a second call when it is
        /// not null, and only then is ComponentContainer built.
        /// </summary>
        private void InitializeContainerRegistration(Action<ContainerBuilder> additionalPopulateAction)
        {
            IRegistrationOrchestrator orchestrator = new RegistrationOrchestrator();
           
            orchestrator.PopulateBuilder(builder =>
            {
                //UI depending modules
                builder.RegisterModule<WindowsAuthenticationModule>();
                builder.RegisterModule<CustomAuthenticationModule>();
                builder.RegisterModule<SyncUiModule>();

                //Other modules - preconfigured in component context - configuration changes are handled by
                builder.RegisterModule<PluginModule>();
                builder.RegisterModule<ActivationModule>();
                builder.RegisterModule<ManifestModule>();

                //Instances
                builder.RegisterInstance(CommandLineSettingsProvider.Instance.CommandLineSettings);
            });

            if (additionalPopulateAction != null)
            {
                orchestrator.PopulateBuilder(additionalPopulateAction);
            }

            ComponentContainer = orchestrator.BuildContainer();
        }

        /// <summary>
        /// Binds a Kestrel host to localhost on the port from the user context and hands it the
        /// Autofac container as a singleton, so Startup can resolve sync services from it. RunAsync
        /// is not awaited: the host keeps running in _serviceHandlerTask until Shutdown cancels the
        /// token.
        /// </summary>
        private async Task StartLocalService()
        {
            var localServiceContextProvider = ComponentContainer.Resolve<ILocalServiceContextProvider>();
            var context = await localServiceContextProvider.GetUserContext();

            _webHost = new WebHostBuilder()
                .ConfigureServices(c =>
                {
                    c.AddSingleton(ComponentContainer);
                })
                .UseKestrel()
                .UseContentRoot(Directory.GetCurrentDirectory())
                .UseUrls($"http://localhost:{context.Port}/")
                .UseStartup<Startup>()
                .Build();

            _serviceHandlerCancellationTokenSource = new CancellationTokenSource();
            _serviceHandlerTask = _webHost.RunAsync(_serviceHandlerCancellationTokenSource.Token);
        }

        /// <summary>
        /// The resolved objects are discarded; the calls only make the container construct these
        /// services now rather than on first use. IServiceConfiguration is always created, the
        /// schedulers and health-check timer only with scheduling, and the view-model locator only
        /// with UI.
        /// </summary>
        private async Task InstantiateSingletonServices(bool useScheduling, bool useUi)
        {
            ComponentContainer.Resolve<IServiceConfiguration>();

            if (useScheduling)
            {
                //Auto sync timer
                ComponentContainer.Resolve<SyncScheduler>();
                ComponentContainer.Resolve<CacheCleanupScheduler>();

                //Health checker 
                var healthChecker = ComponentContainer.Resolve<IHealthChecker>();
                await healthChecker.StartTimer();
            }

            if (useUi)
            {
                //UI only
                ComponentContainer.Resolve<ViewModelLocator>();
            }
        }

        private void SetSyncLocalizationCulture()
        {
            // Copies the current UI culture into the generated resource class, so SyncResources
            // strings are looked up in that culture.
            Properties.SyncResources.Culture = CultureInfo.CurrentUICulture;
        }

        private void DeleteBackupDb()
        {
            // Picks the backup variant from the same factory that provides the primary database
            // file provider and deletes its file.
            var dbFileProviderFactory = ComponentContainer.Resolve<Func<DbFileProviderType, IDbFileProvider>>();
            var backupDbProvider = dbFileProviderFactory(DbFileProviderType.Backup);
            backupDbProvider.DeleteFile();
        }

        private Task RunAsynchronousStartupTasks()
        {
            // Task.Run moves the cache warm-up to the thread pool. The catch means the returned
            // task does not fault from PrepareCaches errors.
            return Task.Run(async () =>
            {
                try
                {
                    await PrepareCaches();
                }
                catch (Exception e)
                {
                    LogWrapper.Error(e);
                }
            });
        }

        private async Task PrepareCaches()
        {
            var applicationInfo = ComponentContainer.Resolve<IApplicationInfo>();

            // Only clients in local-cache mode load the library's tags; all others skip this
            // warm-up.
            if (applicationInfo.ModeWithLocalCache)
            {
                var offlineTagService = ComponentContainer.Resolve<IOfflineTagService>();
                await offlineTagService.GetAllTagsInLibrary();
            }
        }

        /// <summary>
        /// Ends the process with exit code 1, after an error box when interactive messages are on.
        /// This happens when the configuration file path is empty or missing on disk, or when the
        /// active endpoint is null or has no server endpoint. Example: a null endpoint gives null
        /// == false, which is false, so the method does not return early and exits.
        /// </summary>
        private void EndProcessIfNoServiceConfig(MigrationContainer migrationContainer, bool useInteractiveMessages)
        {
            var serviceConfiguration = migrationContainer.Instance.Resolve<IServiceConfiguration>();
            var fileSystem = migrationContainer.Instance.Resolve<IFileSystem>();

            if (string.IsNullOrEmpty(serviceConfiguration.ConfigurationFileDirectory) || !fileSystem.File.Exists(serviceConfiguration.ConfigurationFileDirectory))
            {
                if (useInteractiveMessages)
                {
                    MessageBox.Show(Properties.SyncResources.Error_Message_RemoteServiceConfig_NotFound, Properties.SyncResources.Sync_MessageBox_GenericTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                Environment.Exit(1);
            }

            var activeServerEndpoint = serviceConfiguration.GetActiveServerEndpoint();

            if (activeServerEndpoint?.HasNoServerEndpoint == false)
            {
                return;
            }

            if (useInteractiveMessages)
            {
                MessageBox.Show(Properties.SyncResources.Error_Message_ActiveServerEndpoint_NotFound, Properties.SyncResources.Sync_MessageBox_GenericTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            Environment.Exit(1);
        }

        /// <summary>
        /// Plugins are registered for metadata connection mode only after a first full sync has
        /// completed. Any failure is downgraded to an info log entry, and initialization continues.
        /// </summary>
        private async Task InitializePlugins()
        {
            try
            {
                var syncFileManager = ComponentContainer.Resolve<ISyncFileManager>();

                if (await syncFileManager.FirstFullSyncCompleted())
                {
                    var pluginService = ComponentContainer.Resolve<IPluginService>();
                    await pluginService.RegisterPluginsForFolders(ConnectionMode.Metadata); 
                }
            }
            catch (Exception)
            {
                LogWrapper.Info("Unable to preheat plugins while initializing. Plugins might take longer to load the first time on accessing.");
            }            
        }
    }
}
