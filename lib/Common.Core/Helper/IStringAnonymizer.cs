namespace caltevia.Common.Core.Helper;

/// <summary>
/// Removes personal parts from texts that are written to the logs.
/// </summary>
public interface IStringAnonymizer
{
    /// <summary>
    /// Returns the path or URL with the user's name replaced; null stays null.
    /// </summary>
    string TryAnonymizePathOrUrl(string pathOrUrl);
}
