/*
 * Switches that select which parts of Loader.Initialize and Loader.Start run. Every Use* switch
 * and InitializePlugins default to on, and the other flags to off.
 * AdditionalPopulateContainerAction adds extra container registrations.
 */
using Autofac;
using System;

namespace Caltevia.Empower.DataClient.Sync
{
    public class LoaderStartupOptions
    {
        public bool WaitForAsynchronousStartupTasks { get; set; }
        public bool IgnoreMissingConfigFile { get; set; }
        public bool SkipInitialManifestProcessing { get; set; }

        public Action<ContainerBuilder> AdditionalPopulateContainerAction { get; set; }

        public bool UseUi { get; set; } = true;
        public bool InitializePlugins { get; set; } = true;
        public bool UseScheduler { get; set; } = true;
        public bool UseMigrations { get; set; } = true;
        public bool UseLocalDataService { get; set; } = true;
        public bool UseInteractiveStartupErrors { get; set; } = true;
        public bool UseUploads { get; set; } = true;
    }
}
