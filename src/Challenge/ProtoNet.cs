/// <summary>
/// The game services of ProtoNet, the studio's earlier leaderboard backend, where a player picks a username
/// (UINameEntry) that names their rows (ProtoNetLeaderboard). Its server is not part of the game and Game no longer
/// starts it, so only what the game's own files reach is here: the username a player sets.
/// </summary>
public abstract class ProtoNet : GameServices
{
	private string m_username = string.Empty;

	public override string Username
	{
		get { return m_username; }
	}

	public void UISetUsername(string name)
	{
		m_username = name;
	}
}
