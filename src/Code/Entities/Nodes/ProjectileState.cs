/// <summary>
/// Typed view of the StateTimed integer state for projectiles: normal or collided.
/// </summary>
public class ProjectileState : StateTimed
{
	public enum StateType
	{
		NORMAL,
		HAS_COLLIDED
	}

	public StateType State
	{
		get { return (StateType)m_state; }
		set { SetState((int)value); }
	}
}
