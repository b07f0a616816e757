using caltevia.empower.DataClient.Common.Contracts;

namespace caltevia.empower.DataClient.Common.Info;

/// <summary>
/// Paths of the running program.
/// </summary>
public class ApplicationPathProvider : IApplicationPathProvider
{
}
