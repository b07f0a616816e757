/*
 * Wipes the active server sync directory when the FullReset command-line setting is on, and then
 * asks for a full sync. The setting is read once in the constructor and drives both ShouldExecute
 * and Execute.
 */
using caltevia.empower.DataClient.Common.Contracts;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Caltevia.Empower.DataClient.Sync.StartupSettings;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations
{
    public class DeleteFullEnvironmentMigration : MigrationBase
    {
        private readonly IFileSystem _fileSystem;
        private readonly IServiceConfiguration _serviceConfiguration;
        private readonly IFirstMetadataSyncFinishedService _firstMetadataSyncFinishedService;
        private readonly ILogWrapper _logWrapper;
        private readonly bool _doFullReset;

        public DeleteFullEnvironmentMigration(
            IFileSystem fileSystem,
            ICommandLineSettings commandLineSettings,
            IServiceConfiguration serviceConfiguration,
            IFirstMetadataSyncFinishedService firstMetadataSyncFinishedService,
            ILogWrapper logWrapper)
        {
            _fileSystem = fileSystem;
            _serviceConfiguration = serviceConfiguration;
            _firstMetadataSyncFinishedService = firstMetadataSyncFinishedService;
            _logWrapper = logWrapper;
            _doFullReset = commandLineSettings.FullReset;
        }

        public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion)
        {
            return Task.FromResult(_doFullReset);
        }

        public override async Task<IMigrationResult> Execute()
        {
            try
            {
                _logWrapper.Info($"{nameof(DeleteFullEnvironmentMigration)} started.");
                // Guards direct calls to Execute: without the setting nothing is deleted and no
                // full sync is requested.
                if (!_doFullReset)
                {
                    return new MigrationResult()
                    {
                        FullSyncRequired = false
                    };
                }

                // The first-metadata-sync marker is reset before the folder is deleted. If the
                // delete then throws, the marker stays reset.
                await _firstMetadataSyncFinishedService.ResetFirstMetadataSyncFinished();

                var serviceDataPath = _serviceConfiguration.ActiveServerSyncDirectory;

                if (_fileSystem.Directory.Exists(serviceDataPath))
                {
                    // Recursive delete removes the whole sync directory with all its content; a
                    // missing directory is simply skipped.
                    _fileSystem.Directory.Delete(serviceDataPath, true);
                }

                _logWrapper.Info($"{nameof(DeleteFullEnvironmentMigration)} finished.");
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex, $"{nameof(DeleteFullEnvironmentMigration)} failed.");
            }

            return new MigrationResult()
            {
                FullSyncRequired = true
            };
        }
    }
}
