/*
 * Swaps a prepared _newCustomizing folder in as the active server sync directory, but only for a
 * local server endpoint. ShouldExecute first clears any leftover backup, then checks for a
 * non-empty _newCustomizing folder beside the active directory. Execute renames the active
 * directory to _default_backup and renames _newCustomizing into its place. If either rename
 * throws, it restores the backup, and at the end it deletes the backup.
 */
using System.Threading.Tasks;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using System;
using System.IO.Abstractions;
using System.Linq;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations
{
    public class CustomizingMigration : MigrationBase
    {
        private const string NEW_CUSTOMIZING_NAME = "_newCustomizing";
        private const string BACKUP_NAME = "_default_backup";

        private readonly IFileSystem _fileSystem;
        private readonly ILogWrapper _logWrapper;
        private readonly IServiceConfiguration _serviceConfiguration;

        public CustomizingMigration(
            IServiceConfiguration serviceConfiguration,
            IFileSystem fileSystem,
            ILogWrapper logWrapper)
        {
            _serviceConfiguration = serviceConfiguration;
            _fileSystem = fileSystem;
            _logWrapper = logWrapper;
        }

        public override Task<IMigrationResult> Execute()
        {
            // Both special folders are siblings of the active directory. For an active directory
            // root/sync, the new content is read from root/_newCustomizing and the old content is
            // parked in root/_default_backup.
            var oldCustomizingPath = _serviceConfiguration.ActiveServerSyncDirectory;
            var serverDirectory = _fileSystem.Path.GetDirectoryName(_serviceConfiguration.ActiveServerSyncDirectory);
            var newCustomizingPath = _fileSystem.Path.Combine(serverDirectory, NEW_CUSTOMIZING_NAME);
            var oldCustomizingBackupPath = _fileSystem.Path.Combine(serverDirectory, BACKUP_NAME);

            try
            {
                _fileSystem.Directory.Move(oldCustomizingPath, oldCustomizingBackupPath);
                _fileSystem.Directory.Move(newCustomizingPath, oldCustomizingPath);
            }
            catch (Exception ex)
            {
                // A backup exists only if the first rename succeeded, so this branch undoes a
                // failed second rename by removing any partial target and moving the backup back.
                // If the first rename failed, nothing was changed and only the error is logged.
                if (_fileSystem.Directory.Exists(oldCustomizingBackupPath))
                {
                    if (_fileSystem.Directory.Exists(oldCustomizingPath))
                    {
                        _fileSystem.Directory.Delete(oldCustomizingPath, true);
                    }

                    _fileSystem.Directory.Move(oldCustomizingBackupPath, oldCustomizingPath);
                }

                _logWrapper.Error(ex);
            }

            // After a successful swap this deletes the previous content. After a rollback the
            // backup was already moved back, so there is nothing left to delete.
            CleanupBackup(oldCustomizingBackupPath);

            return Task.FromResult<IMigrationResult>(new MigrationResult());
        }

        public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion)
        {
            var localServerEndpoint = _serviceConfiguration.GetActiveServerEndpoint();
            if (localServerEndpoint == null || !localServerEndpoint.IsLocal)
            {
                return Task.FromResult(false);
            }

            var serverDirectory = _fileSystem.Path.GetDirectoryName(_serviceConfiguration.ActiveServerSyncDirectory);
            // A backup left by an earlier interrupted run is removed before the check, so the
            // first rename in Execute does not collide with it. This side effect happens even when
            // the method returns false.
            CleanupBackup(_fileSystem.Path.Combine(serverDirectory, BACKUP_NAME));

            // check for newCustomizing directory, it needs to contain at least one file
            var newCustomizingPath = _fileSystem.Path.Combine(serverDirectory, NEW_CUSTOMIZING_NAME);
            // GetFiles lists only the top level, so a folder holding nothing but subfolders counts
            // as empty and the swap is skipped.
            if (_fileSystem.Directory.Exists(newCustomizingPath) && _fileSystem.Directory.GetFiles(newCustomizingPath).Any())
            {
                return Task.FromResult(true);
            }

            if (_fileSystem.Directory.Exists(newCustomizingPath))
            {
                _logWrapper.Warn("Folder for new Customizing found, but it was empty.");
            }
            return Task.FromResult(false);
        }

        private void CleanupBackup(string oldCustomizingBackupPath)
        {
            try
            {
                if (_fileSystem.Directory.Exists(oldCustomizingBackupPath))
                {
                    _fileSystem.Directory.Delete(oldCustomizingBackupPath, true);
                }
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }
    }
}
