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
    private const string BrandingColorKey = "client.core.BrandingColor";
    private const string DefaultBrandingColor = "#FF8C00";

    private readonly Func<DbFileProviderType, ISettingsLocalRepository> _createSettingsRepository;

    public BrandingColorProvider(Func<DbFileProviderType, ISettingsLocalRepository> createSettingsRepository)
    {
        _createSettingsRepository = createSettingsRepository;
    }

    public async Task<string> GetBrandingColorString()
    {
        var settings = await _createSettingsRepository(DbFileProviderType.Primary).GetAllSettings();
        var color = settings.GetSettingValue<string>(BrandingColorKey);
        return string.IsNullOrWhiteSpace(color) ? DefaultBrandingColor : color.Trim();
    }

    public Task<string> GetDefaultBrandingColorString() => Task.FromResult(DefaultBrandingColor);
}
