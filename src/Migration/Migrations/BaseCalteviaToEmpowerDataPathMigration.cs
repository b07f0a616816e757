/*
 * Moves an older data location's two service configuration files and the contents of its data
 * folder into a new destination folder, then leaves a flag file in the source so the move runs
 * only once. ShouldExecute returns true while the source exists without the flag. Execute then
 * creates the destination, moves the config files, moves the data folder's subfolders and files,
 * and writes the flag last. Every file move is a copy followed by a delete. A name clash keeps the
 * existing destination item and places the moved one beside it with a .bck or -bck suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations
{
    /// <summary>
    /// Abstract so that each concrete migration supplies its own source and destination paths.
    /// Source and Destination are fixed at construction and read by every step.
    /// </summary>
    public abstract class BaseCalteviaToEmpowerDataPathMigration : MigrationBase
    {
        /// <summary>
        /// Compared against lower-cased subfolder names of Source, so a folder called Data or DATA
        /// is also matched.
        /// </summary>
        private const string DATA_FOLDER = "data";
        /// <summary>
        /// Kept in Source rather than Destination because Source itself stays in place after its
        /// data folder is removed. Its presence is what ShouldExecute tests.
        /// </summary>
        private const string MIGRATED_FLAG_FILE = "migrated.flag";
        /// <summary>
        /// Only these two exact file names at the top level of Source are moved; every other file
        /// there stays.
        /// </summary>
        private const string REMOTESERVICECONFIG = "RemoteServiceConfig.xml";
        private const string LOCALSERVICECONFIG = "LocalServiceConfig.json";
        private readonly ILogWrapper _logWrapper;
        private readonly IServiceConfigurationInvalidator _serviceConfigurationInvalidator;
        private readonly IStringAnonymizer _stringAnonymizer;
        protected string Source { get; }
        protected string Destination { get; }

        protected BaseCalteviaToEmpowerDataPathMigration(ILogWrapper logWrapper, string source, string destination, IServiceConfigurationInvalidator serviceConfigurationInvalidator, IStringAnonymizer stringAnonymizer)
        {
            _logWrapper = logWrapper;
            _serviceConfigurationInvalidator = serviceConfigurationInvalidator;
            _stringAnonymizer = stringAnonymizer;

            Source = source;
            Destination = destination;
            // Placing this very early, before any regular sync migrations, so that the configuration and database sync migrations can handle changes here.
            MigrationStage = MigrationStage.PreSyncEarly;
        }

        /// <summary>
        /// The flag check is what makes the migration run once: a source that was already handled
        /// keeps its flag, so this returns false even though the folder still exists. Both version
        /// arguments are ignored.
        /// </summary>
        public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion)
        {
            bool shouldMigrate = Directory.Exists(Source) && !File.Exists(Path.Combine(Source, MIGRATED_FLAG_FILE));
            if (!shouldMigrate)
            {
                _logWrapper.Trace("Data path migration from {0} will not be executed.", _stringAnonymizer.TryAnonymizePathOrUrl(Source));
            }
            return Task.FromResult(shouldMigrate);
        }

        public override Task<IMigrationResult> Execute()
        {
            _logWrapper.Trace("Executing BaseCalteviaToEmpowerDataPathMigration from source {0} to destination {1}",
                _stringAnonymizer.TryAnonymizePathOrUrl(Source), _stringAnonymizer.TryAnonymizePathOrUrl(Destination));
            IMigrationResult result = new MigrationResult();
            // Moving paths never asks for a full sync, and the result is the same whether the
            // migration ran or was cancelled.
            result.FullSyncRequired = false;

            DirectoryInfo sourceInfo = new DirectoryInfo(Source);
            // Checked again because the folder can vanish between ShouldExecute and Execute. A
            // missing source returns without writing the flag.
            if (!sourceInfo.Exists)
            {
                _logWrapper.Info("Source folder {0} does not exist, cancelling migration.",
                    _stringAnonymizer.TryAnonymizePathOrUrl(Source));
                return Task.FromResult(result);
            }

            // The destination must exist before the moves, because File.Copy and Directory.Move do
            // not create the target folder. The flag comes last, so an exception in any move
            // leaves no flag and the migration is tried again on the next start.
            CreateDestinationFolder();
            MoveFilesInside(sourceInfo);
            MoveDataDirectoryInside(sourceInfo);
            CreateFlagFile();
            _logWrapper.Trace("BaseCalteviaToEmpowerDataPathMigration completed");
            return Task.FromResult(result);
        }

        private void CreateFlagFile()
        {
            string fullFileName = Path.Combine(Source, MIGRATED_FLAG_FILE);

            // An existing flag is left alone, and in that case the configuration directory is not
            // invalidated again.
            if (File.Exists(fullFileName))
            {
                return;
            }

            _logWrapper.Trace("Flag file does not exist yet. Creating {0}", _stringAnonymizer.TryAnonymizePathOrUrl(fullFileName));
            // File.Create returns an open stream; disposing it at once releases the handle, so the
            // empty file is not left locked.
            File.Create(fullFileName).Dispose();
            // Runs only when a new flag was just written, so this happens once per completed
            // migration.
            _serviceConfigurationInvalidator.InvalidateConfigurationFileDirectory();
        }

        private void CreateDestinationFolder()
        {
            DirectoryInfo destinationInfo = new DirectoryInfo(Destination);
            if (!destinationInfo.Parent.Exists)
            {
                _logWrapper.Trace("Creating destination parent folder: {0}", _stringAnonymizer.TryAnonymizePathOrUrl(destinationInfo.Parent.FullName));
                Directory.CreateDirectory(destinationInfo.Parent.FullName);
            }

            if (!destinationInfo.Exists)
            {
                _logWrapper.Trace("Creating destination folder: {0}", _stringAnonymizer.TryAnonymizePathOrUrl(destinationInfo.FullName));
                Directory.CreateDirectory(destinationInfo.FullName);
            }
        }

        private void MoveFilesInside(DirectoryInfo sourceInfo)
        {
            IEnumerable<FileInfo> sourceFiles = GetRelevantFilesFrom(sourceInfo);
            foreach (FileInfo fileInfo in sourceFiles)
            {
                if (fileInfo.Name == MIGRATED_FLAG_FILE)
                {
                    continue;
                }

                MoveFile(fileInfo);
            }
        }

        /// <summary>
        /// GetFiles reads the whole listing into an array before any move starts, and the Where
        /// filter runs over that snapshot.
        /// </summary>
        private IEnumerable<FileInfo> GetRelevantFilesFrom(DirectoryInfo sourceInfo)
        {
            return sourceInfo.GetFiles()
                .Where(x => x.Name == REMOTESERVICECONFIG || x.Name == LOCALSERVICECONFIG);
        }

        private void MoveFile(FileInfo fileInfo)
        {
            string sourceFileName = fileInfo.FullName;
            string destinationFileName = Path.Combine(Destination, fileInfo.Name);
            // File.Copy in SafeMove is called without overwrite, so an existing destination file
            // is kept. For example, RemoteServiceConfig.xml is then written as
            // RemoteServiceConfig.xml.bck.
            if (File.Exists(destinationFileName))
            {
                _logWrapper.Trace(
                    "While trying to move file {0}, there is already a file with this name in destination folder. Will be saved as *.bck-file in destination.",
                    fileInfo.Name);
                destinationFileName = destinationFileName + ".bck";
            }

            _logWrapper.Info("moving file from {0} to {1}",
                _stringAnonymizer.TryAnonymizePathOrUrl(sourceFileName),
                _stringAnonymizer.TryAnonymizePathOrUrl(destinationFileName));
            SafeMove(sourceFileName, destinationFileName);
        }

        private void MoveDataDirectoryInside(DirectoryInfo directoryInfo)
        {
            // SingleOrDefault returns null when no subfolder is named data in any casing, and
            // throws when more than one matches.
            DirectoryInfo dataFolder = directoryInfo.GetDirectories().SingleOrDefault(x => x.Name.ToLower() == DATA_FOLDER);
            if (dataFolder == null)
            {
                _logWrapper.Trace("There is no data directory in source folder to move.");
                return;
            }
            // dataFolder.Name keeps the source's casing, so a source folder named Data becomes
            // Destination/Data.
            string destinationDataFolder = Path.Combine(Destination, dataFolder.Name);
            DirectoryInfo destinationDataFolderInfo = new DirectoryInfo(destinationDataFolder);
            if (!destinationDataFolderInfo.Exists)
            {
                _logWrapper.Trace("{0} does not exist yet. Creating...", _stringAnonymizer.TryAnonymizePathOrUrl(destinationDataFolder));
                Directory.CreateDirectory(destinationDataFolder);
            }

            // Only the immediate subfolders are moved, each as a whole tree with Directory.Move.
            // On a clash the existing folder stays and the moved one is renamed; for example,
            // cache becomes cache-bck.
            DirectoryInfo[] subDirectories = dataFolder.GetDirectories();
            foreach (DirectoryInfo subDirectory in subDirectories)
            {
                string sourceDirectoryName = subDirectory.FullName;
                string destinationDirectoryName = Path.Combine(destinationDataFolder, subDirectory.Name);
                if (Directory.Exists(destinationDirectoryName))
                {
                    _logWrapper.Trace(
                        "While trying to move directory {0}, there is already a directory with this name in destination folder. Will be saved as *-bck-directory in destination.",
                        _stringAnonymizer.TryAnonymizePathOrUrl(sourceDirectoryName));
                    destinationDirectoryName = destinationDirectoryName + "-bck";
                }

                _logWrapper.Info("moving directory from {0} to {1}",
                    _stringAnonymizer.TryAnonymizePathOrUrl(sourceDirectoryName),
                    _stringAnonymizer.TryAnonymizePathOrUrl(destinationDirectoryName));
                Directory.Move(sourceDirectoryName, destinationDirectoryName);
            }

            // Files directly in the data folder move as well; a clashing one lands beside the
            // existing file as *.bck, as the config files do.
            foreach (FileInfo fileInfo in dataFolder.GetFiles())
            {
                string destinationFileName = Path.Combine(destinationDataFolder, fileInfo.Name);
                SafeMove(fileInfo.FullName, File.Exists(destinationFileName) ? destinationFileName + ".bck" : destinationFileName);
            }

            // Deleting the emptied data folder is best effort. A failure is logged as a warning,
            // and Execute still writes the flag afterwards, so the delete is not retried.
            try
            {
                _logWrapper.Info("trying to delete source directory {0}", _stringAnonymizer.TryAnonymizePathOrUrl(dataFolder.FullName));
                dataFolder.Delete(true);
            }
            catch (Exception ex)
            {
                _logWrapper.Warn(ex, "Could not delete {0}", _stringAnonymizer.TryAnonymizePathOrUrl(dataFolder.FullName));
            }
        }

        /// <summary>
        /// A file move built from copy then delete. If the copy throws, the source is untouched and
        /// the exception leaves the migration. A failed delete is only logged, which leaves the
        /// file in both places.
        /// </summary>
        private void SafeMove(string sourceFileName, string destinationFileName)
        {
            File.Copy(sourceFileName, destinationFileName);
            try
            {
                _logWrapper.Trace("Deleting {0} after it got copied to destination.", _stringAnonymizer.TryAnonymizePathOrUrl(sourceFileName));
                File.Delete(sourceFileName);
            }
            catch (Exception ex)
            {
                _logWrapper.Error(ex);
            }
        }
    }
}
