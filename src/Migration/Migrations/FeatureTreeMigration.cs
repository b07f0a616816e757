using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using caltevia.Common.Core.Helper;
using caltevia.Common.Core.Logging;
using caltevia.empower.DataClient.Plugins.Contracts;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;
using Newtonsoft.Json;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

/// <summary>
/// Upgrades stored features step by step to feature-tree version 2, running only the steps above
/// the version found in storage.
/// </summary>
public class FeatureTreeMigration : MigrationBase
{
    private readonly ILogWrapper _logWrapper;
    private readonly IStringAnonymizer _stringAnonymizer;
    private readonly IFeatureLocalRepository _featureLocalRepository;
    private readonly IFeatureTreeLocalRepository _featureTreeLocalRepository;
    /// <summary>
    /// Set by ShouldExecute and read by Execute, so ShouldExecute must run first on the same
    /// instance.
    /// </summary>
    private int _currentFeatureVersion;

    private const int TARGET_FEATURE_VERSION = 2;

    private readonly List<string> _allProductIds = new List<string>
    {
        "docs",
        "mails",
        "sheets",
        "slides"
    };

    public FeatureTreeMigration(
        Func<DbFileProviderType, IFeatureLocalRepository> createFeatureLocalRepository,
        Func<DbFileProviderType, IFeatureTreeLocalRepository> createFeatureTreeLocalRepository,
        ILogWrapper logWrapper,
        IStringAnonymizer stringAnonymizer)
    {
        _logWrapper = logWrapper;
        _stringAnonymizer = stringAnonymizer;

        // Use old feature local repo.
        _featureLocalRepository = createFeatureLocalRepository(DbFileProviderType.V1);

        // Use new feature tree local repository.
        _featureTreeLocalRepository = createFeatureTreeLocalRepository(DbFileProviderType.V1);
    }

    public override async Task<bool> ShouldExecute(Version? previousSyncVersion, Version currentSyncVersion)
    {
        // Storage already at or above the target version means there is nothing to upgrade.
        _currentFeatureVersion = await _featureTreeLocalRepository.GetMaxFeatureTreeVersion();
        if (_currentFeatureVersion >= TARGET_FEATURE_VERSION)
        {
            return false;
        }

        List<Feature> features = await _featureLocalRepository.GetAllFeatures();
        // A fresh install has version 0 and no old features, so it is skipped rather than given an
        // empty tree.
        return _currentFeatureVersion != 0 || features.Any();
    }

    public override async Task<IMigrationResult> Execute()
    {
        // The checks use the version read before any step ran, so a version 0 store goes through
        // both steps in order.
        if (_currentFeatureVersion < 1)
        {
            await MigrateAndStoreFeaturesToVersion1();
        }

        if (_currentFeatureVersion < 2)
        {
            await MigrateAndStoreFeaturesToVersion2();
        }

        // Reports an incremental sync only when the store started at version 0.
        return new MigrationResult
        {
            // If we did not have any version before the migration, we copied the empower V3 features to our V0 storage.
            // In this case, we have to mark that an incremental sync is required, so that we will fetch the features correctly from the server
            // by incremental sync. (Server cannot always provide the FeatureTree data slim API.)
            IncrementalSyncRequired = _currentFeatureVersion == 0,
        };
    }

