/*
 * Hosts the sync client as a WPF application around a single Loader. The constructor sets up
 * logging through the Loader. OnStartup takes the single-instance lock, then runs
 * Loader.Initialize and Loader.Start, wiring the tray icon and view-model locator in between.
 * OnExit asks the Loader to stop and forces the process down if its background host did not end in
 * time.
 */
using Autofac;
using H.NotifyIcon;
using Caltevia.Empower.DataClient.Shared;
using Caltevia.Empower.DataClient.Sync.IoC;
using Caltevia.Empower.DataClient.Sync.Shared.Activation;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Caltevia.Empower.DataClient.Sync
{
    public partial class App : Application
    {
        private readonly Loader _loader;

        public TaskbarIcon NotifyIcon { get; private set; }

        public static App CurrentApp { get; private set; }

        /// <summary>
        /// This runs before OnStartup, so HTTP/2 and HTTP/3 are switched off and the NLog
        /// configuration is loaded before any later code creates an HTTP handler or writes a log
        /// entry.
        /// </summary>
        public App()
        {
            AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2Support", false);
            AppContext.SetSwitch("System.Net.SocketsHttpHandler.Http3Support", false);

            _loader = new Loader();
            _loader.PreInitialize("NLogSync.config");

            CurrentApp = this;
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            try
            {
                DispatcherUnhandledException += App_DispatcherUnhandledException;

                //Multi start ensure
                if (!await _loader.AcquireSingleInstanceLock())
                {
                    // Shutdown still raises OnExit, so Loader.Shutdown runs even though Initialize
                    // never did.
                    _loader?.LogWrapper?.Error("An instance of empower sync is already running. Sync will shutdown.");
                    Current.Shutdown();
                    return;
                }

                base.OnStartup(e);

                var options = new LoaderStartupOptions();
                await _loader.Initialize(options);

                // The tray icon is created only when the active server endpoint is not local.
                // Otherwise NotifyIcon stays null and the DataContext step below is skipped.
                if (!_loader.ComponentContainer.Resolve<Caltevia.Empower.DataClient.Shared.Contract.IServiceConfiguration>().GetActiveServerEndpoint().IsLocal)
                {
                    NotifyIcon = (TaskbarIcon)FindResource("NotifyIcon");
                    // A tray icon declared as a resource enters the notification area only once created.
                    NotifyIcon.ForceCreate(false);
                }

                var locator = _loader.ComponentContainer.Resolve<ViewModelLocator>();
                if (NotifyIcon != null && locator != null)
                {
                    NotifyIcon.DataContext = locator.SyncViewModel;
                }

                var locatorProvider = (ViewModelLocatorProvider)FindResource("LocatorProvider");
                if (locatorProvider != null)
                {
                    locatorProvider.Locator = locator;
                }

                // Initialize logs its own errors and leaves the loader uninitialized when it
                // fails. In that case Start throws, and the exception lands in the catch below.
                await _loader.Start(options);
            }  
            catch (Exception ex)
            {
                _loader?.LogWrapper?.Error(ex);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                _loader?.LogWrapper?.Error(e.Exception);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                Console.WriteLine(ex);
                throw;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // False means the local web host did not stop within its three-second wait.
                var serviceHandlerStopped = _loader.Shutdown();
                NotifyIcon?.Dispose();

                base.OnExit(e);

                if (!serviceHandlerStopped)
                {
                    // Forcing quit all - waiting 3 seconds for service hander task to stop did not work
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                _loader.LogWrapper.Error(ex);
            }
        }
    }
}
