namespace caltevia.empower.DataClient.AccessContracts.Dispatchers;

/// <summary>
/// Answers questions about the signed-in user.
/// </summary>
public interface IUserDispatcher
{
}
