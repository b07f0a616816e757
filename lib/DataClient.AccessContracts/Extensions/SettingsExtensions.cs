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
    /// number, ignoring case; other types through invariant-culture conversion. default(T) when the setting
    /// is missing, empty or not convertible.
    /// </summary>
    public static T GetSettingValue<T>(this IEnumerable<Setting> settings, string key)
    {
        var value = settings?.FirstOrDefault(s => s.Name == key)?.Value;
        if (string.IsNullOrWhiteSpace(value))
        {
            return default;
        }

        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        try
        {
            if (type.IsEnum)
            {
                return Enum.TryParse(type, value.Trim(), true, out var enumValue) && Enum.IsDefined(type, enumValue)
                    ? (T)enumValue
                    : default;
            }

            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
        {
            return default;
        }
    }
}
