/// <summary>
/// The consumable bonuses a player holds (Inventory.m_gameBonus, one record each).
/// </summary>
public enum GameBonus
{
	AUTO_REVIVE = 0,
	HEAD_START = 1,
	TOTAL = 2,
	/// <summary>The revive bought with coins uses the auto revive stock.</summary>
	COIN_REVIVE = AUTO_REVIVE
}
