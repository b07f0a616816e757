namespace Caltevia.Empower.DataClient.Shared.Model.Settings;

/// <summary>
/// Which settings to read; null SettingIds means all.
/// </summary>
public class SettingsFilterOptions
{
    /// <summary>
    /// Setting names, matched exactly.
    /// </summary>
    public List<string> SettingIds { get; set; }
}
