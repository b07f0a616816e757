namespace Caltevia.Empower.DataClient.Shared.Model;

/// <summary>
/// A feature of the old (pre feature-tree) feature store.
/// </summary>
public class Feature
{
    public string FeatureKey { get; set; }

    public string FeatureName { get; set; }

    /// <summary>
    /// Whether the feature was shown (enabled) on the ribbon.
    /// </summary>
    public bool OnRibbon { get; set; }
}
