namespace caltevia.Common.Core.Helper;

/// <summary>
/// Replaces the operating system user's name in paths and URLs with a placeholder.
/// </summary>
public class StringAnonymizer : IStringAnonymizer
{
    private const string PLACEHOLDER = "<user>";

    public string TryAnonymizePathOrUrl(string pathOrUrl)
    {
        if (string.IsNullOrEmpty(pathOrUrl) || string.IsNullOrEmpty(Environment.UserName))
        {
            return pathOrUrl;
        }

        return pathOrUrl.Replace(Environment.UserName, PLACEHOLDER, StringComparison.OrdinalIgnoreCase);
    }
}
