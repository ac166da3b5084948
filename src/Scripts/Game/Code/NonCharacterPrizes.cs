/// <summary>
/// The prizes that are not characters (CharacterTemplate.m_prizeBonus, Inventory.AwardNonCharacterPrize).
/// The bonuses come first, in GameBonus order.
/// </summary>
public enum NonCharacterPrizes
{
	AUTO_REVIVE = 0,
	HEAD_START = 1,
	COINS = 2,
	THEME = 3
}
