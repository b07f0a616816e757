/*
 * Removes leftovers of an earlier data layout from the application data folder. These are fixed
 * files and folders matched by exact name at the folder's top level, plus every *.log file in its
 * Logs subfolder. ShouldExecute returns true when any of these three groups is present. Execute
 * deletes all of them in order: files, then folders, then logs. Both methods resolve the folder
 * through GetApplicationDataPath(false).
 */
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using caltevia.empower.DataClient.Common.Contracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations
{
    public class EmpowerSevenCleanup : MigrationBase
    {
        private readonly IApplicationInfo _applicationInfo;

        public EmpowerSevenCleanup(IApplicationInfo applicationInfo)
        {
            _applicationInfo = applicationInfo;
        }

        public override Task<IMigrationResult> Execute()
        {
            // There is no existence check here; Execute relies on ShouldExecute having found the
            // folder, since listing a missing folder throws.
            var applicationDataDirectoryInfo = new DirectoryInfo(_applicationInfo.GetApplicationDataPath(false));

            foreach (var file in GetFilesToRemove(applicationDataDirectoryInfo))
            {
                File.Delete(file);
            }

            foreach (var directoryName in GetDirectoriesToRemove(applicationDataDirectoryInfo))
            {
                // Recursive delete, so each listed folder goes with everything inside it.
                Directory.Delete(directoryName, true);
            }

            CleanupLogFiles(applicationDataDirectoryInfo);

            return Task.FromResult<IMigrationResult>(new MigrationResult() { FullSyncRequired = false });
        }

        public override Task<bool> ShouldExecute(Version previousSyncVersion, Version currentSyncVersion)
        {
            var path = _applicationInfo.GetApplicationDataPath(false);
            if (!Directory.Exists(path))
            {
                return Task.FromResult(false);
            }

            var applicationDataDirectoryInfo = new DirectoryInfo(path);
            if (GetFilesToRemove(applicationDataDirectoryInfo).Any())
            {
                return Task.FromResult(true);
            }

            if (GetDirectoriesToRemove(applicationDataDirectoryInfo).Any())
            {
                return Task.FromResult(true);
            }

            // Only top-level *.log files in Logs count. Other files in Logs, or logs in nested
            // folders, leave the result false.
            var logDirectoryInfo = applicationDataDirectoryInfo.GetDirectories("Logs").FirstOrDefault();

            return Task.FromResult(logDirectoryInfo != null && logDirectoryInfo.GetFiles("*.log").Any());
        }

        private void CleanupLogFiles(DirectoryInfo applicationDataDirectoryInfo)
        {
            var logDirectoryInfo = applicationDataDirectoryInfo.GetDirectories("Logs").FirstOrDefault();
            if (logDirectoryInfo == null)
            {
                return;
            }

            foreach (var logFile in logDirectoryInfo.GetFiles("*.log"))
            {
                logFile.Delete();
            }
        }

        private List<string> GetDirectoriesToRemove(DirectoryInfo directoryInfo)
        {
            List<string> directoriesToRemove = new List<string>();

            foreach (var directory in directoryInfo.GetDirectories())
            {
                // Contains compares names exactly and case-sensitively, so SyncData matches but
                // syncdata does not.
                if (DirectoriesToRemove.Contains(directory.Name))
                {
                    directoriesToRemove.Add(directory.FullName);
                }
            }

            return directoriesToRemove;
        }

        private List<string> GetFilesToRemove(DirectoryInfo directoryInfo)
        {
            List<string> filesToRemove = new List<string>();

            foreach (var file in directoryInfo.GetFiles())
            {
                if (FilesToRemove.Contains(file.Name))
                {
                    filesToRemove.Add(file.FullName);
                }
            }

            return filesToRemove;
        }

        /// <summary>
        /// Produced by an iterator, so each access yields a fresh sequence of the same four folder
        /// names.
        /// </summary>
        private IEnumerable<string> DirectoriesToRemove
        {
            get
            {
                yield return "PresentationCache";
                yield return "Search";
                yield return "SyncLogs";
                yield return "SyncData";
            }
        }

        /// <summary>
        /// The same iterator pattern for the two file names matched at the top level of the
        /// application data folder.
        /// </summary>
        private IEnumerable<string> FilesToRemove
        {
            get
            {
                yield return "Config.dat";
                yield return "empower.sdf";
            }
        }
    }
}