    private async Task MigrateAndStoreFeaturesToVersion1()
    {
        // 1. Migrate features to v1 persistence.
        List<Feature> features = await _featureLocalRepository.GetAllFeatures();
        // ToList makes sure the same element list is both stored as version 0 and fed to the
        // mapping below.
        IEnumerable<FeatureTreeElement> featureTreeElements = features
            .Select(feature => new FeatureTreeElement
            {
                Id = feature.FeatureKey,
                Name = feature.FeatureName,
                IsEnabled = feature.OnRibbon,
                ProductIds = new List<string>
                {
                    "slides" // All features of the previous version belonged to PowerPoint.
                }
            })
            .ToList();
        // The unmapped tree is stored as version 0 before the mapping result is written as version
        // 1.
        await _featureTreeLocalRepository.CreateOrUpdateFeatureCache(featureTreeElements, 0);

        List<string> deletedFeatureIds = new List<string>
        {
            "empower.Convert.ChooseTemplate", // empower v2: We replaced the complete template with the sectionSelectionMode=all-or-none back then. This is now a normal section.
        };

        FeatureTreeVersionMapping mapping = await this.GetVersionMapping("feature_migration_1_0.json");
        IEnumerable<FeatureTreeElement> migratedFeatureTreeElements = ApplyMappingToFeatureTreeElements(featureTreeElements, mapping, deletedFeatureIds)
            .OrderBy(e => e.Id);

        // Save migrated feature tree into v1 storage.
        await _featureTreeLocalRepository.CreateOrUpdateFeatureCache(migratedFeatureTreeElements, 1);
        // The old feature cache is removed only after version 1 has been saved, so a failure
        // before this point leaves the old data in place.
        await _featureLocalRepository.RemoveCache();
    }

    private async Task MigrateAndStoreFeaturesToVersion2()
    {
        // 2. Apply feature tree modifications.
        IEnumerable<FeatureTreeElement> featureTreeElements = await _featureTreeLocalRepository.GetAllFeatures(1, new FeatureFilterOptions());

        List<string> deletedFeatureIds = [
            // This feature did not work in product or solution mode, but only in add-in mode.
            // This feature cannot be fulfilled anymore by the cloud repository API, so we will not keep it here.
            "empower.ContentManagement.GoTo",
            // This feature is not available for the cloud content repository model.
            "empower.ContentManagement.New"
        ];

        List<string> deactivatedFeatureIds = [
            // We deactivate the Layout Cleaner feature for now, so users will no longer see it in the UI.
            // We will either blacklist it for specific users by backend admin pages if desired, or reintroduce it as a server plugin.
            "empower.Tools.LayoutCleaner",
            // We deactivate the web library integration for now, together with its sub feature.
            "empower.ContentManagement.LibraryBrowser.WebLibraryIntegration",
            "empower.ContentManagement.LibraryBrowser.WebLibraryIntegration.EmpowerLinks"
        ];

        // GetVersionMapping can return null if the script deserializes to null;
        // ApplyMappingToFeatureTreeElements dereferences it without a check.
        FeatureTreeVersionMapping mapping = await GetVersionMapping("feature_migration_2_1.json");
        // Every element gets all four product ids, and any id in the deactivated list ends up
        // disabled whatever its earlier state.
        IEnumerable<FeatureTreeElement> migratedFeatureTreeElements = ApplyMappingToFeatureTreeElements(
                featureTreeElements,
                mapping,
                deletedFeatureIds,
                (x) => new FeatureTreeElement
                {
                    Id = x.Id,
                    Name = x.Name,
                    IsEnabled = !deactivatedFeatureIds.Contains(x.Id) && x.IsEnabled,
                    ProductIds = _allProductIds,
                    SolutionIds = x.SolutionIds
                })
            .OrderBy(e => e.Id);

        // Save migrated feature tree into v2 storage.
        await _featureTreeLocalRepository.CreateOrUpdateFeatureCache(migratedFeatureTreeElements, 2);
    }

    private async Task<FeatureTreeVersionMapping?> GetVersionMapping(string migrationScriptFileName)
    {
        _logWrapper.Trace("Loading feature tree migration script {0}", _stringAnonymizer.TryAnonymizePathOrUrl(migrationScriptFileName));

        // The resource name is this class's namespace plus the script folder and file name, so
        // moving the class or the folder breaks the lookup.
        string resourcePath = typeof(FeatureTreeMigration).Namespace + ".FeatureTreeMigrationScripts." + migrationScriptFileName;
        using Stream? migrationScriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourcePath);
        if (migrationScriptStream == null)
        {
            // A missing script throws instead of skipping, which stops the migration.
            throw new InvalidOperationException($"Cannot migrate features to new version because associated migration script {migrationScriptFileName} is missing.");
        }

