/*
 * Reads the branding colour text from the primary settings on each call and falls back to a fixed
 * default. The default is also handed out unchanged by its own method.
 */
using caltevia.empower.DataClient.AccessContracts.Extensions;
using Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;
using Caltevia.Empower.DataClient.Shared.Enums;

namespace caltevia.empower.UI.Common.Branding;

/// <summary>
/// Reads the branding colour from the synced settings ("client.core.BrandingColor", the name
/// SettingsMigration gives it); an orange default when it is not set.
/// </summary>
public class BrandingColorProvider : IBrandingColorProvider
{
    private const string BRANDING_COLOR_KEY = "client.core.BrandingColor";
    private const string DEFAULT_BRANDING_COLOR = "#FF8C00";

    /// <summary>
    /// The factory is called on every read rather than once in the constructor, so no repository is
    /// held between calls.
    /// </summary>
    private readonly Func<DbFileProviderType, ISettingsLocalRepository> _createSettingsRepository;

    public BrandingColorProvider(Func<DbFileProviderType, ISettingsLocalRepository> createSettingsRepository)
    {
        _createSettingsRepository = createSettingsRepository;
    }

    public async Task<string> GetBrandingColorString()
    {
        var settings = await _createSettingsRepository(DbFileProviderType.Primary).GetAllSettings();
        var color = settings.GetSettingValue<string>(BRANDING_COLOR_KEY);
        // A missing or whitespace-only value gives the default; any other value loses its
        // surrounding spaces, so " #112233 " becomes "#112233". The colour's format is not checked
        // here.
        return string.IsNullOrWhiteSpace(color) ? DEFAULT_BRANDING_COLOR : color.Trim();
    }

    public Task<string> GetDefaultBrandingColorString() => Task.FromResult(DEFAULT_BRANDING_COLOR);
}
