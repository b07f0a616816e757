using System.Globalization;
using Caltevia.Empower.DataClient.Shared.Model.Settings;

namespace caltevia.empower.DataClient.AccessContracts.Extensions;

/// <summary>
/// Typed access to setting values.
/// </summary>
public static class SettingsExtensions
{
    /// <summary>
    /// The value of the setting named <paramref name="key"/> (exact match) as T: enums by member name or
    /// number, ignoring case, default(T) when the setting is missing or names no member; other types
    /// through invariant-culture conversion.
    /// </summary>
    public static T GetSettingValue<T>(this IEnumerable<Setting> settings, string key)
    {
        var value = settings.FirstOrDefault(s => s.Name == key)?.Value;
        if (typeof(T).IsEnum)
        {
            return Enum.TryParse(typeof(T), value?.Trim(), true, out var member) && Enum.IsDefined(typeof(T), member) ? (T)member : default;
        }

        return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}
