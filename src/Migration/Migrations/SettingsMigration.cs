/*
 * Renames locally stored settings from older keys to current dotted keys, for example "DBID" to
 * "client.core.DatabaseId". Execute first looks for a setting named "sync_intervall". If there is
 * none, it returns an empty result and changes nothing. Otherwise it loads every setting into one
 * array, walks the ordered mapping list renaming matched entries in place, clears the repository
 * and writes the whole array back. ShouldExecute does no version check, so that one key is the
 * only gate. The mapping list also renames "sync_intervall" itself, so once a run renames it, a
 * later run finds no such key and stops early.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;
using Caltevia.Empower.DataClient.Shared.Model.Settings;
using Caltevia.Empower.DataClient.Sync.Shared.Migration;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Contracts;
using Caltevia.Empower.DataClient.Sync.Shared.Migration.Models;

namespace Caltevia.Empower.DataClient.Sync.Migration.Migrations;

/// <summary>
/// Migration that works on one local settings repository, obtained once when the instance is built.
/// </summary>
public class SettingsMigration : MigrationBase
{
    private readonly ISettingsLocalRepository _settingsLocalRepository;

    /// <summary>
    /// The factory is called only here, with the LOCAL provider type, so every Execute call on this
    /// instance reads and rewrites that same store.
    /// </summary>
    public SettingsMigration(
        System.Func<DbFileProviderType,
        ISettingsLocalRepository> createSettingsLocalRepository)
    {
        _settingsLocalRepository = createSettingsLocalRepository(DbFileProviderType.LOCAL);
    }

    /// <summary>
    /// Ordered pairs of old name (Key) to new name (Value), yielded lazily and recreated on each
    /// enumeration; Execute enumerates it once. The pairs are applied one after another to the same
    /// array, so a later pair can match a name that an earlier pair has just produced. Matching is
    /// exact, including case, so "empowerRibbonName" and "EmpowerRibbonName" are different keys.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> SettingsMappings
    {
        get
        {
            yield return new KeyValuePair<string, string>("AllowMasterInPrivateGroups", 
                "client.slides.AllowMasterInPrivateGroups");
            yield return new KeyValuePair<string, string>("AllowMasterInPublicGroups", 
                "client.slides.AllowMasterInPublicGroups");
            yield return new KeyValuePair<string, string>("AllowPotTemplates", 
                "client.slides.AllowPotTemplates");
            yield return new KeyValuePair<string, string>("AlwaysChooseLogo", 
                "client.slides.AlwaysChooseLogo");
            yield return new KeyValuePair<string, string>("AllowMasterInPrivateGroups", 
                "client.slides.AllowMasterInPrivateGroups");
            yield return new KeyValuePair<string, string>("BrandingColor", 
                "client.core.BrandingColor");
            yield return new KeyValuePair<string, string>("CDCheck_EnableBulletsCheck", 
                "client.slides.CdCheckEnableBulletsCheck");
            yield return new KeyValuePair<string, string>("ColorMatchFuzziness", 
                "client.slides.ColorMatchFuzziness");
            yield return new KeyValuePair<string, string>("core.PlatformType", 
                "client.core.PlatformType");
            yield return new KeyValuePair<string, string>("core.PrincipalScopingExemptionGroups", 
                "backend.core.PrincipalScopingExemptionGroup");
            yield return new KeyValuePair<string, string>("core.SyncHealthCheckInterval", 
                "sync.core.HealthCheckInterval");
            yield return new KeyValuePair<string, string>("DBID", 
                "client.core.DatabaseId");
            yield return new KeyValuePair<string, string>("DefaultBufferSize", 
                "backend.slides.DefaultBufferSize");
            yield return new KeyValuePair<string, string>("DefaultMasterId", 
                "client.slides.DefaultMasterId");
            yield return new KeyValuePair<string, string>("DefaultUpdateNotificationMode", 
                "client.slides.DefaultUpdateNotificationMode");
            yield return new KeyValuePair<string, string>("DesignCheckOnOpen", 
                "client.slides.DesignCheckOnOpen");
            yield return new KeyValuePair<string, string>("DesignCheckOnSave", 
                "client.slides.DesignCheckOnSave");
            yield return new KeyValuePair<string, string>("docs.DefaultLanguage.LanguageCode", 
                "client.docs.DefaultLanguageCode");
            yield return new KeyValuePair<string, string>("docs.LinkButtonIcon", 
                "client.docs.LinkButton.Icon");
            yield return new KeyValuePair<string, string>("docs.LinkButtonName", 
                "client.docs.LinkButton.Name");
            yield return new KeyValuePair<string, string>("docs.LinkButtonURL", 
                "client.docs.LinkButton.Url");
            yield return new KeyValuePair<string, string>("docs.Templates.AlwaysRefreshUpdate", 
                "client.docs.Template.AlwaysRefreshUpdate");
            yield return new KeyValuePair<string, string>("docs.Templates.DefaultTemplate", 
                "client.docs.Template.DefaultTemplateId");
            yield return new KeyValuePair<string, string>("EmpowerHelpCenterUrl", 
                "client.shared.HelpCenterUrl");
            yield return new KeyValuePair<string, string>("empowerRibbonName", 
                "client.slides.RibbonName");
            yield return new KeyValuePair<string, string>("EnableColorSchemeRepair", 
                "client.slides.EnableColorSchemeRepair");
            yield return new KeyValuePair<string, string>("ForceCDCheckOnAdd", 
                "client.slides.ForceCdCheckOnAdd");
            yield return new KeyValuePair<string, string>("LanguageAutoDetectionEnabled", 
                "client.slides.LanguageAutoDetectionEnabled");
            yield return new KeyValuePair<string, string>("LanguageFeatureEnabled", 
                "client.slides.LanguageFeatureEnabled");
            yield return new KeyValuePair<string, string>("LayoutAdjustDefaultAngle", 
                "client.slides.LayoutAdjustDefaultAngle");
            yield return new KeyValuePair<string, string>("LayoutAdjustRoundedCornerValue",
                "client.slides.LayoutAdjustRoundedCornerValue");
            yield return new KeyValuePair<string, string>("LayoutToolsDefaultMargin", 
                "client.slides.LayoutToolsDefaultMargin");
            yield return new KeyValuePair<string, string>("LayoutToolsDefaultTableMargin", 
                "client.slides.LayoutToolsDefaultTableMargin");
            yield return new KeyValuePair<string, string>("LibraryRefreshLinkedOleObjects", 
                "client.slides.LibraryRefreshLinkedOleObjects");
            yield return new KeyValuePair<string, string>("license_key", 
                "client.slides.LicenseKey");
            yield return new KeyValuePair<string, string>("license_key_enterprise", 
                "client.slides.LicenseKeyEnterprise");
            yield return new KeyValuePair<string, string>("license_key_professional", 
                "client.slides.LicenseKeyProfessional");
            yield return new KeyValuePair<string, string>("LinkButtonName", 
                "client.slides.LinkButton.Name");
            yield return new KeyValuePair<string, string>("LinkButtonURL", 
                "client.slides.LinkButton.Url");
            yield return new KeyValuePair<string, string>("LogoFolder", 
                "client.slides.LogoFolder");
            yield return new KeyValuePair<string, string>("mails.DeleteUntrackedSignatures",  
                "client.mails.Signature.DeleteUntrackedSignatures");
            yield return new KeyValuePair<string, string>("client.mails.DefaultSignatureTemplateId", 
                "client.mails.Template.DefaultTemplateId");
            yield return new KeyValuePair<string, string>("MaxMamPluginLoadingTime", 
                "client.slides.MaxMamPluginLoadingTime");
            yield return new KeyValuePair<string, string>("OnlineVideoHelpUrl", 
                "client.slides.OnlineVideoHelpUrl");
            yield return new KeyValuePair<string, string>("PlaceholderCharts", 
                "client.slides.Placeholder.Charts");
            yield return new KeyValuePair<string, string>("PlaceholderClipArts", 
                "client.slides.Placeholder.ClipArts");
            yield return new KeyValuePair<string, string>("PlaceholderPictures", 
                "client.slides.Placeholder.Pictures");
            yield return new KeyValuePair<string, string>("PlaceholderSmartArts", 
                "client.slides.Placeholder.SmartArts");
            yield return new KeyValuePair<string, string>("PlaceholderTables", 
                "client.slides.Placeholder.Tables");
            yield return new KeyValuePair<string, string>("PlaceholderVideos", 
                "client.slides.Placeholder.Videos");
            yield return new KeyValuePair<string, string>("PrivateGroupsDisabled", 
                "client.core.DisableUserLibrary");
            yield return new KeyValuePair<string, string>("RealTimeSearchEnabled", 
                "client.slides.RealTimeSearchEnabled");
            yield return new KeyValuePair<string, string>("ReportABugEmailAddress", 
                "client.shared.ReportABugUrlOrEmailAddress");
            yield return new KeyValuePair<string, string>("RibbonFillColorColumns", 
                "client.shared.Ribbon.FillColorColumns");
            yield return new KeyValuePair<string, string>("RibbonFontColorColumns", 
                "client.shared.Ribbon.FontColorColumns");
            yield return new KeyValuePair<string, string>("RibbonLineColorColumns", 
                "client.shared.Ribbon.LineColorColumns");
            yield return new KeyValuePair<string, string>("SendFeedbackEmailAddress", 
                "client.slides.SendFeedbackEmailAddress");
            yield return new KeyValuePair<string, string>("SerializationVersion", 
                "backend.slides.SerializationVersion");
            yield return new KeyValuePair<string, string>("ShowHeaderFooterInMasterSettings", 
                "client.slides.ShowHeaderFooterInMasterSettings");
            yield return new KeyValuePair<string, string>("ShowMasterFieldsWithMasterOpened",
                "client.slides.ShowMasterFieldsWithMasterOpened");
            yield return new KeyValuePair<string, string>("sync_intervall", 
                "sync.core.SyncInterval");
            yield return new KeyValuePair<string, string>("slides.UseForceUpdateAsDefaultShareMode", 
                "client.slides.UseForceUpdateAsDefaultShareMode");
            yield return new KeyValuePair<string, string>("userprofiles.EnableProfileSearch", 
                "client.shared.EAV.EnableProfileSearch");
            yield return new KeyValuePair<string, string>("VersioningInCompanyLibraryEnabled", 
                "backend.core.Versioning.InCompanyLibraryEnabled");
            yield return new KeyValuePair<string, string>("VersioningInUserLibraryEnabled",
                "backend.core.Versioning.InUserLibraryEnabled");

            // Settings name changes during development
            yield return new KeyValuePair<string, string>("client.slides.SendFeedbackEmailAddress", 
                "client.shared.SendFeedbackEmailAddress");
            // Chained example: a setting stored as "SendFeedbackEmailAddress" is first renamed to
            // "client.slides.SendFeedbackEmailAddress" by its earlier pair. In the same pass the
            // pair above then matches it and renames it to
            // "client.shared.SendFeedbackEmailAddress". "ReportABugEmailAddress" goes straight to
            // its final key, and these two pairs cover the intermediate names it may have been
            // stored under.
            yield return new KeyValuePair<string, string>("client.shared.ReportABugEmailAddress", 
                "client.shared.ReportABugUrlOrEmailAddress");
            yield return new KeyValuePair<string, string>("client.slides.ReportABugEmailAddress", 
                "client.shared.ReportABugUrlOrEmailAddress");
        }
    }

    /// <summary>
    /// Returns true whatever the versions are; whether anything changes is decided inside Execute
    /// by looking for the "sync_intervall" key.
    /// </summary>
    public override Task<bool> ShouldExecute(System.Version? previousSyncVersion, System.Version? currentSyncVersion)
    {
        return Task.FromResult(true);
    }

    public override async Task<IMigrationResult> Execute()
    {
        // A query for one id, used only as a presence check; the values of the returned settings
        // are never read.
        var syncIntervallSettings = await _settingsLocalRepository.GetFilteredSettings(new SettingsFilterOptions
        {
            SettingIds = new List<string> { "sync_intervall" }
        });
        // If that key is absent, nothing is read or written and a default MigrationResult is
        // returned.
        if (!syncIntervallSettings.Any())
        {
            return new MigrationResult();
        }
        
        var allSettings = await _settingsLocalRepository.GetAllSettings();
        // ToArray fixes one set of setting objects. The renames below change these objects, and
        // this same array is written back, so the edits cannot be lost to a second enumeration of
        // the repository result.
        var settings = allSettings.ToArray();

        foreach (var settingsMapping in SettingsMappings)
        {
            // FirstOrDefault with ordinal, case-sensitive Equals renames only the first setting
            // with this exact old name; any further settings with that name keep it. A pair with
            // no match is skipped.
            var setting = settings.FirstOrDefault(c => c.Name.Equals(settingsMapping.Key));
            if (setting != null)
            {
                // Only Name changes, so the value and other fields are stored under the new key
                // unchanged.
                setting.Name = settingsMapping.Value;
            }
        }
        // Clear must come after the array is built, because it empties the store the array was
        // read from; clearing first would leave nothing to rename. Writing into a cleared store
        // also leaves no entry under an old name.
        await _settingsLocalRepository.Clear();

        // Every loaded setting, renamed or not, is written back in one call.
        await _settingsLocalRepository.CreateOrUpdateCache(settings);
        return new MigrationResult();
    }
}
