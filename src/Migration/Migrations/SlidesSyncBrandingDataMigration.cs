/*
 * Clears out folders under the global application data path that sit beside the reserved folders.
 * Every candidate not named "default" (in any case) is deleted. From a "default" folder only
 * "UserPreferences.db" is kept: it is moved into data/Branding, replacing any file already there,
 * and the folder is then deleted. ShouldExecute requires a fixed fragment in the global path and
 * at least one candidate. Unlike the binary migration, candidates are not filtered by configured
 * servers.
 */
namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using caltevia.empower.DataClient.Common.Contracts;
using Caltevia.Empower.DataClient.Shared.Contract;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

public class SlidesSyncBrandingDataMigration(
    IApplicationInfo applicationInfo,
    IManifestPathProvider manifestPathProvider)
    : MigrationBase
{
    private readonly IApplicationInfo _applicationInfo = applicationInfo;
    private readonly IManifestPathProvider _manifestPathProvider = manifestPathProvider;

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
            yield return "data";
            yield return "autoupdater";
            yield return "autoupdatermanifests";
            yield return "Logs";
            yield return "temp";
        }
    }

    public override Task<IMigrationResult> Execute()
    {
        var dirs = this.GetEmpowerSlidesBrandingDataDirectories();
        var basePath = _applicationInfo.GetApplicationDataPath(global: true);

        foreach (var dir in dirs)
        {
            // A folder not named "default" is removed with all its contents, including any
            // UserPreferences.db it holds.
            if (!new DirectoryInfo(dir).Name.Equals(
                    "default",
                    StringComparison.OrdinalIgnoreCase))
            {
                Directory.Delete(dir, true);
                continue;
            }
            
            var source = new DirectoryInfo(dir);
            var files = source.GetFiles();

            foreach (var file in files)
            {
                if (this.FilesToMigrate.Contains(file.Name))
                {
                    var targetPath = Path.Combine(basePath, "data", "Branding", file.Name);
                    var targetPathDir = Path.GetDirectoryName(targetPath);
                    if (targetPathDir != null && !Directory.Exists(targetPathDir))
                    {
                        Directory.CreateDirectory(targetPathDir);
                    }

                    // Here the incoming file wins: an existing target is deleted before the move,
                    // whereas the binary migration keeps the existing file.
                    if (File.Exists(targetPath))
                    {
                        File.Delete(targetPath);
                    }

                    file.MoveTo(targetPath);
                }
            }

            // Each candidate is deleted either above or here, so after a complete run no candidate
            // is left and ShouldExecute returns false until another unreserved folder appears.
            source.Delete(true);
        }

        var migrationResult = new MigrationResult();
        migrationResult.FullSyncRequired = false;
        return Task.FromResult((IMigrationResult)migrationResult);
    }

    public override Task<bool> ShouldExecute(Version? previousSyncVersion, Version? currentSyncVersion)
    {
        if (!_applicationInfo.GetApplicationDataPath(global: true).Contains(
            "Made in Office\\"))
        {
            return Task.FromResult(false);
        }

        return Task.FromResult(this.GetEmpowerSlidesBrandingDataDirectories().Any());
    }

    /// <summary>
    /// Returns the full paths of the direct subfolders of the global data path, leaving out
    /// reserved names and manifest directories. The list is empty if the path does not exist.
    /// </summary>
    private List<string> GetEmpowerSlidesBrandingDataDirectories()
    {
        var result = new List<string>();
        var basePath = _applicationInfo.GetApplicationDataPath(global: true);
        var manifestPaths = _manifestPathProvider.GetPossibleManifestDirectories().ToList();
        if (!Directory.Exists(basePath))
        {
            return result;
        }

        var directoryInfo = new DirectoryInfo(basePath);
        foreach (var subDirectoryInfo in directoryInfo.GetDirectories())
        {
            // As in the binary migration, these comparisons ignore case, so a folder named "logs"
            // or "Data" is kept.
            if (!this.NotMigratedDirectoryNames.Contains(subDirectoryInfo.Name, StringComparer.InvariantCultureIgnoreCase) && 
                !manifestPaths.Contains(subDirectoryInfo.FullName, StringComparer.InvariantCultureIgnoreCase))
            {
                result.Add(subDirectoryInfo.FullName);
            }
        }

        return result;
    }
}