        using StreamReader reader = new StreamReader(migrationScriptStream);
        string featureMappingJson = await reader.ReadToEndAsync();
        return JsonConvert.DeserializeObject<FeatureTreeVersionMapping>(featureMappingJson);
    }

    /// <summary>
    /// Mapping entries point from an old id (ToId) to a new id (FromId); an entry with an empty
    /// ToId adds a new, enabled feature.
    /// </summary>
    private IEnumerable<FeatureTreeElement> ApplyMappingToFeatureTreeElements(
        IEnumerable<FeatureTreeElement> featuresOfOldVersion,
        FeatureTreeVersionMapping mapping,
        IEnumerable<string> deletedFeatureIds,
        Func<FeatureTreeElement, FeatureTreeElement>? applyCustomModificationsAfterMapping = null)
    {
        // 1. Remove deleted features from mapping.
        mapping.Mappings.RemoveAll(x => deletedFeatureIds.Contains(x.FromId));

        // 2. Apply mappings.
        List<FeatureTreeElement> migratedFeatureTreeElements = new List<FeatureTreeElement>();

        // 2.1. Map new features.
        IEnumerable<FeatureTreeElement> newFeatures = mapping.Mappings
            .Where(x => string.IsNullOrEmpty(x.ToId))
            .Select(x => new FeatureTreeElement { Id = x.FromId!, IsEnabled = true });
        migratedFeatureTreeElements.AddRange(newFeatures);

        // 2.2. Map old features.
        foreach (var featureTreeElement in featuresOfOldVersion)
        {
            // An old feature with no matching entry keeps its id; one matched by several entries
            // is split into several new features.
            migratedFeatureTreeElements.AddRange(Map(featureTreeElement, mapping.Mappings));
        }

        // 3. Remove deleted features (again), e.g. because they should be mapped to a feature, that has been removed before.
        migratedFeatureTreeElements.RemoveAll(x => deletedFeatureIds.Contains(x.Id));

        // 4. Consolidate features that have been created several times.
        IEnumerable<IGrouping<string, FeatureTreeElement>> nonUniqueFeatureTreeFeatureElements = migratedFeatureTreeElements
            .GroupBy(e => e.Id);

        // The method is lazy: nothing here runs until the caller enumerates the result, and each
        // enumeration rebuilds the groups.
        foreach (var nonUniqueGroup in nonUniqueFeatureTreeFeatureElements)
        {
            // Duplicates are merged into one element that is enabled if any copy was enabled, with
            // name, product and solution ids from the first copy. For example, two copies, one
            // disabled and one enabled, give one enabled element.
            FeatureTreeElement featureElement = new FeatureTreeElement
            {
                Id = nonUniqueGroup.Key,
                Name = nonUniqueGroup.FirstOrDefault()?.Name,
                ProductIds = nonUniqueGroup.FirstOrDefault()?.ProductIds,
                SolutionIds = nonUniqueGroup.FirstOrDefault()?.SolutionIds,
                IsEnabled = nonUniqueGroup.Any(e => e.IsEnabled)
            };

            if (applyCustomModificationsAfterMapping != null)
            {
                yield return applyCustomModificationsAfterMapping(featureElement);
            }
            else
            {
                yield return featureElement;
            }
        }
    }

    /// <summary>
    /// A null mapping list leaves the feature as it is.
    /// </summary>
    private IEnumerable<FeatureTreeElement> Map(FeatureTreeElement toBeMapped, IReadOnlyList<FeatureTreeVersionMappingElement>? mappings)
    {
        if (mappings == null)
        {
            return new[] { toBeMapped };
        }

        List<FeatureTreeVersionMappingElement> mappingsForToBeMapped = mappings.Where(element => element.ToId == toBeMapped.Id).ToList();
        // Entries with an empty FromId drop the feature; if all matching entries are like that,
        // the feature disappears.
        return !mappingsForToBeMapped.Any()
            ? new[] { toBeMapped }
            : mappingsForToBeMapped
                .Where(element => !string.IsNullOrEmpty(element.FromId))
                .Select(element => new FeatureTreeElement
                {
                    Id = element.FromId!,
                    Name = element.FromId,
                    IsEnabled = toBeMapped.IsEnabled,
                    ProductIds = toBeMapped.ProductIds
                });
    }
}
