/*
 * Picks the view model shown in the sync window and shows tray balloons, reacting to sync-state,
 * upload and window events. The constructor wraps each hosted view model in a Lazy, so each one is
 * built on first use and reused after that. It shows the default view at once and subscribes the
 * handlers. Upload events follow one path: enqueue events gather paths and start a delayed action.
 * That action runs on the UI thread, lists the paths in the save-progress view and completes a
 * TaskCompletionSource. Upload-finished handlers wait on it before removing items. Sync-state
 * changes go through one switch that sets CurrentHostedControlViewModel and may pop up the window
 * near the tray icon.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using H.NotifyIcon;
using caltevia.Common.Core;
using caltevia.Common.Core.Async;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.AccessContracts;
using caltevia.empower.DataClient.AccessContracts.Dispatchers;
using caltevia.empower.DataClient.AccessContracts.Service;
using caltevia.empower.DataClient.Common;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.RESTAccess.AutoDiscovery;
using Caltevia.Empower.DataClient.RESTAccess.SyncQueuing;
using Caltevia.Empower.DataClient.RESTAccess.Token;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.EventHandlers;
using Caltevia.Empower.DataClient.Shared.Model.FileUpload;
using Caltevia.Empower.DataClient.Shared.Model.SyncState;
using Caltevia.Empower.DataClient.Shared.SyncState;
using Caltevia.Empower.DataClient.Sync.Events;
using Caltevia.Empower.DataClient.Sync.UI;
using Caltevia.Empower.DataClient.Sync.ViewModels;
using caltevia.empower.UI.Common.Branding;
using Newtonsoft.Json;
using Polly;

namespace Caltevia.Empower.DataClient.Sync.IoC
{
    public class ViewModelLocator : ObservableObject
    {
        /// <summary>
        /// How long, in milliseconds, every enqueued, finished or failed balloon stays on screen.
        /// </summary>
        private const int MESSAGE_NOTIFICATION_DISPLAY_LENGTH_IN_MS = 3000;

        /// <summary>
        /// Each Lazy field below builds its view model on the first read of Value and returns that
        /// same instance on every later read. A view switched away from and back to keeps its
        /// earlier state.
        /// </summary>
        private readonly Lazy<UserNotValidProblemControlViewModel> _userNotValidProblemControlViewModel;

        private readonly Lazy<AuthorizationProblemControlViewModel> _authorizationProblemControlViewModel;

        private readonly Lazy<TrustProblemControlViewModel> _trustProblemControlViewModel;

        private readonly Lazy<UnauthorizedControlViewModel> _unauthorizedControlViewModel;

        /// <summary>
        /// Typed as the base class because the constructor fills it with one of two concrete view
        /// models, depending on the application mode.
        /// </summary>
        private readonly Lazy<HostedControlBaseViewModel> _defaultControlViewModel;

        private readonly Lazy<DirectoryNotFoundControlViewModel> _directoryNotFoundControlViewModel;

        private readonly Lazy<GeneralProblemControlViewModel> _generalProblemControlViewModel;

        private readonly Lazy<HarddriveProblemControlViewModel> _harddriveProblemControlViewModel;

        private readonly Lazy<MissingConfigurationViewModel> _missingConfigurationViewModel;

        private readonly Lazy<NetworkProblemControlViewModel> _networkProblemControlViewModel;

        private readonly Lazy<SaveProgressControlViewModel> _saveProgressControlViewModel;

        private readonly IServiceConfiguration _svcConfig;

        private readonly Lazy<SyncNotStartedViewModel> _syncNotStartedViewModel;

        private readonly Lazy<SyncRunningControlViewModel> _syncRunningControlViewModel;

        private readonly Lazy<SyncSettingsViewModel> _syncSettingsViewModel;

        private readonly Lazy<SyncLoggedInControlViewModel> _syncLoggedInControlViewModel;

        private readonly Lazy<SyncViewModel> _syncViewModel;

        private readonly Lazy<LoggedOutViewModel> _loggedOutViewModel;

        private readonly Lazy<SyncLoggedOutControlViewModel> _syncLoggedOutControlViewModel;

        private readonly Lazy<SyncUploadsFailedWarningControlViewModel> _syncUploadsFailedWarningControlViewModel;

        private readonly Lazy<WaitingForSyncTicketControlViewModel> _waitingForSyncTicketControlViewModel;

        private readonly ILogWrapper _logWrapper;

        private readonly Lazy<FirstSyncFinishedViewModel> _firstSyncFinishedViewModel;

        private readonly Lazy<CustomAuthenticationProblemViewModel> _foreignAuthorizationViewModel;

        private readonly IFileSystem _fileSystem;

        private readonly IRegisterSyncStateEvents _registerSyncStateEvents;

        private readonly SharedCommandProvider _sharedCommandProvider;

        private readonly IRegisterUploadEvents _registerUploadEvents;

        private readonly IBrandingColorProvider _brandingColorProvider;

        private readonly ITokenHandler _tokenHandler;

        private readonly IRegisterSyncUiEvents _registerSyncUiEvents;

        private readonly IRaiseSyncUiEvents _raiseSyncUiEvents;

        private readonly IStringAnonymizer _stringAnonymizer;

        /// <summary>
        /// Guards _enqueuedPaths, which enqueue handlers fill and the UI-thread balloon callback
        /// reads and clears.
        /// </summary>
        private readonly object _enqueuedPathsLockObject = new object();

        /// <summary>
        /// Guards the swap of _enqueueCompletionSource in HandleUploadEnqueued. It is separate from
        /// the paths lock, so creating a new source never waits on the UI-thread callback.
        /// </summary>
        private readonly object _taskCompletionSourceLockObject = new object();

        /// <summary>
        /// Paths from enqueue events that the save-progress view has not listed yet. The list is
        /// emptied each time ShowSaveEnqueuedMessage publishes it.
        /// </summary>
        private readonly List<string> _enqueuedPaths = new List<string>();

        /// <summary>
        /// Backing field of CurrentHostedControlViewModel. SyncWindowVisibilityChanged reads it
        /// directly.
        /// </summary>
        private HostedControlBaseViewModel _currentHostedControlViewModel;

        /// <summary>
        /// Dispatcher of the thread that ran the constructor. All changes to the hosted view and to
        /// the upload list are marshalled onto it.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        /// <summary>
        /// Started on every enqueue event. Its callback, ShowSaveEnqueuedMessage, publishes every
        /// path gathered by the time it runs.
        /// </summary>
        private readonly DelayedOneTimeAction _delayedSaveEnqueuedBalloonTip;

        /// <summary>
        /// Completed by ShowSaveEnqueuedMessage once a batch is listed. HandleUploadFinished awaits
        /// it, so an item is removed only after it has been added. A new instance is made only when
        /// the previous one has completed.
        /// </summary>
        private TaskCompletionSource<bool> _enqueueCompletionSource;

        private readonly Lazy<CleanupRequestViewModel> _cleanupRequestViewModel;

        private readonly Lazy<ClearLocalCacheRequestViewModel> _clearLocalCacheRequestViewModel;

        private readonly Lazy<ClearLocalCacheRunningControlViewModel> _clearLocalCacheRunningControlViewModel;

        private readonly Lazy<ExitRequestViewModel> _confirmExitRequestViewModel;

        private readonly Lazy<ExitRunningViewModel> _exitViewModel;

        /// <summary>
        /// The dependencies that are not kept in fields reach their view models only through the
        /// Lazy factory closures below. These are the registry accessor, endpoint checker,
        /// index-service factory, auto discovery, user dispatcher, progress events, ticket handler
        /// and application info. They are used only when a view model is first created.
        /// </summary>
        public ViewModelLocator(
            IServiceConfiguration serviceConfiguration,
            ILogWrapper logWrapper,
            IFileSystem fileSystem,
            IUserDispatcher userDispatcher,
            IRegisterSyncStateEvents registerSyncStateEvents,
            IRaiseSyncStateEvents raiseSyncStateEvents,
            SharedCommandProvider sharedCommandProvider,
            IWebEndpointChecker webEndpointChecker,
            Func<DbFileProviderType, ISyncIndexService> createSyncIndexService,
            IAutoDiscovery autoDiscovery,
            IRegistryAccessor registryAccessor,
            IRegisterUploadEvents registerUploadEvents,
            IBrandingColorProvider brandingColorProvider,
            ITokenHandler tokenHandler,
            IRegisterSyncProgressEvents registerSyncProgressEvents,
            IRegisterSyncUiEvents registerSyncUiEvents,
            IRaiseSyncUiEvents raiseSyncUiEvents,
            ITicketHandler ticketHandler,
            IApplicationInfo applicationInfo,
            IStringAnonymizer stringAnonymizer)
        {
            _svcConfig = serviceConfiguration;
            _logWrapper = logWrapper;
            _fileSystem = fileSystem;
            _registerSyncStateEvents = registerSyncStateEvents;
            _sharedCommandProvider = sharedCommandProvider;
            _registerUploadEvents = registerUploadEvents;
            _brandingColorProvider = brandingColorProvider;
            _tokenHandler = tokenHandler;
            _registerSyncUiEvents = registerSyncUiEvents;
            _raiseSyncUiEvents = raiseSyncUiEvents;
            _stringAnonymizer = stringAnonymizer;

            // ModeWithLocalCache decides the default view once, for the lifetime of this object.
            // When true, the local-cache DefaultControlViewModel is used; when false, the
            // lightweight OnlineModeViewModel is used.
            _defaultControlViewModel =
                applicationInfo.ModeWithLocalCache ?
                    new Lazy<HostedControlBaseViewModel>(() =>
                        new DefaultControlViewModel(
                            _sharedCommandProvider.SyncCommand,
                            registryAccessor,
                            _svcConfig,
                            _logWrapper,
                            fileSystem,
                            _registerSyncUiEvents,
                            _stringAnonymizer))
                    :
                    new Lazy<HostedControlBaseViewModel>(() =>
                        new OnlineModeViewModel(_logWrapper));
            // The network, harddrive, general, trust, user-not-valid, unauthorized and
            // directory-not-found views all bind to the same SyncCommand object from the shared
            // provider.
            _networkProblemControlViewModel = new Lazy<NetworkProblemControlViewModel>(() => new NetworkProblemControlViewModel(_sharedCommandProvider.SyncCommand, _sharedCommandProvider.StartDiagnoseToolCommand));
            _harddriveProblemControlViewModel = new Lazy<HarddriveProblemControlViewModel>(() => new HarddriveProblemControlViewModel(_sharedCommandProvider.SyncCommand));
            _generalProblemControlViewModel = new Lazy<GeneralProblemControlViewModel>(() => new GeneralProblemControlViewModel(_sharedCommandProvider.SyncCommand));
            _syncRunningControlViewModel = new Lazy<SyncRunningControlViewModel>(() => new SyncRunningControlViewModel(registerSyncProgressEvents, _logWrapper));
            _missingConfigurationViewModel = new Lazy<MissingConfigurationViewModel>(() => new MissingConfigurationViewModel(_sharedCommandProvider.OpenConfigurationFolderCommand, _sharedCommandProvider.SyncCommand));

            // The last argument is the negated local-cache flag. When ModeWithLocalCache is false,
            // the sync and settings view models receive true.
            _syncViewModel = new Lazy<SyncViewModel>(() =>
                new SyncViewModel(_sharedCommandProvider, _svcConfig, _logWrapper, raiseSyncStateEvents, registerSyncStateEvents, !applicationInfo.ModeWithLocalCache));
            _syncSettingsViewModel = new Lazy<SyncSettingsViewModel>(() =>
                new SyncSettingsViewModel(
                    _sharedCommandProvider.ExitApplicationCommand,
                    _sharedCommandProvider.LogsCommand,
                    _sharedCommandProvider.SyncFromScratchCommand,
                    _sharedCommandProvider.FullApplicationResetRestartRequestCommand,
                    _sharedCommandProvider.ClearLocalCacheRequestCommand,
                    _svcConfig,
                    webEndpointChecker,
                    createSyncIndexService,
                    _logWrapper,
                    raiseSyncStateEvents,
                    registerSyncStateEvents,
                    registerSyncUiEvents,
                    autoDiscovery,
                    !applicationInfo.ModeWithLocalCache));
            _syncLoggedInControlViewModel = new Lazy<SyncLoggedInControlViewModel>(() => new SyncLoggedInControlViewModel(_sharedCommandProvider.SignOutCommand, userDispatcher, _logWrapper));
            _syncLoggedOutControlViewModel = new Lazy<SyncLoggedOutControlViewModel>(() => new SyncLoggedOutControlViewModel(_sharedCommandProvider.SyncFromScratchCommand));
            _syncUploadsFailedWarningControlViewModel = new Lazy<SyncUploadsFailedWarningControlViewModel>(() => new SyncUploadsFailedWarningControlViewModel(_sharedCommandProvider.OpenFailedUploadsFolderCommand));

            _authorizationProblemControlViewModel =
                new Lazy<AuthorizationProblemControlViewModel>(() => new AuthorizationProblemControlViewModel(_sharedCommandProvider.SyncCommand, _sharedCommandProvider.OpenConfigurationFolderCommand));
            _syncNotStartedViewModel = new Lazy<SyncNotStartedViewModel>(() => new SyncNotStartedViewModel(_sharedCommandProvider.SyncCommand, registryAccessor));
            _directoryNotFoundControlViewModel = new Lazy<DirectoryNotFoundControlViewModel>(() => new DirectoryNotFoundControlViewModel(_sharedCommandProvider.SyncCommand, _svcConfig));
            _unauthorizedControlViewModel = new Lazy<UnauthorizedControlViewModel>(() => new UnauthorizedControlViewModel(_sharedCommandProvider.SyncCommand));
            _saveProgressControlViewModel = new Lazy<SaveProgressControlViewModel>(() => new SaveProgressControlViewModel(_logWrapper));
            _firstSyncFinishedViewModel = new Lazy<FirstSyncFinishedViewModel>(() => new FirstSyncFinishedViewModel(_logWrapper, raiseSyncUiEvents));
            _trustProblemControlViewModel = new Lazy<TrustProblemControlViewModel>(() => new TrustProblemControlViewModel(_sharedCommandProvider.SyncCommand));
            _userNotValidProblemControlViewModel = new Lazy<UserNotValidProblemControlViewModel>(() => new UserNotValidProblemControlViewModel(_sharedCommandProvider.SyncCommand));
            _loggedOutViewModel = new Lazy<LoggedOutViewModel>(() => new LoggedOutViewModel(_sharedCommandProvider.SyncFromScratchCommand));
            // A Lazy with no factory creates the view model through its public parameterless
            // constructor when first read.
            _foreignAuthorizationViewModel = new Lazy<CustomAuthenticationProblemViewModel>();

            _cleanupRequestViewModel = new Lazy<CleanupRequestViewModel>(() => new CleanupRequestViewModel(_sharedCommandProvider.FullApplicationResetRestartCommand, _sharedCommandProvider.FullApplicationResetCancelCommand));
            _clearLocalCacheRequestViewModel = new Lazy<ClearLocalCacheRequestViewModel>(() => new ClearLocalCacheRequestViewModel(_sharedCommandProvider.ClearLocalCacheCommand, _sharedCommandProvider.ClearLocalCacheCancelCommand));
            // Built like the previous one, through the parameterless constructor, so it gets no
            // commands from the shared provider.
            _clearLocalCacheRunningControlViewModel = new Lazy<ClearLocalCacheRunningControlViewModel>();
            _waitingForSyncTicketControlViewModel = new Lazy<WaitingForSyncTicketControlViewModel>(() => new WaitingForSyncTicketControlViewModel(ticketHandler));
            _confirmExitRequestViewModel = new Lazy<ExitRequestViewModel>(() => new ExitRequestViewModel(_sharedCommandProvider.ConfirmExitCommand, _sharedCommandProvider.ConfirmCancelCommand));
            _exitViewModel = new Lazy<ExitRunningViewModel>(() => new ExitRunningViewModel(_sharedCommandProvider.ExitCommand));

            // Reads Value at once, so the default view model is created here and the window has
            // content before any event arrives.
            CurrentHostedControlViewModel = _defaultControlViewModel.Value;
            // Subscriptions are made after the default view is set. A state change raised during
            // construction would then only replace it.
            _registerSyncStateEvents.SyncStateChanged += OnSyncStateChanged;
            _registerSyncUiEvents.FirstSyncFinishedViewDismissed += ShowDefaultViewModel;
            _registerSyncUiEvents.SecretFunctionsVisibilityChanged += OnSecretFunctionsRequest;
            _registerSyncUiEvents.SyncWindowVisibilityChanged += SyncWindowVisibilityChanged;
            // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread. The
            // locator therefore has to be built on the UI thread for the later BeginInvoke and
            // Invoke calls to reach the window.
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Waits 500 ms after Start before calling ShowSaveEnqueuedMessage. It is handed the
            // synchronization context that is current at construction.
            _delayedSaveEnqueuedBalloonTip = new ThreadingTimerDelayedOneTimeAction(TimeSpan.FromMilliseconds(500), ShowSaveEnqueuedMessage, SynchronizationContext.Current);

            // Hooks the four upload handlers once. Nothing shown here detaches them.
            RegisterUploadEvents(registerUploadEvents);
            // The branding lookup is async and not awaited, so the constructor returns before the
            // colour is applied. Failures go to the log wrapper passed to DoNotAwait.
            SetBrandingColor().DoNotAwait(logWrapper);
        }

        /// <summary>
        /// Sets the current window content to default if the user closed the window and the content isn't the upload content.
        /// This ensures that the upload content is shown when the user reopens the window while uploads are still running.
        /// </summary>
        private void SyncWindowVisibilityChanged(bool isVisible)
        {
            try
            {
                // Opening the window changes nothing. Only closing it may reset the content.
                if (isVisible)
                {
                    return;
                }

                // Collapsing goes through OnSyncStateChanged with a NotRunningNoError
                // notification, whose switch case hosts the default view. That handler marshals
                // onto the UI thread with Invoke, so this works from any calling thread.
                if (_currentHostedControlViewModel.ShouldBeCollapsedOnWindowClosed)
                {
                    OnSyncStateChanged(this, new SyncStateChangeNotification(SyncState.NotRunningNoError, false, 0));
                }
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        private void OnSecretFunctionsRequest(bool isActivated)
        {
            try
            {
                // Reading Value creates the settings view model if it does not exist yet, so the
                // flag is kept even if settings were never opened.
                _syncSettingsViewModel.Value.AreSecretFunctionsVisible = isActivated;
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        private void RegisterUploadEvents(IRegisterUploadEvents registerUploadEvents)
        {
            registerUploadEvents.UploadEnqueued += HandleUploadEnqueued;
            registerUploadEvents.UploadStarted += HandleUploadStarted;
            registerUploadEvents.UploadFinished += HandleUploadFinished;
            registerUploadEvents.UploadFailed += HandleUploadFailed;
        }

        /// <summary>
        /// Bound by the window. Every set raises PropertyChanged, even when the same instance is
        /// assigned again.
        /// </summary>
        public HostedControlBaseViewModel CurrentHostedControlViewModel
        {
            get => _currentHostedControlViewModel;
            set
            {
                _currentHostedControlViewModel = value;
                // The property name is passed as a literal string, so it has to be changed
                // together with the property name.
                RaisePropertyChanged("CurrentHostedControlViewModel");
            }
        }

        /// <summary>
        /// Created on the first binding read and then shared.
        /// </summary>
        public SyncViewModel SyncViewModel
        {
            get => _syncViewModel.Value;
        }

        /// <summary>
        /// Unlike the Lazy-backed properties, each read of this getter constructs a new
        /// SyncControlViewModel with the stored dependencies. Two bindings to it get two separate
        /// instances.
        /// </summary>
        public SyncControlViewModel SyncControlViewModel
        {
            get => new SyncControlViewModel(
                _sharedCommandProvider.ExitApplicationCommand,
                _sharedCommandProvider.MinimizeSyncPopupCommand,
                _sharedCommandProvider.CloseMenuCommand,
                _logWrapper,
                _registerUploadEvents,
                _registerSyncUiEvents,
                _raiseSyncUiEvents,
                _registerSyncStateEvents,
                _svcConfig);
        }

        /// <summary>
        /// These properties expose the same Lazy instances that OnSyncStateChanged and the settings
        /// handler use. Binding to them shares state with the hosted views.
        /// </summary>
        public SyncSettingsViewModel SyncSettingsViewModel => _syncSettingsViewModel.Value;

        public SyncLoggedInControlViewModel SyncLoggedInControlViewModel => _syncLoggedInControlViewModel.Value;

        public SyncLoggedOutControlViewModel SyncLoggedOutControlViewModel => _syncLoggedOutControlViewModel.Value;

        public SyncUploadsFailedWarningControlViewModel SyncUploadsFailedWarningControlViewModel => _syncUploadsFailedWarningControlViewModel.Value;

        public ExitRunningViewModel ExitRunningViewModel => _exitViewModel.Value;

        private void ShowSaveEnqueuedMessage()
        {
            // Send is the highest dispatcher priority, so the batch is published ahead of queued
            // Background work such as the upload started, finished and failed callbacks.
            _dispatcher.BeginInvoke(
                DispatcherPriority.Send,
                new Action(
                    () =>
                    {
                        try
                        {
                            // The paths lock is held for the whole UI update. Enqueue handlers
                            // adding paths meanwhile wait, and their paths go into the next batch
                            // instead of being cleared unseen.
                            lock (_enqueuedPathsLockObject)
                            {
                                var content = new FancyBalloon();
                                // Snapshot of the gathered paths. With zero paths the balloon
                                // still shows a count of 0, and the loop neither switches views
                                // nor adds items.
                                var enqueuedPaths = _enqueuedPaths.ToList();
                                var balloonVM = new UploadStartedNotificationViewModel(enqueuedPaths.Count);
                                content.DataContext = balloonVM;
                                // When the app has no notify icon, the balloon is skipped and the
                                // paths are still listed below.
                                App.CurrentApp.NotifyIcon?.ShowCustomBalloon(
                                    content,
                                    PopupAnimation.Slide,
                                    MESSAGE_NOTIFICATION_DISPLAY_LENGTH_IN_MS);

                                foreach (var path in enqueuedPaths)
                                {
                                    // Assigned on every iteration, so any non-empty batch switches
                                    // the window to the save-progress view, even over an error
                                    // view.
                                    CurrentHostedControlViewModel = _saveProgressControlViewModel.Value;

                                    var vm = new SaveProgressItemViewModel();
                                    vm.Path = path;
                                    // Each enqueued path is treated as a directory expected to
                                    // hold a metadata.json describing the element being saved.
                                    var metaDataPath = Path.Combine(vm.Path, "metadata.json");
                                    if (File.Exists(metaDataPath))
                                    {
                                        string json;
                                        // FileShare.ReadWrite lets the file be read while another
                                        // handle still has it open for writing.
                                        using (var fs = new FileStream(metaDataPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                        using (var sr = new StreamReader(fs))
                                        {
                                            json = sr.ReadToEnd();
                                        }

                                        // Unreadable metadata gets the placeholder names, so the
                                        // rest of the batch is still listed and published.
                                        try
                                        {
                                            var metaData = JsonConvert.DeserializeObject<UploadFileMetadata>(json);
                                            vm.Name = metaData.ElementName;
                                            // FirstOrDefault leaves the type text null when
                                            // TypeNames is empty. A null TypeNames or null
                                            // metaData throws and falls into the catch below.
                                            vm.TypeString = metaData.TypeNames.FirstOrDefault();
                                        }
                                        catch (Exception ex)
                                        {
                                            _logWrapper.Error(ex);
                                            vm.Name = "Unknown File";
                                            vm.TypeString = "Unknown Type";
                                        }
                                    }
                                    else
                                    {
                                        vm.Name = "Unknown File";
                                        vm.TypeString = "Unknown Type";
                                    }

                                    // Matching is by exact path string. A path already listed from
                                    // an earlier batch is not added twice, which keeps one row per
                                    // upload directory.
                                    if (_saveProgressControlViewModel.Value.ItemsToUpload.All(i => i.Path != vm.Path))
                                    {
                                        _saveProgressControlViewModel.Value.ItemsToUpload.Add(vm);
                                    }
                                }

                                // Paths are cleared before the source is completed, so a throw
                                // from SetResult still leaves the batch emptied.
                                _enqueuedPaths.Clear();
                                _logWrapper.Trace("{0} Setting _enqueueCompletionSource result", GetHashCode());
                                // Releases every HandleUploadFinished call waiting on this source.
                                // Their Background-priority callbacks then find the items added
                                // above.
                                _enqueueCompletionSource.SetResult(true);
                            }
                        }
                        catch (Exception ex)
                        {
                            _logWrapper.Error(ex);
                        }
                    }));
        }

        /// <summary>
        /// Runs on whatever thread raises the event. It only records state; the UI work happens
        /// later in ShowSaveEnqueuedMessage. Exceptions are logged and rethrown to the raiser.
        /// </summary>
        private void HandleUploadEnqueued(UploadEnqueuedEventArguments arguments)
        {
            try
            {
                // Starting the delayed action before adding the paths is harmless, because its
                // callback runs only after the 500 ms delay and takes the same paths lock.
                _delayedSaveEnqueuedBalloonTip.Start();
                lock (_taskCompletionSourceLockObject)
                {
                    // We need a new task completion source only if the previous one is completed.
                    // Otherwise the already running tasks would wait for the new task completion source.
                    if (_enqueueCompletionSource == null || _enqueueCompletionSource.Task?.IsCompleted != false)
                    {
                        _logWrapper.Trace("{0} _enqueueCompletionSource initialized", GetHashCode());
                        _enqueueCompletionSource = new TaskCompletionSource<bool>();
                    }
                }

                lock (_enqueuedPathsLockObject)
                {
                    // Appends every path of the event, duplicates included.
                    // ShowSaveEnqueuedMessage drops repeats when it lists them.
                    _enqueuedPaths.AddRange(arguments.EnqueuedPaths);
                }
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Handler for the dismissal of the first-sync-finished view. It goes back to the default
        /// view whatever is currently hosted.
        /// </summary>
        private void ShowDefaultViewModel()
        {
            try
            {
                CurrentHostedControlViewModel = _defaultControlViewModel.Value;
            }
            catch (Exception ex)
            {
                _logWrapper?.Error(ex);
            }
        }

        private void HandleUploadStarted(UploadSyncStateEventArguments arguments)
        {
            try
            {
                // Only queues the work and returns at once. The lookup runs later on the UI
                // thread, after any Send-priority balloon callback already queued.
                _dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(
                        () =>
                        {
                            try
                            {
                                // vm can be null when parallel threads enque uploads. The first thread enqueues all paths and starts the upload, 
                                // so the uploads for the other threads are already started. The delayed task that shows the balloon for the
                                // enqueued uploads doesn't publish the paths for the other threads until it is executed. This would lead to the 
                                // situation that the upload started notification is fired for an unknown path.
                                var vm = _saveProgressControlViewModel.Value.ItemsToUpload.FirstOrDefault(c => c.Path == arguments.Path);
                                // No match means the item is not listed yet, as the comment above
                                // explains, and the started flag for it is dropped.
                                if (vm != null)
                                {
                                    vm.IsUploading = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                _logWrapper.Error(ex);
                            }
                        }));
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Parses the configured colour string with the WPF ColorConverter. Only a FormatException
        /// falls back to the default string; other exceptions end the task and reach the DoNotAwait
        /// logging.
        /// </summary>
        private async Task SetBrandingColor()
        {
            Color brandingColor;

            try
            {
                var colorString = await _brandingColorProvider.GetBrandingColorString();
                // Accepts the formats ColorConverter knows, such as named colours or hex like
                // #FF8800. A string it cannot parse throws FormatException.
                brandingColor = (Color)ColorConverter.ConvertFromString(colorString);
            }
            catch (FormatException ex)
            {
                _logWrapper.Warn(ex, "Branding color in settings is not a valid color. Default color will be applied instead.");
                var colorString = await _brandingColorProvider.GetDefaultBrandingColorString();
                // The default string is parsed without a catch, so an unparseable default escapes
                // this method.
                brandingColor = (Color)ColorConverter.ConvertFromString(colorString);
            }

            // Both branding keys receive the same Color value.
            BrandingResource.Set("empowerOrangeColor", brandingColor, true);
            BrandingResource.Set("empowerOrangeBrush", brandingColor, true);
        }

        /// <summary>
        /// An async void event handler: the outer try keeps exceptions from the await and the
        /// dispatcher call in the log instead of reaching the raising thread.
        /// </summary>
        private async void HandleUploadFinished(UploadSyncStateEventArguments arguments)
        {
            try
            {
                // Waits until the save-progress view has listed the current batch, so the lookup
                // below can find this path.
                await _enqueueCompletionSource.Task;

                // Awaiting the DispatcherOperation makes the handler finish only after the
                // UI-thread work is done.
                await _dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(
                        () =>
                        {
                            try
                            {
                                _logWrapper.Trace("BeginInvoke entered");
                                // Looked up on the UI thread, which alone changes the list.
                                var vmToRemove = _saveProgressControlViewModel.Value.ItemsToUpload.FirstOrDefault(c => c.Path == arguments.Path);
                                // Nothing listed for this path means no balloon, no view change
                                // and no directory deletion.
                                if (vmToRemove == null)
                                {
                                    return;
                                }

                                var content = new FancyBalloon();
                                // The balloon uses the name read from metadata.json, or the
                                // placeholder name when it could not be read.
                                var balloonVM = new UploadFinishedNotificationViewModel(vmToRemove.Name);
                                content.DataContext = balloonVM;
                                App.CurrentApp.NotifyIcon?.ShowCustomBalloon(
                                    content,
                                    PopupAnimation.Slide,
                                    MESSAGE_NOTIFICATION_DISPLAY_LENGTH_IN_MS);

                                _saveProgressControlViewModel.Value.ItemsToUpload.Remove(vmToRemove);

                                // When the last pending item finishes, the window returns to the
                                // default view. HostViewModelIfNoUploadIsPending relies on this
                                // list being empty.
                                if (_saveProgressControlViewModel.Value.ItemsToUpload.Count == 0)
                                {
                                    CurrentHostedControlViewModel = _defaultControlViewModel.Value;
                                }

                                // The upload directory is removed only after a successful upload,
                                // in the background. Failed uploads keep their directory.
                                RemoveUploadDirectory(arguments.Path).DoNotAwait(_logWrapper);
                            }
                            catch (Exception ex)
                            {
                                _logWrapper.Error(ex);
                            }
                        }));
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        /// <summary>
        /// Deletes a directory and its contents on a thread-pool thread, so the UI thread never
        /// waits on disk retries.
        /// </summary>
        private Task RemoveUploadDirectory(string path)
        {
            return Task.Run(() =>
            {
                // Polly retries only IOException, up to 20 more times at a fixed 500 ms, for one
                // first try plus 20 retries and about 10 s of waiting. After the last retry the
                // IOException ends the task. Other exceptions are not retried.
                Policy.Handle<IOException>()
                    .WaitAndRetry(
                        20,
                        retryAttempt => TimeSpan.FromMilliseconds(500),
                        (exception, timespan, retryCount, context) =>
                            _logWrapper.Warn(exception, "Remove directory retry no {0}.", retryCount))
                    .Execute(() =>
                    {
                        // The existence check makes a retry after a partial delete, or a call for
                        // a missing directory, finish without error.
                        if (_fileSystem.Directory.Exists(path))
                        {
                            _fileSystem.Directory.Delete(path, true);
                        }
                    });
            });
        }

        /// <summary>
        /// Unlike HandleUploadFinished, this handler does not await the enqueue completion source.
        /// A failure reported before the batch is listed finds no item, and no balloon is shown.
        /// </summary>
        private void HandleUploadFailed(UploadSyncStateEventArguments arguments)
        {
            try
            {
                _dispatcher.BeginInvoke(
                    DispatcherPriority.Background,
                    new Action(
                        () =>
                        {
                            // The lookup runs on the UI thread, where the list is changed, but
                            // before the inner try. An exception here is not caught by that try.
                            var vmToRemove = _saveProgressControlViewModel.Value.ItemsToUpload.FirstOrDefault(c => c.Path == arguments.Path);
                            try
                            {
                                if (vmToRemove == null)
                                {
                                    return;
                                }

                                var content = new FancyBalloon();
                                var balloonVM = new UploadFailedNotificationViewModel(vmToRemove.Name);
                                content.DataContext = balloonVM;
                                App.CurrentApp.NotifyIcon?.ShowCustomBalloon(
                                    content,
                                    PopupAnimation.Slide,
                                    MESSAGE_NOTIFICATION_DISPLAY_LENGTH_IN_MS);

                                _saveProgressControlViewModel.Value.ItemsToUpload.Remove(vmToRemove);

                                // As in the finished handler, the last removed item sends the
                                // window back to the default view.
                                if (_saveProgressControlViewModel.Value.ItemsToUpload.Count == 0)
                                {
                                    CurrentHostedControlViewModel = _defaultControlViewModel.Value;
                                }
                            }
                            catch (Exception ex)
                            {
                                _logWrapper.Error(ex);
                            }
                        }));
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Maps each sync state to a hosted view and, for most error states, may pop up the window.
        /// Called from event raisers and from SyncWindowVisibilityChanged.
        /// </summary>
        private void OnSyncStateChanged(object sender, ISyncStateChangeNotification notificationMessage)
        {
            try
            {
                TaskbarIcon notifyIcon = null;
                // The tray icon is looked up only for a non-local active endpoint. With a local
                // endpoint it stays null, so ShowCurrentHostedControl never pops up the window.
                if (!_svcConfig.GetActiveServerEndpoint(ConfigCacheMode.None).IsLocal)
                {
                    // FindResource throws when the resource is missing, and the outer catch logs
                    // it before any view change.
                    notifyIcon = (TaskbarIcon)Application.Current.FindResource("NotifyIcon");
                }

                // Invoke is synchronous: the caller blocks until the UI thread has run the switch.
                // Called from the UI thread, it runs directly.
                _dispatcher.Invoke(() =>
                {
                    switch (notificationMessage.SyncState)
                    {
                        case SyncState.NotRunningNoError:
                            // Replaces the hosted view unconditionally, even the save-progress
                            // view while items are still pending.
                            CurrentHostedControlViewModel = _defaultControlViewModel.Value;
                            break;

                        case SyncState.StoppedWaitingForTicket:
                            CurrentHostedControlViewModel = _waitingForSyncTicketControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningNetworkWarning:
                            // A network warning keeps the save-progress view while uploads are
                            // pending, and the popup may still be shown.
                            HostViewModelIfNoUploadIsPending(_defaultControlViewModel.Value);
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningNetworkError:
                            CurrentHostedControlViewModel = _networkProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningTrustProblem:
                            CurrentHostedControlViewModel = _trustProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningHarddriveError:
                            CurrentHostedControlViewModel = _harddriveProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningGeneralError:
                            CurrentHostedControlViewModel = _generalProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningAuthorizationError:
                            CurrentHostedControlViewModel = _authorizationProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.NotRunningNoValidUser:
                            CurrentHostedControlViewModel = _userNotValidProblemControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            // The token is deleted after the view is switched and the popup is
                            // requested.
                            _tokenHandler.DeleteToken();
                            break;

                        case SyncState.NotRunningUnauthorizedError:
                            CurrentHostedControlViewModel = _unauthorizedControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;

                        case SyncState.RunningSyncFirstRun:
                            // The first-run progress view waits behind pending uploads. Without
                            // them, a first run shows progress with no popup.
                            HostViewModelIfNoUploadIsPending(_syncRunningControlViewModel.Value);
                            break;
                        case SyncState.NotRunningSyncNotConfigured:
                            CurrentHostedControlViewModel = _missingConfigurationViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        case SyncState.NeverStarted:
                            // No popup for this state, only the view change.
                            CurrentHostedControlViewModel = _syncNotStartedViewModel.Value;
                            break;
                        case SyncState.NotRunningNetworkDirectoryNotFound:
                            CurrentHostedControlViewModel = _directoryNotFoundControlViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        case SyncState.NotRunningNetworkServerAppDisabled:

                            // This state hosts the first-sync-finished view. Its dismissal event
                            // leads back to the default view through ShowDefaultViewModel.
                            CurrentHostedControlViewModel = _firstSyncFinishedViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        case SyncState.NotRunningLoggedOut:
                            CurrentHostedControlViewModel = _loggedOutViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        case SyncState.NotRunningExternalAuthorizationProblemError:
                            CurrentHostedControlViewModel = _foreignAuthorizationViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        // The cleanup request, clear-cache request, clear-cache processing and
                        // shutdown states switch views without a popup.
                        case SyncState.RunningCleanupRequest:
                            CurrentHostedControlViewModel = _cleanupRequestViewModel.Value;
                            break;
                        case SyncState.RunningClearRequest:
                            CurrentHostedControlViewModel = _clearLocalCacheRequestViewModel.Value;
                            break;
                        case SyncState.RunningClearProcessing:
                            CurrentHostedControlViewModel = _clearLocalCacheRunningControlViewModel.Value;
                            break;
                        case SyncState.RunningConfirmExitRequest:
                            // The exit confirmation is the only request state here that also pops
                            // up the window.
                            CurrentHostedControlViewModel = _confirmExitRequestViewModel.Value;
                            ShowCurrentHostedControl(notificationMessage, notifyIcon);
                            break;
                        case SyncState.Shutdown:
                            CurrentHostedControlViewModel = _exitViewModel.Value;
                            break;
                        case SyncState.Starting:
                        case SyncState.Running:
                        default:
                            // Starting, Running and any state not listed return from the delegate
                            // and leave the hosted view unchanged.
                            return;
                    }
                });
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }

        /// <summary>
        /// Keeps the save-progress view while items are pending. For example, with 2 items listed
        /// the save-progress view stays; with 0 the given view is hosted.
        /// </summary>
        private void HostViewModelIfNoUploadIsPending(HostedControlBaseViewModel viewModel)
        {
            CurrentHostedControlViewModel = _saveProgressControlViewModel.Value.ItemsToUpload.Count > 0
                ? _saveProgressControlViewModel.Value
                : viewModel;
        }

        private void ShowCurrentHostedControl(ISyncStateChangeNotification notificationMessage, TaskbarIcon notifyIcon)
        {
            // A popup needs both the notification's ShowPopup flag and a tray icon. A null icon,
            // as for a local endpoint, always skips it.
            if (!notificationMessage.ShowPopup || notifyIcon == null)
            {
                return;
            }

            // The notification's BalloonTime is handed to the positioner together with the tray
            // icon it places the popup against.
            var taskBarPos = new TaskBarPopupPositionier(notifyIcon, notificationMessage.BalloonTime, _logWrapper);
            taskBarPos.PositionAndShowPopup();
        }
    }
}
