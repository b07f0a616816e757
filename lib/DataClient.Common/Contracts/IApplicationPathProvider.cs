namespace caltevia.empower.DataClient.Common.Contracts;

/// <summary>
/// Paths of the running program. The program registers it for the migrations; none of its members is called yet.
/// </summary>
public interface IApplicationPathProvider
{
}
