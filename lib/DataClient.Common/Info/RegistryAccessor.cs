using System.Globalization;
using caltevia.empower.DataClient.Common.Contracts;
using Microsoft.Win32;

namespace caltevia.empower.DataClient.Common.Info;

/// <summary>
/// Reads the program's values from the Windows registry. On other systems there is no registry and the
/// defaults are returned (never synced, single sign-on allowed).
/// </summary>
public class RegistryAccessor : IRegistryAccessor
{
    private const string SYNC_KEY_PATH = @"Software\empower\Sync";
    private const string LAST_SYNC_DATE_VALUE_NAME = "LastSyncDate";
    private const string DISABLE_SINGLE_SIGN_ON_VALUE_NAME = "DisableSingleSignOnUsingOSPrimaryAccount";

    /// <summary>
    /// HKCU\Software\empower\Sync\&lt;serverName&gt;, string value LastSyncDate: a UTC time in ISO 8601 form.
    /// Null when the key or value is missing or cannot be read as a date.
    /// </summary>
    public DateTime? GetLastSyncDate(string serverName)
    {
        if (!OperatingSystem.IsWindows() || string.IsNullOrEmpty(serverName))
        {
            return null;
        }

        using var key = Registry.CurrentUser.OpenSubKey($@"{SYNC_KEY_PATH}\{serverName}");
        var value = key?.GetValue(LAST_SYNC_DATE_VALUE_NAME) as string;

        return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var date)
            ? date
            : null;
    }

    /// <summary>
    /// True when the DWORD DisableSingleSignOnUsingOSPrimaryAccount under Software\empower\Sync is non-zero,
    /// machine-wide (HKLM) or for the user (HKCU).
    /// </summary>
    public bool IsSingleSignOnUsingOSPrimaryAccountDisabled()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        foreach (var root in new[] { Registry.LocalMachine, Registry.CurrentUser })
        {
            using var key = root.OpenSubKey(SYNC_KEY_PATH);
            if (key?.GetValue(DISABLE_SINGLE_SIGN_ON_VALUE_NAME) is int value && value != 0)
            {
                return true;
            }
        }

        return false;
    }
}
