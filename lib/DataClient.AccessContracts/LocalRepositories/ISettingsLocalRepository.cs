using Caltevia.Empower.DataClient.Shared.Model.Settings;

namespace Caltevia.Empower.DataClient.AccessContracts.LocalRepositories;

/// <summary>
/// The locally cached settings.
/// </summary>
public interface ISettingsLocalRepository
{
    Task<IEnumerable<Setting>> GetAllSettings();

    Task<IEnumerable<Setting>> GetFilteredSettings(SettingsFilterOptions filterOptions);

    /// <summary>
    /// Inserts or replaces each setting by name; of several with one name the last wins.
    /// </summary>
    Task CreateOrUpdateCache(IEnumerable<Setting> settings);

    Task Clear();
}
