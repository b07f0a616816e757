namespace Caltevia.Empower.DataClient.Shared.Model;

/// <summary>
/// Criteria for reading feature-tree elements; without any set, every element is read.
/// </summary>
public class FeatureFilterOptions
{
}
