/*
 * Moves per-server data that lived directly under the user's application data folder into that
 * folder's "data" subfolder. GetEmpowerSlidesSyncDirectories picks the candidates: direct
 * subfolders that are not in the reserved-name list, are not a manifest directory, and are named
 * exactly like a currently configured server. ShouldExecute runs only when the user data path
 * contains a fixed folder fragment and at least one candidate exists, and Execute recomputes the
 * same list. For each folder it moves "UserPreferences.db" and the thumbnail and binary subfolders
 * into data/<folder name>. It then deletes the old folder with whatever is left in it and reports
 * that no full sync is needed.
 */
namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

public class SlidesSyncBinaryDataMigration(
IApplicationInfo applicationInfo,
IManifestPathProvider manifestPathProvider,
IServiceConfiguration serviceConfiguration)
    : MigrationBase
{
    private readonly IApplicationInfo _applicationInfo = applicationInfo;
    private readonly IManifestPathProvider _manifestPathProvider = manifestPathProvider;
    private readonly IServiceConfiguration _serviceConfiguration = serviceConfiguration;
    private IEnumerable<string> FilesToMigrate
    {
        get
        {
            yield return "UserPreferences.db";
        }
    }

    private IEnumerable<string> NotMigratedDirectoryNames
    {
        get
        {
            yield return "Branding";
            yield return "autoupdater";
            yield return "autoupdatermanifests";
            yield return "data";
            yield return "Logs";
            yield return "temp";
        }
    }

    /// <summary>
    /// Maps each target subfolder under data/&lt;folder&gt; to the source subfolders, tried in
    /// order. "BinaryFiles" has two sources: when the old folder has both "BinaryFiles" and
    /// "Presentations", the first is moved whole and the top-level files of the second are merged
    /// into it.
    /// </summary>
    private Dictionary<string, List<string>> SubfolderTargetsAndSources
    {
        get
        {
            return new Dictionary<string, List<string>>
            {
                { "ThumbnailLarge", new List<string> { "ThumbnailLarge" } },
                { "BinaryFiles", new List<string> { "BinaryFiles", "Presentations" } },
                { "ThumbnailSmall", new List<string> { "ThumbnailSmall" } }
            };
        }
    }

    public override Task<IMigrationResult> Execute()
    {
        var dirs = this.GetEmpowerSlidesSyncDirectories();
        // This is the non-global path, the same root GetEmpowerSlidesSyncDirectories scans, so
        // each candidate is a direct child and "data" is its sibling; for example base\ServerA
        // becomes base\data\ServerA.
        var basePath = _applicationInfo.GetApplicationDataPath(global: false);

        foreach (var dir in dirs)
        {
            var source = new DirectoryInfo(dir);
            var files = source.GetFiles();
            var toPath = Path.Combine(basePath, "data", new DirectoryInfo(dir).Name);
            
            if (!Directory.Exists(toPath))
            {
                Directory.CreateDirectory(toPath);
            }

            foreach (var file in files)
            {
                if (this.FilesToMigrate.Contains(file.Name))
                {
                    var targetPath = Path.Combine(basePath, "data", source.Name, file.Name);
                    
                    if (!Directory.Exists(toPath))
                    {
                        Directory.CreateDirectory(toPath);
                    }

                    // If the target file already exists, this file is not moved; it stays in the
                    // source folder and is removed with it at the end of the loop.
                    if (!File.Exists(targetPath))
                    {
                        file.MoveTo(targetPath);
                    }
                }
            }

            foreach (var subMigration in this.SubfolderTargetsAndSources)
            {
                // exclude, if the target folder exists
                var target = Path.Combine(toPath, subMigration.Key);
                // A target that already exists blocks the whole entry: none of its sources are
                // moved, and they are deleted along with the old folder.
                if (Directory.Exists(target))
                {
                    continue;
                }

                foreach (var migrationSource in subMigration.Value)
                {
                    var subFolderSource = Path.Combine(dir, migrationSource);
                    if (!Directory.Exists(subFolderSource))
                    {
                        continue;
                    }

                    // The first source that exists is moved as a folder; for a later source the
                    // target now exists, so the code falls through to the file merge.
                    if (!Directory.Exists(target))
                    {
                        Directory.Move(subFolderSource, target);
                        continue;
                    }

                    // Merge files into the existing target
                    var sourceFolder = new DirectoryInfo(subFolderSource);
                    foreach (var file in sourceFolder.GetFiles())
                    {
                        var dest = Path.Combine(target, file.Name);
                        // An existing file is kept, as for the top-level files. Only top-level
                        // files are merged, and subfolders are discarded with the source.
                        if (!File.Exists(dest))
                        {
                            file.MoveTo(dest);
                        }
                    }
                }
            }

            // This recursive delete always runs and also removes any file or subfolder not handled
            // above.
            Directory.Delete(dir, recursive: true);
        }

        var migrationResult = new MigrationResult();
        migrationResult.FullSyncRequired = false;
        return Task.FromResult((IMigrationResult)migrationResult);
    }

    public override Task<bool> ShouldExecute(Version? previousSyncVersion, Version? currentSyncVersion)
    {
        // The user data path must contain a fixed folder fragment followed by a backslash;
        // string.Contains here is ordinal and case-sensitive.
        if (!_applicationInfo.GetApplicationDataPath(global: false).Contains(
            "Made in Office\\"))
        {
            return Task.FromResult(false);
        }

        return Task.FromResult(
            this.GetEmpowerSlidesSyncDirectories().Any());
    }
    
    private List<string> GetEmpowerSlidesSyncDirectories()
    {
        var result = new List<string>();
        var basePath = _applicationInfo.GetApplicationDataPath(global: false);
        var manifestPaths = _manifestPathProvider.GetPossibleManifestDirectories().ToList();
        if (!Directory.Exists(basePath))
        {
            return result;
        }

        var directoryInfo = new DirectoryInfo(basePath);
        foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
        {
            // Both exclusions ignore case; reserved names are compared with the folder name,
            // manifest directories with the full path.
            if (NotMigratedDirectoryNames.Any(dir =>
                    string.Equals(dir, subDirectoryInfo.Name, StringComparison.InvariantCultureIgnoreCase)) ||
                manifestPaths.Any(dir =>
                    string.Equals(dir, subDirectoryInfo.FullName, StringComparison.InvariantCultureIgnoreCase)))
            {
                continue;
            }

            result.Add(subDirectoryInfo.FullName);
        }

        // An empty list returns early and skips the endpoint query.
        if (!result.Any())
        {
            return result;
        }

        // Just migrate data for endpoints which are currently connected
        var currentEndpoints = _serviceConfiguration.GetServerEndpoints(ConfigCacheMode.Local);
        // ServerName values from the locally cached endpoint configuration. A folder whose name
        // matches no server is neither migrated nor deleted.
        var endpointDirectories = currentEndpoints.Select(x => x.ServerName);

        // This keeps entries whose folder name equals a server name. It uses Contains on strings,
        // which is ordinal and case-sensitive.
        result = result.Where(x => endpointDirectories.Contains(Path.GetFileName(x))).ToList();

        return result;
    }
}
