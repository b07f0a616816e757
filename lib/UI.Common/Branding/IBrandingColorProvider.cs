namespace caltevia.empower.UI.Common.Branding;

/// <summary>
/// Supplies the branding colour as colour text (e.g. "#FF8C00").
/// </summary>
public interface IBrandingColorProvider
{
    /// <summary>
    /// The configured branding colour, or the default colour when none is configured.
    /// </summary>
    Task<string> GetBrandingColorString();

    /// <summary>
    /// The colour used when the configured one is missing or invalid.
    /// </summary>
    Task<string> GetDefaultBrandingColorString();
}
